/*
 * Holds the device description instances of a project as a list of name, group and index triples.
 * Vvo3Instances wraps the list in a public Items field; its XmlArrayItem attribute makes
 * XmlSerializer write each entry as a Vvo3Instance element. Vvo3InstanceCollection gives access by
 * position or by name, appends without a duplicate check, and compares two lists entry by entry.
 */
using System;
using System.Collections;
using System.Xml.Serialization;


namespace ZALVAREN.EddDtmSuite.Runtime.DeviceDescription
{
	/// <summary>
	/// Beschreibung der DD-Instanzen eines VVO3 PV4-Projekts
	/// </summary>
	public class Vvo3Instances
	{
		public Vvo3Instances()
		{
			Items = new Vvo3InstanceCollection();
		}
		[XmlArrayItem(typeof(Vvo3Instance))]
		public Vvo3InstanceCollection Items;
	}

	#region Instances

	/// <summary>
	/// Beschreibung einer Instanz einer DeviceDescription
	/// </summary>
	public class Vvo3Instance
	{
		private string name;
		private string group;
		/// <summary>
		/// Not set by the constructor, so a new instance has index 0 from the field default.
		/// </summary>
		private int index;
		
		public Vvo3Instance()
		{
			name = string.Empty;
			group = string.Empty;
			
		}

		/// <summary>
		/// Instanzname, für die benbötigten Transaktionen
		/// </summary>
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
		/// Gruppe der Instanz
		/// </summary>
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string Group
		{
			get
			{
				return group;
			}
			set
			{
				group = value;
			}
		}
		/// <summary>
		/// Anzuwendender Index der Instanz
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
	}
	/// <summary>
	/// Liste der Instanzen einer DeviceDescription
	/// </summary>
	public class Vvo3InstanceCollection:CollectionBase
	{
		public Vvo3Instance this[ int index ]  
		{
			get  
			{
				return( (Vvo3Instance) List[index] );
			}
			set  
			{
				List[index] = value;
			}
		}
		/// <summary>
		/// Getting returns the first entry with that name, or null. Setting replaces the first
		/// entry named like the key, or else appends. The stored value's own Name is not checked
		/// against the key: this["A"] = b, where b.Name is "B", puts b in A's slot.
		/// </summary>
		public Vvo3Instance this[ string  name]  
		{
			get  
			{
				return( GetItemByName(name) );
			}
			set  
			{
				bool found = false;
				for (int i = 0;i < this.List.Count;i++)
				{
					if (((Vvo3Instance)List[i]).Name == name)
					{
						List[i] = value;
						found = true;
						//Exit the loop!
						break;
					}
				}
				if (found == false)
					List.Add( value );
			}
		}
  
		/// <summary>
		/// Unlike the other collections here, there is no duplicate check, so two entries may share
		/// a name and name lookups then return only the first.
		/// </summary>
		public int Add( Vvo3Instance value )  
		{
			return( List.Add(value) );
	
		}

		public int IndexOf( Vvo3Instance value )  
		{
			return( List.IndexOf( value ) );
		}

		public void Insert( int index, Vvo3Instance value )  
		{
			List.Insert( index, value );
		}

		public void Remove( Vvo3Instance value )  
		{
			List.Remove( value );
		}

		public bool Contains( Vvo3Instance value )  
		{
			return( List.Contains( value ) );
		}

		public Vvo3Instance GetItemByName(string name)
		{
			for (int iIndex=0;iIndex<List.Count;iIndex++)
				if (this[iIndex].Name == name)
					return this[iIndex];
			return null;
		}
		/// <summary>
		/// Positional comparison: the counts must be equal, and Name, Group and Index must be equal
		/// at each position. The same entries in a different order give false.
		/// </summary>
		public bool CompareTo(Vvo3InstanceCollection obj )
		{
			if (this.Count != obj.Count)return false;
			for (int i =0;i < this.Count;i++)
			{
				if (this[i].Name != obj[i].Name)return false;
				if (this[i].Group != obj[i].Group)return false;
				if (this[i].Index != obj[i].Index)return false;
			}
			return true;
		}



	}
#endregion
}
