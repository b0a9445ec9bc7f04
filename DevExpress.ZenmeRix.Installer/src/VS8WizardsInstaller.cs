/*
 * Runnable installer whose only change is supplying a VSConfiguration80 to the shared wizard
 * installer.
 */
using System.ComponentModel;
using Microsoft.Win32;

namespace DevExpress.ZenmeRix.Installer
{
	[RunInstaller(true)]
	public class VS8WizardsInstaller : VSWizardsInstaller
	{
		protected override VSConfiguration CreateConfiguration()
		{
			return new VSConfiguration80();
		}
	}
}
