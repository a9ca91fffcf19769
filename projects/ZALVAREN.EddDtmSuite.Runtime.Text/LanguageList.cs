using System;
using System.IO;
using System.Diagnostics;

namespace ZALVAREN.EddDtmSuite.Runtime.Text
{
	/// <summary>
	/// A class to manage the language file directory.
	/// The languages supported are identified by the instances of "Language" saved
	/// in this directory as xml files.
	/// </summary>
    public class LanguageList
    {
        Language[] list;

        /// <summary>
        /// Initializes a new instance of the <see cref="LanguageList"/> 
        /// class.The list of languages will be created from all available
        /// lanuage xml files.
        /// </summary>
        public LanguageList(string languagePath)
        {
            list = new Language[0];
            if (Directory.Exists(languagePath) == false)
                return;

            // Only files whose name is exactly two characters between "Language." and ".xml" are
            // found, for example "Language.DE.xml"; "Language.DEU.xml" is ignored.
            string[] files = Directory.GetFiles(languagePath, "Language.??.xml");
            // This scratch array is sized for the worst case where every file loads, and the valid
            // entries are packed at the front.
            Language[] lt = new Language[files.Length];
            // cnt is the index of the last filled slot, so -1 means none yet and cnt + 1 is the
            // count; three files with one failing give cnt 1 and a list of 2.
            int cnt = -1;

            for (int x = 0; x < files.Length; x++)
            {
                try
                {
                    // deserialize the language file
                    Language l = Language.ReadObjectFromXml(files[x]);
                    // Unreadable files return null rather than throwing, so they are left out
                    // without leaving a gap.
                    if (l == null)
                        continue;
                    cnt++;
                    lt[cnt] = l;
                }
                catch (Exception e)
                {
                    Debug.WriteLine("Error in LanguageFile " + files[x] +" "+ e.Message, "DTM LanguageList");
                }
            }

            // With no usable file the list stays the empty array from above, never null, so Count
            // is 0.
            if (cnt == -1) // no language available
                return;

            // create the real list
            list = new Language[cnt + 1];
            for (int x = 0; x < list.Length; x++)
                list[x] = lt[x];
        }

        /// <summary>
		/// the size of the list
		/// </summary>
        public int Count { get { return list.Length; } }

        /// <summary>
        /// provides a dedincated language from the list of languages
        /// </summary>
        /// <param name="idx">the index in the collection (not to confuse with the locale ID)</param>
        /// <returns>the language for the given index</returns>
        public Language GetLanguage(int idx)
        {
            // idx must be between 0 and Count - 1; anything else throws.
            return list[idx];
        }

        /// <summary>
        /// Return the language version for a specific locale-id.
		/// A compatible language is accepted, too.
        /// </summary>
		/// <param name="localeId">the locale id</param>
		/// <returns>a language or null if none matches</returns>
        public Language GetLanguageForLocaleId(int localeId)
        {
            // The first compatible entry in file order wins, so two languages claiming the same
            // locale resolve by directory listing order.
            for (int x = 0; x < list.Length; x++)
            {
				if (list[x].IsCompatibleLocaleId(localeId)) return list[x];
            }

			return null;
        }
    }
}
