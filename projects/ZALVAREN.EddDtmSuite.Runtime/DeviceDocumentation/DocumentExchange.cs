using System;

namespace ZALVAREN.EddDtmSuite.Runtime.DeviceDocumentation
{
    /// <summary>
    /// Remoting Klasse für Datenaustausch
    /// </summary>
    public class DocumentExchange : MarshalByRefObject, IDocument
    {
        #region privates Member
        /// <summary>
        /// Starts as null until a renderer or consumer sets it; nothing here checks that the text
        /// is well-formed XML.
        /// </summary>
        private string sXmlDocument;
        /// <summary>
        /// Both flags start false, meaning template content and not connected, until a caller sets
        /// them.
        /// </summary>
        private bool bDocumentReaded;
        private bool bConnected;
        #endregion

        #region Consumer Interface
        /// <summary>
        /// Setter: Dokument im XML Format setzen.
        /// Getter: Dokument im XML Format abrufen. Bei dem Dokument sollten alle Template Informationen enthalten sein, aber keine Daten des Geräts.
        /// </summary>
        public string Document
        {
            set
            {
                // Stored as given with no validation; each remote read returns a fresh copy of
                // this string.
                this.sXmlDocument = value;
            }
            get
            {
                return this.sXmlDocument;
            }
        }

        /// <summary>
        /// true = Das vom Renderer übergebene Dokument wurde bereits eingelesen und die 'IDocument' Implementierung enthält bereits die Daten.
        /// false = Das vom Renderer übergebene Dokument wurde noch nicht eingelesen und die 'IDocument' Implementierung enthält noch die Dokument-Template Daten.
        /// </summary>
        public bool DocumentReaded
        {
            get
            {
                return bDocumentReaded;
            }
            set
            {
                bDocumentReaded = value;
            }
        }

        /// <summary>
        /// Wenn der Renderer die 'IDocument' Implementierung erzeugt hat muss der Renderer dieses Flag auf false setzen.
        /// Falls eine IDocument Implementierung erzeugt wird, die bereits der/den Renderer enthält, soll das Flag auf true gesetzt werden.
        /// Dokumente, die bearbeitet werden können, sollen auch mit verknüpft werden.
        /// Dokumente, welche nur angezeigt werden, sollen equivalent zu von einem Renderer erzeugten Dokumenten mit Connected = false übergeben werden.
        /// </summary>
        public bool Connected
        {
            get
            {
                return bConnected;
            }
            set
            {
                // Plain stored value; setting it connects nothing, so consumers must keep it
                // consistent with how the document was created.
                bConnected = value;
            }
        }
        #endregion
    }
}
