/*
 * Keeps EventListParameterLabel objects in a typed CollectionBase list, with lookup by the derived
 * Name and a filter by VVO2 index. Add keeps duplicates, and lookups scan in insertion order and
 * return the first exact match.
 */
using System;
using System.Xml.Serialization;
using System.Collections;


namespace ZALVAREN.EddDtmSuite.Runtime.DeviceDescription
{
	/// <summary>
	/// Summary description for EventListParameterLabelCollection.
	/// </summary>
	public class EventListParameterLabelCollection : CollectionBase
	{
		public EventListParameterLabel this[int index]
		{
			get                                      
			{
				return (EventListParameterLabel) List[index];
			}
			set                                      
			{
				List[index] = value;
			}
		}  

		public EventListParameterLabel this[string name] // Name property
		{
			get
			{
				return GetItemByName(name);
			}
			set
			{
				// The setter replaces the first label whose composite Name equals the key, or
				// appends. Name comes from the label's own VVO3 fields and bus type, so the stored
				// label's Name need not equal the key.
				for(int i = 0; i < List.Count; i++)
				{
					if(((EventListParameterLabel)List[i]).Name == name)
					{
						List[i] = value;
						return;
					}
				}
				List.Add(value);
			}
		}

		public int Add(EventListParameterLabel value)
		{ return List.Add(value); }

		public int IndexOf(EventListParameterLabel value)
		{ return List.IndexOf(value); }

		public void Insert(int index, EventListParameterLabel value)
		{ List.Insert(index, value); }

		public void Remove(EventListParameterLabel value)
		{ List.Remove(value); }
                        
		public bool Contains(EventListParameterLabel value)  
		{ return List.Contains(value); }	// Only returns true if the value in the item exists exactly as written.

		public EventListParameterLabel GetItemByName(string name)
		{
			for(int i = 0; i < List.Count; i++)
			{
				if(((EventListParameterLabel)List[i]).Name == name)
					return ((EventListParameterLabel)List[i]);
			}
			return (null);
		}

		/// <summary>
		/// Returns a new collection holding the same label objects whose Vvo2Index equals the
		/// argument exactly; an index with no labels gives an empty collection, not null.
		/// </summary>
		public EventListParameterLabelCollection GetAFilteredVVO2Collection(string vvo2Index)
		{
			EventListParameterLabelCollection newCollection = new EventListParameterLabelCollection();
			for(int i = 0; i < List.Count; i++)
			{
				if(((EventListParameterLabel)List[i]).Vvo2Index == vvo2Index)
					newCollection.Add((EventListParameterLabel)List[i]);
			}
			return (newCollection);
		}
	}
}
