/*
 * Removes the old C# and Visual Basic wizard files from the template folders of Visual Studio
 * version 8.0. The constructor registers that configuration if it is installed, and builds a fixed
 * list of fourteen entries. The base class then walks this list for each registered configuration.
 * Template roots are read from HKEY_LOCAL_MACHINE under the Projects key for each project GUID, so
 * they resolve only while currentCfg is set.
 */
using System.Collections;
using Microsoft.Win32;

namespace DevExpress.ZenmeRix.Installer {
	public class WizardsCleaner: BaseZenmeRixWizardsInstaller {
		WizardFileInfo[] wizardFiles;
		public WizardsCleaner() {
			// If its DTE ProgID is missing, AddConfiguration ignores it and nothing is cleaned.
			AddConfiguration(new VisualStudioConfiguration_8_0());

			ArrayList wl = new ArrayList();

			#region CSharp
			// The nested SolriNex entry comes before its parent's entry. This way the subfolder is
			// already gone when the parent is checked for emptiness.
			wl.Add(new WizardFileInfo(StrConstants.RegCSharpProjects, StrConstants.LocItemTemplatesDir, "LocalProjectItems\\SolriNex", "SolriNexLocal.vsdir.cs", "SolriNex.vsdir"));
			// Targets the SolriNex.vsdir placed directly in LocalProjectItems; that folder is also
			// removed once it is empty.
			wl.Add(new WizardFileInfo(StrConstants.RegCSharpProjects, StrConstants.LocItemTemplatesDir, "LocalProjectItems", "SolriNexLocal.vsdir.cs", "SolriNex.vsdir"));
			// An empty relative path puts the file straight in the item templates root, which
			// DeleteWizardFile never removes.
			wl.Add(new WizardFileInfo(StrConstants.RegCSharpProjects, StrConstants.LocItemTemplatesDir, "", "CR.OptionsPageItemWizard.vsz.cs", "CR.OptionsPageItemWizard.vsz"));
			wl.Add(new WizardFileInfo(StrConstants.RegCSharpProjects, StrConstants.LocItemTemplatesDir, "", "CR.StandardPlugInItemWizard.vsz.cs", "CR.StandardPlugInItemWizard.vsz"));
			wl.Add(new WizardFileInfo(StrConstants.RegCSharpProjects, StrConstants.LocItemTemplatesDir, "", "CR.ToolWindowItemWizard.vsz.cs", "CR.ToolWindowItemWizard.vsz"));
			wl.Add(new WizardFileInfo(StrConstants.RegCSharpProjects, StrConstants.LocProjectTemplatesDir, "", "SolriNex.vsdir.cs", "SolriNex.vsdir"));
			wl.Add(new WizardFileInfo(StrConstants.RegCSharpProjects, StrConstants.LocProjectTemplatesDir, "", "CR.SolriNexProjectWizard.vsz.cs", "CR.SolriNexProjectWizard.vsz"));
			#endregion

			#region VB
			// The Visual Basic entries mirror the C# ones, but the Visual Basic folder name
			// contains spaces.
			wl.Add(new WizardFileInfo(StrConstants.RegVBProjects, StrConstants.LocItemTemplatesDir, "Local Project Items\\SolriNex", "SolriNexLocal.vsdir.vb", "SolriNex.vsdir"));
			wl.Add(new WizardFileInfo(StrConstants.RegVBProjects, StrConstants.LocItemTemplatesDir, "Local Project Items", "SolriNexLocal.vsdir.vb", "SolriNex.vsdir"));
			wl.Add(new WizardFileInfo(StrConstants.RegVBProjects, StrConstants.LocItemTemplatesDir, "", "CR.OptionsPageItemWizard.vsz.vb", "CR.OptionsPageItemWizard.vsz"));
			wl.Add(new WizardFileInfo(StrConstants.RegVBProjects, StrConstants.LocItemTemplatesDir, "", "CR.StandardPlugInItemWizard.vsz.vb", "CR.StandardPlugInItemWizard.vsz"));
			wl.Add(new WizardFileInfo(StrConstants.RegVBProjects, StrConstants.LocItemTemplatesDir, "", "CR.ToolWindowItemWizard.vsz.vb", "CR.ToolWindowItemWizard.vsz"));
			wl.Add(new WizardFileInfo(StrConstants.RegVBProjects, StrConstants.LocProjectTemplatesDir, "", "SolriNex.vsdir.vb", "SolriNex.vsdir"));
			wl.Add(new WizardFileInfo(StrConstants.RegVBProjects, StrConstants.LocProjectTemplatesDir, "", "CR.SolriNexProjectWizard.vsz.vb", "CR.SolriNexProjectWizard.vsz"));
			#endregion

			// Typed copy of the list, returned unchanged by WizardFiles.
			wizardFiles = (WizardFileInfo[]) wl.ToArray(typeof(WizardFileInfo));
		}

		string GetProjectRegistryKey(string projectGUID) {
			// currentCfg stays null until InternalUninstall sets it, so calling this earlier
			// throws.
			return currentCfg.ProjectsRegistryKey + "\\" + projectGUID;
		}
		protected override string GetItemTemplatesPath(string projectGUID) {
			RegistryKey key = Registry.LocalMachine.OpenSubKey(GetProjectRegistryKey(projectGUID));
			if (key != null)
				return (string)key.GetValue("ItemTemplatesDir") + "\\";
			return string.Empty;
		}
		protected override string GetProjectsTemplatesPath(string projectGUID) {
			RegistryKey key = Registry.LocalMachine.OpenSubKey(GetProjectRegistryKey(projectGUID));
			if (key != null)
				return (string)key.GetValue("ProjectTemplatesDir") + "\\";
			return string.Empty;
		}
		protected override WizardFileInfo[] WizardFiles { get { return wizardFiles; } }
	}
}
