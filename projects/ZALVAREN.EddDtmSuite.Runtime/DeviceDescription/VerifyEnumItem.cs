using System;
using System.Xml.Serialization;

namespace ZALVAREN.EddDtmSuite.Runtime.DeviceDescription
{
	/// <summary>
	/// Beschreibung eines einzelnen Verify-Enum-Elements
	/// </summary>
	/// 
	public class VerifyEnumItem
	{
		/// <summary>
		/// The optional name field is left null here, unlike Id; a null name still serves as a key
		/// in VerifyEnumItemCollection.Add.
		/// </summary>
		public VerifyEnumItem()
		{
			index = 0;
			id = string.Empty;
			verifyEnumName = new VerifyEnumerationName();
		}
		public VerifyEnumItem(int index)
		{
			// Index is stored as given; nothing here checks that the indices run from 0 to n-1.
			this.index = index;
			id = string.Empty;
			verifyEnumName = new VerifyEnumerationName();
		}
		private int index;
		private string id;
		private string name;
		private VerifyEnumerationName verifyEnumName;

		/// <summary>
		/// Index von 0 bis n-1 (0,1,2,...)
		/// </summary>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public int Index
		{
			get
			{
				return index;
			}
			set
			{
				index = value;
			}
		}
		/// <summary>
		/// Eindeutige ID (Namen) des Enums (entspricht dem ID in CONSTANT_STRING)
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
		/// Name des Enum-Items (Eintrag in Liste)
		/// </summary>
		/// 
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

		public VerifyEnumerationName VerifyEnumName
		{
			get
			{
				return verifyEnumName;
			}
			set
			{
				verifyEnumName = value;
			}
		}
	}
}
