/*
 * Gives an options page keyed reads and writes over an in-memory ini file, with typed helpers for
 * booleans, enums and lists. Every read goes through ReadString, so a missing key always falls
 * back to the caller's default. Every write goes through WriteString or Clear, and both mark the
 * storage modified. Callers open it in a using block. Dispose saves only after a write and then
 * clears the flag, so a use that only reads touches no file and a second Dispose saves nothing.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using DevExpress.SolriNex.Common;
using DevExpress.ZenmeRix.IO;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The settings of one options page: the file &lt;category&gt;\&lt;page&gt;.ini, read from the user's
	/// settings folder or else the shipped one, kept in memory and written to the user's folder when
	/// disposed, if anything was written. A list is stored as key_Count plus key_0, key_1, ...
	/// </summary>
	public class DecoupledStorage : IDisposable, DevExpress.SolriNex.StructuralParser.IDecoupledStorage
	{
		string _RelativePath;
		IniFile _File;
		bool _Modified;

		public DecoupledStorage(string category, string pageName)
		{
			_RelativePath = Path.Combine(category, pageName + ".ini");
			// Reads from the read path but later saves to the write path, so the first save
			// creates the user's copy.
			_File = new IniFile(ZenmeRixPaths.GetInstance().GetSettingsReadPath(_RelativePath));
		}

		public string[] Sections { get { return _File.Sections; } }
		public string[] GetKeys(string section)
		{
			return _File.GetKeys(section);
		}
		public void Clear()
		{
			_File.Clear();
			_Modified = true;
		}

		public string ReadString(string section, string key)
		{
			return ReadString(section, key, null);
		}
		public string ReadString(string section, string key, string defaultValue)
		{
			object value = _File.GetValue(section, key);
			return value == null ? defaultValue : (string)value;
		}
		public void WriteString(string section, string key, string value)
		{
			_File.SetValue(section, key, value);
			_Modified = true;
		}
		public bool ReadBoolean(string section, string key, bool defaultValue)
		{
			string value = ReadString(section, key);
			bool result;
			if (value == null || !bool.TryParse(value.Trim(), out result))
				return defaultValue;
			return result;
		}
		public void WriteBoolean(string section, string key, bool value)
		{
			WriteString(section, key, value.ToString());
		}
		public object ReadEnum(string section, string key, Type enumType, object defaultValue)
		{
			string value = ReadString(section, key);
			if (value == null)
				return defaultValue;
			try
			{
				// Parsing ignores case, so "none" and "NONE" give the same value; an unknown name
				// gives the default.
				return Enum.Parse(enumType, value.Trim(), true);
			}
			catch (ArgumentException)
			{
				return defaultValue;
			}
		}
		public void WriteEnum(string section, string key, Enum value)
		{
			WriteString(section, key, value.ToString());
		}
		/// <summary>The stored list, or an empty one; never null.</summary>
		public string[] ReadStrings(string section, string key, bool skipEmpty)
		{
			int count;
			// Example: Files_Count=3 with Files_0=a, no Files_1 and Files_2=c gives {a, c} when
			// empties are skipped and {a, "", c} otherwise; a count that is negative or not a
			// number gives an empty list.
			if (!int.TryParse(ReadString(section, key + "_Count", "0"), NumberStyles.Integer, CultureInfo.InvariantCulture, out count) || count < 0)
				return new string[0];
			ArrayList items = new ArrayList();
			for (int i = 0; i < count; i++)
			{
				string item = ReadString(section, string.Format(CultureInfo.InvariantCulture, "{0}_{1}", key, i), string.Empty);
				if (!skipEmpty || item.Length > 0)
					items.Add(item);
			}
			return (string[])items.ToArray(typeof(string));
		}
		public void Dispose()
		{
			if (!_Modified)
				return;
			_Modified = false;
			_File.SaveAs(ZenmeRixPaths.GetInstance().GetSettingsWritePath(_RelativePath));
		}
	}
}
