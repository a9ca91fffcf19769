/*
 * Typed list of VerifyEnum built on CollectionBase, with linear lookups by Id or Name and helpers
 * that copy one property of every entry into an array in list order. Add refuses an entry whose
 * Name already exists, but Insert and the indexer setter store without that check.
 */
using System;
using System.Collections;

namespace ZALVAREN.EddDtmSuite.Runtime.DeviceDescription
{
	/// <summary>
	/// Liste der Verify-Enums
	/// </summary>
	/// 
	public class VerifyEnumCollection:CollectionBase
	{
		public VerifyEnum this[ int index ]  
		{
			get  
			{
				return( (VerifyEnum) List[index] );
			}
			set  
			{
				List[index] = value;
			}
		}
  
		/// <summary>
		/// On a duplicate Name nothing is stored, Debug.Assert reports it in debug builds only, and
		/// 0 is returned, the same value a first successful add returns.
		/// </summary>
		public int Add( VerifyEnum value )  
		{
			if (GetItemByName(value.Name)==null)
				return( List.Add( value ) );
			else
			{
				System.Diagnostics.Debug.Assert( false, "Item already in Collection", "Class:" + this.GetType().Name + " Item:" + value.Name );
				return( 0 );  
			}
		}

		public int IndexOf( VerifyEnum value )  
		{
			return( List.IndexOf( value ) );
		}

		public void Insert( int index, VerifyEnum value )  
		{
			List.Insert( index, value );
		}

		public void Remove( VerifyEnum value )  
		{
			List.Remove( value );
		}

		public bool Contains( VerifyEnum value )  
		{
			return( List.Contains( value ) );
		}
		public VerifyEnum GetItemById(string id)
		{
			for (int iIndex=0;iIndex<List.Count;iIndex++)
				if (this[iIndex].Id == id)
					return this[iIndex];
			return null;

		}
		public VerifyEnum GetItemByName(string name)
		{
			for (int iIndex=0;iIndex<List.Count;iIndex++)
				if (this[iIndex].Name == name)
					return this[iIndex];
			return null;
		}

		/// <summary>
		/// The three arrays line up by position, so GetEnumIDs()[i], GetEnumIDNos()[i] and
		/// GetEnumNames()[i] describe the same entry; an empty list gives empty arrays.
		/// </summary>
		public string[] GetEnumIDs()
		{
			string[] names = new string[this.List.Count];
			for (int i =0;i< this.List.Count;i++)
			{
				names[i] = this[i].Id;
			}
			return names;
		}
		public string[] GetEnumIDNos()
		{
			string[] names = new string[this.List.Count];
			for (int i =0;i< this.List.Count;i++)
			{
				names[i] = this[i].IdNo;
			}
			return names;
		}
		public string[] GetEnumNames()
		{
			string[] names = new string[this.List.Count];
			for (int i =0;i< this.List.Count;i++)
			{
				names[i] = this[i].Name;
			}
			return names;
	
		}
	}
}
