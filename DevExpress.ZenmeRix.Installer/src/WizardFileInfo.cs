/*
 * Holds one template entry: a project GUID, a location token such as $(ItemTemplatesDir), a
 * relative folder, the embedded resource name and the file name to write. Every value is fixed at
 * construction except RelativePath, which the installer rewrites when it substitutes the language
 * ID.
 */
using Microsoft.Win32;

namespace DevExpress.ZenmeRix.Installer
{
	public class WizardFileInfo
	{
		private string projectGUID;
		private string location;
		private string relativePath;
		private string fileName;
		private string resourceFileName;

		/// <summary>
		/// The resource name comes before the target file name in the parameters.
		/// </summary>
		public WizardFileInfo(string projectGUID, string location, string relativePath, string resourceFileName, string fileName)
		{
			this.projectGUID = projectGUID;
			this.location = location;
			this.relativePath = relativePath;
			this.fileName = fileName;
			this.resourceFileName = resourceFileName;
		}

		public string ProjectGUID { get { return projectGUID; } }
		public string Location { get { return location; } }
		public string RelativePath { get { return relativePath; } set { relativePath = value; } }
		public string FileName { get { return fileName; } }
		public string ResourceFileName { get { return resourceFileName; } }
	}
}
