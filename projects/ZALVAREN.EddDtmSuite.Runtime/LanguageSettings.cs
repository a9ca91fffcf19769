using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace ZALVAREN.EddDtmSuite.Runtime {
    /// <summary>
    /// Stores the last chosen language in a LanguageSettings element under the Settings root of its
    /// XML file.
    /// </summary>
    [Serializable()]
	public class LanguageSettings 
	{
        // defaults
        string sFilePath;
        string sLanguageId;

		public LanguageSettings()
		{
			sFilePath = "";
			sLanguageId = "";
		}

        /// <summary>
        /// Use this constructor when the settings should be saved without first loading them.
        /// </summary>
        public LanguageSettings(string filePath)
        {
            sFilePath = filePath;
            sLanguageId = "";
        }

        /// <summary>
        /// full file path of language settings
        /// </summary>
        [XmlIgnore()]
        public string FilePath
        {
            // Marked XmlIgnore, so the path is never written into the file.
            get { return sFilePath; }
            set { sFilePath = value; }
        }
      
        /// <summary>
        ///	last chosen language in the format which was definied in IETF RFC 3066 (iso639:twoletterlanguagecode and iso3166:twoletterlanguagecodd seperated by hypen)
        /// </summary>
        [XmlElement()]
        public string LanguageId
        {
            get {return sLanguageId;}
            set { sLanguageId = value;}
        }
		/// <summary>
        /// save the language settings
		/// </summary>
		public void SaveSettings()
		{
            // Any error is swallowed, and the method gives no sign of success or failure.
            Serialize(sFilePath);
		}
        /// <summary>
        /// load language settings from file
        /// </summary>
        /// <param name="sFilePath">file path</param>
        /// <returns></returns>
		public static LanguageSettings LoadSettings(string sFilePath)
		{
            return DeSerialize(sFilePath);
		}

		// Serialize the specified properties
		protected void Serialize(string filename)
		{
			try
			{
				XmlDocument xmlDoc = new XmlDocument();

				// load the existing settings file or start a new document
				bool bloaded = false;
				if(File.Exists(filename))
				{
					XmlTextReader reader = new XmlTextReader(filename);
					reader.XmlResolver = null;
					try 
					{
						// An unreadable file is not an error here. It is replaced by a new
						// Settings document, so other sections in it are lost.
						xmlDoc.Load(reader);
						bloaded = true;
					}
					catch
					{}
					// The reader is closed before saving, so it does not hold the file that Save
					// overwrites.
					reader.Close();
				}
				if(!bloaded)
				{
					xmlDoc.LoadXml("<Settings/>");
					string dir = Path.GetDirectoryName(filename);
					if(!Directory.Exists(dir)) Directory.CreateDirectory(dir);
				}
				// Serialize this class to a string/xmldoc
				XmlElement root = (XmlElement) xmlDoc.SelectSingleNode("Settings");
				// The existing section is reused, so saving several times does not add duplicate
				// elements.
				XmlNode settings = root.SelectSingleNode("LanguageSettings");
				if(settings == null)
				{
					settings = xmlDoc.CreateElement("LanguageSettings");
					root.AppendChild(settings);
				}

				// Serialize this class to a stream using an XmlSerializer
				StringWriter stringWriter = new StringWriter();
				XmlSerializer serializer = new XmlSerializer(typeof(LanguageSettings));
				serializer.Serialize(stringWriter, this);
				stringWriter.Close();

				XmlDocument settingsXmlDoc = new XmlDocument();
				settingsXmlDoc.LoadXml(stringWriter.ToString());

				// Only the inner content of the element is copied, which leaves out the
				// serializer's namespace attributes on the root.
				string xmlString = settingsXmlDoc.SelectSingleNode("LanguageSettings").InnerXml;

				settings.InnerXml = xmlString;
                xmlDoc.Save(filename);
			}
			catch (Exception e)
			{
				string s = e.Message;
			}
		}

		/// <summary>
		/// Never returns null. When the file is missing, unreadable or has no LanguageSettings
		/// element, LanguageId is "".
		/// </summary>
		protected static LanguageSettings DeSerialize(string filename)
		{
			LanguageSettings results=null;
			XmlTextReader reader = null;
			try 
			{
				// load the XmlNode of this class from the file and deserialize it
				if(File.Exists(filename))
				{
					XmlDocument xmlDoc = new XmlDocument();
					reader = new XmlTextReader(filename);
					reader.XmlResolver = null;
					xmlDoc.Load(reader);
					reader.Close();
					XmlElement root = (XmlElement) xmlDoc.SelectSingleNode("Settings");
					XmlNode settings = root.SelectSingleNode("LanguageSettings");
					// convert the settings strings into classes using a stringReader
					if(settings != null)
					{
						string strSettings = settings.OuterXml;
						StringReader stringReader = new StringReader(strSettings);
						XmlSerializer serializer = new XmlSerializer(typeof(LanguageSettings));
						results = (LanguageSettings) serializer.Deserialize(stringReader);
						stringReader.Close();
					}
					else
						results = new LanguageSettings();
				}
				else
					results = new LanguageSettings();
			}
			catch (Exception e)
			{
				if(reader != null) reader.Close();
				string s = e.Message;
				results = new LanguageSettings();
			}
           
			// The path is restored here because it is not stored in the file.
			results.FilePath = filename;   
			return results;
		}
	}
}
