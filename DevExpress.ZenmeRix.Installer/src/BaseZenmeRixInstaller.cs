/*
 * Runs a feature for each Visual Studio configuration and keeps a reference count on disk for each
 * feature and version. Install, Uninstall and Rollback first change that count through
 * IsConfigurationEnabledToInstall or IsConfigurationEnabledToUninstall. Each then calls the
 * subclass's InstallFeature, UninstallFeature or RollbackFeature only when the count allows it.
 * The count is a text file under the SETUPDIR installer parameter, so every installer that runs
 * the same feature shares it. Helpers read installer parameters, expand bracketed tags in text,
 * and write or delete files, logging failures instead of throwing.
 */
using System;
using System.Collections;
using System.IO;

namespace DevExpress.ZenmeRix.Installer {
	public abstract class BaseZenmeRixInstaller : VSFeatureInstaller {
		private const string STR_InstallDir = "InstallDir";
		private const string STR_Setup = "Setup";
		private const string STR_SetupDir = "SETUPDIR";
		private const string STR_Dot = ".";
		private const string STR_StartTag = "[";
		private const string STR_EndTag = "]";
		protected abstract string FeatureName { get; }
		protected abstract void InstallFeature(VSConfiguration cfg, IDictionary stateSaver);
		protected abstract void UninstallFeature(VSConfiguration cfg, IDictionary stateSaver);
		protected abstract void RollbackFeature(VSConfiguration cfg, IDictionary stateSaver);

		public BaseZenmeRixInstaller() : base() {}
		/// <summary>
		/// Taken from the InstallDir installer parameter; empty when there is no install context or
		/// parameter set.
		/// </summary>
		protected string ZenmeRixInstallDir {
			get {
				if((Context == null) || (Context.Parameters == null))
					return string.Empty;
				return Context.Parameters[STR_InstallDir];
			}
		}

		/// <summary>
		/// Returns the first line of the count file parsed as a base-10 integer. It returns 0 when
		/// the file is absent, and 0 after logging when the line is missing or not a number.
		/// </summary>
		private int ReadRefCount(string countFile) {
			if((countFile == null) || (!File.Exists(countFile)))
				return 0;
			int result = 0;
			StreamReader reader = new StreamReader(countFile);
			try {
				string value = reader.ReadLine();
				result = Convert.ToInt32(value, 10);
			}
			catch(Exception e) {
				LogException(e);
			}
			finally {
				if(reader != null)
					reader.Dispose();
			}
			return result;
		}

		/// <summary>
		/// Writes the count, creating the count file when it does not exist yet.
		/// </summary>
		private void WriteRefCount(string countFile, int value) {
			if(countFile == null)
				return;
			using(StreamWriter writer = new StreamWriter(countFile)) {
				writer.WriteLine(value);
			}
		}

		/// <summary>
		/// Adds delta to the count in SETUPDIR\Setup\&lt;FeatureName&gt;.&lt;ParameterName&gt;,
		/// such as AddinFile.VS2005, creating the Setup folder if needed, and returns the count as
		/// it was before the change. Without SETUPDIR it returns 0 for an increment and 1 for a
		/// decrement, so both install and uninstall go ahead.
		/// </summary>
		private int ChangeFeatureRefCount(VSConfiguration cfg, int delta) {
			string setupRootDir = Context.Parameters[STR_SetupDir];
			if((Context != null) && (setupRootDir != null)) {
				string setupDir = Path.Combine(setupRootDir, STR_Setup);
				if(!Directory.Exists(setupDir))
					Directory.CreateDirectory(setupDir);
				string fileName = FeatureName + STR_Dot + cfg.ParameterName;
				setupDir =  Path.Combine(setupDir, fileName);
				int refCount = ReadRefCount(setupDir);
				WriteRefCount(setupDir, refCount + delta);
				return refCount;
			}
			return delta > 0 ? 0 : 1;
		}

		protected string GetPropertyValue(string property) {
			if((property == null) || property.Length == 0)
				return string.Empty;
			if(Context == null)
				return string.Empty;
			return Context.Parameters[property];
		}

		/// <summary>
		/// Replaces each [Name] tag with the installer parameter of that name and rescans from the
		/// start after every replacement. For "dir=[TARGETDIR]bin" with TARGETDIR set to
		/// "D:\Tools\", the result is "dir=D:\Tools\bin". A tag for a missing parameter, or an
		/// empty "[]", is removed, and a '[' with no later ']' ends the scan unchanged.
		/// </summary>
		protected string ReplaceProperties(string file) {
			if((file == null) || file.Length == 0)
				return string.Empty;
			int startPos = file.IndexOf(STR_StartTag);
			if(startPos < 0)
				return file;
			while(startPos >= 0) {
				int endPos = file.IndexOf(STR_EndTag, startPos);
				if(endPos < 0) {
					break;
				}
				string str = file.Substring(0, startPos);
				string tag = file.Substring(startPos + 1, endPos - startPos - 1);
				string end = file.Substring(endPos + 1);
				string prop = GetPropertyValue(tag);
				file = str + prop + end;
				startPos = file.IndexOf(STR_StartTag);
			}
			return file;
		}

		/// <summary>
		/// Overwrites any existing file and creates its folder first; an empty path does nothing.
		/// </summary>
		protected void CopyFile(string path, string contents) {
			try {
				if((path == null) || (path.Length == 0))
					return;
				string dir = Path.GetDirectoryName(path);
				if(!Directory.Exists(dir))
					Directory.CreateDirectory(dir);
				using(StreamWriter writer = new StreamWriter(path)) {
					writer.Write(contents);
				}
			}
			catch(Exception e) {
				LogException(e);
			}
		}

		protected void DeleteFile(string path) {
			try {
				if((path == null) || (path.Length == 0))
					return;
				if(File.Exists(path))
					File.Delete(path);
			}
			catch(Exception e) {
				LogException(e);
			}
		}

		/// <summary>
		/// Enabled unless the configuration's parameter, such as VS2005, is present and not "1".
		/// The count is incremented whether or not the feature is enabled.
		/// </summary>
		protected bool IsConfigurationEnabledToInstall(VSConfiguration cfg) {
			bool installFeature = true;
			if(Context != null && Context.Parameters[cfg.ParameterName] != null)
				installFeature = (Context.Parameters[cfg.ParameterName] == "1");
			ChangeFeatureRefCount(cfg, 1);
			return installFeature;
		}
		/// <summary>
		/// True only for the last registration. A stored count of 2 becomes 1 and returns false, so
		/// the feature stays, while a count of 1 becomes 0 and returns true. A missing count file
		/// reads as 0 and also returns true.
		/// </summary>
		protected bool IsConfigurationEnabledToUninstall(VSConfiguration cfg) {
			return (ChangeFeatureRefCount(cfg, -1) <= 1);
		}

		#region VSFeatureInstallerBase Members
		/// <summary>
		/// Exceptions are logged and swallowed, so one configuration's failure does not stop the
		/// loop over the others; the count change made before it stays.
		/// </summary>
		protected override void Install(VSConfiguration cfg, IDictionary stateSaver) {
			LogEntry();
			try {
				if(!IsConfigurationEnabledToInstall(cfg))
					return;
				InstallFeature(cfg, stateSaver);
			}
			catch (Exception e) {
				LogException(e);
			}
			finally {
				LogExit();
			}
		}
		protected override void Uninstall(VSConfiguration cfg, IDictionary stateSaver) {
			LogEntry();
			try {
				if(!IsConfigurationEnabledToUninstall(cfg))
					return;
				UninstallFeature(cfg, stateSaver);
			}
			catch (Exception e) {
				LogException(e);
			}
			finally {
				LogExit();
			}
		}
		/// <summary>
		/// Uses the same decrement check as uninstall, undoing the increment that install made.
		/// </summary>
		protected override void Rollback(VSConfiguration cfg, IDictionary stateSaver) {
			LogEntry();
			try {
				if(!IsConfigurationEnabledToUninstall(cfg))
					return;
				RollbackFeature(cfg, stateSaver);
			}
			catch (Exception e) {
				LogException(e);
			}
			finally {
				LogExit();
			}
		}
		#endregion
	}
}
