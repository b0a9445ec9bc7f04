/*
 * Builds a fixed list of C# and Visual Basic template files and hands it, with a version-specific
 * configuration, to the base wizard installer. The constructor asks the subclass for its
 * configuration, registers it, and then builds the list. That order matters because building the
 * list reads the configuration's install directory. Each concrete subclass chooses the embedded
 * resource folder that templates are extracted from.
 */
using System;
using System.Collections;
using System.Configuration.Install;
using System.IO;
using System.Reflection;
using System.ComponentModel;
using Microsoft.Win32;
namespace DevExpress.ZenmeRix.Installer { 
	public abstract class VSWizardsInstaller : BaseZenmeRixWizardsInstaller {
		VSConfiguration configuration; 
		WizardFileInfo[] wizardFiles; 
		/// <summary>
		/// CreateConfiguration runs before any subclass constructor body, so its overrides must not
		/// depend on state set there.
		/// </summary>
		public VSWizardsInstaller() : base() {
			configuration = CreateConfiguration(); 
			AddConfiguration(configuration); 
			LoadWizardFiles(); 
		} 
		protected abstract VSConfiguration CreateConfiguration();
		#region AddWizardFile
		/// <summary>
		/// The item argument is stored as the resource name and file as the on-disk name, matching
		/// WizardFileInfo's constructor, which takes resourceFileName before fileName.
		/// </summary>
		void AddCsLocalItem(ArrayList wf, string folder, string item, string file) {
			wf.Add(new WizardFileInfo("{FAE04EC0-301F-11d3-BF4B-00C04F79EFBC}", "$(ItemTemplatesDir)", folder, item, file));
		}
		void AddCsProjectItem(ArrayList wf, string folder, string item, string file) {
			wf.Add(new WizardFileInfo("{FAE04EC0-301F-11d3-BF4B-00C04F79EFBC}", "$(ProjectTemplatesDir)", folder, item, file));
		}
		void AddVbLocalItem(ArrayList wf, string folder, string item, string file) {
			wf.Add(new WizardFileInfo("{F184B08F-C81C-45f6-A57F-5ABD9991F28F}", "$(ItemTemplatesDir)", folder, item, file));
		}

		void AddVbProjectItem(ArrayList wf, string folder, string item, string file) {
			wf.Add(new WizardFileInfo("{F184B08F-C81C-45f6-A57F-5ABD9991F28F}", "$(ProjectTemplatesDir)", folder, item, file));
		}
		#endregion 
		#region AddCsWizardFiles
		/// <summary>
		/// A name such as DXStandardPlugIn.zip appears both as an item and as a project template;
		/// the two entries are told apart only by their location macro.
		/// </summary>
		void AddCsWizardFiles(ArrayList wf) {
			AddCsLocalItem(wf, @"CSharp\ZenmeRix", "CSharp.Item.DXOptionsPage.zip", "DXOptionsPage.zip");
			AddCsLocalItem(wf, @"CSharp\ZenmeRix", "CSharp.Item.DXStandardPlugIn.zip", "DXStandardPlugIn.zip");
			AddCsLocalItem(wf, @"CSharp\ZenmeRix", "CSharp.Item.DXToolWindow.zip", "DXToolWindow.zip");
			AddCsProjectItem(wf, @"CSharp\ZenmeRix", "ZenmeRix.vstdir", "ZenmeRix.vstdir");
			AddCsProjectItem(wf, @"CSharp\ZenmeRix", "CSharp.Project.DXStandardPlugIn.zip", "DXStandardPlugIn.zip");
			AddCsProjectItem(wf, @"CSharp\ZenmeRix", "CSharp.Project.DXToolWindowPlugIn.zip", "DXToolWindowPlugIn.zip");
		}
		#endregion 
		#region AddVbWizardFiles
		void AddVbWizardFiles(ArrayList wf) {
			AddVbLocalItem(wf, @"VisualBasic\ZenmeRix", "VisualBasic.Item.DXOptionsPage.zip", "DXOptionsPage.zip");
			AddVbLocalItem(wf, @"VisualBasic\ZenmeRix", "VisualBasic.Item.DXStandardPlugIn.zip", "DXStandardPlugIn.zip");
			AddVbLocalItem(wf, @"VisualBasic\ZenmeRix", "VisualBasic.Item.DXToolWindow.zip", "DXToolWindow.zip");
			AddVbProjectItem(wf, @"VisualBasic\ZenmeRix", "ZenmeRix.vstdir", "ZenmeRix.vstdir");
			AddVbProjectItem(wf, @"VisualBasic\ZenmeRix", "VisualBasic.Project.DXStandardPlugIn.zip", "DXStandardPlugIn.zip");
			AddVbProjectItem(wf, @"VisualBasic\ZenmeRix", "VisualBasic.Project.DXToolWindowPlugIn.zip", "DXToolWindowPlugIn.zip");
		}
		#endregion 
		void LoadWizardFiles() {
			ArrayList wf = new ArrayList(); 
			AddCsWizardFiles(wf); 
			AddVbWizardFiles(wf); 
			// ToArray with an element type returns a typed WizardFileInfo[], so the cast succeeds;
			// entries keep C#-then-VB order.
			wizardFiles = (WizardFileInfo[])wf.ToArray(typeof(WizardFileInfo));
			ReplaceLanguageId(wizardFiles);
		} 
		#region GetVsLanguageId
		/// <summary>
		/// Returns the first id whose subfolder exists under InstallDir. For example, if only
		/// InstallDir\1041 exists, the result is "1041". If none exists, it falls back to "1033",
		/// so it never returns null. A null InstallDir makes Path.Combine throw.
		/// </summary>
		string GetVsLanguageId() {
			string[] languageIds = new string[] { "1033", "1041", "1031", "1036", "1034", "1040", "2052", "1042" };
			string baseInstallDir = configuration.InstallDir;
			int count = languageIds.Length;
			for(int i = 0; i < count; i++) {
				string id = languageIds[i];
				string installDir = Path.Combine(baseInstallDir, id);
				if(Directory.Exists(installDir))
					return id;
			}
			return "1033";
		}
		#endregion
		#region ReplaceLanguageId
		/// <summary>
		/// Edits RelativePath in place on the array's elements, replacing every $(LanguageID).
		/// Null, empty or macro-free paths are left as they are.
		/// </summary>
		void ReplaceLanguageId(WizardFileInfo[] files) {
			if(files == null || files.Length == 0)
				return;
			string langId = GetVsLanguageId();
			int count = files.Length;
			for(int i = 0; i < count; i++) {
				WizardFileInfo file = files[i];
				string relGuid = file.RelativePath;
				if(relGuid != null && relGuid.Length > 0) {
					if(relGuid.IndexOf("$(LanguageID)") >= 0) {
						relGuid = relGuid.Replace("$(LanguageID)", langId);
						file.RelativePath = relGuid;
					}
				}
			}
		}
		#endregion
		#region Overriden methods
		/// <summary>
		/// Reads the base class's currentCfg rather than the configuration field, and returns null
		/// while that is unset. projectGUID is ignored, so both languages share one ItemTemplates
		/// folder.
		/// </summary>
		protected override string GetItemTemplatesPath(string projectGUID) {
			if (currentCfg == null)
				return null;
			string vsDir = currentCfg.InstallDir;
			return Path.Combine(vsDir, "ItemTemplates");
		}
		protected override string GetProjectsTemplatesPath(string projectGUID) {
			if (currentCfg == null)
				return null;
			string vsDir = currentCfg.InstallDir;
			return Path.Combine(vsDir, "ProjectTemplates");
		}
		protected override WizardFileInfo[] WizardFiles {
			get {
				return wizardFiles;
			}
		}
		#endregion
	} 
	/// <summary>
	/// RunInstaller(true) exposes this class to the install framework. It differs from
	/// VS9WizardsInstaller only in its configuration type and resource prefix.
	/// </summary>
	[RunInstaller(true)]
	public class VS8WizardsInstaller : VSWizardsInstaller {
		protected override VSConfiguration CreateConfiguration() {
			return new VSConfiguration80(); }
		protected override void ExtractWizardFile(WizardFileInfo wfi, string path) { 
			// The resource name is a fixed prefix plus ResourceFileName. For example,
			// "CSharp.Item.DXOptionsPage.zip" becomes
			// "DevExpress.ZenmeRix.Installer.TemplatesVS2005.CSharp.Item.DXOptionsPage.zip".
			string resource = "DevExpress.ZenmeRix.Installer.TemplatesVS2005." + wfi.ResourceFileName;
			ResourceUtils.ExtractResourceStream(Assembly.GetExecutingAssembly(), resource, path); 
		} 
	} 
	[RunInstaller(true)]
	public class VS9WizardsInstaller : VSWizardsInstaller {
		protected override VSConfiguration CreateConfiguration() {
			return new VSConfiguration90(); }
		protected override void ExtractWizardFile(WizardFileInfo wfi, string path) { 
			string resource = "DevExpress.ZenmeRix.Installer.TemplatesVS2008." + wfi.ResourceFileName;
			ResourceUtils.ExtractResourceStream(Assembly.GetExecutingAssembly(), resource, path); 
		} 
	} 
	/// <summary>
	/// Everything except RelativePath is fixed at construction. RelativePath stays writable so the
	/// language macro can be substituted after the list is built.
	/// </summary>
	public class WizardFileInfo {
		string projectGUID; 
		string location; 
		string relativePath; 
		string fileName; 
		string resourceFileName; 
		public WizardFileInfo(string projectGUID, string location, string relativePath, string resourceFileName, string fileName) {
			this.projectGUID = projectGUID; 
			this.location = location; 
			this.relativePath = relativePath; 
			this.fileName = fileName; 
			this.resourceFileName = resourceFileName; 
		} 
		public string ProjectGUID { get { return projectGUID; } }
		public string Location { get { return location; } }
		public string RelativePath { get { return relativePath; } set { relativePath = value; } }
		public string FileName { get { return fileName; } }
		public string ResourceFileName { get { return resourceFileName; } }
	} 
}
