/*
 * Loads one plug-in file through a MarshalByRefObject, which lets it be called across application
 * domains, and keeps the created entry. A null or empty name gives NotPlugIn, and any exception
 * during construction or the test load gives Failure.
 */
using System;
using System.Security.Policy;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Core;
using System.Security.Permissions;

namespace DevExpress.ZenmeRix.Loader {
	public class PluginAssemblyAppDomainManager : MarshalByRefObject {
		PlugInAssembly _PlugInAssembly;

		public DevExpress.SolriNex.Common.PlugInLoadResult LoadAssembly(string filename) {
			if ((filename == null) || (filename == string.Empty))
				return PlugInLoadResult.NotPlugIn;
			try { 
				_PlugInAssembly = new PlugInAssembly(filename);
				return _PlugInAssembly.TestLoad();
			} catch (Exception) {
				return PlugInLoadResult.Failure;
			}
		}

		public PlugInAssembly PlugInAssembly {
			get { return _PlugInAssembly; }
		}
	}
}
