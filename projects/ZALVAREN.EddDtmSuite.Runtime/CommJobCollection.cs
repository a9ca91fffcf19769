/*
 * A typed list of CommJob objects on CollectionBase; each call passes straight through to the
 * inner list.
 */
using System;

namespace ZALVAREN.EddDtmSuite.Runtime
{
	public class CommJobCollection : System.Collections.CollectionBase
	{
		public CommJob this[int index] 
		{ 
			get 
			{
				// Only an index at or past Count returns null; the setter has no such check.
				if (index < List.Count)
					return (CommJob)List[index]; 
				return null;
			}
			set
			{
				List[index] = value;
			}
		} 

		public int Add(CommJob value) 
		{ 
			return(List.Add(value)); 
		} 

		public int IndexOf(CommJob value) 
		{ 
			return(List.IndexOf(value)); 
		} 

		public void Insert(int index, CommJob value) 
		{ 
			List.Insert(index, value); 
		} 

		public void Remove(CommJob value) 
		{ 
			List.Remove(value); 
		} 

		public bool Contains(CommJob value) 
		{ 
			return(List.Contains(value)); 
		} 

	}
}
