/*
 * Holds the options of an echo-curve request as a plain object that XmlSerializer writes as one
 * element, with one attribute per public property, and reads back. Most boolean setters also set a
 * private initialized flag when given true. Nothing clears that flag, so IsInitialized reports
 * whether any of those flags was ever switched on; the numeric settings and FalseSignalDownload
 * leave it alone. SerializeXml and DeSerializeXml form the text round trip. Clone copies every
 * field directly, including the flag.
 */
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
    public class RequestEchoCurves
    {
        private bool falseSignalUpload = false;
        private bool echoCurveUpload = false;
        private bool rwCurveUpload = false;           // in die weitere Bearbeitung werden aktuell nicht eingebunden
        private bool blpCurveUpload = false;          // in die weitere Bearbeitung werden aktuell nicht eingebunden
        private bool swCurveUpload = false;           // in die weitere Bearbeitung werden aktuell nicht eingebunden
        private bool rwLinCurveUpload = false;        // in die weitere Bearbeitung werden aktuell nicht eingebunden
        private bool echosUpload = false;

        private bool falseSignal = false;
        private int falseSignalMode = 0;
        private double falseSignalStart = 0.0;
        private double falseSignalEnd = 0.0;

        private bool falseSignalEdit = false;  //Der Editmodus "Hinzufügung der lokalen Korrekturen" wird aufgerufen
        private bool falseSignalEditId = false;  //Der Wert des falseSignalEditID aus INI in HMI übernommen
        private double falseSignalEditStart = 0.0;
        private double falseSignalEditEnd = 0.0;
        private int falseSignalEditAmp = 0;
        private bool falseSignalDownload = false;

        /// <summary>
        /// Defaults to 1, and ScanRate sets it without touching the initialized flag.
        /// </summary>
        private int scanRate = 1;

        private bool optionExtendedRange = false;

        private bool optionLoadEchoData = false;      //die Option 320 (loadEchoData) wird aufgerufen    

        /// <summary>
        /// Starts true, but through the field initializer rather than the setter, so a new instance
        /// still reports IsInitialized as false.
        /// </summary>
        private bool newEcholoader = true;        //die Korrektur des Echoladereffektes wird aufgerufen       

        /// <summary>
        /// This flag is never serialized, because it is private and its only property is marked
        /// XmlIgnore. After DeSerializeXml it therefore reflects only which setters received true
        /// while the text was read.
        /// </summary>
        private bool bInitialized = false;

        /// <summary>
        /// XmlSerializer needs this public parameterless constructor to create instances during
        /// deserialization.
        /// </summary>
        public RequestEchoCurves()
        {
        }

        /// <summary>
        /// As with the other flag-raising setters, assigning false leaves the initialized flag
        /// unchanged; only true sets it.
        /// </summary>
        [XmlAttribute]
        public bool FalseSignalUpload
        {
            get
            {
                return falseSignalUpload;
            }
            set
            {
                falseSignalUpload = value;
                if (value) bInitialized = true;
            }
        }

        [XmlAttribute]
        public bool EchoCurveUpload
        {
            get
            {
                return echoCurveUpload;
            }
            set
            {
                echoCurveUpload = value;
                if (value) bInitialized = true;
            }
        }
        [XmlAttribute]
        public bool EchosUpload
        {
            get
            {
                return echosUpload;
            }
            set
            {
                echosUpload = value;
                if (value) bInitialized = true;
            }
        }

        [XmlAttribute]
        public bool RwCurveUpload
        {
            get
            {
                return rwCurveUpload;
            }
            set
            {
                rwCurveUpload = value;
                if (value) bInitialized = true;
            }
        }

        [XmlAttribute]
        public bool BlpCurveUpload
        {
            get
            {
                return blpCurveUpload;
            }
            set
            {
                blpCurveUpload = value;
                if (value) bInitialized = true;
            }
        }

        [XmlAttribute]
        public bool SwCurveUpload
        {
            get
            {
                return swCurveUpload;
            }
            set
            {
                swCurveUpload = value;
                if (value) bInitialized = true;
            }
        }

        [XmlAttribute]
        public bool RwLinCurveUpload
        {
            get
            {
                return rwLinCurveUpload;
            }
            set
            {
                rwLinCurveUpload = value;
                if (value) bInitialized = true;
            }
        }

        [XmlAttribute]
        public bool FalseSignal
        {
            get
            {
                return falseSignal;
            }
            set
            {
                falseSignal = value;
                if (value) bInitialized = true;
            }
        }

        /// <summary>
        /// Numeric settings such as this one are stored without touching the initialized flag.
        /// </summary>
        [XmlAttribute]
        public int FalseSignalMode
        {
            get
            {
                return falseSignalMode;
            }
            set
            {
                falseSignalMode = value;
            }
        }

        [XmlAttribute]
        public double FalseSignalStart
        {
            get
            {
                return falseSignalStart;
            }
            set
            {
                falseSignalStart = value;
            }
        }

        [XmlAttribute]
        public double FalseSignalEnd
        {
            get
            {
                return falseSignalEnd;
            }
            set
            {
                falseSignalEnd = value;
            }
        }

        [XmlAttribute]
        public bool FalseSignalEdit
        {
            get
            {
                return falseSignalEdit;
            }
            set
            {
                falseSignalEdit = value;
                if (value) bInitialized = true;
            }
        }

        [XmlAttribute]
        public bool FalseSignalEditId
        {
            get
            {
                return falseSignalEditId;
            }
            set
            {
                falseSignalEditId = value;
                if (value) bInitialized = true;
            }
        }
        [XmlAttribute]
        public double FalseSignalEditStart
        {
            get
            {
                return falseSignalEditStart;
            }
            set
            {
                falseSignalEditStart = value;
            }
        }

        [XmlAttribute]
        public double FalseSignalEditEnd
        {
            get
            {
                return falseSignalEditEnd;
            }
            set
            {
                falseSignalEditEnd = value;
            }
        }

        [XmlAttribute]
        public int FalseSignalEditAmp
        {
            get
            {
                return falseSignalEditAmp;
            }
            set
            {
                falseSignalEditAmp = value;
            }
        }


        [XmlAttribute]
        public bool OptionExtendedRange
        {
            get
            {
                return optionExtendedRange;
            }
            set
            {
                optionExtendedRange = value;
                if (value) bInitialized = true;
            }
        }

        [XmlAttribute]
        public bool OptionLoadEchoData
        {
            get
            {
                return optionLoadEchoData;
            }
            set
            {
                optionLoadEchoData = value;
                if (value) bInitialized = true;
            }
        }

        [XmlAttribute]
        public int ScanRate
        {
            get
            {
                return scanRate;
            }
            set
            {
                scanRate = value;
            }
        }

        [XmlAttribute]
        public bool NewEcholoader
        {
            get
            {
                return newEcholoader;
            }
            set
            {
                newEcholoader = value;
                if (value) bInitialized = true;
            }
        }
        /// <summary>
        /// Unlike most of the boolean flags, setting this one to true does not mark the instance as
        /// initialized.
        /// </summary>
        [XmlAttribute]
        public bool FalseSignalDownload
        {
            get
            {
                return falseSignalDownload;
            }
            set
            {
                falseSignalDownload = value;
            }
        }
        /// <summary>
        /// serialisiert Options-Klasse
        /// </summary>
        /// <returns></returns>
        public string SerializeXml()
        {
            // Every public read-write property is written as an attribute of a RequestEchoCurves
            // root element, including properties still at their defaults. NewEcholoader is
            // therefore written as true, and reading that text back runs its setter, which marks
            // the new object as initialized.
            XmlSerializer serializer = new XmlSerializer(typeof(RequestEchoCurves));
            StringWriter writer = new StringWriter();
            serializer.Serialize(writer, this);
            // A StringWriter reports UTF-16 as its encoding, so the XML declaration names utf-16.
            return writer.ToString();
        }

        /// <summary>
        /// deserialisiert den übergebenen Inhalt
        /// </summary>
        /// <returns></returns>
        public static RequestEchoCurves DeSerializeXml(string content)
        {
            // The reader rejects any document that contains a DTD, raising XmlException, and it
            // resolves no external resources.
            XmlSerializer serializer = new XmlSerializer(typeof(RequestEchoCurves));
            StringReader reader = new StringReader(content);
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.DtdProcessing = DtdProcessing.Prohibit;
            settings.XmlResolver = null;
            using (XmlReader xmlReader = XmlReader.Create(reader, settings))
                return (RequestEchoCurves)serializer.Deserialize(xmlReader);
        }

        [XmlIgnore]
        public bool IsInitialized
        {
            get { return bInitialized; }
        }

        public RequestEchoCurves Clone()
        {
            // Fields are copied directly rather than through the properties, so the initialized
            // flag is carried over, not recomputed. Any new field must also be added here, or the
            // clone keeps that field's default.
            RequestEchoCurves opt = new RequestEchoCurves();

            //Response Echo Curves
            opt.falseSignalUpload = falseSignalUpload;
            opt.echoCurveUpload = echoCurveUpload;
            opt.rwCurveUpload = rwCurveUpload;
            opt.blpCurveUpload = blpCurveUpload;
            opt.swCurveUpload = swCurveUpload;
            opt.rwLinCurveUpload = rwLinCurveUpload;
            opt.echosUpload = echosUpload;

            //False-Signal Suppression
            opt.falseSignal = falseSignal;
            opt.falseSignalMode = falseSignalMode;
            opt.falseSignalStart = falseSignalStart;
            opt.falseSignalEnd = falseSignalEnd;

            //Anpassung falsche lokale Echos an Nutz-Echo
            opt.falseSignalEdit = falseSignalEdit;
            opt.falseSignalEditId = falseSignalEditId;

            opt.falseSignalEditStart = falseSignalEditStart;
            opt.falseSignalEditEnd = falseSignalEditEnd;
            opt.falseSignalEditAmp = falseSignalEditAmp;
            //Option Load Echo Data   
            opt.falseSignalDownload = falseSignalDownload;
            //Optionen
            opt.scanRate = scanRate;
            opt.optionExtendedRange = optionExtendedRange;
            opt.optionLoadEchoData = optionLoadEchoData;
            opt.newEcholoader = newEcholoader;
            opt.bInitialized = bInitialized;

            return opt;
        }
    }
}
