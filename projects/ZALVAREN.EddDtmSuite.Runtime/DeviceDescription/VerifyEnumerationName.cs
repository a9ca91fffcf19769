using System;
using System.Collections;

namespace ZALVAREN.EddDtmSuite.Runtime.DeviceDescription
{
	/// <summary>
	/// Sprachliste des Verify-Enum-Namens
	/// </summary>
	/// 
	public class VerifyEnumerationName:CollectionBase
	{
		public VerifyEnumerationName()
		{
		}

		public Text this[ int index ]  
		{
			get  
			{
				return( (Text) List[index] );
			}
			set  
			{
				List[index] = value;
			}
		}
  
		/// <summary>
		/// Only one text per language is allowed; a duplicate is refused with a debug assert and 0
		/// is returned.
		/// </summary>
		public int Add( Text value )  
		{
			if (GetItemByLanguage(value.Language)==null)
				return( List.Add( value ) );
			else
			{
				System.Diagnostics.Debug.Assert( false, "Item already in Collection", "Class:" + this.GetType().Name + " Item:" + value.Language );
				return( 0 );  
			}
		}

		public int IndexOf( Text value )  
		{
			return( List.IndexOf( value ) );
		}

		/// <summary>
		/// Insert does not check for a duplicate language.
		/// </summary>
		public void Insert( int index, Text value )  
		{
			List.Insert( index, value );
		}

		public void Remove( Text value )  
		{
			List.Remove( value );
		}

		public bool Contains( Text value )  
		{
			return( List.Contains( value ) );
		}
		public Text GetItemByLanguage(Text.enLanguage lan)
		{
			for (int iIndex=0;iIndex<List.Count;iIndex++)
				if (this[iIndex].Language == lan)
					return this[iIndex];
			return null;

		}
		/// <summary>
		/// Language Items DE and EN are created if they are not availiable. They could missing during XMLSerialize type: XmlText does
		/// not save empty texts 
		/// </summary>
		public void CreateDefaultLanguageItems()
		{
			// Enum item names use the short limit of 19 characters.
			Text text = new Text(Text.enLanguage.DE,string.Empty,(int)Text.enCharacterLengths.Short);
			this.Add(text);
			text = new Text(Text.enLanguage.EN,string.Empty,(int)Text.enCharacterLengths.Short);
			this.Add(text);
		}
	}
}
