// Stands in for the IDE (Visual Studio): a VC++ project kept as its real .vcproj file (the
// VisualStudioProject XML, its files the File elements under Files), seen as an EnvDTE.Project
// whose Object is the VC project (Microsoft.VisualStudio.VCProjectEngine.VCProject); and the VC
// engine, whose events (VCProjectEngineEvents) tell of the files added to a VC project.
using System;
using System.Collections;
using System.IO;
using System.Xml;
using EnvDTE;
using Microsoft.VisualStudio.VCProjectEngine;

namespace VisualStudio
{
	public class DteVCProject
	{
		readonly Dte dte;
		readonly string fullName;
		readonly XmlDocument document = new XmlDocument();
		readonly ArrayList files = new ArrayList();
		object proxy, vcProject;

		internal DteVCProject(Dte dte, string fullName)
		{
			this.dte = dte;
			this.fullName = fullName;
			document.Load(fullName);
			foreach (XmlElement file in document.SelectNodes("/VisualStudioProject/Files//File"))
				files.Add(new DteVCFile(this, file.GetAttribute("RelativePath")));
		}
		internal Project Proxy
		{
			get
			{
				if (proxy == null)
					proxy = ComProxy.Create(this, typeof(Project));
				return (Project)proxy;
			}
		}
		internal string Folder { get { return System.IO.Path.GetDirectoryName(fullName); } }

		public string Name
		{
			get
			{
				string name = document.DocumentElement.GetAttribute("Name");
				return name.Length > 0 ? name : System.IO.Path.GetFileNameWithoutExtension(fullName);
			}
		}
		public string FullName { get { return fullName; } }
		public string FileName { get { return fullName; } }
		public string Kind { get { return DteSolution.VCKind; } }
		public DTE DTE { get { return dte; } }
		public ProjectItems ProjectItems { get { return (ProjectItems)ComProxy.Create(new DteFileItems(Proxy, files, AddFile), typeof(ProjectItems)); } }

		/// <summary>The VC project object model (VCProject).</summary>
		public object Object
		{
			get
			{
				if (vcProject == null)
					vcProject = ComProxy.Create(new DteVCProjectModel(this), typeof(VCProject), typeof(VCProjectItem));
				return vcProject;
			}
		}

		/// <summary>Adds the file to the project's Files and saves the project; the VC engine's
		/// ItemAdded follows.</summary>
		internal DteFileItem AddFile(string path)
		{
			string full = System.IO.Path.GetFullPath(path);
			string relative = full.StartsWith(Folder + System.IO.Path.DirectorySeparatorChar) ? "." + full.Substring(Folder.Length) : full;
			relative = relative.Replace('/', '\\');
			XmlElement filesElement = (XmlElement)document.SelectSingleNode("/VisualStudioProject/Files");
			if (filesElement == null)
				filesElement = (XmlElement)document.DocumentElement.AppendChild(document.CreateElement("Files"));
			XmlElement element = (XmlElement)filesElement.AppendChild(document.CreateElement("File"));
			element.SetAttribute("RelativePath", relative);
			document.Save(fullName);
			DteVCFile file = new DteVCFile(this, relative);
			files.Add(file);
			dte.VCEngine.OnItemAdded(file.Proxy, Object);
			return file;
		}
	}

	/// <summary>The VC project's own object model.</summary>
	public class DteVCProjectModel
	{
		readonly DteVCProject project;

		internal DteVCProjectModel(DteVCProject project)
		{
			this.project = project;
		}
		public string Name { get { return project.Name; } }
		public string ProjectFile { get { return project.FullName; } }
		public object Object { get { return project.Proxy; } }
		public object AddFile(string bstrPath) { return ((DteVCFile)project.AddFile(bstrPath)).Proxy; }
	}

	/// <summary>A file of a VC project: its project item (EnvDTE.ProjectItem) and its VCFile.</summary>
	public class DteVCFile : DteFileItem
	{
		readonly string relativePath;
		object vcFile;

		internal DteVCFile(DteVCProject project, string relativePath)
			: base(project.Proxy, System.IO.Path.GetFullPath(System.IO.Path.Combine(project.Folder, relativePath.Replace('\\', System.IO.Path.DirectorySeparatorChar))))
		{
			this.relativePath = relativePath;
		}
		internal object Proxy
		{
			get
			{
				if (vcFile == null)
					vcFile = ComProxy.Create(this, typeof(VCFile), typeof(VCProjectItem));
				return vcFile;
			}
		}
		public string FullPath { get { return fullPath; } }
		public string RelativePath { get { return relativePath; } }
	}

	/// <summary>A project's files as its items.</summary>
	public class DteFileItems
	{
		internal delegate DteFileItem Adder(string path);
		readonly Project project;
		readonly ArrayList files;
		readonly Adder add;

		internal DteFileItems(Project project, ArrayList files, Adder add)
		{
			this.project = project;
			this.files = files;
			this.add = add;
		}
		public int Count { get { return files.Count; } }
		public Project ContainingProject { get { return project; } }
		public IEnumerator GetEnumerator()
		{
			ArrayList list = new ArrayList();
			foreach (DteFileItem file in files)
				list.Add(file.ItemProxy);
			return list.GetEnumerator();
		}
		/// <summary>By 1-based index or by name.</summary>
		public ProjectItem Item(object index)
		{
			if (!(index is string))
				return ((DteFileItem)files[Convert.ToInt32(index) - 1]).ItemProxy;
			foreach (DteFileItem file in files)
				if (string.Equals(file.Name, (string)index, StringComparison.OrdinalIgnoreCase))
					return file.ItemProxy;
			throw new ArgumentException("The project has no item " + index + ".");
		}
		public ProjectItem AddFromFile(string FileName)
		{
			if (add == null)
				throw new NotImplementedException();
			if (!File.Exists(FileName))
				throw new FileNotFoundException("The file " + FileName + " does not exist.", FileName);
			return add(FileName).ItemProxy;
		}
	}

	public class DteFileItem
	{
		readonly Project project;
		internal readonly string fullPath;
		object item;

		internal DteFileItem(Project project, string fullPath)
		{
			this.project = project;
			this.fullPath = fullPath;
		}
		internal ProjectItem ItemProxy
		{
			get
			{
				if (item == null)
					item = ComProxy.Create(this, typeof(ProjectItem));
				return (ProjectItem)item;
			}
		}
		public string Name { get { return System.IO.Path.GetFileName(fullPath); } }
		public short FileCount { get { return 1; } }
		public string get_FileNames(short index) { return fullPath; }
		public Project ContainingProject { get { return project; } }
		public DTE DTE { get { return project.DTE; } }
	}

	/// <summary>The VC engine: its events go to the handlers added to VCProjectEngineEvents.</summary>
	public class DteVCEngine
	{
		object proxy, events;

		internal object Proxy
		{
			get
			{
				if (proxy == null)
					proxy = ComProxy.Create(this, typeof(VCProjectEngine));
				return proxy;
			}
		}
		public object Events
		{
			get
			{
				if (events == null)
					events = ComProxy.Create(this, typeof(VCProjectEngineEvents));
				return events;
			}
		}

		public event _dispVCProjectEngineEvents_ItemAddedEventHandler ItemAdded;
		public event _dispVCProjectEngineEvents_ItemRemovedEventHandler ItemRemoved;
		public event _dispVCProjectEngineEvents_ItemRenamedEventHandler ItemRenamed;
		public event _dispVCProjectEngineEvents_ItemMovedEventHandler ItemMoved;

		internal void OnItemAdded(object item, object parent)
		{
			_dispVCProjectEngineEvents_ItemAddedEventHandler handler = ItemAdded;
			if (handler != null)
				handler(item, parent);
		}
	}
}
