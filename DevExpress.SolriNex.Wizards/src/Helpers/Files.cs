using System;
using System.Collections;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace DevExpress.SolriNex.Wizards.Helpers
{
	/// <summary>
	/// Registers a wizard with an IDE version the way its New Project / Add New Item dialogs
	/// find it: a CR.&lt;class&gt;.vsz file naming the wizard's ProgID in the template folder of the
	/// project type (HKLM Software\Microsoft\VisualStudio\&lt;version&gt;\Projects\{guid}), and a line
	/// for it in SolriNex.vsdir: beside the .vsz for project wizards, in the local project items
	/// folder's SolriNex subfolder for item wizards. An IDE version or project type that is not
	/// installed is skipped.
	/// </summary>
	public sealed class Files
	{
		const string VsdirFileName = "SolriNex.vsdir";

		private Files()
		{
		}

		public static void RegisterVSZFile(string dteProgID, Type wizardType, bool isProjectWizard, string projectTypeGuid, string packageGuid, string localizedName, int sortPriority, string description, string iconResourceId, int flags, string suggestedBaseName, string language)
		{
			string root = GetTemplatesDir(dteProgID, isProjectWizard, projectTypeGuid);
			if (root == null)
				return;
			File.WriteAllText(Path.Combine(root, GetVszFileName(wizardType)),
				"VSWIZARD 7.0\r\nWizard=" + GetProgID(wizardType) + "\r\n");
			string vsdir = GetVsdirFile(root, isProjectWizard, language);
			string relPath = GetVszRelativePath(wizardType, isProjectWizard);
			ArrayList lines = ReadOtherLines(vsdir, relPath);
			lines.Add(string.Join("|", new string[] { relPath, packageGuid, localizedName, sortPriority.ToString(), description,
				wizardType.Assembly.Location, iconResourceId, flags.ToString(), suggestedBaseName }));
			Directory.CreateDirectory(Path.GetDirectoryName(vsdir));
			File.WriteAllLines(vsdir, (string[])lines.ToArray(typeof(string)));
		}

		public static void UnregisterVSZFile(string dteProgID, Type wizardType, bool isProjectWizard, string projectTypeGuid, string language)
		{
			string root = GetTemplatesDir(dteProgID, isProjectWizard, projectTypeGuid);
			if (root == null)
				return;
			string vsz = Path.Combine(root, GetVszFileName(wizardType));
			if (File.Exists(vsz))
				File.Delete(vsz);
			string vsdir = GetVsdirFile(root, isProjectWizard, language);
			if (!File.Exists(vsdir))
				return;
			ArrayList lines = ReadOtherLines(vsdir, GetVszRelativePath(wizardType, isProjectWizard));
			if (lines.Count > 0)
			{
				File.WriteAllLines(vsdir, (string[])lines.ToArray(typeof(string)));
				return;
			}
			File.Delete(vsdir);
			string folder = Path.GetDirectoryName(vsdir);
			if (!isProjectWizard && Directory.GetFileSystemEntries(folder).Length == 0)
				Directory.Delete(folder);
		}

		/// <summary>The template folder of the project type in the IDE version that dteProgID names; null when absent.</summary>
		private static string GetTemplatesDir(string dteProgID, bool isProjectWizard, string projectTypeGuid)
		{
			using (RegistryKey progID = Registry.ClassesRoot.OpenSubKey(dteProgID))
				if (progID == null)
					return null;
			string version = dteProgID.Substring(dteProgID.LastIndexOf("DTE.") + 4);
			if (version.IndexOf('.') < 0)
				version += ".0";
			using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\VisualStudio\" + version + @"\Projects\" + projectTypeGuid))
			{
				string dir = key == null ? null : key.GetValue(isProjectWizard ? "ProjectTemplatesDir" : "ItemTemplatesDir") as string;
				return dir == null || dir.Length == 0 || !Directory.Exists(dir) ? null : dir;
			}
		}

		private static string GetProgID(Type wizardType)
		{
			ProgIdAttribute progID = (ProgIdAttribute)Attribute.GetCustomAttribute(wizardType, typeof(ProgIdAttribute));
			return progID == null ? wizardType.FullName : progID.Value;
		}

		private static string GetVszFileName(Type wizardType)
		{
			return "CR." + wizardType.Name + ".vsz";
		}

		private static string GetVszRelativePath(Type wizardType, bool isProjectWizard)
		{
			return (isProjectWizard ? "" : @"..\..\") + GetVszFileName(wizardType);
		}

		/// <summary>Project wizards are listed beside their .vsz, item wizards in the local project items' SolriNex folder.</summary>
		private static string GetVsdirFile(string root, bool isProjectWizard, string language)
		{
			if (isProjectWizard)
				return Path.Combine(root, VsdirFileName);
			string localItems = language == "Basic" ? "Local Project Items" : "LocalProjectItems";
			return Path.Combine(Path.Combine(Path.Combine(root, localItems), "SolriNex"), VsdirFileName);
		}

		/// <summary>The lines of the .vsdir file except the one for relPath.</summary>
		private static ArrayList ReadOtherLines(string vsdir, string relPath)
		{
			ArrayList lines = new ArrayList();
			if (File.Exists(vsdir))
				foreach (string line in File.ReadAllLines(vsdir))
					if (line.Trim().Length > 0 && !string.Equals(line.Split('|')[0], relPath, StringComparison.OrdinalIgnoreCase))
						lines.Add(line);
			return lines;
		}
	}
}
