/*
 * Describes one Visual Studio version by its registry paths, the installer parameter that selects
 * it, and its DTE ProgID. Subclasses supply only four strings each for 7.0, 7.1, 8.0 and 9.0.
 * Every registry path is built from VersionString, for example
 * Software\Microsoft\VisualStudio\8.0\Projects.
 */
using Microsoft.Win32;

namespace DevExpress.ZenmeRix.Installer {
	public abstract class VSConfiguration {
		public string RegistryKey {
			get { return @"Software\Microsoft\VisualStudio\" + VersionString; }
		}
		public string AssemblyFoldersRegistryKey {
			get { return @"Software\Microsoft\.NETFramework\AssemblyFolders\DevExpress.Net"; }
		}
		public string AssemblyFoldersVersionedRegistryKey {
			get { return RegistryKey + @"\AssemblyFolders"; }
		}
		public string ProjectsRegistryKey {
			get { return RegistryKey + @"\Projects"; }
		}
		/// <summary>
		/// Also names the reference-count file for a feature, as in AddinFile.VS2005.
		/// </summary>
		public abstract string ParameterName { get; }
		public abstract string VersionString { get; }
		public abstract string WizardAppIDString { get; }
		public abstract string DTEProgID { get; }

		/// <summary>
		/// A version counts as installed when its DTE ProgID exists under HKEY_CLASSES_ROOT;
		/// AddConfiguration leaves out versions that are not.
		/// </summary>
		public bool IsInstalled {
			get { 
				RegistryKey key = Registry.ClassesRoot.OpenSubKey(DTEProgID);
				return (key != null);
			}
		}

		public string AddinsRegistryKey {
			get { return RegistryKey + @"\Addins"; }
		}

		/// <summary>
		/// Reads the InstallDir value under HKLM and adds a backslash; empty when the version key
		/// is missing.
		/// </summary>
		public string InstallDir {
			get {
				RegistryKey key = Registry.LocalMachine.OpenSubKey(RegistryKey);
				if(key != null)
					return ((string)(key.GetValue("InstallDir"))) + "\\";
				else
					return string.Empty;
			}
		}
	}
	public class VSConfiguration70 : VSConfiguration {
		public override string ParameterName { get { return "VS2002"; } }
		public override string VersionString { get { return "7.0"; } }
		public override string WizardAppIDString { get { return "VsWizard.VsWizardEngine"; } }
		public override string DTEProgID { get { return "VisualStudio.DTE.7"; } }
	}
	public class VSConfiguration71 : VSConfiguration {
		public override string ParameterName { get { return "VS2003"; } }
		public override string VersionString { get { return "7.1"; } }
		public override string WizardAppIDString { get { return "VsWizard.VsWizardEngine.7.1"; } }
		public override string DTEProgID { get { return "VisualStudio.DTE.7.1"; } }
	}
	public class VSConfiguration80 : VSConfiguration {
		public override string ParameterName { get { return "VS2005"; } }
		public override string VersionString { get { return "8.0"; } }
		public override string WizardAppIDString { get { return "VsWizard.VsWizardEngine.8.0"; } }
		public override string DTEProgID { get { return "VisualStudio.DTE.8.0"; } }
	}
	public class VSConfiguration90 : VSConfiguration {
		public override string ParameterName { get { return "VSORCAS"; } }
		public override string VersionString { get { return "9.0"; } }
		public override string WizardAppIDString { get { return "VsWizard.VsWizardEngine.9.0"; } }
		public override string DTEProgID { get { return "VisualStudio.DTE.9.0"; } }
	}
}
