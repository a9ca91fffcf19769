/*
 * Describes one named version dependency for XML: a from/to version pair and device types, all
 * kept as attribute strings.
 */
using System.Xml.Serialization;

namespace ZALVAREN.EddDtmSuite.Runtime.DeviceDescription
{
	/// <summary>
	/// Summary description for Dependency.
	/// </summary>
	public class Dependency
	{
		private string name;
		private string deviceTypes;
		private string  fromVersion;
		private string  toVersion;

		[XmlAttribute()]
		public string Name 
		{
			get {return name;}
			set {name = value;}
		}
		[XmlAttribute]
		public  string  FromVersion 
		{
			get {return fromVersion;}
			set {fromVersion = value;}
		}

		[XmlAttribute]
		public  string  ToVersion 
		{
			get {return toVersion;}
			set {toVersion = value;}
		}

		[XmlAttribute]
		public string DeviceTypes
		{
			get { return deviceTypes; }
			set { deviceTypes = value; }
		}

		public Dependency()
		{
			// New instances, and XML that omits these attributes, get the wildcard "*", because
			// the serializer only sets attributes it finds.
			fromVersion = "*";
			toVersion = "*";
			deviceTypes = "*";
		}
	}
}
