/*
 * Places wizard template files under each development environment version's item or project
 * templates folders and removes them again. The base installer keeps the shared count and calls
 * InstallFeature, UninstallFeature or RollbackFeature for a version only when that count allows
 * it. These then act only when the InstallWizards parameter is "1". Each entry in WizardFiles is
 * mapped to a full destination path by GetTargetFileName. That path is used for extraction on
 * install and for deletion, with pruning of the emptied folder, on uninstall or rollback.
 */
using System;
using System.Collections;
using System.IO;
using Microsoft.Win32;

namespace DevExpress.ZenmeRix.Installer {
	/// <summary>
	/// Places project and item wizard templates for each version, counted under
	/// "SharedWizardsCount".
	/// </summary>
	public abstract class BaseZenmeRixWizardsInstaller : BaseZenmeRixInstaller {
		/// <summary>
		/// Both CopyWizardFiles and DeleteWizardFiles walk this list in full, so removal looks up
		/// exactly the entries that install placed.
		/// </summary>
		protected abstract WizardFileInfo[] WizardFiles { get; }
		/// <summary>
		/// Both path getters are called again by DeleteWizardFile to recognise the template roots,
		/// so they should return the same values on install and uninstall.
		/// </summary>
		protected abstract string GetItemTemplatesPath(string projectGUID);
		protected abstract string GetProjectsTemplatesPath(string projectGUID);
		/// <summary>
		/// Receives the full destination path after its folder has been created.
		/// </summary>
		protected abstract void ExtractWizardFile(WizardFileInfo wfi, string path);

		public BaseZenmeRixWizardsInstaller() : base() {}

		protected override string FeatureName {
			get { return "SharedWizardsCount"; }
		}

		/// <summary>
		/// Example: an item templates entry with root "C:\T", RelativePath "CSharp" and FileName
		/// "a.zip" gives "C:\T\CSharp\a.zip". The method returns null when the chosen root is
		/// empty.
		/// </summary>
		protected virtual string GetTargetFileName(WizardFileInfo wfi) {
			LogEntry();
			try {
				string itemTemplatesPath = GetItemTemplatesPath(wfi.ProjectGUID);
				string projectTemplatesPath = GetProjectsTemplatesPath(wfi.ProjectGUID);
				if(itemTemplatesPath == null) itemTemplatesPath = string.Empty;
				if(projectTemplatesPath == null) projectTemplatesPath = string.Empty;
				LogMessage("Vs item templates path is {0}.", itemTemplatesPath);
				LogMessage("Vs project templates path is {0}.", projectTemplatesPath);
				// Any location other than the item templates directory goes to the project
				// templates directory.
				string fileName = wfi.Location == StrConstants.LocItemTemplatesDir ? itemTemplatesPath : projectTemplatesPath;
				if(fileName == null || fileName.Length == 0) {
					LogMessage("Wizard destination file name is empty.");
					return null;
				}
				fileName = Path.Combine(fileName, wfi.RelativePath);
				fileName = Path.Combine(fileName, wfi.FileName);
				LogMessage("Wizard destination file name is {0}.", fileName);
				return fileName;
			}
			catch(Exception e) {
				LogException(e);
			}
			finally {
				LogExit();
			}
			// Reached only after an exception; callers treat an empty string like null and skip
			// the file.
			return string.Empty;
		}
		/// <summary>
		/// Every failure is logged here rather than thrown, so one bad entry does not stop
		/// CopyWizardFiles from handling the rest.
		/// </summary>
		protected virtual void CopyWizardFile(WizardFileInfo wfi) {
			try {
				string destFileName = GetTargetFileName(wfi);
				if(destFileName == null || destFileName.Length == 0)
					return;
				string dir = Path.GetDirectoryName(destFileName);
				if(!Directory.Exists(dir))
					Directory.CreateDirectory(dir);
				// The directory must exist before extraction, which is why it is created just
				// above.
				ExtractWizardFile(wfi, destFileName);
			}
			catch(Exception e) {
				LogException(e);
			}
		}
		protected virtual void DeleteWizardFile(WizardFileInfo wfi) {
			try {
				string destFileName = GetTargetFileName(wfi);
				if(destFileName == null || destFileName.Length == 0)
					return;
				// The folder is taken before the file is deleted so it can be pruned afterwards.
				string dir = Path.GetDirectoryName(destFileName);
				if(File.Exists(destFileName))
					File.Delete(destFileName);
				string itemTemplatesPath = GetItemTemplatesPath(wfi.ProjectGUID);
				string projectTemplatesPath = GetProjectsTemplatesPath(wfi.ProjectGUID);
				// The templates root itself is never removed, only the empty subfolders created
				// for the wizards. The roots may end with "\", which GetDirectoryName drops.
				char[] separators = new char[] { '\\', '/' };
				if(dir.ToLower().TrimEnd(separators) == itemTemplatesPath.ToLower().TrimEnd(separators) || dir.ToLower().TrimEnd(separators) == projectTemplatesPath.ToLower().TrimEnd(separators))
					return;
				// The folder is removed only when it has no files and no subfolders left, so a
				// folder still holding other wizards' files survives.
				DirectoryInfo di = new DirectoryInfo(dir);
				FileInfo[] files = di.GetFiles();
				DirectoryInfo[] dirs = di.GetDirectories();
				// Only one level is pruned; empty parent folders above it are left in place.
				if((files == null || files.Length == 0) && (dirs == null || dirs.Length == 0))
					Directory.Delete(dir);
			}
			catch(Exception e) {
				LogException(e);
			}
		}
		protected void CopyWizardFiles() {
			foreach(WizardFileInfo wfi in WizardFiles)
				CopyWizardFile(wfi);
		}
		protected void DeleteWizardFiles() {
			foreach(WizardFileInfo wfi in WizardFiles)
				DeleteWizardFile(wfi);
		}
		#region BaseZenmeRixInstaller implementation
		/// <summary>
		/// This runs only after the base has raised the count, and it is skipped when the version's
		/// parameter disables the feature.
		/// </summary>
		protected override void InstallFeature(VSConfiguration cfg, IDictionary stateSaver) {
			LogEntry();
			try {
				// The InstallWizards parameter must be exactly "1"; any other value, or none,
				// skips the wizards.
				string installWizards = GetPropertyValue("InstallWizards");
				if(installWizards == "1") {
					LogMessage("Installing wizards!");
					CopyWizardFiles();
				}
				else
					LogMessage("Wizards installation is disabled!");
			}
			finally {
				LogExit();
			}
		}
		/// <summary>
		/// This runs only when the base read a count of 0 or 1, meaning no other user of these
		/// files remains.
		/// </summary>
		protected override void UninstallFeature(VSConfiguration cfg, IDictionary stateSaver) {
			LogEntry();
			try {
				string installWizards = GetPropertyValue("InstallWizards");
				if(installWizards == "1") {
					LogMessage("Uninstalling wizards!");
					DeleteWizardFiles();
				}
				else
					LogMessage("Wizards are not installed!");
			}
			finally {
				LogExit();
			}
		}
		protected override void RollbackFeature(VSConfiguration cfg, IDictionary stateSaver) {
			LogEntry();
			try {
				string installWizards = GetPropertyValue("InstallWizards");
				if(installWizards == "1") {
					LogMessage("Rolling back wizards installation!");
					DeleteWizardFiles();
				}
				else
					LogMessage("Wizards are not installed!");
			}
			finally {
				LogExit();
			}
		}
		#endregion
	}
}
