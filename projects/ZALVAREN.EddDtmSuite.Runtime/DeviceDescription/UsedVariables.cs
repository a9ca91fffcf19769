using System;
using System.Xml.Serialization;
using System.Collections;

namespace ZALVAREN.EddDtmSuite.Runtime.DeviceDescription
{
	/// <summary>
	/// Used variable
	/// </summary>
	public class UsedVariable
	{
		private string name;
		private enCreationType creationType;

		public UsedVariable()
		{
			this.name = string.Empty;
			// Variables created with the parameterless constructor or read from XML without the
			// attribute count as manual.
			this.creationType = enCreationType.manual;
		}

		public UsedVariable(string parameterName, enCreationType creationType)
		{
			this.name = parameterName;
			this.creationType = creationType;
		}

		/// <summary>
		/// Name of the variable
		/// </summary>
		[XmlAttribute]
		public string Name { get {return name;} set {name = value;} }

		/// <summary>
		/// The creation type of this parameter
		/// </summary>
		[XmlAttribute]
		public enCreationType CreationType { get {return this.creationType;} set {this.creationType = value;}}

		public enum enCreationType
		{
			manual,
			automatic
		}
	}

	/// <summary>
	/// Collection of used variables
	/// </summary>
	public class UsedVariableCollection : System.Collections.CollectionBase
	{
		/// <summary>
		/// Item by index
		/// </summary>
		public UsedVariable this[int index] 
		{
			get
			{
				return (UsedVariable)List[index];
			}set
			 {
				 List[index] = value;
			 }
			
		}
        /// <summary>
        /// Item by name
        /// </summary>
		public UsedVariable this[string name] 
		{
			get
			{
				return GetItemByName(name);
			}set
			 {
                 // The setter replaces the first variable with that name, or appends when none
                 // matches. The name of the value being assigned is not checked against the key.
                 for (int i = 0; i < List.Count; i++)
                 {
                     if (((UsedVariable)base.List[i]).Name == name)
                     {
                         List[i] = value;
                         return;
                     }
                 }
                 base.List.Add(value);
			 }
			
		}

		/// <summary>
		/// Adds an item
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public int Add (UsedVariable value)
		{
			return (List.Add(value));
		}
		/// <summary>
		/// Index of a given item
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public int IndexOf(UsedVariable value)
		{
			return (List.IndexOf(value));
		}
		/// <summary>
		/// Insrty an item at a given position
		/// </summary>
		public void Insert(int index, UsedVariable value)
		{
			List.Insert(index, value);
		}
		/// <summary>
		/// Remove an item
		/// </summary>
		public void Remove(UsedVariable value) 
		{
			List.Remove(value);
		}
		/// <summary>
		/// Contains a given item
		/// </summary>
		public bool Contains(UsedVariable value) 
		{
			return List.Contains(value);
		}
		/// <summary>
		/// Get item by name
		/// </summary>
		public UsedVariable GetItemByName(string name) 
		{
			for(int i=0;i<List.Count;i++)
				if (((UsedVariable)List[i]).Name == name)
					return (UsedVariable)List[i];
			return null;
		}

		/// <summary>
		/// Get all used variables, which have been created manually.
		/// </summary>
		/// <returns></returns>
		public UsedVariableCollection GetItemsCreatedManually()
		{
			UsedVariableCollection ret = new UsedVariableCollection();
			for( int i=0; i < this.Count; i++ )
			{
				// Comparing enum text is the same as comparing the values.
				if( this[i].CreationType.ToString() == UsedVariable.enCreationType.manual.ToString() )
				{
					ret.Add((UsedVariable)List[i]);
				}
			}
			return ret;
		}

		/// <summary>
		/// Get all used variables, which have been created automatically.
		/// </summary>
		/// <returns></returns>
		public UsedVariableCollection GetItemsCreatedAutomatically()
		{
			UsedVariableCollection ret = new UsedVariableCollection();
			for( int i=0; i < this.Count; i++ )
			{
				if( this[i].CreationType.ToString() == UsedVariable.enCreationType.automatic.ToString() )
				{
					ret.Add((UsedVariable)List[i]);
				}
			}
			return ret;
		}

		/// <summary>
		/// Order-sensitive: the same variables in a different order compare unequal. obj must not
		/// be null.
		/// </summary>
		public bool CompareTo(UsedVariableCollection obj)
		{
			if(this.Count != obj.Count) return false;
			for (int i=0;i<this.Count;i++)
			{
				if(this[i].Name != obj[i].Name) return false;
				if(this[i].CreationType.ToString() != obj[i].CreationType.ToString()) return false;
			}
			return true;
		}
		
	}
}
