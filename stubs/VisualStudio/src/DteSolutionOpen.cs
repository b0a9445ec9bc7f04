// Stands in for the IDE (Visual Studio): opening a solution (.sln) with its projects, the
// solution's project list, and adding an existing file to a project.
using System;
using System.Collections;
using System.IO;
using System.Text.RegularExpressions;
using EnvDTE;

namespace VisualStudio
{
	public partial class DteSolution
	{
		/// <summary>Opens the .sln file and each project it names.</summary>
		public void Open(string FileName)
		{
			Close(false);
			solutionFile = Path.GetFullPath(FileName);
			string folder = Path.GetDirectoryName(solutionFile);
			foreach (Match match in Regex.Matches(File.ReadAllText(solutionFile), "^Project\\(\"[^\"]*\"\\)\\s*=\\s*\"[^\"]*\",\\s*\"([^\"]*)\"", RegexOptions.Multiline))
			{
				string path = Path.Combine(folder, match.Groups[1].Value.Replace('\\', Path.DirectorySeparatorChar));
				if (!File.Exists(path))
					continue;
				DteProject project = new DteProject(dte, path);
				projects.Add(project);
				projectFiles.Add(project.FullName);
			}
		}
		public Projects Projects { get { return (Projects)ComProxy.Create(new DteProjects(dte, projects), typeof(Projects)); } }
	}

	public class DteProjects
	{
		readonly Dte dte;
		readonly ArrayList projects;
		internal DteProjects(Dte dte, ArrayList projects)
		{
			this.dte = dte;
			this.projects = projects;
		}
		public int Count { get { return projects.Count; } }
		public DTE DTE { get { return dte; } }
		public IEnumerator GetEnumerator() { return ((ArrayList)projects.Clone()).GetEnumerator(); }
		/// <summary>By 1-based index or by name.</summary>
		public Project Item(object index)
		{
			if (index is string)
			{
				foreach (DteProject project in projects)
					if (string.Equals(project.Name, (string)index, StringComparison.OrdinalIgnoreCase))
						return project;
				throw new ArgumentException("The solution has no project " + index + ".");
			}
			return (Project)projects[Convert.ToInt32(index) - 1];
		}
	}

	public partial class DteProjectItems
	{
		/// <summary>Adds the existing file to the project (a code file of its language compiles, any
		/// other is content), named relative to the project's folder when it is below it.</summary>
		public ProjectItem AddFromFile(string FileName)
		{
			string full = Path.GetFullPath(FileName);
			string folder = project.Folder + Path.DirectorySeparatorChar;
			string include = full.StartsWith(folder, StringComparison.OrdinalIgnoreCase) ? full.Substring(folder.Length) : full;
			string extension = project.Kind == DteProject.BasicKind ? ".vb" : ".cs";
			project.AddItem(string.Equals(Path.GetExtension(full), extension, StringComparison.OrdinalIgnoreCase) ? "Compile" : "Content", include);
			project.Save();
			DteProjectItem item = new DteProjectItem(project, include);
			list.Add(item);
			return item;
		}
	}
}
