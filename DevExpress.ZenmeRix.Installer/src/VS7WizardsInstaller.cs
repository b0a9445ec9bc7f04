/*
 * Installs wizard files for Visual Studio 7.0 and 7.1. The constructor registers both
 * configurations, of which AddConfiguration keeps only the installed ones, and builds a fixed
 * table of twelve wizard files, six for C# and six for VB. The template-folder overrides look up
 * each language's folders in the registry for the configuration being processed. ExtractWizardFile
 * writes an embedded template to disk, with its built-in add-in path replaced by the InstallDir
 * parameter.
 */
using System.Collections;
using System.ComponentModel;
using Microsoft.Win32;

namespace DevExpress.ZenmeRix.Installer {
	#region VS7WizardsInstaller
	[RunInstaller(true)]
	public class VS7WizardsInstaller : BaseZenmeRixWizardsInstaller {
		private WizardFileInfo[] wizardFiles;

		public VS7WizardsInstaller() : base() {
			AddConfiguration(new VSConfiguration70());
			AddConfiguration(new VSConfiguration71());
			ArrayList list = new ArrayList();
			// Each C# entry has a VB twin that differs only in project GUID, folder name and
			// resource suffix, and both name the same target file.
			list.Add(new WizardFileInfo(StrConstants.RegCSharpProjects, StrConstants.LocItemTemplatesDir, @"LocalProjectItems\SolriNex", "SolriNexLocal.vsdir.cs", "SolriNex.vsdir"));
			list.Add(new WizardFileInfo(StrConstants.RegCSharpProjects, StrConstants.LocItemTemplatesDir, @"", "CR.OptionsPageItemWizard.vsz.cs", "CR.OptionsPageItemWizard.vsz"));
			list.Add(new WizardFileInfo(StrConstants.RegCSharpProjects, StrConstants.LocItemTemplatesDir, @"", "CR.StandardPlugInItemWizard.vsz.cs", "CR.StandardPlugInItemWizard.vsz"));
			list.Add(new WizardFileInfo(StrConstants.RegCSharpProjects, StrConstants.LocItemTemplatesDir, @"", "CR.ToolWindowItemWizard.vsz.cs", "CR.ToolWindowItemWizard.vsz"));
			list.Add(new WizardFileInfo(StrConstants.RegCSharpProjects, StrConstants.LocProjectTemplatesDir, @"", "SolriNex.vsdir.cs", "SolriNex.vsdir"));
			list.Add(new WizardFileInfo(StrConstants.RegCSharpProjects, StrConstants.LocProjectTemplatesDir, @"", "CR.SolriNexProjectWizard.vsz.cs", "CR.SolriNexProjectWizard.vsz"));

			list.Add(new WizardFileInfo(StrConstants.RegVBProjects, StrConstants.LocItemTemplatesDir, @"Local Project Items\SolriNex", "SolriNexLocal.vsdir.vb", "SolriNex.vsdir"));
			list.Add(new WizardFileInfo(StrConstants.RegVBProjects, StrConstants.LocItemTemplatesDir, @"", "CR.OptionsPageItemWizard.vsz.vb", "CR.OptionsPageItemWizard.vsz"));
			list.Add(new WizardFileInfo(StrConstants.RegVBProjects, StrConstants.LocItemTemplatesDir, @"", "CR.StandardPlugInItemWizard.vsz.vb", "CR.StandardPlugInItemWizard.vsz"));
			list.Add(new WizardFileInfo(StrConstants.RegVBProjects, StrConstants.LocItemTemplatesDir, @"", "CR.ToolWindowItemWizard.vsz.vb", "CR.ToolWindowItemWizard.vsz"));
			list.Add(new WizardFileInfo(StrConstants.RegVBProjects, StrConstants.LocProjectTemplatesDir, @"", "SolriNex.vsdir.vb", "SolriNex.vsdir"));
			list.Add(new WizardFileInfo(StrConstants.RegVBProjects, StrConstants.LocProjectTemplatesDir, @"", "CR.SolriNexProjectWizard.vsz.vb", "CR.SolriNexProjectWizard.vsz"));
			wizardFiles = (WizardFileInfo[])list.ToArray(typeof(WizardFileInfo));
		}
		/// <summary>
		/// Reads currentCfg, so the result is meaningful only while the base class is looping over
		/// configurations.
		/// </summary>
		private string GetProjectRegistryKey(string projectGUID) {
			return currentCfg.ProjectsRegistryKey + "\\" + projectGUID;
		}
		/// <summary>
		/// Reads ItemTemplatesDir from HKLM under ...\Projects\&lt;guid&gt; and adds a trailing
		/// backslash; returns empty when the key or value is missing or empty.
		/// </summary>
		protected override string GetItemTemplatesPath(string projectGUID) {
			RegistryKey key = Registry.LocalMachine.OpenSubKey(GetProjectRegistryKey(projectGUID));
			if(key != null) {
				string value = (string) key.GetValue("ItemTemplatesDir");
				if(value == null || value.Length == 0)
					return string.Empty;
				return value + "\\";
			}
			return string.Empty;
		}
		/// <summary>
		/// Same lookup as GetItemTemplatesPath, for the ProjectTemplatesDir value.
		/// </summary>
		protected override string GetProjectsTemplatesPath(string projectGUID) {
			RegistryKey key = Registry.LocalMachine.OpenSubKey(GetProjectRegistryKey(projectGUID));
			if(key != null) {
				string value = (string) key.GetValue("ProjectTemplatesDir");
				if(value == null || value.Length == 0)
					return string.Empty;
				return value + "\\";
			}
			return string.Empty;
		}
		protected override void ExtractWizardFile(WizardFileInfo wfi, string path) {
			LogEntry();
			try {
				// Builds names such as <ManifestPath>.Templates.SolriNex.vsdir.cs.
				string resource = StrConstants.ManifestPath + ".Templates." + wfi.ResourceFileName;
				LogMessage("Extracting wizard file {0} to {1}", resource, path);
				string fileText = ResourceUtils.GetResourceFileAsString(resource);
				// Every occurrence of the literal C:\Addins\bin\ in the template becomes the
				// InstallDir parameter; failures are logged and nothing is thrown.
				fileText = fileText.Replace(@"C:\Addins\bin\", ZenmeRixInstallDir);
				ResourceUtils.SaveStringToFile(fileText, path);
			}
			catch(System.Exception e) {
				LogException(e);
			}
			LogExit();
		}
		protected override WizardFileInfo[] WizardFiles {
			get { return wizardFiles; }
		}
	}
	#endregion
}
