/*
 * Holds one piece of text tagged with a language and a maximum character count. The three values
 * are written as XML attributes, and the multilingual name and help-text lists keep one such entry
 * per language.
 */
using System.Xml.Serialization;

namespace ZALVAREN.EddDtmSuite.Runtime.DeviceDescription
{
	/// <summary>
	/// Sprachabhängiger Text mit maximaler Zeichenlänge
	/// </summary>
	public class Text
	{
		public enum enCharacterLengths
		{
			/// <summary>
			/// The numeric values are the character limits themselves; they are cast to int when
			/// stored in maxCharacterLen.
			/// </summary>
			Short = 19,
			Long = 50,
		}
		public enum enLanguage
		{
			DE,
			EN,
		}

		private enLanguage language;
		private string text;
		private int maxCharacterLen;

		public Text()
		{
			language = enLanguage.DE;
			text = string.Empty;
			maxCharacterLen = (int)enCharacterLengths.Short;
		}
		public Text(enLanguage language,string text,int maxLength)
		{
			this.language = language;
			this.text = text;
			maxCharacterLen = maxLength;
		}

		[System.Xml.Serialization.XmlAttributeAttribute()]
		public enLanguage Language
		{
			get
			{
				return language;
			}
			set
			{
				language = value;
			}
		}

		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string Textvalue
		{
			get
			{
				return text;
			}
			set
			{
				text = value;
			}
		}

		[System.Xml.Serialization.XmlAttributeAttribute()]
		public int MaxCharacterLen
		{
			get
			{
				return maxCharacterLen;
			}
			set
			{
				maxCharacterLen = value;
			}
		}
	}
}
