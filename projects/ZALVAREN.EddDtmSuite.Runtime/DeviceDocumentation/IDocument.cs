namespace ZALVAREN.EddDtmSuite.Runtime.DeviceDocumentation
{
    /// <summary>
    /// Wie muss ein Dokument aussehen, das abgespeichert und angezeigt werden kann. Eine Klasse, die dieses Interface implementiert kann entweder von einem Renderer übergeben oder von einem Renderer erzeugt und mit Daten gefüllt werden.
    /// </summary>
    public interface IDocument
    {
        /// <summary>
        /// Setter: Dokument im XML Format setzen.
        /// Getter: Dokument im XML Format abrufen. Bei dem Dokument sollten alle Template Informationen enthalten sein, aber keine Daten des Geräts.
        /// </summary>
        string Document
        {
            // The document passes as one XML string, so across process boundaries it is copied
            // whole on each get or set.
            set;
            get;
        }
        /// <summary>
        /// true = Das vom Renderer übergebene Dokument wurde bereits eingelesen und die 'IDocument' Implementierung enthält bereits die Daten.
        /// false = Das vom Renderer übergebene Dokument wurde noch nicht eingelesen und die 'IDocument' Implementierung enthält noch die Dokument-Template Daten.
        /// </summary>
        bool DocumentReaded
        {
            // Tells the consumer whether the XML still holds template data only or already holds
            // the device data.
            get;
            set;
        }
        /// <summary>
        /// Wenn der Renderer die 'IDocument' Implementierung erzeugt hat muss der Renderer dieses Flag auf false setzen. falls es möglich wäre, dokumente nachträglich zu bearbeiten, muss das Flag auf true gesetzt werden.
        /// </summary>
        bool Connected
        {
            // False for documents a renderer created or that are only shown; true only where later
            // editing is possible.
            get;
            set;
        }
    }
}
