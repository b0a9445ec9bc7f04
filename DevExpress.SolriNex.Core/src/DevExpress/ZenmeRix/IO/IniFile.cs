/*
 * Loads a settings file once in the constructor when the file exists, keeps its sections and keys
 * in the order they first appeared, and writes the whole content back on Save or SaveAs. Reads and
 * writes between those points touch only memory, so changes are lost unless a save follows.
 * Section and key lookups ignore case, and only a parsed header or SetValue creates a section.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.IO;
using System.Text;

namespace DevExpress.ZenmeRix.IO
{
	/// <summary>A settings file of [section] headers and key=value lines, kept in memory in file order;
	/// names match without regard to case. Save writes it back (creating its folder).</summary>
	public class IniFile
	{
		string _FileName;
		/// <summary>
		/// Maps each section name to an OrderedDictionary of key to value; both levels ignore case
		/// and keep the order in which names first appeared.
		/// </summary>
		OrderedDictionary _Sections = new OrderedDictionary(StringComparer.OrdinalIgnoreCase);

		public IniFile(string fileName)
		{
			_FileName = fileName;
			if (File.Exists(fileName))
				Parse(File.ReadAllLines(fileName, Encoding.UTF8));
		}
		void Parse(string[] lines)
		{
			OrderedDictionary section = null;
			foreach (string rawLine in lines)
			{
				string line = rawLine.Trim();
				// Blank lines and lines starting with a semicolon are skipped and not stored, so a
				// later save drops them.
				if (line.Length == 0 || line[0] == ';')
					continue;
				// A repeated header, in any case, reopens the same section, so its keys merge with
				// the earlier ones.
				if (line[0] == '[' && line[line.Length - 1] == ']')
				{
					section = GetSection(line.Substring(1, line.Length - 2), true);
					continue;
				}
				int equals = line.IndexOf('=');
				// Key lines before the first header, lines without '=' and lines that start with
				// '=' (no key) are dropped.
				if (section == null || equals <= 0)
					continue;
				// Only the key is trimmed, so the value keeps any spaces after '='; for example
				// 'Size = 10' gives key 'Size' and value ' 10', which SaveAs writes back as 'Size=
				// 10'. A later duplicate key replaces the value but keeps the earlier key's place.
				section[line.Substring(0, equals).Trim()] = line.Substring(equals + 1);
			}
		}
		OrderedDictionary GetSection(string section, bool create)
		{
			OrderedDictionary values = (OrderedDictionary)_Sections[section];
			if (values == null && create)
			{
				values = new OrderedDictionary(StringComparer.OrdinalIgnoreCase);
				_Sections[section] = values;
			}
			return values;
		}

		public string FileName { get { return _FileName; } }
		public string[] Sections
		{
			get
			{
				string[] names = new string[_Sections.Count];
				_Sections.Keys.CopyTo(names, 0);
				return names;
			}
		}
		public string[] GetKeys(string section)
		{
			OrderedDictionary values = GetSection(section, false);
			// An unknown section gives an empty array rather than null, and the section is not
			// created.
			if (values == null)
				return new string[0];
			string[] keys = new string[values.Count];
			values.Keys.CopyTo(keys, 0);
			return keys;
		}
		public bool ValueExists(string section, string key)
		{
			OrderedDictionary values = GetSection(section, false);
			return values != null && values.Contains(key);
		}
		/// <summary>The value as text, or null when there is none.</summary>
		public object GetValue(string section, string key)
		{
			OrderedDictionary values = GetSection(section, false);
			return values == null ? null : values[key];
		}
		public void SetValue(string section, string key, string value)
		{
			// Each value must fit on one line, because SaveAs writes it as a single key=value line
			// and Parse reads the file line by line.
			if (value != null && (value.IndexOf('\n') >= 0 || value.IndexOf('\r') >= 0))
				throw new ArgumentException("A settings value can't span lines.", "value");
			// A null value is stored as an empty string, so ValueExists becomes true for that key
			// afterwards.
			GetSection(section, true)[key] = value == null ? string.Empty : value;
		}
		public void Clear()
		{
			_Sections.Clear();
		}
		public void Save()
		{
			SaveAs(_FileName);
		}
		public void SaveAs(string fileName)
		{
			string folder = Path.GetDirectoryName(fileName);
			// A bare file name has no folder part, so no folder is created for it.
			if (folder.Length > 0 && !Directory.Exists(folder))
				Directory.CreateDirectory(folder);
			StringBuilder text = new StringBuilder();
			foreach (DictionaryEntry section in _Sections)
			{
				text.Append('[').Append(section.Key).Append(']').AppendLine();
				foreach (DictionaryEntry value in (OrderedDictionary)section.Value)
					text.Append(value.Key).Append('=').Append(value.Value).AppendLine();
				// A blank line follows each section; Parse skips it when the file is read back.
				text.AppendLine();
			}
			// Replaces the whole file, so comments and blank lines from the loaded file are gone
			// after a save.
			File.WriteAllText(fileName, text.ToString(), Encoding.UTF8);
		}
	}
}
