/*
 * Holds the Visual Studio versions found on the machine and runs a subclass's per-version
 * Uninstall over each of them, in the order they were added.
 */
using System;
using System.Collections;
using System.Security.Permissions;
using Microsoft.Win32;

namespace DevExpress.ZenmeRix.Installer {
	public class VisualStudioFeatureInstaller {
		protected VisualStudioConfiguration currentCfg = null;
		ArrayList configurations = new ArrayList();
		public VisualStudioFeatureInstaller() {
		}
		protected ArrayList Configurations { get { return configurations; } }
		protected void AddConfiguration(VisualStudioConfiguration configuration) {
			// Versions that are not installed are dropped here, so the list holds only detected
			// versions.
			if (configuration.IsInstalled)
				configurations.Add(configuration);
		}

		protected virtual void InternalUninstall() {
			try {
				foreach (VisualStudioConfiguration cfg in configurations) {
					// currentCfg must be set before the call, because subclasses read it to build
					// registry paths.
					currentCfg = cfg;
					Uninstall(cfg);
				}
			}
			catch (Exception) {
			}
		}

		protected virtual void Uninstall(VisualStudioConfiguration configuration) {
		}

		public void Uninstall() {
			InternalUninstall();
		}
	}
}
