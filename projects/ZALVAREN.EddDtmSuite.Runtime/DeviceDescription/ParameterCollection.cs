/*
 * Keeps Parameter objects in a typed CollectionBase list with a name lookup that ignores case, and
 * an Add that refuses a second parameter with the same name.
 */
using System;
using System.Xml.Serialization;
using System.Collections;
using System.Diagnostics ;


namespace ZALVAREN.EddDtmSuite.Runtime.DeviceDescription
{
	/// <summary>
	/// Summary description for ParameterCollection.
	/// </summary>
	public class ParameterCollection : CollectionBase
	{
		public Parameter this[int index]
		{
			get                                      
			{
				return (Parameter) List[index];
			}
			set                                      
			{
				List[index] = value;
			}
		}  

		public int Add(Parameter value)
		{
			// A duplicate in any casing is not added, the assert fires only in debug builds, and 0
			// is returned, which is the same value as the index of a first item.
			if(this.GetItemByName(value.Name) == null)
				return List.Add(value);
			else
			{
				Debug.Assert (false, "Item already in Collection", "Class:" + GetType().Name + " Item:" + value.Name);
				return(0);
			}
		}

		public int IndexOf(Parameter value)
		{
			return List.IndexOf(value);
		}

		public void Insert(int index, Parameter value)
		{
			List.Insert(index, value);
		}

		public void Remove(Parameter value)
		{
			List.Remove(value);
		}
                        
		public bool Contains(Parameter value)  
		{
			// Only returns true if the value in the item exists exactly as written.
			return List.Contains(value);
		}


		public Parameter this[string name] // Name property
		{
			get
			{
				return GetItemByName(name);
			}
			set
			{
				// The setter matches names exactly, not ignoring case as GetItemByName does, and
				// appends without Add's duplicate check.
				for(int i = 0; i < List.Count; i++)
				{
					if(((Parameter)List[i]).Name == name)
					{
						List[i] = value;
						return;
					}
				}
				List.Add(value);
			}
		}

		public Parameter GetItemByName(string name)
		{
			for(int i = 0; i < List.Count; i++)
			{
				// Both sides are upper-cased in the current culture, so "flow" finds "FLOW".
				if(((Parameter)List[i]).Name.ToUpper() == name.ToUpper())
					return ((Parameter)List[i]);
			}
			return (null);
		}
	}

}
