using System.Diagnostics;
using ZALVAREN.EddDtmSuite.Runtime.DeviceDescription;
using ZALVAREN.EddDtmSuite.Runtime.Variables;
using ZALVAREN.EddDtmSuite.Runtime.DtmLibrary;
using System.Xml.Serialization;

namespace ZALVAREN.EddDtmSuite.Runtime.DeviceDescription
{
	/// <summary>
	/// Zusammenfassung für VvoIndexEnum.
	/// </summary>
	public class VvoIndexEnum : VvoIndex
	{

		/// <summary>
		/// Which Value should be returnt: {blockNo|itemNo|itemNo+1}
		/// </summary>
		public enum IndexEnumType
		{
			blockNo=0,
			itemNo=1,
			itemNoPlus1=2
		}


		private IndexEnumType indexType;
		private int offset;

		public VvoIndexEnum() : base()
		{
			// Defaults are itemNo with offset 0.
			this.indexType = IndexEnumType.itemNo;
			this.offset = 0;
		}

        [XmlAttribute]
		public IndexEnumType IndexType 
		{
			get {return this.indexType;}
			set {this.indexType = value;}
		}

        [XmlAttribute]
		public int Offset 
		{
			get {return this.offset;}
			set {this.offset = value;}
		}

		public IndexEnumType GetData()
		{
			// Writes a debug message and returns blockNo; the overload taking an InstanceVariable
			// must be used for a real value.
			Debug.WriteLine("Argument InstanceVariable required", "Error");
			return IndexEnumType.blockNo;
		}

		public int GetData(InstanceVariable var)
		{
			// The block number is also the item number (DtmMethodsBase.ItemNoFromBlockNo);
			// itemNoPlus1 adds one, and Offset is added for every IndexType. A null var throws.
			return var.BlockNo + (indexType == IndexEnumType.itemNoPlus1 ? 1 : 0) + offset;
		}
	}
}
