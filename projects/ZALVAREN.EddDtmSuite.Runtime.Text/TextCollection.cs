using System;
using System.Collections;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace ZALVAREN.EddDtmSuite.Runtime.Text
{
	/// <summary>
    /// Warpping class for text dictionaries
	/// </summary>
	public class TextCollection: System.Collections.DictionaryBase,IXmlSerializable
	{
        // required by interface IXmlSerializable
        public XmlSchema GetSchema()
        {
            return null;
        }
        // writes a xml file for the Dictionary
        public void WriteXml(XmlWriter writer)
        {
            // Each entry is written as <Text Id="key">value</Text>; ReadXml expects exactly this
            // shape.
            foreach (string k in Dictionary.Keys)
            {
                writer.WriteStartElement("Text");
                writer.WriteStartAttribute("Id", string.Empty);
                writer.WriteString(k);
                writer.WriteEndAttribute();
                writer.WriteString((string)Dictionary[k]);
                writer.WriteEndElement();
            }
        }
        // reads a xml file into the Dictionary
        public void ReadXml(XmlReader reader)
        {
            // Every node is visited; only nodes that carry an Id attribute add an entry.
            while (reader.Read())
            {
                string k = reader.GetAttribute("Id", string.Empty);
                // ReadString reads past the element text, so the reader moves forward here as well
                // as in Read.
                string v = reader.ReadString();
                // Dictionary.Add throws on a repeated Id, so a file with duplicate IDs fails to
                // load.
                if (k != null) Dictionary.Add(k, v);
            }

        }

		/// <summary>
		/// Initializes a new instance of the <see cref="TextCollection"/>
		/// class. 
		/// </summary>
		public TextCollection ()
		{
		}

		/// <summary>
		/// Add a string to the dictionary
		/// </summary>
		/// <param name="id">the string ID</param>
		/// <param name="text">the string value</param>
		public void Add(string id, string text)
		{
			// Throws if the ID already exists; use ChangeText to overwrite.
			Dictionary.Add(id,text);
		}
		 
		/// <summary>
		/// Retrieve a string from the dictionary.
		/// </summary>
		/// <param name="id">the string ID</param>
		/// <returns>text or null</returns>
        public string GetText(string id)
        {
            // The indexer on the inner Hashtable returns null for an unknown ID instead of
            // throwing.
            return (string)Dictionary[id];
        }
		
		/// <summary>
		/// Will search the passed string in the dictionary.
		/// </summary>
		/// <param name="text">the text to search for</param>
		/// <returns>the key for the text or empty string if not found</returns>
        public string GetId(string text)
        {
            string result = string.Empty;
            // The whole dictionary is scanned without stopping, so if several entries share the
            // text, the last one enumerated wins, and hash order is not defined.
            foreach(DictionaryEntry e in Dictionary)
            {
                if (e.Value.ToString() == text) result = e.Key.ToString();
            }
            return result;
        }
		
		/// <summary>
		/// identifies the next ID in the sequence "sId_"
		/// </summary>
		/// <returns>a valid ID</returns>
        public string GetNewSuiteId()
        {
			string baseID = "sId_";
			int lastID=0;
            string[] spl;
			int n=0;

            foreach(DictionaryEntry e in Dictionary) 
            {
                if (e.Key.ToString().StartsWith(baseID))
                {
				// found an string ID from the DTM suite
                    spl = e.Key.ToString().Split('_');
                    try
                    {
                        // last part is an incremental counter
                        n = Convert.ToInt32(spl[1]);
                    }
                    catch
                    {
                        // A part that is not a number counts as -1, so it never raises the
                        // maximum.
                        n = -1;
                    }
                    if (n > lastID) lastID = n;
				}
			}
			// last ID
			lastID++;
			// The result is one above the highest number found; with "sId_3" and "sId_7" present
			// it is "sId_8", and with none it is "sId_1".
			return baseID+lastID.ToString();
		}

		/// <summary>
		/// Will overwrite the text with the ID.
		/// </summary>
		/// <param name="id">the ID to identify the text</param>
		/// <param name="text">the new test</param>
		/// <returns>true when completed successfully</returns>
        public bool ChangeText(string id, string text)
        {
            if (Dictionary.Contains(id))
            {
                // Only existing IDs are replaced; new IDs must go through Add.
                Dictionary[id] = text;
                return true;
            }
            else
            {
                return false;
            }
        }
	}
}
