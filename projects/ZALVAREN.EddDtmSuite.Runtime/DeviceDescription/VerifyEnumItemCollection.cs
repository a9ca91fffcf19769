/*
 * Typed list of VerifyEnumItem on CollectionBase with linear lookups that return the first match
 * or null. Add keys uniqueness on Name, not on Id or Index, and Insert and the indexer setter
 * bypass that check.
 */
using System;
using System.Collections;

namespace ZALVAREN.EddDtmSuite.Runtime.DeviceDescription
{
	/// <summary>
	/// Liste aller VerifyEnumItems eines Enums
	/// </summary>
	/// 
	public class VerifyEnumItemCollection:CollectionBase
	{
		public VerifyEnumItem this[ int index ]  
		{
			get  
			{
				return( (VerifyEnumItem) List[index] );
			}
			set  
			{
				List[index] = value;
			}
		}
  
		public int Add( VerifyEnumItem value )  
		{
			// A duplicate Name is not stored; Debug.Assert fires in debug builds only and 0 is
			// returned.
			if (GetItemByName(value.Name)==null)
				return( List.Add( value ) );
			else
			{
				System.Diagnostics.Debug.Assert( false, "Item already in Collection", "Class:" + this.GetType().Name + " Item:" + value.Name );
				return( 0 );  
			}
		}

		public int IndexOf( VerifyEnumItem value )  
		{
			return( List.IndexOf( value ) );
		}

		public void Insert( int index, VerifyEnumItem value )  
		{
			List.Insert( index, value );
		}

		public void Remove( VerifyEnumItem value )  
		{
			List.Remove( value );
		}

		public bool Contains( VerifyEnumItem value )  
		{
			return( List.Contains( value ) );
		}
		/// <summary>
		/// Matches the item's Index property, not its position in the list, so after Insert or
		/// Remove the two can differ.
		/// </summary>
		public VerifyEnumItem GetItemByIndex(int index)
		{
			for (int iIndex=0;iIndex<List.Count;iIndex++)
				if (this[iIndex].Index == index)
					return this[iIndex];
			return null;

		}
		public VerifyEnumItem GetItemById(string id)
		{
			for (int iIndex=0;iIndex<List.Count;iIndex++)
				if (this[iIndex].Id == id)
					return this[iIndex];
			return null;
		}
		public VerifyEnumItem GetItemByName(string name)
		{
			for (int iIndex=0;iIndex<List.Count;iIndex++)
				if (this[iIndex].Name == name)
					return this[iIndex];
			return null;
		}
	}
}
