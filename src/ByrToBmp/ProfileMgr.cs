using System;
using System.Collections.Generic;
using System.IO;

namespace ByrToBmp
{
	/// <summary>
	/// ini操作クラス: reads and writes an ini file of [SECTION] and KEY=value lines in managed
	/// code. Section and key names are compared without case.
	/// </summary>
	internal class ProfileMgr
	{
		/// <summary>
		/// The number under key in section, or defaultValue when the file, the section or the key
		/// is missing or the value is not a number.
		/// </summary>
		public int GetPrivateProfileInt(string section, string key, int defaultValue, string path)
		{
			if (!File.Exists(path))
			{
				return defaultValue;
			}

			string[] lines = File.ReadAllLines(path);
			int sectionEnd;
			int index = FindKey(lines, section, key, out sectionEnd);
			int value;
			if (index < 0 || !int.TryParse(lines[index].Substring(lines[index].IndexOf('=') + 1).Trim(), out value))
			{
				return defaultValue;
			}
			return value;
		}

		/// <summary>
		/// Sets key in section to value, keeping the other sections and keys; the file, the
		/// section or the key is created when missing.
		/// </summary>
		public void WritePrivateProfileString(string section, string key, string value, string path)
		{
			List<string> lines = new List<string>();
			if (File.Exists(path))
			{
				lines.AddRange(File.ReadAllLines(path));
			}

			int sectionEnd;
			int index = FindKey(lines, section, key, out sectionEnd);
			if (index >= 0)
			{
				lines[index] = key + "=" + value;
			}
			else if (sectionEnd >= 0)
			{
				lines.Insert(sectionEnd, key + "=" + value);
			}
			else
			{
				lines.Add("[" + section + "]");
				lines.Add(key + "=" + value);
			}
			File.WriteAllLines(path, lines.ToArray());
		}

		/// <summary>
		/// The line of key in section, or -1. sectionEnd is the line after the section's last
		/// entry, or -1 when there is no such section.
		/// </summary>
		private static int FindKey(IList<string> lines, string section, string key, out int sectionEnd)
		{
			sectionEnd = -1;
			bool inSection = false;
			for (int i = 0; i < lines.Count; i++)
			{
				string line = lines[i].Trim();
				if (line.StartsWith("["))
				{
					inSection = string.Compare(line, "[" + section + "]", true) == 0;
					if (inSection)
					{
						sectionEnd = i + 1;
					}
				}
				else if (inSection && line != "")
				{
					int sep = line.IndexOf('=');
					if (sep > 0 && string.Compare(line.Substring(0, sep).Trim(), key, true) == 0)
					{
						return i;
					}
					sectionEnd = i + 1;
				}
			}
			return -1;
		}
	}
}
