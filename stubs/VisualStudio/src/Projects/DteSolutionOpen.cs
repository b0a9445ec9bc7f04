// Stands in for the IDE (Visual Studio): opening a solution (.sln) with its C#/VB projects, VC++
// projects (.vcproj) and file-system web sites; the solution's projects and the VC projects'
// collection (DTE.GetObject("VCProjects"), whose VCProjectEngine property is the VC engine); the
// built-in commands Build.BuildSolution (the build manager's events around a build that checks
// each project's files: the stand-in has no compilers) and Project.AddExistingItem path.
using System;
using System.Collections;
using System.IO;
using System.Text.RegularExpressions;
using EnvDTE;

namespace VisualStudio
{
	public partial class DteSolution
	{
		public const string VCKind = "{8BC9CEB8-8B4A-11D0-8D11-00A0C91BC942}";
		public const string WebSiteKind = "{E24C65DC-7377-472B-9ABA-BC803B73C61A}";
		const string FolderKind = "{2150E333-8FDC-42A3-9474-1A3956D46DE8}";
		static readonly Regex ProjectLine = new Regex("^Project\\(\"(?<kind>[^\"]*)\"\\)\\s*=\\s*\"(?<name>[^\"]*)\"\\s*,\\s*\"(?<path>[^\"]*)\"");

		/// <summary>Closes the open solution and opens the .sln file with the projects it names
		/// (solution folders hold none).</summary>
		public void Open(string FileName)
		{
			Close(false);
			string full = Path.GetFullPath(FileName);
			string folder = Path.GetDirectoryName(full);
			foreach (string line in File.ReadAllLines(full))
			{
				Match match = ProjectLine.Match(line);
				if (!match.Success)
					continue;
				string kind = match.Groups["kind"].Value.ToUpperInvariant();
				string path = Path.GetFullPath(Path.Combine(folder, match.Groups["path"].Value.Replace('\\', Path.DirectorySeparatorChar)));
				if (kind == FolderKind)
					continue;
				if (kind == VCKind)
					projects.Add(new DteVCProject(dte, path).Proxy);
				else if (kind == WebSiteKind)
					projects.Add(new DteWebSite(dte, match.Groups["name"].Value, path).Proxy);
				else
					projects.Add(new DteProject(dte, path));
				projectFiles.Add(path);
			}
			solutionFile = full;
		}

		public Projects Projects { get { return (Projects)ComProxy.Create(new DteProjectList(dte, projects, null), typeof(Projects)); } }
		public Project Item(object index) { return Projects.Item(index); }
		public IEnumerator GetEnumerator() { return projects.GetEnumerator(); }

		/// <summary>The item of any project whose file is FileName; null when none has it.</summary>
		public ProjectItem FindProjectItem(string FileName)
		{
			string full = Path.GetFullPath(FileName);
			foreach (Project project in projects)
				foreach (ProjectItem item in project.ProjectItems)
					if (string.Equals(Path.GetFullPath(item.get_FileNames(1)), full, StringComparison.OrdinalIgnoreCase))
						return item;
			return null;
		}

		internal ArrayList ProjectList { get { return projects; } }

		/// <summary>Builds each project: it builds when every file it names exists. Null for a project
		/// that built, else its error.</summary>
		internal ArrayList Build()
		{
			ArrayList results = new ArrayList();
			foreach (Project project in projects)
			{
				string error = null;
				foreach (ProjectItem item in project.ProjectItems)
					if (error == null && !File.Exists(item.get_FileNames(1)))
						error = project.Name + ": error: the file " + item.get_FileNames(1) + " does not exist.";
				results.Add(error);
			}
			return results;
		}
	}

	/// <summary>A collection of projects (EnvDTE.Projects); the VC projects' one has the VC engine as
	/// its property VCProjectEngine.</summary>
	public class DteProjectList
	{
		readonly Dte dte;
		readonly ArrayList projects;
		readonly object engine;

		internal DteProjectList(Dte dte, ArrayList projects, object engine)
		{
			this.dte = dte;
			this.projects = projects;
			this.engine = engine;
		}
		public int Count { get { return projects.Count; } }
		public IEnumerator GetEnumerator() { return projects.GetEnumerator(); }
		public DTE DTE { get { return dte; } }
		public DTE Parent { get { return dte; } }

		/// <summary>By 1-based index or by name.</summary>
		public Project Item(object index)
		{
			if (!(index is string))
				return (Project)projects[Convert.ToInt32(index) - 1];
			foreach (Project project in projects)
				if (string.Equals(project.Name, (string)index, StringComparison.OrdinalIgnoreCase))
					return project;
			throw new ArgumentException("The solution has no project " + index + ".");
		}

		public Properties Properties
		{
			get
			{
				Hashtable values = new Hashtable();
				if (engine != null)
					values["VCProjectEngine"] = engine;
				return (Properties)ComProxy.Create(new DteValueProperties(values), typeof(Properties));
			}
		}
	}

	/// <summary>Read-only named values as automation properties.</summary>
	public class DteValueProperties
	{
		readonly Hashtable values;

		internal DteValueProperties(Hashtable values)
		{
			this.values = values;
		}
		public int Count { get { return values.Count; } }
		public Property Item(object index)
		{
			if (!values.ContainsKey(index))
				throw new ArgumentException("No property " + index + ".");
			return (Property)ComProxy.Create(new DteValueProperty((string)index, values[index]), typeof(Property));
		}
	}

	public class DteValueProperty
	{
		readonly string name;
		readonly object value;

		internal DteValueProperty(string name, object value)
		{
			this.name = name;
			this.value = value;
		}
		public string Name { get { return name; } }
		public object Value { get { return value; } }
		public object Object { get { return value; } }
	}

	public partial class DteProjectItems
	{
		/// <summary>Adds the file (in or below the project's folder) to the project as it is.</summary>
		public ProjectItem AddFromFile(string FileName)
		{
			string full = Path.GetFullPath(FileName);
			if (!File.Exists(full))
				throw new FileNotFoundException("The file " + full + " does not exist.", full);
			string include = full.StartsWith(project.Folder + Path.DirectorySeparatorChar) ? full.Substring(project.Folder.Length + 1) : full;
			string extension = project.Kind == DteProject.BasicKind ? ".vb" : ".cs";
			project.AddItem(string.Equals(Path.GetExtension(full), extension, StringComparison.OrdinalIgnoreCase) ? "Compile" : "Content", include.Replace('/', '\\'));
			project.Save();
			DteProjectItem item = new DteProjectItem(project, include);
			list.Add(item);
			return item;
		}
	}

	public partial class Dte
	{
		DteVCEngine vcEngine;

		internal DteSolution SolutionModel { get { return solution; } }
		internal DteVCEngine VCEngine
		{
			get
			{
				if (vcEngine == null)
					vcEngine = new DteVCEngine();
				return vcEngine;
			}
		}

		/// <summary>An object of the IDE by name: "VCProjects", the open solution's VC projects.</summary>
		public object GetObject(string Name)
		{
			if (Name != "VCProjects")
				throw new ArgumentException("The IDE has no object " + Name + ".");
			ArrayList list = new ArrayList();
			foreach (Project project in solution.ProjectList)
				if (project.Kind == DteSolution.VCKind)
					list.Add(project);
			return ComProxy.Create(new DteProjectList(this, list, VCEngine.Proxy), typeof(Projects));
		}

		void BuildSolutionCommand()
		{
			if (!solution.IsOpen)
				throw new InvalidOperationException("Build.BuildSolution needs an open solution.");
			BuildManager.BuildSolution();
		}

		/// <summary>Adds the file to the project whose folder holds it (the deepest such), else to the
		/// solution's first project.</summary>
		void AddExistingItemCommand(string args)
		{
			string file = System.IO.Path.GetFullPath(args.Trim('"'));
			Project target = null;
			int depth = -1;
			foreach (Project project in solution.ProjectList)
			{
				string folder = System.IO.Path.GetDirectoryName(project.FullName.TrimEnd(System.IO.Path.DirectorySeparatorChar));
				if (project.Kind == DteSolution.WebSiteKind)
					folder = project.FullName.TrimEnd(System.IO.Path.DirectorySeparatorChar);
				if (file.StartsWith(folder + System.IO.Path.DirectorySeparatorChar) && folder.Length > depth)
				{
					target = project;
					depth = folder.Length;
				}
			}
			if (target == null && solution.ProjectList.Count > 0)
				target = (Project)solution.ProjectList[0];
			if (target == null)
				throw new InvalidOperationException("Project.AddExistingItem needs an open project.");
			target.ProjectItems.AddFromFile(file);
		}

		/// <summary>Writes a line to the Output window's Build pane.</summary>
		internal void BuildOutput(string text)
		{
			OutputWindow output = (OutputWindow)WindowModel.Item(Constants.vsWindowKindOutput).Object;
			OutputWindowPane pane = null;
			foreach (OutputWindowPane existing in output.OutputWindowPanes)
				if (existing.Name == "Build")
					pane = existing;
			if (pane == null)
				pane = output.OutputWindowPanes.Add("Build");
			pane.OutputString(text + Environment.NewLine);
		}
	}
}
