using System;
using System.Collections.Generic;
using System.IO;

namespace ZALVAREN.Comtest
{
	/// <summary>
	/// Reads and writes "key=value" entries in the [section]s of an ini file. A relative file
	/// name is taken from the current directory. Section and key names ignore case.
	/// </summary>
	public class IniFile
	{
		private string path;

		public IniFile(string fileName)
		{
			path = Path.GetFullPath(fileName);
		}

		/// <summary>Returns the value of key in section, or defaultValue if it is missing.</summary>
		public string Read(string key, string defaultValue, string section)
		{
			List<string> lines = readLines();
			int i = findKey(lines, key, section);
			if (i < 0) return defaultValue;
			return lines[i].Substring(lines[i].IndexOf('=') + 1).Trim();
		}

		/// <summary>Sets key in section to value, adding the key or section when missing.</summary>
		public void Write(string key, string value, string section)
		{
			List<string> lines = readLines();
			int i = findKey(lines, key, section);
			if (i >= 0)
				lines[i] = key + "=" + value;
			else
			{
				int s = findSection(lines, section);
				if (s < 0)
				{
					lines.Add("[" + section + "]");
					lines.Add(key + "=" + value);
				}
				else
				{
					// Insert behind the section's last entry, before the next section.
					int end = s + 1;
					while (end < lines.Count && !lines[end].Trim().StartsWith("[")) end++;
					while (end > s + 1 && lines[end - 1].Trim() == "") end--;
					lines.Insert(end, key + "=" + value);
				}
			}
			File.WriteAllLines(path, lines.ToArray());
		}

		private List<string> readLines()
		{
			return File.Exists(path) ? new List<string>(File.ReadAllLines(path)) : new List<string>();
		}

		private static int findSection(List<string> lines, string section)
		{
			for (int i = 0; i < lines.Count; i++)
				if (string.Equals(lines[i].Trim(), "[" + section + "]", StringComparison.OrdinalIgnoreCase))
					return i;
			return -1;
		}

		private static int findKey(List<string> lines, string key, string section)
		{
			int s = findSection(lines, section);
			if (s < 0) return -1;
			for (int i = s + 1; i < lines.Count && !lines[i].Trim().StartsWith("["); i++)
			{
				int eq = lines[i].IndexOf('=');
				if (eq > 0 && string.Equals(lines[i].Substring(0, eq).Trim(), key, StringComparison.OrdinalIgnoreCase))
					return i;
			}
			return -1;
		}
	}
}
