/*
 * A constant VvoIndex: IndexValue, read and written as an XML attribute, starts at 0, and GetData
 * returns it unchanged with no variable context.
 */
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using System.Xml.Serialization;

namespace ZALVAREN.EddDtmSuite.Runtime.DeviceDescription
{
	/// <summary>
	/// Zusammenfassung für VvoIndexConst.
	/// </summary>
	public class VvoIndexConst : VvoIndex
	{
		private int indexValue;

		public VvoIndexConst() : base()
		{
			this.indexValue = 0;
		}

        [XmlAttribute]
		public int IndexValue 
		{
			get {return this.indexValue;}
			set {this.indexValue = value;}
		}

		public int GetData()
		{
			return this.indexValue;
		}
	}
}
