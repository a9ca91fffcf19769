using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace ZALVAREN.EddDtmSuite
{
	/// <summary>
	/// Main class for all serialization and deserialization mechanisms in a generic
	/// way
	/// </summary>
	public class GenericSerialization
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public GenericSerialization()
		{
		}

		/// <summary>
		/// Save an object as xml file
		/// </summary>
		/// <param name="obj">Object to serialize</param>
		/// <param name="path">Storage path and name</param>
		/// <returns>result as bool</returns>
		public static bool SaveObjectAsXml(Object obj, string path)
		{
			// Encoding.Default is the system ANSI code page, so the file may not read back
			// correctly on a machine with a different code page unless the same encoding is passed
			// explicitly.
			return SaveObjectAsXml(obj, path, Encoding.Default);
		}
		
		/// <summary>
		/// Save an object as xml file
		/// </summary>
		/// <param name="obj">Object to serialize</param>
		/// <param name="path">Storage path and name</param>
		/// <param name="encoding">Encoding of file</param>
		/// <returns>result as bool</returns>
		public static bool SaveObjectAsXml(Object obj, string path, Encoding encoding)
		{
			// Built outside the try, so a type the serializer rejects throws to the caller instead
			// of returning false; a null obj also throws here.
			XmlSerializer ser = new XmlSerializer(obj.GetType());				
			try
			{
				// The file is overwritten. If Serialize throws, Close is skipped and the file may
				// stay open and partly written until finalization.
				TextWriter w = new StreamWriter(path, false, encoding);
				ser.Serialize(w, obj);
				w.Close();
				return true;
			}
			catch(Exception ex)
			{
				Debug.WriteLine("Serialization error:"+ex.Message+"\nPath:"+path+"\n Type:"+obj.GetType().ToString(), "Error");
				return false;
			}
		}

		/// <summary>
		/// Serialize an object to a string
		/// </summary>
		/// <param name="obj">Object</param>
		/// <returns>Serialized string</returns>
		public static string SerializeObjectToString(Object obj)
		{
			// Any failure, including a null obj, yields an empty string rather than an exception.
			string xmlstring = "";
			try
			{
				XmlSerializer ser = new XmlSerializer(obj.GetType());
				StringWriter w = new StringWriter();
				ser.Serialize(w, obj);
				xmlstring = w.ToString();
			}
			catch
			{
			}
			return xmlstring;
		}
		/// <summary>
		/// Reads struct from an xml file, the encoding is set to default
		/// </summary>
		/// <param name="path">Path to the xml file</param>
		/// <param name="t"></param>
		/// <returns>Object</returns>
		public static Object ReadObjectFromXml(string path, Type t)
		{
			// Reads with Encoding.Default, matching the default of SaveObjectAsXml.
			return ReadObjectFromXml(path, Encoding.Default, t);
		}

		/// <summary>
		/// Reads struct from an xml file
		/// </summary>
		/// <param name="path">Path to xml file</param>
		/// <param name="encoding">Encoding of the file</param>
		/// <param name="t"></param>
		/// <returns>Object</returns>
		public static Object ReadObjectFromXml(string path, Encoding encoding, Type t)
		{
			XmlSerializer ser = new XmlSerializer(t);
			try
			{
				TextReader r = new StreamReader(path, encoding);
				XmlReaderSettings settings = new XmlReaderSettings();
				// DTDs are ignored and no resolver is set, so external entities and DTDs are not
				// loaded.
				settings.DtdProcessing = DtdProcessing.Ignore;
				settings.XmlResolver = null;
				XmlReader xr = XmlReader.Create(r, settings);
				Object result = ser.Deserialize(xr);
				xr.Close();
				r.Close();
				return result;
			}
			catch(Exception ex)
			{
				// Errors are logged to debug output only; callers get null and must check for it
				// before casting.
				Debug.WriteLine("Deserialization error:"+ex.Message+"\nPath:"+path+"\n Type:"+t.ToString(), "Error");
				return null;
			}
		}
	}
}
