/*
 * Binds the add-in file installer to Visual Studio 8.0 and 9.0 by naming the configuration and the
 * resource folder and file, as in <ManifestPath>.VS2005.<AddinFilePart>.
 */
using System.ComponentModel;

namespace DevExpress.ZenmeRix.Installer {
	[RunInstaller(true)]
	public class VS8AddinFileInstaller : VSAddinFileInstaller {
		/// <summary>
		/// Called from the base constructor, so it builds a new object without touching instance
		/// state.
		/// </summary>
		protected override VSConfiguration CreateConfiguration() {
			return new VSConfiguration80();
		}
		protected override string AddinFilePart {
			get { return "DevExpressTools.Addin"; }
		}
		protected override string ResourcePathPart {
			get { return "VS2005"; }
		}
	}
	[RunInstaller(true)]
	public class VS9AddinFileInstaller : VSAddinFileInstaller {
		protected override VSConfiguration CreateConfiguration() {
			return new VSConfiguration90();
		}
		protected override string AddinFilePart {
			get { return "DevExpressToolsOrcas.Addin"; }
		}
		protected override string ResourcePathPart {
			get { return "VSOrcas"; }
		}
		protected override string AddinFileName {
			get { return "DevExpressToolsOrcas.Addin"; }
		}
	}
}
