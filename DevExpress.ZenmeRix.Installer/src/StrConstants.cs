/*
 * Shared constants: the registry project-type GUIDs for C# and VB, the $(...) folder tokens, and
 * the namespace prefix of embedded resource names.
 */
namespace DevExpress.ZenmeRix.Installer {
	public sealed class StrConstants {						
		public const string RegCSharpProjects = "{FAE04EC0-301F-11d3-BF4B-00C04F79EFBC}";
		public const string RegVBProjects = "{F184B08F-C81C-45f6-A57F-5ABD9991F28F}";
		public const string LocProjectTemplatesDir = "$(ProjectTemplatesDir)";
		public const string LocItemTemplatesDir = "$(ItemTemplatesDir)";
		public const string LanguageID = "$(LanguageID)";

		public const string ManifestPath = "DevExpress.ZenmeRix.Installer";

		private StrConstants() {}
	}
}
