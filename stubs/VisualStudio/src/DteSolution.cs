// Stands in for the IDE (Visual Studio): the solution (EnvDTE.Solution, EnvDTE80.Solution2).
// Project templates are the .vstemplate zips under InstallDir\ProjectTemplates\<language>;
// a project created from one is real files in its destination folder.
using System;
using System.Collections;
using System.IO;
using System.IO.Compression;
using System.Xml;
using EnvDTE;
using EnvDTE80;

namespace VisualStudio
{
	public partial class DteSolution : Solution, Solution2
	{
		readonly Dte dte;
		readonly ArrayList projectFiles = new ArrayList();

		internal DteSolution(Dte dte)
		{
			this.dte = dte;
		}

		internal bool IsOpened { get { return projectFiles.Count > 0; } }

		/// <summary>
		/// The full path of the template named TemplateName in any folder below
		/// InstallDir\ProjectTemplates\Language; empty when there is none.
		/// </summary>
		public string GetProjectTemplate(string TemplateName, string Language)
		{
			string installDir = dte.InstallDir;
			if (string.IsNullOrEmpty(installDir))
				return string.Empty;
			string root = Path.Combine(installDir, "ProjectTemplates");
			if (!Directory.Exists(root))
				return string.Empty;
			foreach (string folder in Directory.GetDirectories(root))
			{
				if (!string.Equals(Path.GetFileName(folder), Language, StringComparison.OrdinalIgnoreCase))
					continue;
				foreach (string file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
				{
					if (string.Equals(Path.GetFileName(file), TemplateName, StringComparison.OrdinalIgnoreCase))
						return file;
				}
			}
			return string.Empty;
		}

		/// <summary>
		/// Unpacks the template's project into Destination: the project file named after ProjectName
		/// and its items, with $projectname$ and $safeprojectname$ replaced where the template asks
		/// for it. Exclusive closes the open solution first. Like the IDE, returns null.
		/// </summary>
		public Project AddFromTemplate(string FileName, string Destination, string ProjectName, bool Exclusive)
		{
			if (!string.Equals(Path.GetExtension(FileName), ".zip", StringComparison.OrdinalIgnoreCase))
				return AddFromProjectFile(FileName, Destination, ProjectName, Exclusive);
			if (Exclusive)
				Close(false);
			string name = Path.GetFileNameWithoutExtension(ProjectName);
			using (ZipArchive zip = ZipFile.OpenRead(FileName))
			{
				Directory.CreateDirectory(Destination);
				ZipArchiveEntry vstemplate = null;
				foreach (ZipArchiveEntry entry in zip.Entries)
					if (entry.Name.EndsWith(".vstemplate", StringComparison.OrdinalIgnoreCase))
						vstemplate = entry;
				if (vstemplate == null)
					throw new ArgumentException("The template " + FileName + " holds no .vstemplate file.");
				XmlDocument doc = new XmlDocument();
				using (Stream stream = vstemplate.Open())
					doc.Load(stream);
				XmlNamespaceManager ns = new XmlNamespaceManager(doc.NameTable);
				ns.AddNamespace("t", doc.DocumentElement.NamespaceURI);
				XmlElement project = (XmlElement)doc.SelectSingleNode("//t:TemplateContent/t:Project", ns);
				string projectFile = project.GetAttribute("File");
				string target = Path.Combine(Destination, name + Path.GetExtension(projectFile));
				Extract(zip, projectFile, target, project.GetAttribute("ReplaceParameters") == "true", name);
				foreach (XmlElement item in project.SelectNodes(".//t:ProjectItem", ns))
				{
					string targetName = item.GetAttribute("TargetFileName");
					Extract(zip, item.InnerText.Trim(), Path.Combine(Destination, targetName.Length > 0 ? targetName : item.InnerText.Trim()),
						item.GetAttribute("ReplaceParameters") == "true", name);
				}
				projectFiles.Add(target);
			}
			return null;
		}

		static void Extract(ZipArchive zip, string entryName, string target, bool replace, string projectName)
		{
			ZipArchiveEntry entry = zip.GetEntry(entryName);
			if (entry == null)
				throw new FileNotFoundException("The template has no " + entryName + ".");
			string text;
			using (StreamReader reader = new StreamReader(entry.Open()))
				text = reader.ReadToEnd();
			if (replace)
				text = text.Replace("$projectname$", projectName).Replace("$safeprojectname$", projectName.Replace(' ', '_').Replace('.', '_'));
			Directory.CreateDirectory(Path.GetDirectoryName(target));
			File.WriteAllText(target, text);
		}

		/// <summary>Closes the solution; saving it first is not supported by the stand-in.</summary>
		public void Close(bool SaveFirst)
		{
			if (SaveFirst)
				throw new NotImplementedException();
			projectFiles.Clear();
			ClearProjects();
		}
	}
}
