// Stands in for the IDE's setup (Visual Studio): the register step that installs versions 7.0, 7.1,
// 8.0 and 9.0 of the stand-in into the (emulated) registry like a COM server, and lays out their
// install folders: HKCR\VisualStudio.DTE.x with its CLSID, HKCR\CLSID\{clsid}\InprocServer32 (Class,
// CodeBase), HKLM Software\Microsoft\VisualStudio\x (InstallDir) and its Projects\{guid} template
// folders, and from 8.0 on the project templates (.vstemplate zips) under InstallDir\ProjectTemplates.
using System;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace VisualStudio
{
	public static class Registration
	{
		const string CSharpProjects = "{FAE04EC0-301F-11d3-BF4B-00C04F79EFBC}";
		const string VBProjects = "{F184B08F-C81C-45f6-A57F-5ABD9991F28F}";
		static readonly Type[] Versions = { typeof(Dte70), typeof(Dte71), typeof(Dte80), typeof(Dte90) };

		/// <summary>Registers every version with its install folder below root (root\version).</summary>
		public static void Register(string root)
		{
			Assembly assembly = typeof(Registration).Assembly;
			foreach (Type type in Versions)
			{
				string progId = ((ProgIdAttribute)Attribute.GetCustomAttribute(type, typeof(ProgIdAttribute))).Value;
				string version = ((Dte)Activator.CreateInstance(type)).VersionString;
				string clsid = type.GUID.ToString("B").ToUpperInvariant();
				string folder = Path.Combine(root, version);
				string installDir = Path.Combine(folder, Path.Combine("Common7", "IDE"));

				using (RegistryKey key = Registry.ClassesRoot.CreateSubKey(progId))
				{
					key.SetValue("", "Visual Studio " + version + " automation (stand-in)");
					using (RegistryKey sub = key.CreateSubKey("CLSID"))
						sub.SetValue("", clsid);
				}
				using (RegistryKey key = Registry.ClassesRoot.CreateSubKey(@"CLSID\" + clsid))
				{
					key.SetValue("", type.FullName);
					using (RegistryKey sub = key.CreateSubKey("ProgId"))
						sub.SetValue("", progId);
					using (RegistryKey server = key.CreateSubKey("InprocServer32"))
					{
						server.SetValue("", "mscoree.dll");
						server.SetValue("ThreadingModel", "Both");
						server.SetValue("Class", type.FullName);
						server.SetValue("Assembly", assembly.FullName);
						server.SetValue("RuntimeVersion", assembly.ImageRuntimeVersion);
						server.SetValue("CodeBase", new Uri(assembly.Location).AbsoluteUri);
					}
				}
				using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"Software\Microsoft\VisualStudio\" + version))
					key.SetValue("InstallDir", installDir);
				RegisterProjects(version, CSharpProjects, Path.Combine(folder, "VC#"), "CSharpProjectItems", "CSharpProjects");
				RegisterProjects(version, VBProjects, Path.Combine(folder, "Vb7"), "VBProjectItems", "VBWizards");
				Directory.CreateDirectory(installDir);
				if (!version.StartsWith("7."))
					WriteProjectTemplates(assembly, Path.Combine(installDir, "ProjectTemplates"));
			}
		}

		static void RegisterProjects(string version, string guid, string folder, string items, string projects)
		{
			using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"Software\Microsoft\VisualStudio\" + version + @"\Projects\" + guid))
			{
				key.SetValue("ItemTemplatesDir", Directory.CreateDirectory(Path.Combine(folder, items)).FullName);
				key.SetValue("ProjectTemplatesDir", Directory.CreateDirectory(Path.Combine(folder, projects)).FullName);
			}
		}

		/// <summary>
		/// Each embedded resource Templates/dir/.../Name/file becomes the entry file of the template
		/// zip ProjectTemplates/dir/.../Name.zip.
		/// </summary>
		static void WriteProjectTemplates(Assembly assembly, string root)
		{
			foreach (string resource in assembly.GetManifestResourceNames())
			{
				string name = resource.Replace('\\', '/');
				if (!name.StartsWith("Templates/"))
					continue;
				int slash = name.LastIndexOf('/');
				string zipFile = Path.Combine(root, name.Substring("Templates/".Length, slash - "Templates/".Length) + ".zip");
				Directory.CreateDirectory(Path.GetDirectoryName(zipFile));
				using (ZipArchive zip = ZipFile.Open(zipFile, ZipArchiveMode.Update))
				{
					string entryName = name.Substring(slash + 1);
					ZipArchiveEntry old = zip.GetEntry(entryName);
					if (old != null)
						old.Delete();
					using (Stream source = assembly.GetManifestResourceStream(resource))
					using (Stream target = zip.CreateEntry(entryName).Open())
						source.CopyTo(target);
				}
			}
		}
	}
}
