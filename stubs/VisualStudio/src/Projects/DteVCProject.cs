// Stands in for the IDE (Visual Studio): a VC++ project kept as its real .vcproj file (the
// VisualStudioProject XML, its files the File elements under Files, its configurations the
// Configuration elements under Configurations, the first one active), seen as an EnvDTE.Project
// whose Object is the VC project (Microsoft.VisualStudio.VCProjectEngine.VCProject); and the VC
// engine, whose events (VCProjectEngineEvents) tell of the files added to a VC project. A C/C++
// file's tool in a configuration is the compiler (VCCLCompilerTool): the configuration's Tool
// element, its attributes overridden by the file's FileConfiguration of that name. A configuration's
// tools are that compiler and, when it has one, its linker (VCLinkerTool); choices are numbers, as
// the .vcproj writes them. Its platform (VCPlatform) takes its include directories from the IDE's
// settings in the registry (VC\VC_OBJECTS_PLATFORM_INFO\<platform>\Directories, "Include Dirs").
using System;
using System.Collections;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;
using EnvDTE;
using Microsoft.VisualStudio.VCProjectEngine;
using Microsoft.Win32;

namespace VisualStudio
{
	public class DteVCProject
	{
		internal readonly Dte dte;
		readonly string fullName;
		readonly XmlDocument document = new XmlDocument();
		readonly ArrayList files = new ArrayList();
		internal readonly ArrayList configurations = new ArrayList();
		object proxy, vcProject;

		internal DteVCProject(Dte dte, string fullName)
		{
			this.dte = dte;
			this.fullName = fullName;
			document.Load(fullName);
			foreach (XmlElement file in document.SelectNodes("/VisualStudioProject/Files//File"))
				files.Add(new DteVCFile(this, file.GetAttribute("RelativePath"), file));
			foreach (XmlElement configuration in document.SelectNodes("/VisualStudioProject/Configurations/Configuration"))
				configurations.Add(new DteVCConfiguration(this, configuration));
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
		public ConfigurationManager ConfigurationManager { get { return (ConfigurationManager)ComProxy.Create(new DteVCConfigurationManager(this), typeof(ConfigurationManager)); } }
		internal ArrayList Files { get { return files; } }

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
			DteVCFile file = new DteVCFile(this, relative, element);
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
		public object Configurations { get { return DteVCCollection.Of(project.configurations); } }
		public object Files { get { return DteVCCollection.Of(project.Files); } }
	}

	/// <summary>The project's configurations; the active one is the first (as with no saved
	/// solution options).</summary>
	public class DteVCConfigurationManager
	{
		readonly DteVCProject project;

		internal DteVCConfigurationManager(DteVCProject project)
		{
			this.project = project;
		}
		public Configuration ActiveConfiguration
		{
			get { return project.configurations.Count == 0 ? null : (Configuration)((DteVCConfiguration)project.configurations[0]).Proxy; }
		}
	}

	/// <summary>A configuration ("Debug|Win32"), as EnvDTE.Configuration and as VCConfiguration.</summary>
	public class DteVCConfiguration
	{
		readonly DteVCProject project;
		readonly XmlElement element;
		object proxy;

		internal DteVCConfiguration(DteVCProject project, XmlElement element)
		{
			this.project = project;
			this.element = element;
		}
		internal object Proxy
		{
			get
			{
				if (proxy == null)
					proxy = ComProxy.Create(this, typeof(Configuration), typeof(VCConfiguration));
				return proxy;
			}
		}
		internal DteVCProject Project { get { return project; } }
		internal XmlElement Compiler { get { return (XmlElement)element.SelectSingleNode("Tool[@Name='VCCLCompilerTool']"); } }
		internal string ManagedExtensions { get { return element.GetAttribute("ManagedExtensions"); } }
		internal static int Number(string value) { return value.Length == 0 ? 0 : int.Parse(value); }
		public string Name { get { return element.GetAttribute("Name"); } }
		public string ConfigurationName { get { return Name.Split('|')[0]; } }
		public string PlatformName { get { return Name.IndexOf('|') < 0 ? "Win32" : Name.Substring(Name.IndexOf('|') + 1); } }
		object CompilerTool { get { return ComProxy.Create(new DteVCFileConfiguration(null, this, null), typeof(VCCLCompilerTool)); } }
		public IVCCollection FileTools { get { return (IVCCollection)DteVCCollection.Of(new ArrayList { CompilerTool }); } }
		public object Tools
		{
			get
			{
				ArrayList tools = new ArrayList { CompilerTool };
				XmlElement linker = (XmlElement)element.SelectSingleNode("Tool[@Name='VCLinkerTool']");
				if (linker != null)
					tools.Add(ComProxy.Create(new DteVCLinkerTool(linker), typeof(VCLinkerTool)));
				return DteVCCollection.Of(tools);
			}
		}
		public object Platform { get { return ComProxy.Create(new DteVCPlatform(this), typeof(VCPlatform)); } }

		/// <summary>One macro, "$(Name)": the solution's, the project's and the configuration's names and
		/// folders (the output and intermediate ones with their own macros expanded), else the environment
		/// variable of that name.</summary>
		public string Evaluate(string bstrIn)
		{
			string name = bstrIn.Substring(2, bstrIn.Length - 3);
			switch (name)
			{
				case "SolutionDir": return System.IO.Path.GetDirectoryName(Project.dte.Solution.FileName) + System.IO.Path.DirectorySeparatorChar;
				case "OutDir": return Regex.Replace(element.GetAttribute("OutputDirectory"), @"\$\(\w+\)", m => Evaluate(m.Value));
				case "IntDir": return Regex.Replace(element.GetAttribute("IntermediateDirectory"), @"\$\(\w+\)", m => Evaluate(m.Value));
				case "ProjectDir": return Project.Folder + System.IO.Path.DirectorySeparatorChar;
				case "ProjectName": return Project.Name;
				case "ConfigurationName": return ConfigurationName;
				case "PlatformName": return PlatformName;
			}
			return Environment.GetEnvironmentVariable(name) ?? string.Empty;
		}
	}

	/// <summary>A configuration's linker: its Tool element's settings.</summary>
	public class DteVCLinkerTool
	{
		readonly XmlElement element;

		internal DteVCLinkerTool(XmlElement element)
		{
			this.element = element;
		}
		public string OutputFile { get { return element.GetAttribute("OutputFile"); } }
		public machineTypeOption TargetMachine { get { return (machineTypeOption)DteVCConfiguration.Number(element.GetAttribute("TargetMachine")); } }
	}

	/// <summary>A configuration's platform: the IDE's include directories for it (empty when none
	/// are set), its macros the configuration's.</summary>
	public class DteVCPlatform
	{
		readonly DteVCConfiguration configuration;

		internal DteVCPlatform(DteVCConfiguration configuration)
		{
			this.configuration = configuration;
		}
		public string IncludeDirectories
		{
			get
			{
				using (RegistryKey key = Registry.LocalMachine.OpenSubKey(configuration.Project.dte.RegistryKey + @"\VC\VC_OBJECTS_PLATFORM_INFO\" + configuration.PlatformName + @"\Directories"))
					return key == null ? string.Empty : key.GetValue("Include Dirs", string.Empty) as string;
			}
		}
		public string Evaluate(string bstrIn) { return configuration.Evaluate(bstrIn); }
	}

	/// <summary>A VC collection (IVCCollection) of files, configurations or file configurations.</summary>
	public class DteVCCollection
	{
		readonly ArrayList items = new ArrayList();

		internal static object Of(ArrayList objects)
		{
			DteVCCollection collection = new DteVCCollection();
			foreach (object o in objects)
				collection.items.Add(o is DteVCFile ? ((DteVCFile)o).Proxy : o is DteVCConfiguration ? ((DteVCConfiguration)o).Proxy : o);
			return ComProxy.Create(collection, typeof(IVCCollection));
		}
		public IEnumerator GetEnumerator() { return items.GetEnumerator(); }
	}

	/// <summary>A file in one configuration: excluded from the build or not, and its tool (the
	/// compiler for a C/C++ file), whose settings are the configuration's where the file sets none.
	/// With no file, the configuration's own compiler.</summary>
	public class DteVCFileConfiguration
	{
		static readonly string[] CompiledExtensions = { ".c", ".cpp", ".cxx", ".cc" };
		readonly DteVCFile file;
		readonly DteVCConfiguration configuration;
		readonly XmlElement element;

		internal DteVCFileConfiguration(DteVCFile file, DteVCConfiguration configuration, XmlElement element)
		{
			this.file = file;
			this.configuration = configuration;
			this.element = element;
		}
		public string Name { get { return configuration.Name; } }
		public bool ExcludedFromBuild { get { return element != null && string.Equals(element.GetAttribute("ExcludedFromBuild"), "true", StringComparison.OrdinalIgnoreCase); } }
		public object Tool
		{
			get
			{
				if (Array.IndexOf(CompiledExtensions, System.IO.Path.GetExtension(file.FullPath).ToLowerInvariant()) < 0)
					return null;
				return ComProxy.Create(this, typeof(VCCLCompilerTool));
			}
		}
		string Setting(string name)
		{
			XmlElement own = element == null ? null : (XmlElement)element.SelectSingleNode("Tool[@Name='VCCLCompilerTool']");
			if (own != null && own.HasAttribute(name))
				return own.GetAttribute(name);
			return configuration.Compiler == null ? string.Empty : configuration.Compiler.GetAttribute(name);
		}
		public string PreprocessorDefinitions { get { return Setting("PreprocessorDefinitions"); } }
		public string AdditionalIncludeDirectories { get { return Setting("AdditionalIncludeDirectories"); } }
		public CompileAsOptions CompileAs { get { return (CompileAsOptions)DteVCConfiguration.Number(Setting("CompileAs")); } }
		/// <summary>The file's own choice, else the configuration's ManagedExtensions.</summary>
		public compileAsManagedOptions CompileAsManaged
		{
			get
			{
				string own = Setting("CompileAsManaged");
				return (compileAsManagedOptions)DteVCConfiguration.Number(own.Length > 0 ? own : configuration.ManagedExtensions);
			}
		}

		/// <summary>One macro, "$(Name)": the file's name and folder, else the configuration's.</summary>
		public string Evaluate(string bstrIn)
		{
			string name = bstrIn.Substring(2, bstrIn.Length - 3);
			switch (name)
			{
				case "InputDir": return System.IO.Path.GetDirectoryName(file.FullPath) + System.IO.Path.DirectorySeparatorChar;
				case "InputName": return System.IO.Path.GetFileNameWithoutExtension(file.FullPath);
			}
			return configuration.Evaluate(bstrIn);
		}
	}

	/// <summary>A file of a VC project: its project item (EnvDTE.ProjectItem) and its VCFile.</summary>
	public class DteVCFile : DteFileItem
	{
		readonly DteVCProject project;
		readonly string relativePath;
		readonly XmlElement element;
		object vcFile;

		internal DteVCFile(DteVCProject project, string relativePath, XmlElement element)
			: base(project.Proxy, System.IO.Path.GetFullPath(System.IO.Path.Combine(project.Folder, relativePath.Replace('\\', System.IO.Path.DirectorySeparatorChar))))
		{
			this.project = project;
			this.relativePath = relativePath;
			this.element = element;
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
		/// <summary>The file in each of the project's configurations.</summary>
		public object FileConfigurations
		{
			get
			{
				ArrayList list = new ArrayList();
				foreach (DteVCConfiguration configuration in project.configurations)
				{
					XmlElement own = null;
					foreach (XmlElement e in element.SelectNodes("FileConfiguration"))
						if (e.GetAttribute("Name") == configuration.Name)
							own = e;
					list.Add(ComProxy.Create(new DteVCFileConfiguration(this, configuration, own), typeof(VCFileConfiguration)));
				}
				return DteVCCollection.Of(list);
			}
		}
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
