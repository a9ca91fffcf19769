using System;
using System.Xml.Serialization;
using System.Xml;
using System.IO;

namespace ZALVAREN.EddDtmSuite.Runtime.DeviceDescription
{
    /// <summary>
    /// Klasse für die Versionsinformation
    /// </summary>
    [Serializable]
    public class DtmVersionInfo
    {
        // Feldtypvariable
        private string dtmVersion;
        private string dtmCollection;
        private string dtmDate;

        // Eigenschaftsmethoden
        public string DtmVersion
        {
            get { return dtmVersion; }
            set { dtmVersion = value; }
        }

        public string DtmCollection
        {
            get { return dtmCollection; }
            set { dtmCollection = value; }
        }

        public string DtmDate
        {
            get { return dtmDate; }
            set { dtmDate = value; }
        }

        /// <summary>
        /// Kostruktor<br></br>
        /// Sets the contents of the dtmVersionInfo-class
        /// </summary>
        public DtmVersionInfo()
        {
            // XmlSerializer calls this parameterless constructor before applying XML values, so
            // any element absent from the file keeps these placeholder defaults instead of null.
            this.DtmVersion = "?";
            this.DtmCollection = "?";
            this.DtmDate = "2000-01-01";
        }

        /// <summary>
        /// Xml-Serialisation of a dtmVersionInfo-class
        /// </summary>
        /// <param name="path">path of the serialised data</param>
        public void Serialize(string path)
        {
            //Create the XmlSerializer
            XmlSerializer xmlSerializer = new XmlSerializer(this.GetType());

            // write to a stream
            TextWriter writer = new StreamWriter(path);
            // Each public read-write property becomes an element; the private fields are not
            // written, so renaming a property changes the file format.
            xmlSerializer.Serialize(writer, this);
            writer.Close();
        }

        /// <summary>
        /// Xml-DeSerialisation of a dtmVersionInfo-class
        /// </summary>
        /// <param name="path">path of the serialised data</param>
        public static DtmVersionInfo Deserialize(string path)
        {
            // object for the serialized data
            DtmVersionInfo dtmVersionInfo = null;

            // the stremreader
            StreamReader reader = new StreamReader(path);

            //Create the xmlSerializer
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(DtmVersionInfo));

            // reader settings without resolving external entities
            XmlReaderSettings settings = new XmlReaderSettings();
            // DTDs are skipped rather than rejected, so a file with a DOCTYPE still loads, and a
            // null resolver keeps external entities and schemas from being fetched.
            settings.DtdProcessing = DtdProcessing.Ignore;
            settings.XmlResolver = null;
            XmlReader xmlReader = XmlReader.Create(reader, settings);

            //Deserialian the data
            dtmVersionInfo = (DtmVersionInfo)xmlSerializer.Deserialize(xmlReader);
            // The stream is closed only after the whole object has been read; an exception during
            // deserialization leaves both readers open.
            xmlReader.Close();
            reader.Close();

            return dtmVersionInfo;
        }
    }
}
