/*
 * Holds one InstanceVariables set and turns it into an XML string with XmlSerializer and back;
 * DeSerialize reverses Serialize.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using ZALVAREN.EddDtmSuite.Runtime.Variables;

namespace ZALVAREN.EddDtmSuite.Runtime.DtmLibrary
{
	[Serializable]
	public class LinearizationAssiDownloadData
	{
		public InstanceVariables Variables;

		/// <summary>
		/// Variables starts as a new object so Serialize has something to write before any data is
		/// set.
		/// </summary>
		public LinearizationAssiDownloadData()
		{
			// Constructor
			this.Variables = new InstanceVariables();
		}

		public string Serialize()
		{
			XmlSerializer ser =
				new XmlSerializer(typeof(LinearizationAssiDownloadData));
			StringWriter wr = new StringWriter();
			ser.Serialize(wr, this);
			return wr.ToString();
		}

		public static LinearizationAssiDownloadData DeSerialize(string content)
		{
			XmlSerializer ser =
				new XmlSerializer(typeof(LinearizationAssiDownloadData));
			StringReader rd = new StringReader(content);
			// Malformed XML makes Deserialize throw, and this method does not catch it.
			LinearizationAssiDownloadData dormant =
				(LinearizationAssiDownloadData)ser.Deserialize(rd);
			return dormant;
		}
	}
}
