/*
 * Typed list of VerifyGroup on CollectionBase, kept unique by Id through Add, with linear lookups
 * by Id or Name and array helpers for names and ids.
 */
using System;
using System.Collections;

namespace ZALVAREN.EddDtmSuite.Runtime.DeviceDescription
{
	/// <summary>
	/// Liste der Verify-Gruppen
	/// </summary>
	public class VerifyGroupCollection:CollectionBase
	{
		public VerifyGroup this[ int index ]  
		{
			get  
			{
				return( (VerifyGroup) List[index] );
			}
			set  
			{
				List[index] = value;
			}
		}
  
		/// <summary>
		/// A group whose Id is already present is not stored; Debug.Assert fires in debug builds
		/// only and 0 is returned. Duplicate names are still accepted.
		/// </summary>
		public int Add( VerifyGroup value )  
		{
			if (GetItemById(value.Id)==null)
				return( List.Add( value ) );
			else
			{
				System.Diagnostics.Debug.Assert( false, "Item already in Collection", "Class:" + this.GetType().Name + " Item:" + value.Id );
				return( 0 );  
			}
		}

		public int IndexOf( VerifyGroup value )  
		{
			return( List.IndexOf( value ) );
		}

		public void Insert( int index, VerifyGroup value )  
		{
			List.Insert( index, value );
		}

		public void Remove( VerifyGroup value )  
		{
			List.Remove( value );
		}

		public bool Contains( VerifyGroup value )  
		{
			return( List.Contains( value ) );
		}
		public VerifyGroup GetItemById(string id)
		{
			for (int iIndex=0;iIndex<List.Count;iIndex++)
				if (this[iIndex].Id == id)
					return this[iIndex];
			return null;
		}
		public VerifyGroup GetItemByName(string name)
		{
			for (int iIndex=0;iIndex<List.Count;iIndex++)
				if (this[iIndex].Name == name)
					return this[iIndex];
			return null;
		}

		/// <summary>
		/// Arrays follow list order, not OrderNo, so a caller that needs the group sort order must
		/// sort by OrderNo itself. Index i of GetGroupNames and GetGroupIDs refers to the same
		/// group.
		/// </summary>
		public string[] GetGroupNames()
		{
			string[] names = new string[this.List.Count];
			for (int i =0;i< this.List.Count;i++)
			{
				names[i] = this[i].Name;
			}
			return names;
		}
		public string[] GetGroupIDs()
		{
			string[] names = new string[this.List.Count];
			for (int i =0;i< this.List.Count;i++)
			{
				names[i] = this[i].Id;
			}
			return names;
		}
	}
}
