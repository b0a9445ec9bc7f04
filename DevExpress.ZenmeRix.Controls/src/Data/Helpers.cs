using System;
using System.IO;
using System.Reflection;

namespace DevExpress.ZenmeRix.Controls.Data.Utils {
	public static class Helpers {
		/// <summary>
		/// Finds an assembly by its simple name, whatever version the full name asks for: first
		/// among the loaded ones, then beside this library and in the application folder. Null when
		/// it is nowhere.
		/// </summary>
		public static Assembly LoadWithPartialName(string name) {
			string simpleName = new AssemblyName(name).Name;
			foreach(Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
				if(assembly.GetName().Name == simpleName) return assembly;
			string[] folders = new string[] { Path.GetDirectoryName(typeof(Helpers).Assembly.Location), AppDomain.CurrentDomain.BaseDirectory };
			foreach(string folder in folders) {
				string path = Path.Combine(folder ?? string.Empty, simpleName + ".dll");
				if(File.Exists(path)) return Assembly.LoadFrom(path);
			}
			return null;
		}
	}
}
namespace DevExpress.ZenmeRix.Controls.Data.Design {
	public static class DisplayTypeNameHelper {
		public static string GetDisplayTypeName(Type type) { return type.Name; }
	}
}
