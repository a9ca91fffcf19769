using System;
using System.Xml.Serialization;
using System.IO;
using System.Text;
using System.Diagnostics;

namespace ZALVAREN.EddDtmSuite.Runtime.Text
{
	/// <summary>
	/// Represents one laguage version. The language version will be
	/// saved as XML file and de-serialized on need.
	/// The locale ID is saved as Integer 
	/// </summary>
	public class Language
	{
		private string name = null;
		private int id = 0;
		private string compatibleId = null;
		private string key = null;

		/// <summary>
		/// Exposed property that contains the language name.
		/// </summary>
        [XmlAttribute]
        public string Name{get{return name;}set{name = value;}}
		/// <summary>
        /// Exposed property that contains the locale-ID as integer value.
		/// </summary>
        [XmlAttribute]
        public int LocaleId{get{return id;}set{id=value;}}
		/// <summary>
		/// Exposed property that contains a colon seperated list of
		/// compatible locale-IDs as integer values
		/// </summary>
        [XmlAttribute]
        public string CompatibleLocaleId { get { return compatibleId; } set { compatibleId = value; } }
		/// <summary>
		/// Exposed property contains a short version of the language name.
		/// This value will be used for the language file name.
		/// </summary>
        [XmlAttribute]
        public string ShortName { get { return key; } set { key = value; } }

		/// <summary>
		/// Initializes a new instance of the <see cref="Language"/> 
		/// </summary>
		public Language()
		{
            // Empty strings rather than null keep IsCompatibleLocaleId and the file name built
            // from ShortName working when XML attributes are missing.
            name="";
            id=0;
            compatibleId="";
            key="";
		}

		/// <summary>
		/// check if this text compilation is compatible with the 
		/// passed locale id.
		/// </summary>
		/// <param name="localeId">the locale id to check</param>
		/// <returns>true when this text can be used with the locale id</returns>
		public bool IsCompatibleLocaleId(int localeId)
		{
			// Exact match on the primary locale ID wins before the compatible list is looked at.
			if (id==localeId) return true;
			// An empty list means only the primary ID matches; splitting it would give one empty
			// entry that can never equal a number.
			if (compatibleId!="")
			{
                // Entries are split on commas, not colons, and compared as exact decimal text, so
                // an entry with spaces, such as " 1031", never matches.
                string[] ids = compatibleId.Split(',');
                foreach (string v in ids)
					if (v==localeId.ToString()) return true;
			}
			return false;
		}

		/// <summary>
		/// bereitet den String f?r den Aufruf von ToString() vor.
		/// </summary>
		/// <returns></returns>
        public override string ToString()
		{
			return ShortName;
		}
	
		/// <summary>
		/// Creates an XML file from the current instance of this class.
		/// </summary>
		/// <param name="path">the path to save as xml file</param>
		/// <returns>true if it was possible to create the file</returns>
		public bool SaveObjectAsXml(string path)
		{
			XmlSerializer serializer=new XmlSerializer(this.GetType());

			try
			{	
				// The file is overwritten, not appended, and written as UTF-8 so that
				// ReadObjectFromXml can read it back with the same encoding.
				TextWriter writer = new StreamWriter(path,false,System.Text.Encoding.UTF8);
				serializer.Serialize(writer, this);
				// Close is skipped if Serialize throws, so the file handle stays open until the
				// writer is finalized.
				writer.Close();

				return true;
			}
			catch (Exception e)
			{
                // Failures are only written to debug output; callers see nothing but the false
                // result.
                Debug.WriteLine("Serialization error:" + e.Message + "\nPath:" + path + "\n Type:" + this.GetType().ToString(),"Error");
				return false;
			}
		}
		
		/// <summary>
		/// Restores an instance of language from the XML file.
		/// </summary>
		/// <param name="path">the XML file to deserialize </param>
		/// <returns>return null on a deserialization error</returns>
		public static Language ReadObjectFromXml(string path)
		{
			XmlSerializer serializer = new XmlSerializer(typeof(Language));

			try
			{
                // The UTF-8 encoding here has to match the encoding SaveObjectAsXml writes with.
                TextReader reader = new StreamReader(path,System.Text.Encoding.UTF8);
				Language theInstance = (Language)serializer.Deserialize(reader);
				reader.Close();
				return theInstance;
			}
			catch (Exception e)
			{
                Debug.WriteLine("Deserialization error:"+e.Message+"\nPath:"+path + "\n Type:Language","Error");
				// Null is returned instead of the exception, so LanguageList can skip a broken
				// file and keep loading the rest.
				return null;
			}
		}
		
	}
}
