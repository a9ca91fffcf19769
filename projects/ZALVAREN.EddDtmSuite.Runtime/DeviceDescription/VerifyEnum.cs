/*
 * Describes one verify enumeration by name, id and id number, and owns the list of its items. The
 * four constructors differ only in which of the three strings they take and leave the rest empty.
 * Each constructor starts with a new empty item list, so Items is non-null until a caller replaces
 * it.
 */
using System.Xml.Serialization;

namespace ZALVAREN.EddDtmSuite.Runtime.DeviceDescription
{
	/// <summary>
	/// Beschreibung eines Verify-Enums
	/// </summary>
	/// 

	public class VerifyEnum
	{
		private string name;
		private string id;
		private string idNo;
		private VerifyEnumItemCollection items;
		public VerifyEnum()
		{
			id = string.Empty;
			idNo = string.Empty;
			name = string.Empty;
			items = new VerifyEnumItemCollection();
		}
		public VerifyEnum(string id)
		{
			this.id = id;
			idNo = string.Empty;
			name = string.Empty;
			items = new VerifyEnumItemCollection();
		}
		public VerifyEnum(string id,string name)
		{
			this.id = id;
			idNo = string.Empty;
			this.name = name;
			items = new VerifyEnumItemCollection();
		}
		public VerifyEnum(string id,string name,string idNo)
		{
			this.id = id;
			this.idNo = idNo;
			this.name = name;
			items = new VerifyEnumItemCollection();
		}

		/// <summary>
		/// Name is the key VerifyEnumCollection.Add checks for duplicates, so renaming an entry
		/// after it was added can leave two equal names in that collection.
		/// </summary>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		/// <summary>
		/// Name des Verify-Enums
		/// </summary>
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
		/// Id des Verify-Enums (entspricht CODE_ITEM in der Smartline-EDD)
		/// </summary>
		/// 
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
		/// <summary>
		/// IdNo des Verify-Enums (entspricht CODE_ITEM in der Smartline-EDD)
		/// </summary>
		/// 
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string IdNo
		{
			get
			{
				return idNo;
			}
			set
			{
				idNo = value;
			}
		}

		public VerifyEnumItemCollection Items
		{
			get
			{
				return items;
			}
			set
			{
				items = value;
			}
		}
			
	}
}
