/*
 * Per-language list of Text entries used as a parameter's help text, allowing at most one entry
 * per language through Add.
 */
using System;
using System.Collections;
namespace ZALVAREN.EddDtmSuite.Runtime.DeviceDescription
{
	public class VerifyLongText:CollectionBase
	{
		public VerifyLongText()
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
		/// A second entry for the same language is not stored; Debug.Assert fires in debug builds
		/// only and 0 is returned.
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
			// Entries use the Long limit of 50 characters. Add skips languages already present, so
			// calling this after a load only fills in a missing DE or EN entry and keeps existing
			// ones, though in a debug build each language already present raises the assert.
			Text text = new Text(Text.enLanguage.DE,string.Empty,(int)Text.enCharacterLengths.Long);
			this.Add(text);
			text = new Text(Text.enLanguage.EN,string.Empty,(int)Text.enCharacterLengths.Long);
			this.Add(text);
		}


	}
}
