using System.Runtime.InteropServices;
using System.Text;
using System.IO;

namespace ZALVAREN.EddDtmSuite.Runtime
{
	///	<summary>
	///	Stores or loads data in an INI file.
	/// This class access the Windows ini-File API via P-Invoke
	/// and could only be used on windows operation systems.
	///	<example>
	///		<code>
	///        IniFile MyIni = new IniFile("Setup.ini");
	///        MyIni.WriteIniValue("Settings", "Language", "1031");
	///        string value = MyIni.GetIniValue("Settings", "Language");
	///  </code>
	///	</example>
	///	</summary>
	public class IniFile
    {
      private string m_Path;

      public string Filename
      {
         get { return m_Path; }
      }

      public string DefaultReturn
      {
         get { return m_defaultreturn; }
         set { m_defaultreturn = value; }
      }

      private string m_defaultreturn = "";


      /// <param name="filename">Filename of INI-File. Full name with path.</param>
      public IniFile(string filename)
      {
         m_Path = filename;
      }


      /// <summary>
      /// Returns a string from the INI file.
      /// </summary>
      /// <param name="section">Section in the INI-File like '[Settings]'</param>
      /// <param name="key">Property name in the INI-File</param>
      /// <returns></returns>
      public string GetIniValue(string section, string key)
      {
         // Values longer than 254 characters are cut off, because the API reserves one character
         // of the 255 for the terminator.
         StringBuilder sb = new StringBuilder(255);
         int len = IniFile.GetPrivateProfileString(section, key, m_defaultreturn, sb, sb.Capacity, m_Path);

         // A zero length means the value is empty or missing, and both return DefaultReturn.
         if (len != 0)
            return sb.ToString();
         else
            return m_defaultreturn;
      }


      /// <summary>
      /// Writes a value to the inifile.
      /// </summary>
      /// <param name="section">Section in the INI-File like '[Settings]'</param>
      /// <param name="key">Property name in the INI-File</param>
      /// <param name="value"></param>
      public bool WriteIniValue(string section, string key, string value)
      {
         // Returns false when the API fails, for example when the file cannot be written. A null
         // key deletes the whole section and a null value deletes the key.
         return IniFile.WritePrivateProfileString(section, key, value, m_Path);
      }

      //------------------------------------------------------
      // P-Invoke declarations
      //------------------------------------------------------

      // Retrieves a string from the specified section in an initialization file.
      [DllImport("kernel32.dll")]
      private static extern int GetPrivateProfileString(string lpAppName, string lpKeyName,
                           string lpDefault, StringBuilder lpReturnedString, int nSize, string lpFileName);

      // Copies a string into the specified section of an initialization file.
      [DllImport("kernel32.dll")]
      private static extern bool WritePrivateProfileString(string lpAppName, string lpKeyName,
                           string lpString, string lpFileName);
   }
}
