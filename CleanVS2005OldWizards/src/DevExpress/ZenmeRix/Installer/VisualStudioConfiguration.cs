/*
 * Describes one Visual Studio version by its version string and DTE ProgID, and derives the
 * registry paths read for that version. Subclasses supply only the version-specific strings. The
 * base class composes keys from them, such as Software\Microsoft\VisualStudio\8.0\Projects.
 * IsInstalled decides whether a version is used at all, by looking for the ProgID under
 * HKEY_CLASSES_ROOT.
 */
using System;
using Microsoft.Win32;

namespace DevExpress.ZenmeRix.Installer {
	public abstract class VisualStudioConfiguration {
		/// <summary>
		/// This key is read under HKEY_LOCAL_MACHINE. For VersionString "7.1" it is
		/// Software\Microsoft\VisualStudio\7.1.
		/// </summary>
		public string RegistryKey { get { return "Software\\Microsoft\\VisualStudio\\" + VersionString; } }
		public abstract string ParameterName { get; }
		public abstract string VersionString { get; }
		public string AssemblyFoldersRegistryKey { get { return @"Software\Microsoft\.NETFramework\AssemblyFolders\DevExpress.Net"; } }
		public string AssemblyFoldersVersionedRegistryKey { get { return RegistryKey + "\\AssemblyFolders"; } }
		public string ProjectsRegistryKey { get { return RegistryKey + "\\Projects"; } }
		public abstract string WizardAppIDString { get; }
		public abstract string DTEProgID { get; }

		public bool IsInstalled {
			get {
				// The ProgID key only has to exist to count as installed; its contents are not
				// checked.
				RegistryKey rk = Registry.ClassesRoot.OpenSubKey(DTEProgID);
				return rk != null;
			}
		}
		public string AddinsRegistryKey { get { return RegistryKey + "\\Addins"; } }
		public string InstallDir {
			get {
				RegistryKey key = Registry.LocalMachine.OpenSubKey(RegistryKey);
				if (key != null)
					return (string) key.GetValue("InstallDir") + "\\";
				return String.Empty;
			}
		}
	}

	public class VisualStudioConfiguration_7_0 : VisualStudioConfiguration {
		public override string ParameterName { get { return "VS2002"; } }
		public override string VersionString { get { return "7.0"; } }
		public override string WizardAppIDString { get { return "VsWizard.VsWizardEngine"; } }
		public override string DTEProgID { get { return "VisualStudio.DTE.7"; } }
		public VisualStudioConfiguration_7_0() {
		}
	}

	public class VisualStudioConfiguration_7_1 : VisualStudioConfiguration {
		public override string ParameterName { get { return "VS2003"; } }
		public override string VersionString { get { return "7.1"; } }
		public override string WizardAppIDString { get { return "VsWizard.VsWizardEngine.7.1"; } }
		public override string DTEProgID { get { return "VisualStudio.DTE.7.1"; } }
		public VisualStudioConfiguration_7_1() {
		}
	}

	/// <summary>
	/// WizardsCleaner registers only this version.
	/// </summary>
	public class VisualStudioConfiguration_8_0 : VisualStudioConfiguration {
		public override string ParameterName { get { return "VS2005"; } }
		public override string VersionString { get { return "8.0"; } }
		public override string WizardAppIDString { get { return "VsWizard.VsWizardEngine.8.0"; } }
		public override string DTEProgID { get { return "VisualStudio.DTE.8.0"; } }
		public VisualStudioConfiguration_8_0() {
		}
	}
}
