/*
 * Describes one verify group by id, name and sort order, plus a per-language display name list.
 * Both constructors start that list empty, so a caller fills it or calls
 * CreateDefaultLanguageItems.
 */
using System.Xml.Serialization;

namespace ZALVAREN.EddDtmSuite.Runtime.DeviceDescription
{
	/// <summary>
	/// Beschreibung einer Verify-Gruppe
	/// </summary>
	public class VerifyGroup
	{
		private string id;
		private string name;
		/// <summary>
		/// Sort order of the group; nothing here keeps it unique across a VerifyGroupCollection.
		/// </summary>
		private int orderNo;
		private VerifyGroupName nameOfGroup;

		public VerifyGroup()
		{
			id = string.Empty;
			name = string.Empty;
			orderNo = 0;
			nameOfGroup = new VerifyGroupName();
		}
		public VerifyGroup(string id,int orderNo)
		{
			this.id = id;
			name = string.Empty;
			this.orderNo = orderNo;
			nameOfGroup = new VerifyGroupName();
		}

		/// <summary>
		/// Id is the key VerifyGroupCollection.Add checks for duplicates.
		/// </summary>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string Id
		{
			get
			{
				return id;
			}
			set
			{
				id = value;
			}
		}

		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string Name
		{
			get
			{
				return name;
			}
			set
			{
				name = value;
			}
		}

		/// <summary>
		/// Sortierfolge der Gruppe
		/// </summary>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public int OrderNo
		{
			get
			{
				return orderNo;
			}
			set
			{
				orderNo = value;
			}
		}

		/// <summary>
		/// Mehrsprachlicher Name der Gruppe
		/// </summary>
		public VerifyGroupName VerifyGroupName
		{
			get
			{
				return nameOfGroup;
			}
			set
			{
				nameOfGroup = value;
			}
		}
	}
}
