/*
 * Extends a transaction with a HART command number and compares two HART transactions by name,
 * protocol, usage flags, command number, content and properties.
 */
using System.Xml.Serialization;

namespace ZALVAREN.EddDtmSuite.Runtime.DeviceDescription
{
	/// <summary>
	/// Summary description for HartTransaction.
	/// </summary>
	public class HartTransaction: Transaction
	{
		#region private
		private int commandNumber;
		#endregion
		#region public
		[XmlAttribute] public int CommandNumber { get{return commandNumber;} set{commandNumber = value;}}
		#endregion


		public HartTransaction()
		{
			commandNumber = 0;
		}

		#region methods
		/// <summary>
		/// IsCommand, FFrecordName and Note are not compared here, unlike in the base CompareTo.
		/// </summary>
		public bool CompareTo(HartTransaction obj)
		{
			if(this.Name!=obj.Name) return false;
			if(this.Protocol!=obj.Protocol) return false;
			if(this.UsedByDtm!=obj.UsedByDtm) return false;
			if(this.UsedByEdd!=obj.UsedByEdd) return false;
			if (this.CommandNumber!=obj.CommandNumber) return false;
			
			if (!this.CompareContensAndProperties(obj)) return false;

			return true;

		}

			#endregion
	}
}
