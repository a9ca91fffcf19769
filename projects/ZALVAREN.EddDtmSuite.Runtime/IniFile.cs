using System;
using System.Collections.Generic;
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
         int len = onWindows ? IniFile.GetPrivateProfileString(section, key, m_defaultreturn, sb, sb.Capacity, m_Path)
                             : ReadProfileString(section, key, m_defaultreturn, sb, sb.Capacity, m_Path);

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
         return onWindows ? IniFile.WritePrivateProfileString(section, key, value, m_Path)
                          : WriteProfileString(section, key, value, m_Path);
      }

      //------------------------------------------------------
      // Same rules in managed code where kernel32 is missing (Mono on Linux)
      //------------------------------------------------------

      private static readonly bool onWindows = System.Environment.OSVersion.Platform == System.PlatformID.Win32NT;

      // Finds the line of [section] and, for a key, the line of the key within it (-1 if missing)
      private static void FindKey(List<string> lines, string section, string key, out int secLine, out int keyLine, out int secEnd)
      {
         secLine = keyLine = -1;
         secEnd = lines.Count;
         for (int i = 0; i < lines.Count; i++)
         {
            string t = lines[i].Trim();
            if (t.StartsWith("[") && t.EndsWith("]"))
            {
               if (secLine >= 0) { secEnd = i; return; }
               if (string.Equals(t.Substring(1, t.Length - 2).Trim(), section, StringComparison.OrdinalIgnoreCase)) secLine = i;
            }
            else if (secLine >= 0 && keyLine < 0 && key != null && t.IndexOf('=') > 0
                     && string.Equals(t.Substring(0, t.IndexOf('=')).Trim(), key, StringComparison.OrdinalIgnoreCase))
               keyLine = i;
         }
      }

      private static int ReadProfileString(string section, string key, string def, StringBuilder sb, int size, string file)
      {
         string v = def ?? "";
         if (File.Exists(file))
         {
            List<string> lines = new List<string>(File.ReadAllLines(file));
            FindKey(lines, section, key, out int secLine, out int keyLine, out int secEnd);
            if (keyLine >= 0)
            {
               v = lines[keyLine].Substring(lines[keyLine].IndexOf('=') + 1).Trim();
               // like the API, one pair of enclosing quotes is removed
               if (v.Length >= 2 && (v[0] == '"' || v[0] == '\'') && v[v.Length - 1] == v[0])
                  v = v.Substring(1, v.Length - 2);
            }
         }
         if (v.Length > size - 1) v = v.Substring(0, size - 1);
         sb.Length = 0;
         sb.Append(v);
         return v.Length;
      }

      private static bool WriteProfileString(string section, string key, string value, string file)
      {
         try
         {
            List<string> lines = File.Exists(file) ? new List<string>(File.ReadAllLines(file)) : new List<string>();
            FindKey(lines, section, key, out int secLine, out int keyLine, out int secEnd);
            if (key == null)
            {
               if (secLine >= 0) lines.RemoveRange(secLine, secEnd - secLine);
            }
            else if (value == null)
            {
               if (keyLine >= 0) lines.RemoveAt(keyLine);
            }
            else if (keyLine >= 0)
               lines[keyLine] = key + "=" + value;
            else
            {
               if (secLine < 0)
               {
                  lines.Add("[" + section + "]");
                  secEnd = lines.Count;
               }
               // new keys go after the last non-empty line of the section
               while (secEnd > secLine + 1 && lines[secEnd - 1].Trim().Length == 0) secEnd--;
               lines.Insert(secEnd, key + "=" + value);
            }
            File.WriteAllLines(file, lines.ToArray());
            return true;
         }
         catch
         {
            return false;
         }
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
