// Stands in for the IDE (Visual Studio): the solution's file and its projects. Create writes the
// .sln file; each project added is written into it at once.
using System;
using System.Collections;
using System.IO;
using System.Text;
using EnvDTE;

namespace VisualStudio
{
	public partial class DteSolution
	{
		string solutionFile;
		readonly ArrayList projects = new ArrayList();

		public bool IsOpen { get { return IsOpened || solutionFile != null; } }

		/// <summary>The .sln file's full path; empty when the solution has none.</summary>
		public string FileName { get { return solutionFile ?? string.Empty; } }

		/// <summary>Starts a new, empty solution Destination\Name.sln.</summary>
		public void Create(string Destination, string Name)
		{
			Close(false);
			Directory.CreateDirectory(Destination);
			solutionFile = Path.GetFullPath(Path.Combine(Destination, Name + ".sln"));
			WriteSolution();
		}

		/// <summary>Opens a project file; Exclusive closes the solution first and starts one named after the project.</summary>
		public Project AddFromFile(string FileName, bool Exclusive)
		{
			if (Exclusive || !IsOpen)
				Create(Path.GetDirectoryName(Path.GetFullPath(FileName)), Path.GetFileNameWithoutExtension(FileName));
			return Add(FileName);
		}

		/// <summary>
		/// The older IDEs' project templates: the template is a project file, copied to Destination
		/// as ProjectName with the template's extension and opened.
		/// </summary>
		Project AddFromProjectFile(string FileName, string Destination, string ProjectName, bool Exclusive)
		{
			string target = Path.Combine(Destination, Path.GetFileNameWithoutExtension(ProjectName) + Path.GetExtension(FileName));
			Directory.CreateDirectory(Destination);
			File.Copy(FileName, target, true);
			if (Exclusive || !IsOpen)
				Create(Destination, Path.GetFileNameWithoutExtension(ProjectName));
			return Add(target);
		}

		Project Add(string file)
		{
			DteProject project = new DteProject(dte, file);
			projects.Add(project);
			projectFiles.Add(project.FullName);
			WriteSolution();
			return project;
		}

		void ClearProjects()
		{
			projects.Clear();
			solutionFile = null;
		}

		void WriteSolution()
		{
			if (solutionFile == null)
				return;
			StringBuilder text = new StringBuilder("Microsoft Visual Studio Solution File, Format Version 8.00\r\n");
			Uri folder = new Uri(Path.GetDirectoryName(solutionFile) + Path.DirectorySeparatorChar);
			foreach (Project project in projects)
			{
				string path = Uri.UnescapeDataString(folder.MakeRelativeUri(new Uri(project.FullName)).ToString()).Replace('/', '\\');
				text.Append("Project(\"").Append(project.Kind).Append("\") = \"").Append(project.Name).Append("\", \"").Append(path)
					.Append("\", \"{").Append(Guid.NewGuid().ToString().ToUpperInvariant()).Append("}\"\r\nEndProject\r\n");
			}
			File.WriteAllText(solutionFile, text.ToString());
		}
	}
}
