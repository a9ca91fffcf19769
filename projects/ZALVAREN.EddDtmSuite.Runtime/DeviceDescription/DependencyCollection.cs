/*
 * Keeps Dependency objects in a typed CollectionBase list and looks them up by exact,
 * case-sensitive Name through a linear scan; Add refuses a second dependency whose name is already
 * present.
 */
using System;
using System.Xml.Serialization;
using System.Collections;
using System.Diagnostics ;


namespace ZALVAREN.EddDtmSuite.Runtime.DeviceDescription
{
	/// <summary>
	/// Summary description for DependencyCollection.
	/// </summary>
	public class DependencyCollection : CollectionBase
	{
		public Dependency this[int index]
		{
			get                                      
			{
				return (Dependency) List[index];
			}
			set                                      
			{
				List[index] = value;
			}
		}  

		public int Add(Dependency value)
		{
			// On a duplicate nothing is added, the assert fires only in debug builds, and 0 is
			// returned, which is the same value as the index of a first item.
			if(this.GetItemByName(value.Name) == null)
				return List.Add(value);
			else
			{
				Debug.Assert (false, "Item already in Collection", "Class:" + GetType().Name + " Item:" + value.Name);
				return(0);
			}
		}

		public int IndexOf(Dependency value)
		{
			return List.IndexOf(value);
		}

		public void Insert(int index, Dependency value)
		{
			List.Insert(index, value);
		}

		public void Remove(Dependency value)
		{
			List.Remove(value);
		}
                        
		public bool Contains(Dependency value)  
		{
			// Only returns true if the value in the item exists exactly as written.
			return List.Contains(value);
		}


		public Dependency this[string name] // Name property
		{
			get
			{
				return GetItemByName(name);
			}
			set
			{
				// The setter replaces the first dependency with this name or appends, without the
				// duplicate check that Add makes.
				for(int i = 0; i < List.Count; i++)
				{
					if(((Dependency)List[i]).Name == name)
					{
						List[i] = value;
						return;
					}
				}
				List.Add(value);
			}
		}

		public Dependency GetItemByName(string name)
		{
			for(int i = 0; i < List.Count; i++)
			{
				if(((Dependency)List[i]).Name == name)
					return ((Dependency)List[i]);
			}
			return (null);
		}


	}
}
