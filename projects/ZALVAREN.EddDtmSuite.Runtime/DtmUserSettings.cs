/*
 * Stores the DtmForm splitter positions as a DtmUserSettings element inside an XML file whose root
 * is Settings. LoadSettings reads that element and falls back to constructor defaults when the
 * file or element is missing or any exception occurs. It also records the path it was given, so a
 * later SaveSettings writes back to the same file. Saving keeps the rest of the existing document
 * and replaces only the children of the DtmUserSettings element.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace ZALVAREN.EddDtmSuite.Runtime {
    [Serializable()]
	public class DtmUserSettings 
	{
		// defaults
        int iSplitterPositionPercent;
		int iSplitterPositionBottomPx;
		int iSplitterPositionPageBottomPx;
		string sFilePath;

		public DtmUserSettings()
		{
				// These defaults apply when nothing is loaded. XmlSerializer also builds through
				// this constructor, so elements absent from the file keep these values.
				this.iSplitterPositionPercent = 50;
				this.iSplitterPositionBottomPx = 0;
				this.iSplitterPositionPageBottomPx = 0;
				this.sFilePath = "";
		}

		/// <summary>
		///	Current SplitterPostion of the DtmForm
		/// </summary>
		[XmlElement()]
		public int SplitterPositionPercent
		{
			get { return iSplitterPositionPercent; }
			set { iSplitterPositionPercent = value; }
		}
		/// <summary>
		///	Current SplitterPostion of the DtmForm
		/// </summary>
		[XmlElement()]
		public int SplitterPositionBottomPx
		{
			get { return iSplitterPositionBottomPx; }
			set { iSplitterPositionBottomPx = value; }
		}
		/// <summary>
		///	Current SplitterPostion of the DtmForm
		/// </summary>
		[XmlElement()]
		public int SplitterPositionPageBottomPx
		{
			get { return iSplitterPositionPageBottomPx; }
			set { iSplitterPositionPageBottomPx = value; }
		}

		/// <summary>
		///	File Path to the user Startoption file
		/// </summary>
		[XmlElement()]
		public string FilePath
		{
			get { return sFilePath; }
			set { sFilePath = value; }
		}

		/// <summary>
		/// Writes to the path stored by LoadSettings, so the instance should come from LoadSettings
		/// or have FilePath set first.
		/// </summary>
		public void SaveSettings()
		{
			Serialize(sFilePath);
		}
		public static DtmUserSettings LoadSettings(string sFilePath)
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
				if(File.Exists(filename))
				{
					XmlTextReader reader = new XmlTextReader(filename);
					// No resolver, so external resources referenced by the file are not fetched
					// while loading.
					reader.XmlResolver = null;
					xmlDoc.Load(reader);
					reader.Close();
				}
				else
				{
					xmlDoc.LoadXml("<Settings/>");
					string dir = Path.GetDirectoryName(filename);
					if(!Directory.Exists(dir)) Directory.CreateDirectory(dir);
				}

				// Serialize this class to a string/xmldoc
				XmlElement root = (XmlElement) xmlDoc.SelectSingleNode("Settings");
				XmlNode settings = root.SelectSingleNode("DtmUserSettings");
				if(settings == null)
				{
					settings = xmlDoc.CreateElement("DtmUserSettings");
					root.AppendChild(settings);
				}
				StringWriter stringWriter = new StringWriter();
				
				XmlSerializer serializer = new XmlSerializer(typeof(DtmUserSettings));
				serializer.Serialize(stringWriter, this);
				stringWriter.Close();
				XmlDocument settingsXmlDoc = new XmlDocument();
				settingsXmlDoc.LoadXml(stringWriter.ToString());
				XmlNode n = settingsXmlDoc.SelectSingleNode("DtmUserSettings");
				if(n != null)
				{
					XmlNode nf = n.SelectSingleNode("FilePath");			// filing path does not need to bes serilaized
					if(nf != null) n.RemoveChild(nf);
				}

				// Only the inner XML is copied, so the file's existing DtmUserSettings element
				// stays in place and sibling elements under Settings are untouched.
				string xmlString = settingsXmlDoc.SelectSingleNode("DtmUserSettings").InnerXml;
				settings.InnerXml = xmlString;
				xmlDoc.Save(filename);
			}
			catch (Exception e)
			{
				// The message is discarded, so callers get no signal that saving failed.
				string s = e.Message;
			}
		}

		protected static DtmUserSettings DeSerialize(string filename)
		{
			DtmUserSettings results =null;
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
					XmlNode settings = root.SelectSingleNode("DtmUserSettings");
					if(settings != null)
					{
						// OuterXml keeps the DtmUserSettings root element, which XmlSerializer
						// expects for this type.
						string strSettings = settings.OuterXml;
						StringReader stringReader = new StringReader(strSettings);
						XmlSerializer serializer = new XmlSerializer(typeof(DtmUserSettings));
						results = (DtmUserSettings) serializer.Deserialize(stringReader);
						stringReader.Close();
					}
					else
						results = new DtmUserSettings();
				}
				else
					results = new DtmUserSettings();
			}
			catch (Exception e)
			{
				// Closes the reader when Load throws before the Close call above.
				if(reader != null) reader.Close();
				string s = e.Message;
				results = new DtmUserSettings();
			}

			// Set after deserializing, so it overrides any FilePath element found in the file and
			// points SaveSettings back to the file that was read, even for default instances.
			results.FilePath = filename;
			return results;
		}

	}
}
