// Stands in for the IDE (Visual Studio): a project (EnvDTE.Project, VSLangProj.VSProject) kept as
// its real MSBuild project file, which every change rewrites at once. Properties are the elements
// of the first unconditioned PropertyGroup, a configuration's properties those of the PropertyGroup
// whose Condition names it; references are Reference items (HintPath, Private; without a HintPath the
// framework's library of the name), items are Compile
// (code files) or Content items with their files in the project's folder; ProjectReference items
// are references to another project of the solution.
using System;
using System.Collections;
using System.IO;
using System.Xml;
using EnvDTE;
using VSLangProj;

namespace VisualStudio
{
	public partial class DteProject : Project, VSProject
	{
		public const string CSharpKind = "{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}";
		public const string BasicKind = "{F184B08F-C81C-45F6-A57F-5ABD9991F28F}";
		const string MSBuild = "http://schemas.microsoft.com/developer/msbuild/2003";

		readonly Dte dte;
		readonly string fullName;
		readonly XmlDocument document = new XmlDocument();
		readonly DteProjectItems items;

		internal DteProject(Dte dte, string fullName)
		{
			this.dte = dte;
			this.fullName = Path.GetFullPath(fullName);
			document.Load(this.fullName);
			items = new DteProjectItems(this);
			foreach (XmlElement item in Select("/m:Project/m:ItemGroup/m:Compile|/m:Project/m:ItemGroup/m:Content"))
				items.list.Add(new DteProjectItem(this, item.GetAttribute("Include")));
		}

		internal Dte Dte { get { return dte; } }
		internal string Folder { get { return Path.GetDirectoryName(fullName); } }

		internal XmlNodeList Select(string xpath)
		{
			XmlNamespaceManager ns = new XmlNamespaceManager(document.NameTable);
			ns.AddNamespace("m", MSBuild);
			return document.SelectNodes(xpath, ns);
		}

		internal XmlElement NewElement(XmlElement parent, string name)
		{
			return (XmlElement)parent.AppendChild(document.CreateElement(name, MSBuild));
		}

		internal XmlElement AddItem(string kind, string include)
		{
			XmlNodeList groups = Select("/m:Project/m:ItemGroup[m:" + kind + "]");
			XmlElement group = groups.Count > 0 ? (XmlElement)groups[0] : null;
			if (group == null)
			{
				group = document.CreateElement("ItemGroup", MSBuild);
				XmlNodeList imports = Select("/m:Project/m:Import");
				if (imports.Count > 0)
					document.DocumentElement.InsertBefore(group, imports[0]);
				else
					document.DocumentElement.AppendChild(group);
			}
			XmlElement item = NewElement(group, kind);
			item.SetAttribute("Include", include);
			return item;
		}

		internal void Save()
		{
			document.Save(fullName);
		}

		public string Name { get { return Path.GetFileNameWithoutExtension(fullName); } set { throw new NotImplementedException(); } }
		public string FileName { get { return fullName; } }
		public string FullName { get { return fullName; } }
		public DTE DTE { get { return dte; } }

		/// <summary>The language's project GUID, by the project file's extension.</summary>
		public string Kind
		{
			get { return string.Equals(Path.GetExtension(fullName), ".vbproj", StringComparison.OrdinalIgnoreCase) ? BasicKind : CSharpKind; }
		}

		public ProjectItems ProjectItems { get { return items; } }

		public Properties Properties
		{
			get { return new DteProperties(this, (XmlElement)Select("/m:Project/m:PropertyGroup[not(@Condition)]")[0]); }
		}

		public ConfigurationManager ConfigurationManager { get { return new DteConfigurationManager(this); } }

		/// <summary>The language-specific project object (VSLangProj.VSProject).</summary>
		public object Object { get { return this; } }

		public References References { get { return new DteReferences(this); } }
		public Project Project { get { return this; } }

		public void Save(string FileName)
		{
			if (!string.IsNullOrEmpty(FileName))
				throw new NotImplementedException();
			Save();
		}
	}

	public partial class DteProjectItems : ProjectItems
	{
		readonly DteProject project;
		internal readonly ArrayList list = new ArrayList();

		internal DteProjectItems(DteProject project)
		{
			this.project = project;
		}

		public Project ContainingProject { get { return project; } }
		public int Count { get { return list.Count; } }
		public IEnumerator GetEnumerator() { return list.GetEnumerator(); }

		/// <summary>By 1-based index or by name.</summary>
		public ProjectItem Item(object index)
		{
			if (index is string)
			{
				foreach (DteProjectItem item in list)
					if (string.Equals(item.Name, (string)index, StringComparison.OrdinalIgnoreCase))
						return item;
				throw new ArgumentException("The project has no item " + index + ".");
			}
			return (ProjectItem)list[Convert.ToInt32(index) - 1];
		}

		/// <summary>
		/// Copies the template file into the project's folder under Name and adds it to the
		/// project: a code file of the project's language compiles, any other is content. Like the
		/// IDE, refuses a name the folder already holds.
		/// </summary>
		public ProjectItem AddFromTemplate(string FileName, string Name)
		{
			string target = Path.Combine(project.Folder, Name);
			if (File.Exists(target))
				throw new System.Runtime.InteropServices.COMException("The file " + target + " already exists.", unchecked((int)0x80070050));
			File.Copy(FileName, target);
			string extension = project.Kind == DteProject.BasicKind ? ".vb" : ".cs";
			project.AddItem(string.Equals(Path.GetExtension(Name), extension, StringComparison.OrdinalIgnoreCase) ? "Compile" : "Content", Name);
			project.Save();
			DteProjectItem item = new DteProjectItem(project, Name);
			list.Add(item);
			return item;
		}
	}

	public partial class DteProjectItem : ProjectItem
	{
		readonly DteProject project;
		readonly string include;

		internal DteProjectItem(DteProject project, string include)
		{
			this.project = project;
			this.include = include;
		}

		public string Name { get { return Path.GetFileName(include); } set { throw new NotImplementedException(); } }
		public Project ContainingProject { get { return project; } }
		public short FileCount { get { return 1; } }
		public string get_FileNames(short index) { return Path.Combine(project.Folder, include); }

		/// <summary>Opens the item's file in an editor window of the given view.</summary>
		public Window Open(string ViewKind)
		{
			return new DteDocumentWindow(project.Dte, get_FileNames(1), ViewKind);
		}
	}

	/// <summary>An editor window on a file.</summary>
	public partial class DteDocumentWindow : Window
	{
		readonly Dte dte;
		readonly string file;
		readonly string viewKind;

		internal DteDocumentWindow(Dte dte, string file, string viewKind)
		{
			this.dte = dte;
			this.file = file;
			this.viewKind = viewKind;
		}

		public string Caption { get { return Path.GetFileName(file); } set { throw new NotImplementedException(); } }
		internal string File { get { return file; } }

		/// <summary>Brings the window to the front: it becomes the IDE's active document window.</summary>
		public void Activate()
		{
			dte.ActiveDocumentWindow = this;
		}
	}

	public partial class DteProperties : Properties
	{
		readonly DteProject project;
		readonly XmlElement group;

		internal DteProperties(DteProject project, XmlElement group)
		{
			this.project = project;
			this.group = group;
		}

		/// <summary>The property by name; one the group does not hold yet reads as empty.</summary>
		public Property Item(object index)
		{
			return new DteProperty(project, group, (string)index);
		}
	}

	public partial class DteProperty : Property
	{
		static readonly string[] StartActions = { "Project", "Program", "URL", "None" };

		readonly DteProject project;
		readonly XmlElement group;
		readonly string name;

		internal DteProperty(DteProject project, XmlElement group, string name)
		{
			this.project = project;
			this.group = group;
			this.name = name;
		}

		public string Name { get { return name; } }

		XmlElement Element
		{
			get
			{
				foreach (XmlNode node in group.ChildNodes)
					if (node is XmlElement && node.LocalName == name)
						return (XmlElement)node;
				return null;
			}
		}

		/// <summary>The element's text; StartAction (VSLangProj.prjStartAction) is kept by its name as MSBuild does.</summary>
		public object Value
		{
			get
			{
				XmlElement element = Element;
				return element == null ? string.Empty : element.InnerText;
			}
			set
			{
				XmlElement element = Element ?? project.NewElement(group, name);
				element.InnerText = name == "StartAction" && !(value is string) ? StartActions[Convert.ToInt32(value)] : Convert.ToString(value);
				project.Save();
			}
		}
	}

	public partial class DteConfigurationManager : ConfigurationManager
	{
		readonly DteProject project;

		internal DteConfigurationManager(DteProject project)
		{
			this.project = project;
		}

		/// <summary>One configuration for each PropertyGroup whose Condition names $(Configuration).</summary>
		public IEnumerator GetEnumerator()
		{
			ArrayList list = new ArrayList();
			foreach (XmlElement group in project.Select("/m:Project/m:PropertyGroup[contains(@Condition, '$(Configuration)')]"))
				list.Add(new DteConfiguration(project, group));
			return list.GetEnumerator();
		}
	}

	public partial class DteConfiguration : Configuration
	{
		readonly DteProject project;
		readonly XmlElement group;

		internal DteConfiguration(DteProject project, XmlElement group)
		{
			this.project = project;
			this.group = group;
		}

		/// <summary>The name in the condition: Debug for " '$(Configuration)|$(Platform)' == 'Debug|AnyCPU' ".</summary>
		public string ConfigurationName
		{
			get
			{
				string condition = group.GetAttribute("Condition");
				string value = condition.Substring(condition.IndexOf("==") + 2).Trim().Trim('\'');
				return value.Split('|')[0];
			}
		}

		public Properties Properties { get { return new DteProperties(project, group); } }
	}

	public partial class DteReferences : References
	{
		readonly DteProject project;

		internal DteReferences(DteProject project)
		{
			this.project = project;
		}

		ArrayList List
		{
			get
			{
				ArrayList list = new ArrayList();
				foreach (XmlElement element in project.Select("/m:Project/m:ItemGroup/m:Reference|/m:Project/m:ItemGroup/m:ProjectReference"))
					list.Add(new DteReference(project, element));
				return list;
			}
		}

		public int Count { get { return List.Count; } }
		public IEnumerator GetEnumerator() { return List.GetEnumerator(); }

		/// <summary>
		/// Adds a reference to an assembly file (with its HintPath) or, for a name with no folder,
		/// to an assembly the framework provides. A reference the project has already is returned.
		/// </summary>
		public Reference Add(string bstrPath)
		{
			string name = Path.GetFileNameWithoutExtension(bstrPath);
			foreach (DteReference existing in List)
				if (string.Equals(existing.Name, name, StringComparison.OrdinalIgnoreCase))
					return existing;
			XmlElement element = project.AddItem("Reference", name);
			if (Path.IsPathRooted(bstrPath))
			{
				if (!File.Exists(bstrPath))
					throw new FileNotFoundException("The assembly " + bstrPath + " does not exist.", bstrPath);
				project.NewElement(element, "HintPath").InnerText = bstrPath;
			}
			project.Save();
			return new DteReference(project, element);
		}
	}

	public partial class DteReference : Reference
	{
		readonly DteProject project;
		readonly XmlElement element;

		internal DteReference(DteProject project, XmlElement element)
		{
			this.project = project;
			this.element = element;
		}

		public string Name { get { return IsProjectReference ? ProjectReferenceName : element.GetAttribute("Include"); } }

		XmlElement Child(string name)
		{
			foreach (XmlNode node in element.ChildNodes)
				if (node is XmlElement && node.LocalName == name)
					return (XmlElement)node;
			return null;
		}

		public string Path
		{
			get
			{
				if (IsProjectReference)
					return ProjectReferenceOutput;
				XmlElement hintPath = Child("HintPath");
				return hintPath == null ? FrameworkFile : hintPath.InnerText;
			}
		}

		/// <summary>The Private metadata; a reference without it is copied.</summary>
		public bool CopyLocal
		{
			get
			{
				XmlElement copy = Child("Private");
				return copy == null || !string.Equals(copy.InnerText, "False", StringComparison.OrdinalIgnoreCase);
			}
			set
			{
				XmlElement copy = Child("Private") ?? project.NewElement(element, "Private");
				copy.InnerText = value ? "True" : "False";
				project.Save();
			}
		}
	}
}
