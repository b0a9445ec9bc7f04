/*
 * Installs or removes a Visual Studio add-in file for the one configuration a subclass supplies.
 * Install first deletes the SolriNex and ZenmeRix add-in registry keys for that version. Unless
 * the InstallAddinFile parameter is "false" in any letter case, it then reads the embedded add-in
 * file, fills its [Name] tags from installer parameters and writes the file. Uninstall and
 * rollback delete the same file. The target folder comes from the AddinFileInstallDir parameter,
 * or otherwise from the shared or per-user application data folder, depending on AllUsers.
 */
using System;
using System.IO;
using System.Collections;
using Microsoft.Win32;

namespace DevExpress.ZenmeRix.Installer {
	public abstract class VSAddinFileInstaller : BaseZenmeRixInstaller {
		private const string STR_AddinFileInstallDir = "AddinFileInstallDir";
		private const string STR_InstallAddinFile = "InstallAddinFile";
		private const string STR_AllUsers = "AllUsers";

		private const string STR_AppData = "Application Data";
		private const string STR_AddinFileDirPart = @"Microsoft\MSEnvShared\Addins";

		private string addinFileResource;

		protected abstract string ResourcePathPart { get; }
		protected abstract string AddinFilePart { get; }
		protected abstract VSConfiguration CreateConfiguration();

		/// <summary>
		/// The abstract members are called here, before any subclass constructor body runs, so
		/// their overrides must not rely on subclass fields.
		/// </summary>
		public VSAddinFileInstaller() : base() {
			VSConfiguration vsCfg = CreateConfiguration();
			AddConfiguration(vsCfg);
			addinFileResource = GetAddinFileResource();
		}

		protected override string FeatureName {
			get { return "AddinFile"; }
		}
		protected virtual string AddinFileName {
			get { return AddinFilePart; }
		}
		private string GetAddinFileResource() {
			return StrConstants.ManifestPath + "." + ResourcePathPart + "." + AddinFilePart;
		}
		/// <summary>
		/// When CommonApplicationData has a grandparent, as with C:\Documents and Settings\All
		/// Users\Application Data, it uses &lt;parent&gt;\Application Data. For a root-level folder
		/// such as C:\ProgramData the grandparent is null and the folder is used as is. Either way
		/// Microsoft\MSEnvShared\Addins is appended.
		/// </summary>
		private string GetAllUsersAddinInstallDir() {
			string dir = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
			string parent = Path.GetDirectoryName(dir);
			string parParent = Path.GetDirectoryName(parent);
			string appData = dir;
			if(parParent != null && parParent.Length > 0)
				appData = Path.Combine(parent, STR_AppData);
			return Path.Combine(appData, STR_AddinFileDirPart);
		}
		private string GetUserAddinInstallDir() {
			string dir = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
			return Path.Combine(dir, STR_AddinFileDirPart);
		}
		private string GetAddinFilePath() {
			string dir = GetPropertyValue(STR_AddinFileInstallDir);
			if(dir == null || dir.Length == 0) {
				string allUsers = GetPropertyValue(STR_AllUsers);
				// Only the exact strings "1" and "true" select the shared folder.
				if(allUsers == "1" || allUsers == "true")
					dir = GetAllUsersAddinInstallDir();
				else
					dir = GetUserAddinInstallDir();
			}
			return Path.Combine(dir, AddinFilePart);
		}
		private void CopyAddinFile() {
			try {
				string path = GetAddinFilePath();
				string contents = ResourceUtils.GetResourceFileAsString(addinFileResource);
				contents = ReplaceProperties(contents);
				CopyFile(path, contents);
			}
			catch(Exception e) {
				LogException(e);
			}
		}
		private void DeleteAddinFile() {
			try {
				string path = GetAddinFilePath();
				DeleteFile(path);
			}
			catch(Exception e) {
				LogException(e);
			}
		}
		private void ClearRegistrationInRegistry() {
			try {
				string key = currentCfg.AddinsRegistryKey + @"\SolriNex";
				// Passing false means a missing key raises no error; the current-user and machine
				// keys are both removed.
				Registry.CurrentUser.DeleteSubKey(key, false);
				Registry.LocalMachine.DeleteSubKey(key, false);
				key = currentCfg.AddinsRegistryKey + @"\ZenmeRix";
				Registry.CurrentUser.DeleteSubKey(key, false);
				Registry.LocalMachine.DeleteSubKey(key, false);
			}
			catch(Exception e) {
				LogException(e);
			}
		}
		#region BaseZenmeRixInstaller Members
		protected override void InstallFeature(VSConfiguration cfg, IDictionary stateSaver) {
			ClearRegistrationInRegistry();
			string installAddinFile = GetPropertyValue(STR_InstallAddinFile);
			if(installAddinFile != null && installAddinFile.Length > 0 && installAddinFile.ToLower() == "false")
				return;
			CopyAddinFile();
		}
		protected override void UninstallFeature(VSConfiguration cfg, IDictionary stateSaver) {
			DeleteAddinFile();
		}
		protected override void RollbackFeature(VSConfiguration cfg, IDictionary stateSaver) {
			DeleteAddinFile();
		}
		#endregion
	}
}
