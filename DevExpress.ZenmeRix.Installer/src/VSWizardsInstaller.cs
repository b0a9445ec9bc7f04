/*
 * Installs C# and Visual Basic item and project template archives, held as embedded resources,
 * into a Visual Studio install's template folders. A subclass supplies the configuration. The
 * constructor registers that configuration with the base installer and then builds a fixed list of
 * WizardFileInfo entries. Any $(LanguageID) placeholder in those entries is resolved against
 * language folders under the configuration's InstallDir. The overrides give the base installer
 * this list, the ItemTemplates and ProjectTemplates roots, and a way to extract each resource.
 */
using System;
using System.IO;
using System.Collections;
using System.Reflection;
using System.Resources;
using Microsoft.Win32;

namespace DevExpress.ZenmeRix.Installer
{
	public abstract class VSWizardsInstaller : BaseZenmeRixWizardsInstaller
	{
		/// <summary>
		/// Created once through the subclass hook; its InstallDir drives the language folder probe.
		/// </summary>
		private VSConfiguration configuration;
		/// <summary>
		/// Built once in the constructor and exposed unchanged through WizardFiles.
		/// </summary>
		private WizardFileInfo[] wizardFiles;

		/// <summary>
		/// Called from this class's constructor, so an override runs before the subclass
		/// constructor body and must not rely on subclass fields.
		/// </summary>
		protected abstract VSConfiguration CreateConfiguration();

		public VSWizardsInstaller()
		{
			configuration = CreateConfiguration();
			AddConfiguration(configuration);

			// Must follow the configuration assignment because the language probe reads
			// configuration.InstallDir.
			LoadWizardFiles();
		}

		#region Wizard Files

		private void AddCsLocalItem(ArrayList wf, string folder, string item, string file)
		{
			// The fourth argument is the resource name and the fifth is the target file name,
			// matching the WizardFileInfo constructor order; the location token picks the item
			// templates root.
			wf.Add(new WizardFileInfo("{FAE04EC0-301F-11d3-BF4B-00C04F79EFBC}", "$(ItemTemplatesDir)", folder, item, file));
		}
		private void AddCsProjectItem(ArrayList wf, string folder, string item, string file)
		{
			wf.Add(new WizardFileInfo("{FAE04EC0-301F-11d3-BF4B-00C04F79EFBC}", "$(ProjectTemplatesDir)", folder, item, file));
		}
		private void AddVbLocalItem(ArrayList wf, string folder, string item, string file)
		{
			wf.Add(new WizardFileInfo("{F184B08F-C81C-45f6-A57F-5ABD9991F28F}", "$(ItemTemplatesDir)", folder, item, file));
		}
		private void AddVbProjectItem(ArrayList wf, string folder, string item, string file)
		{
			wf.Add(new WizardFileInfo("{F184B08F-C81C-45f6-A57F-5ABD9991F28F}", "$(ProjectTemplatesDir)", folder, item, file));
		}

		private void AddCsWizardFiles(ArrayList wf)
		{
			AddCsLocalItem(wf, "CSharp", "CSharp.Item.DXOptionsPage.zip", "DXOptionsPage.zip");
			AddCsLocalItem(wf, "CSharp", "CSharp.Item.DXStandardPlugIn.zip", "DXStandardPlugIn.zip");
			AddCsLocalItem(wf, "CSharp", "CSharp.Item.DXToolWindow.zip", "DXToolWindow.zip");

			AddCsProjectItem(wf, "CSharp\\ZenmeRix", "ZenmeRix.vstdir", "ZenmeRix.vstdir");
			AddCsProjectItem(wf, "CSharp\\ZenmeRix", "CSharp.Project.DXStandardPlugIn.zip", "DXStandardPlugIn.zip");
			AddCsProjectItem(wf, "CSharp\\ZenmeRix", "CSharp.Project.DXToolWindowPlugIn.zip", "DXToolWindowPlugIn.zip");
		}

		private void AddVbWizardFiles(ArrayList wf)
		{
			AddVbLocalItem(wf, "VisualBasic", "VisualBasic.Item.DXOptionsPage.zip", "DXOptionsPage.zip");
			AddVbLocalItem(wf, "VisualBasic", "VisualBasic.Item.DXStandardPlugIn.zip", "DXStandardPlugIn.zip");
			AddVbLocalItem(wf, "VisualBasic", "VisualBasic.Item.DXToolWindow.zip", "DXToolWindow.zip");

			AddVbProjectItem(wf, "VisualBasic\\ZenmeRix", "ZenmeRix.vstdir", "ZenmeRix.vstdir");
			AddVbProjectItem(wf, "VisualBasic\\ZenmeRix", "VisualBasic.Project.DXStandardPlugIn.zip", "DXStandardPlugIn.zip");
			AddVbProjectItem(wf, "VisualBasic\\ZenmeRix", "VisualBasic.Project.DXToolWindowPlugIn.zip", "DXToolWindowPlugIn.zip");
		}

		private void LoadWizardFiles()
		{
			ArrayList wf = new ArrayList();

			AddCsWizardFiles(wf);
			AddVbWizardFiles(wf);

			// Typed copy so WizardFiles returns WizardFileInfo[] without casts; it holds twelve
			// entries, six per language.
			wizardFiles = (WizardFileInfo[])wf.ToArray(typeof(WizardFileInfo));

			ReplaceLanguageId(wizardFiles);
		}

		private string GetVsLanguageId()
		{
			string[] langs = new string[]
				{
					/* English */  "1033",
					/* Japanese */ "1041",
					/* German */   "1031",
					/* French */   "1036",
					/* Spanish */  "1034",
					/* Italian */  "1040",
					/* Chinese */  "2052",
					/* Korean */   "1042"
				};

			// Probing stops at the first existing folder in list order, so with both 1031 and 1041
			// present, 1041 wins; 1033 is returned when none exist.
			string installDir = configuration.InstallDir;
			foreach(string lang in langs)
			{
				string langDir = Path.Combine(installDir, lang);
				if (Directory.Exists(langDir))
					return lang;
			}

			return "1033";
		}

		private void ReplaceLanguageId(WizardFileInfo[] files)
		{
			if ((files == null) || (files.Length == 0))
				return;
			
			string langId = GetVsLanguageId();
			int fileCount = files.Length;
			for (int i = 0; i < fileCount; i++)
			{
				WizardFileInfo wfi = files[i];
				string relPath = wfi.RelativePath;
				// Entries with no relative path are skipped; edits change the shared
				// WizardFileInfo objects in place.
				if ((relPath == null) || (relPath.Length == 0))
					continue;

				if (relPath.IndexOf("$(LanguageID)") < 0)
					continue;

				relPath = relPath.Replace("$(LanguageID)", langId);
				wfi.RelativePath = relPath;
			}
		}

		#endregion

		protected override string GetItemTemplatesPath(string projectGUID)
		{
			// currentCfg belongs to the base installer, not this class's field; when it is null,
			// no root path can be built and callers get null.
			if (currentCfg == null)
				return null;
			string vsInstallDir = currentCfg.InstallDir;
			return Path.Combine(vsInstallDir, "ItemTemplates");
		}

		protected override string GetProjectsTemplatesPath(string projectGUID)
		{
			if (currentCfg == null)
				return null;

			string vsInstallDir = currentCfg.InstallDir;
			return Path.Combine(vsInstallDir, "ProjectTemplates");
		}

		protected override void ExtractWizardFile(WizardFileInfo wfi, string path)
		{
			// The name is this prefix plus the entry's resource name, e.g.
			// CSharp.Item.DXOptionsPage.zip becomes
			// DevExpress.ZenmeRix.Installer.TemplatesVS2005.CSharp.Item.DXOptionsPage.zip, for
			// both subclasses alike.
			string name = "DevExpress.ZenmeRix.Installer.TemplatesVS2005." + wfi.ResourceFileName;
			ResourceUtils.ExtractResourceStream(Assembly.GetExecutingAssembly(), name, path);
		}

		protected override WizardFileInfo[] WizardFiles
		{
			get 
			{
				return wizardFiles;
			}
		}
	
	}
}
