/*
 * Entry point that builds a WizardsCleaner and runs its uninstall pass once.
 */
using System;
using DevExpress.ZenmeRix.Installer;

namespace CleanVS2005OldWizards {
	public class Program {
		[STAThread]
		public static void Main() {
			WizardsCleaner f = new DevExpress.ZenmeRix.Installer.WizardsCleaner();
			f.Uninstall();
		}
	}

}
