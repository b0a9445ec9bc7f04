/*
 * Read-only description of one wizard file: its project-type GUID, a location marker that chooses
 * the template root, a path below that root, the installed file name and a resource name.
 */
namespace DevExpress.ZenmeRix.Installer {
	public class WizardFileInfo {
		string projectGUID;
		/// <summary>
		/// Compared against StrConstants.LocItemTemplatesDir; any other value selects the project
		/// templates root.
		/// </summary>
		string location;
		string relativePath;
		string fileName;
		string resourceFileName;

		public WizardFileInfo(string projectGUID, string location, string relativePath, string resourceFileName, string fileName) {
			this.projectGUID = projectGUID;
			this.location = location;
			this.relativePath = relativePath;
			this.fileName = fileName;
			this.resourceFileName = resourceFileName;
		}

		public string ProjectGUID { get { return projectGUID; } }
		public string Location { get { return location; } }
		public string RelativePath { get { return relativePath; } }
		public string FileName { get { return fileName; } }
		public string ResourceFileName { get { return resourceFileName; } }
	}
}
