/*
 * Removes installed wizard files for each Visual Studio configuration and then tidies the folders
 * they were in. Subclasses supply the file list and the two template roots for each project type.
 * GetTargetFileName joins the chosen root with an entry's relative path and file name.
 * DeleteWizardFile deletes that file and removes its folder if the folder is left empty, but never
 * a template root. Exceptions are swallowed, so a failing entry is skipped silently.
 */
using System;
using System.IO;
using Microsoft.Win32;

namespace DevExpress.ZenmeRix.Installer {
	public abstract class BaseZenmeRixWizardsInstaller: VisualStudioFeatureInstaller {
		protected abstract WizardFileInfo[] WizardFiles { get; }
		protected abstract string GetItemTemplatesPath(string projectGUID);
		protected abstract string GetProjectsTemplatesPath(string projectGUID);

		public BaseZenmeRixWizardsInstaller() {
		}

		protected virtual string GetTargetFileName(WizardFileInfo wfi) {
			string itemTemplatesPath = GetItemTemplatesPath(wfi.ProjectGUID);
			string projectsTemplatesPath = GetProjectsTemplatesPath(wfi.ProjectGUID);

			// Any location other than the item templates marker, including the project templates
			// marker, resolves to the project templates root.
			string directory = wfi.Location == StrConstants.LocItemTemplatesDir?
				itemTemplatesPath:
				projectsTemplatesPath;

			// An empty root yields null, which DeleteWizardFile treats as nothing to delete.
			if (directory == null || directory.Length == 0)
				return null;

			// Example: "C:\T\" + "LocalProjectItems\SolriNex" + "SolriNex.vsdir" gives
			// "C:\T\LocalProjectItems\SolriNex\SolriNex.vsdir"; an empty relative path leaves the
			// root unchanged.
			directory = Path.Combine(directory, wfi.RelativePath);
			directory = Path.Combine(directory, wfi.FileName);
			return directory;
		}

		protected void DeleteWizardFile(WizardFileInfo wfi) {
			try {
				string fn = GetTargetFileName(wfi);
				if (fn == null || fn.Length == 0)
					return;
				string dir = Path.GetDirectoryName(fn);

				if (File.Exists(fn))
					File.Delete(fn);

				string tmpDir = GetItemTemplatesPath(wfi.ProjectGUID);
				string prjDir = GetProjectsTemplatesPath(wfi.ProjectGUID);
				// GetDirectoryName strips the roots' trailing backslash, so "C:\T\" becomes "C:\T"
				// and can equal the folder of a file placed directly in the root.
				tmpDir = Path.GetDirectoryName(tmpDir);
				prjDir = Path.GetDirectoryName(prjDir);
				// This case-insensitive match keeps the template roots themselves from being
				// deleted.
				if (dir.ToLower() == tmpDir.ToLower() ||
					dir.ToLower() == prjDir.ToLower())
					return;

				DirectoryInfo curDir = new DirectoryInfo(dir);
				FileInfo[] files = curDir.GetFiles();
				DirectoryInfo[] directories = curDir.GetDirectories();
				// The folder is removed only when it has no files and no subfolders.
				if (files == null || files.Length == 0)
					if (directories == null || directories.Length == 0)
						Directory.Delete(dir, true);
			}
			catch (Exception) {
			}
		}

		protected override void Uninstall(VisualStudioConfiguration cfg) {
			try {
				if (!cfg.IsInstalled)
					return;

				foreach (WizardFileInfo wfi in WizardFiles)
					DeleteWizardFile(wfi);
			}
			catch (Exception) {
			}
		}
	}
}
