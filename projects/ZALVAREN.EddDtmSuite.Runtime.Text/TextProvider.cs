using System;
using System.IO;
using System.Xml.Serialization;
using System.Collections;

namespace ZALVAREN.EddDtmSuite.Runtime.Text
{
	/// <summary>
	/// Language information class for all supported languages.
	/// </summary>
	public class TextProvider
	{	
		/// <summary>
		/// internal container for a full set oft texts in the language seledted
		/// </summary>
		private TextCollection txt = null;
		private string lastError;
		private string textPath;
		/// <summary>
		/// This default is the file the parameterless SyncTextCollection writes to until a
		/// LoadTextStorage overload replaces it.
		/// </summary>
		string filename = "textEN.xml";
		Language currentLanguage=null;
        LanguageList languageList;

        public TextProvider(string path)
        {
            textPath = path;
            currentLanguage = null;
            languageList = new LanguageList(path);
        }

		/// <summary>
		/// will return the current language(set by LoadTextStorage(locale)
		/// or null
		/// </summary>
		public Language CurrentLanguage 
        {
			get { return currentLanguage; } 
		}

		/// <summary>
		/// Returns the last error message.
		/// </summary>
        public string LastError { get { return lastError; } }

        public LanguageList GetLanguageList()
        {

            return languageList;

        }
        public bool LoadTextStorage(int localeId)
        {

            Language l = languageList.GetLanguageForLocaleId(localeId);
            if (l == null)
            {
                return false;
            }
            // The text file name comes from ShortName, so language "DE" reads "textDE.xml" from
            // the same folder as the language files.
            filename = "text" + l.ShortName + ".xml";
            string fn = Path.Combine(textPath, filename);
            XmlSerializer serializer = new XmlSerializer(typeof(TextCollection));

            try
            {
                TextReader reader = new StreamReader(fn);
                this.txt = (TextCollection)serializer.Deserialize(reader);
                reader.Close();
                // currentLanguage and the texts change only after a successful read; on failure
                // the previously loaded set stays active.
                currentLanguage = l;
                lastError = "";
                
                return true;
            }
            catch (Exception e)
            {
                lastError = "Error loading TextCollection:" + e.Message + "\nPath:" + fn;
                return false;
            }
        }

        /// <summary>
        /// Sets filename before loading, so a later SyncTextCollection writes to this file even if
        /// the load failed. CurrentLanguage is left unchanged.
        /// </summary>
        public bool LoadTextStorage(string fileName)
        {
            filename = fileName;
            string fn = Path.Combine(textPath, filename);
            XmlSerializer serializer = new XmlSerializer(typeof(TextCollection));

			try
			{	
				TextReader reader = new StreamReader(fn);
                this.txt = (TextCollection)serializer.Deserialize(reader);
				reader.Close();
                lastError="";

				return true;
			}
			catch (Exception e)
			{
                lastError="Error loading TextCollection:" + e.Message + "\nPath:" + fn;
				return false;
			}
		}

		/// <summary>
		/// Will load the texts from a strem. The text resource is expected to be
		/// a XML file. The TextProvider assumes it will find elements of type 
		/// "TextItemI".
		/// </summary>
		/// <param name="stream">the stream containing the XML code</param>
		/// <returns>true when data could be read successfully</returns>
		public bool LoadTextStorage(Stream stream)
		{
            XmlSerializer serializer = new XmlSerializer(typeof(TextCollection));

			try
			{	
                // The caller owns the stream and it is not closed here. filename and
                // CurrentLanguage are unchanged, so saving goes to whichever file was set before.
                this.txt = (TextCollection)serializer.Deserialize(stream);
                lastError = "";
				
				return true;
			}
			catch (Exception e)
			{
				lastError = "Error loading TextCollection:" + e.Message;
				return false;
			}
		}

        public bool LoadTextStorage(Language language)
        {
            filename = "text" + language.ShortName + ".xml";
            string fn = Path.Combine(textPath, filename);
            XmlSerializer serializer = new XmlSerializer(typeof(TextCollection));
            
            try
            {
                TextReader reader = new StreamReader(fn);
                this.txt = (TextCollection)serializer.Deserialize(reader);
                reader.Close();
                this.currentLanguage = language;
                lastError = "";
                
                return true;
            }
            catch (Exception e)
            {
                lastError = "Error loading TextCollection:" + e.Message + "\nPath:" + fn;
                return false;
            }
        }
        
        public int BaseLanguageId(int localeId)
        {
            if (languageList == null) return 0;
            
            Language l = languageList.GetLanguageForLocaleId(localeId);
            if (l == null)
            {
                return 0;
            }
            // Maps a compatible locale to the primary ID of the language that serves it; 0 means
            // no language matches.
            return l.LocaleId;
        }

		/// <summary>
		/// will prepare the text interface for a different language setting
		/// This will Clear the current string storage (text collection) and
		/// reload strings from another file.
		/// </summary>
		/// <param name="winLanId">The new language WinLanIde</param>
        public bool ChangeLanguage(int winLanId)
		{
            return LoadTextStorage(winLanId);
		}

        public TextCollection GetTextCollection
        {
            get
            { return txt; }
        }

        /// <summary>
        /// Return the text belonging to a message ID 
        /// </summary>
        /// <param name="id">a string ID</param>
        /// <returns>a text comment associated with the string ID</returns>
        public string Text(string id)
        {
            // Before any successful load every lookup returns this fixed message instead of
            // throwing.
            if (txt == null) return "no Text(not loaded)";
            
            if (id == "")
            return "";

            string r = txt.GetText(id);
            // A missing ID comes back wrapped in question marks, for example "?sId_5?", so gaps
            // show up in the UI instead of an empty label.
            if (r == null) r = "?" + id + "?";

            return r;
        }


        /// <summary>
		/// Return the text belonging to a message ID 
		/// </summary>
		/// <param name="id">a string ID</param>
		/// <param name="replaceText">format automatic multi part</param>
		/// <returns>a text comment associated with the string ID</returns>
		public string Text(string id, string replaceText)
		{
			string r = Text(id);
			// Plain replacement, not string.Format: any braces besides "{0}" stay literal, and a
			// missing placeholder leaves the text unchanged.
			return r.Replace("{0}",replaceText);
		}

		/// <summary>
		/// Return the text belonging to a message ID 
		/// </summary>
		/// <param name="id">a string ID</param>
		/// <param name="replaceText0">format automatic multi part</param>
		/// <param name="replaceText1">format automatic multi part</param>
		/// <returns>a text comment associated with the string ID</returns>
        public string Text(string id, string replaceText0, string replaceText1)
        {
            string r = Text(id);
            // Replacements run in order, so a "{1}" inside replaceText0 is itself replaced in the
            // next step.
            r =  r.Replace("{0}", replaceText0);
			return r.Replace("{1}",replaceText1);
        }

		/// <summary>
		/// Return the text belonging to a message ID 
		/// </summary>
		/// <param name="id">a string ID</param>
		/// <param name="replaceText0">format automatic multi part</param>
		/// <param name="replaceText1">format automatic multi part</param>
		/// <param name="replaceText2">format automatic multi part</param>
		/// <returns>a text comment associated with the string ID</returns>
		public string Text(string id, string replaceText0, string replaceText1, string replaceText2)
		{
            string r = Text(id);
			r= r.Replace("{0}",replaceText0);
			r=r.Replace("{1}",replaceText1);
			return r.Replace("{2}",replaceText2);
		}

        public enum LanguageID
        {
            /// <summary>
            /// Values are Windows LCIDs; undefined shares 0 with the value BaseLanguageId returns
            /// when nothing matches.
            /// </summary>
            undefined = 0, // english is fall back !
            EN = 0x409, //1033
            DE = 0x407, //1031
            FR = 0x40C, //1036
            IT = 0x410, //1040
            ES = 0x40A, //1034
            NL = 0x413, //1043
            RU = 0x419, //1049
            PT = 0x816, //2070
            ZH = 0x804  //2052
        }

		/// <summary>
        /// Search all strings in the dictionary for a substring
		/// </summary>
		/// <param name="textToSearch">the substring</param>
		/// <param name="matchWholeWord">if true: all characters mut be match (full string)</param>
		/// <param name="matchCase">if true: case sensitive match</param>
		/// <returns>An array(ArrayList) of all items which match the search criteria - the array
		/// is empty when no item could be found</returns>
		public ArrayList Search(string textToSearch, bool matchWholeWord, bool matchCase)
		{
			ArrayList found = new ArrayList();

			// Throws if no text set has been loaded yet.
			foreach (DictionaryEntry de in txt)
			{
				string text = de.Value.ToString();
			
				if (!matchCase)
				{
					text = text.ToUpper();
					// The search term is upper-cased again on every pass; this only affects
					// case-insensitive searches.
					textToSearch = textToSearch.ToUpper();
				}

				if (matchWholeWord)
				{
					// With matchWholeWord the whole text must equal the term; it is not a
					// word-boundary match.
					if (text==textToSearch)
						found.Add(de);
				}
				else
				{
                    if (text.IndexOf(textToSearch)>=0)
						found.Add(de);
				}

			}

			return found;
		}

        // This method sync/save the actual text collection back to the specified filename (text file in the folder)
        public bool SyncTextCollection()
        {
            // Writes to the last file name set by a LoadTextStorage overload, with StreamWriter's
            // default UTF-8 encoding.
            string fn = Path.Combine(textPath, filename);
            XmlSerializer serializer = new XmlSerializer(typeof(TextCollection));
            try
            {
                TextWriter writer = new StreamWriter(fn);
                serializer.Serialize(writer, txt);
                writer.Close();
                lastError = "";

                return true;
            }
            catch (Exception e)
            {
                lastError = "Error saving TextCollection:" + e.Message + "\nPath:" + fn;
                return false;
            }
        }

        public bool SyncTextCollection(string newFilename)
        {      
            XmlSerializer serializer = new XmlSerializer(typeof(TextCollection));

            try
            {
                // newFilename is used as given and not combined with the text folder; the stored
                // filename is not changed.
                TextWriter writer = new StreamWriter(newFilename);
                serializer.Serialize(writer, txt);
                writer.Close();
                lastError = "";

                return true;
            }
            catch (Exception e)
            {
                lastError = "Error saving TextCollection:" + e.Message + "\nPath:" + newFilename;
                return false;
            }
        }
	}
}
