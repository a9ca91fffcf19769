/*
 * Typed list of VerifyParameter on CollectionBase, kept unique by Id through Add. It offers
 * first-match linear lookups by Id, suite parameter name or alias, and a filter that builds a new
 * collection of all parameters referring to one enum id.
 */
using System;
using System.Collections;

namespace ZALVAREN.EddDtmSuite.Runtime.DeviceDescription
{
	/// <summary>
	/// Liste der Verify-Parameter
	/// </summary>
	public class VerifyParameterCollection:CollectionBase
	{
		public VerifyParameter this[ int index ]  
		{
			get  
			{
				return( (VerifyParameter) List[index] );
			}
			set  
			{
				List[index] = value;
			}
		}
  
		/// <summary>
		/// A parameter whose Id is already present is not stored; Debug.Assert fires in debug
		/// builds only and 0 is returned.
		/// </summary>
		public int Add( VerifyParameter value )  
		{
			if (GetItemByID(value.Id)==null)
				return( List.Add( value ) );
			else
			{
				System.Diagnostics.Debug.Assert( false, "Item already in Collection", "Class:" + this.GetType().Name + " Item:" + value.Id );
				return( 0 );  
			}
		}

		public int IndexOf( VerifyParameter value )  
		{
			return( List.IndexOf( value ) );
		}

		public void Insert( int index, VerifyParameter value )  
		{
			List.Insert( index, value );
		}

		public void Remove( VerifyParameter value )  
		{
			List.Remove( value );
		}

		public bool Contains( VerifyParameter value )  
		{
			return( List.Contains( value ) );
		}
		public VerifyParameter GetItemByID(string id)
		{
			for (int iIndex=0;iIndex<List.Count;iIndex++)
				if (this[iIndex].Id == id)
					return this[iIndex];
			return null;
		}
		public VerifyParameter GetItemBySuiteParametername(string name)
		{
			for (int iIndex=0;iIndex<List.Count;iIndex++)
				if (this[iIndex].SuiteParameterName == name)
					return this[iIndex];
			return null;
		}
		public VerifyParameter GetItemByAliasname(string name)
		{
			for (int iIndex=0;iIndex<List.Count;iIndex++)
				if (this[iIndex].AliasName == name)
					return this[iIndex];
			return null;
		}
		/// <summary>
		/// The result holds the same objects, not copies, and is filled through Add, so a duplicate
		/// Id that entered this list by Insert or the indexer appears only once. No match gives an
		/// empty collection, not null.
		/// </summary>
		public VerifyParameterCollection GetItemsByEnumID(string enumID)
		{
			VerifyParameterCollection items = new VerifyParameterCollection();
			for (int iIndex=0;iIndex<List.Count;iIndex++)
				if (this[iIndex].EnumId == enumID)
					items.Add(this[iIndex]);
			return items;
		}
	}
}
