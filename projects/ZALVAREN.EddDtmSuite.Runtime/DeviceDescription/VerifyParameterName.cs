/*
 * Per-language list of Text entries holding a parameter's display name, with at most one entry per
 * language enforced by Add.
 */
using System;
using System.Collections;

namespace ZALVAREN.EddDtmSuite.Runtime.DeviceDescription
{
	/// <summary>
	/// Mehrsprachliche Verify-Parameter-Namensliste
	/// </summary>
	/// 
	public class VerifyParameterName:CollectionBase
	{
		public VerifyParameterName()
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
			// Names use the Short limit of 19 characters, unlike VerifyLongText, which uses Long.
			// Add rejects languages already present, so existing entries are kept and only a
			// missing DE or EN entry is created.
			Text text = new Text(Text.enLanguage.DE,string.Empty,(int)Text.enCharacterLengths.Short);
			this.Add(text);
			text = new Text(Text.enLanguage.EN,string.Empty,(int)Text.enCharacterLengths.Short);
			this.Add(text);
		}

	}
}
