/*
 * Shared string constants: project-type GUIDs used as registry subkey names, and the location
 * markers that wizard entries use to pick a template root.
 */
namespace DevExpress.ZenmeRix.Installer {
	public sealed class StrConstants {
		public const string RegCSharpProjects = "{FAE04EC0-301F-11d3-BF4B-00C04F79EFBC}";
		public const string RegVBProjects = "{F184B08F-C81C-45f6-A57F-5ABD9991F28F}";

		public const string LocProjectTemplatesDir = "$(ProjectTemplatesDir)";
		public const string LocItemTemplatesDir = "$(ItemTemplatesDir)";

		public const string ManifestPath = "DevExpress.ZenmeRix.Installer";

		private StrConstants() {
		}
	}
}
