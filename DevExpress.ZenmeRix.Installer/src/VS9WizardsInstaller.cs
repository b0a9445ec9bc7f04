/*
 * Same wizard installer as the shared base, configured with VSConfiguration90 instead.
 */
using System.ComponentModel;

namespace DevExpress.ZenmeRix.Installer {
	[RunInstaller(true)]
	public class VS9WizardsInstaller : VSWizardsInstaller {
		protected override VSConfiguration CreateConfiguration() {
			return new VSConfiguration90();
		}
	}
}
