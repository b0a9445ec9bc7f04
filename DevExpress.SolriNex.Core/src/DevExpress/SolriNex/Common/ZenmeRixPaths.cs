using System;
using System.IO;
using Microsoft.Win32;

namespace DevExpress.SolriNex.Common
{
	/// <summary>
	/// The add-in's folders. The install folder is HKLM\&lt;RegistryRoot&gt; "InstallPath" (the installer
	/// writes it), else the folder of this assembly; plug-ins sit in its PlugIns and SystemPlugIns
	/// folders and shipped settings in its Settings folder. The user's settings folder is
	/// HKCU\&lt;RegistryRoot&gt; "SettingsPath", else ZenmeRix\Settings in the user's application data.
	/// </summary>
	public partial class ZenmeRixPaths
	{
		const string STR_RegistryRoot = "Software\\ZenmeRix";
		static ZenmeRixPaths _Instance;

		string _InstallPath;
		string _SettingsPreferredPath;

		public ZenmeRixPaths()
		{
			_InstallPath = ReadPath(Registry.LocalMachine, "InstallPath");
			if (_InstallPath == null)
				_InstallPath = Path.GetDirectoryName(typeof(ZenmeRixPaths).Assembly.Location);
			_SettingsPreferredPath = ReadPath(Registry.CurrentUser, "SettingsPath");
			if (_SettingsPreferredPath == null)
				_SettingsPreferredPath = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ZenmeRix"), "Settings");
		}
		public static ZenmeRixPaths GetInstance()
		{
			if (_Instance == null)
				_Instance = new ZenmeRixPaths();
			return _Instance;
		}
		static string ReadPath(RegistryKey root, string name)
		{
			using (RegistryKey key = root.OpenSubKey(STR_RegistryRoot))
			{
				string value = key == null ? null : key.GetValue(name) as string;
				return value == null || value.Length == 0 ? null : value;
			}
		}

		public string RegistryRoot { get { return STR_RegistryRoot; } }
		public string InstallPath { get { return _InstallPath; } }
		public string PlugInsPath { get { return Path.Combine(_InstallPath, "PlugIns"); } }
		public string SystemPlugInsPath { get { return Path.Combine(_InstallPath, "SystemPlugIns"); } }
		public string SettingsInstallPath { get { return Path.Combine(_InstallPath, "Settings"); } }
		public string SettingsPreferredPath { get { return _SettingsPreferredPath; } }

		/// <summary>The user's copy of a settings file when there is one, else the shipped one.</summary>
		public string GetSettingsReadPath(string relativePath)
		{
			string preferred = Path.Combine(SettingsPreferredPath, relativePath);
			if (File.Exists(preferred))
				return preferred;
			string installed = Path.Combine(SettingsInstallPath, relativePath);
			if (File.Exists(installed))
				return installed;
			return preferred;
		}
		/// <summary>Settings are always written to the user's folder.</summary>
		public string GetSettingsWritePath(string relativePath)
		{
			return Path.Combine(SettingsPreferredPath, relativePath);
		}
	}
}
