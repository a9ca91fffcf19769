/*
 * Holds the settings of a download request as XML attributes and turns them into an XML string and
 * back with XmlSerializer. Serialize writes the current field values, and DeSerialize rebuilds an
 * instance through an XmlReader.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
    [Serializable]
	public class DownloadRequestInfo
	{
		[XmlAttribute]
		public string InstanceDataXml;

		[XmlAttribute]
		public bool DownloadAll;

		[XmlAttribute]
		public string PageParameterList;

        [XmlAttribute]
        public bool SynchronizedMode;

		public DownloadRequestInfo()
		{
			InstanceDataXml = "";
			PageParameterList = "";
			DownloadAll = false;
            // SynchronizedMode is the only field that defaults to true; the rest start empty or
            // false.
            SynchronizedMode = true;
		}

		public string Serialize()
		{
			XmlSerializer serializer = new XmlSerializer(typeof(DownloadRequestInfo));
			StringWriter sw = new StringWriter();
			serializer.Serialize(sw, this);
			return sw.ToString();
		}

		public static DownloadRequestInfo DeSerialize(string content)
		{
			XmlSerializer serializer = new XmlSerializer(typeof(DownloadRequestInfo));
			StringReader sr = new StringReader(content);
			XmlReaderSettings settings = new XmlReaderSettings();
			// A DTD in the content makes reading throw instead of being processed, and the null
			// resolver keeps external references from being loaded.
			settings.DtdProcessing = DtdProcessing.Prohibit;
			settings.XmlResolver = null;
			using (XmlReader reader = XmlReader.Create(sr, settings))
			{
				return (DownloadRequestInfo)serializer.Deserialize(reader);
			}
		}
	}
}
