using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// An element that stands for a file or folder of the solution (the solution, a project, an
	/// assembly reference). Its path is kept apart from its name.
	/// </summary>
	[Serializable]
	public abstract class PathElement : LanguageElement
	{
		string _FilePath = String.Empty;

		public virtual string FilePath
		{
			get { return _FilePath; }
		}
		public virtual void SetFilePath(string filePath)
		{
			_FilePath = filePath == null ? String.Empty : filePath;
		}
		public virtual SolutionElement Solution
		{
			get
			{
				for (LanguageElement element = this; element != null; element = element.Parent)
					if (element is SolutionElement)
						return (SolutionElement)element;
				return null;
			}
		}
		public void PrepareNodeList()
		{
			NodeList nodes = Nodes;
		}
		public void PrepareDetailNodeList()
		{
			NodeList nodes = DetailNodes;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			PathElement element = source as PathElement;
			if (element != null)
				_FilePath = element._FilePath;
		}
	}

	/// <summary>
	/// A file as the IDE holds it: the project it was assigned to, whether an editor has it open,
	/// its build action, and whether its symbols must be read again.
	/// </summary>
	[Serializable]
	public partial class VisualStudioDocument : DiskFile
	{
		ProjectElement _AssignedProject;
		bool _IsOpened;
		bool _SymbolsInvalidated = true;
		SourceFileBuildAction _LoadBuildAction = SourceFileBuildAction.Compile;

		public VisualStudioDocument()
		{
		}
		public VisualStudioDocument(string filePath) : base(filePath)
		{
		}
		public void AssignProject(ProjectElement project)
		{
			_AssignedProject = project;
		}
		public override ProjectElement Project
		{
			get
			{
				if (_AssignedProject != null)
					return _AssignedProject;
				return base.Project;
			}
		}
		public bool IsOpened
		{
			get { return _IsOpened; }
		}
		public virtual void Open()
		{
			_IsOpened = true;
		}
		public virtual void Close()
		{
			_IsOpened = false;
		}
		public SourceFileBuildAction LoadBuildAction
		{
			get { return _LoadBuildAction; }
			set { _LoadBuildAction = value; }
		}
		public bool SymbolsInvalidated
		{
			get { return _SymbolsInvalidated; }
			set { _SymbolsInvalidated = value; }
		}
		/// <summary>
		/// Takes over the parsed content of file (its nodes, detail nodes and range), keeping this
		/// instance, its name and its project; its symbols are then read again.
		/// </summary>
		public virtual void Synchronize(SourceFile file)
		{
			if (file == null || file == this)
				return;
			Nodes.Clear();
			DetailNodes.Clear();
			foreach (object node in file.Nodes.ToArray())
				AddNode(node as LanguageElement);
			foreach (object node in file.DetailNodes.ToArray())
				AddDetailNode(node as LanguageElement);
			SetRange(file.Range.Clone());
			_SymbolsInvalidated = true;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			VisualStudioDocument document = source as VisualStudioDocument;
			if (document == null)
				return;
			_AssignedProject = document._AssignedProject;
			_LoadBuildAction = document._LoadBuildAction;
		}
	}

	/// <summary>
	/// The files of a project, one SourceFile per path (paths compare without case), and the
	/// parsed copy of each file kept while it is in use.
	/// </summary>
	public class SourceFileManager
	{
		readonly ILanguageService _LanguageService;
		readonly NodeList _DiskFiles = new NodeList();
		readonly Hashtable _ByPath = new Hashtable(StringComparer.OrdinalIgnoreCase);
		readonly Hashtable _Alive = new Hashtable();

		public SourceFileManager(ILanguageService languageService)
		{
			_LanguageService = languageService;
		}
		public ILanguageService LanguageService
		{
			get { return _LanguageService; }
		}
		public NodeList DiskFiles
		{
			get { return _DiskFiles; }
		}
		public SourceFile AddDiskFile(string path)
		{
			if (String.IsNullOrEmpty(path))
				return null;
			lock (this)
			{
				SourceFile file = _ByPath[path] as SourceFile;
				if (file != null)
					return file;
				return AddDiskFile(ReadDiskFile(path));
			}
		}
		/// <summary>
		/// The file at path, parsed by the parser of its extension when one is loaded and the file exists
		/// (the parse the worker thread would do).
		/// </summary>
		SourceFile ReadDiskFile(string path)
		{
			string ext = Path.GetExtension(path);
			ParserBase parser = _LanguageService != null ? _LanguageService.GetParserFromFileExt(ext) : LanguageParsers.GetParserFromFileExt(ext);
			if (parser == null)
				return new SourceFile(path);
			SourceFile file = parser.GetSourceFile(path);
			if (File.Exists(path))
				parser.ParseFile(file);
			return file;
		}
		public SourceFile AddDiskFile(SourceFile file)
		{
			if (file == null || String.IsNullOrEmpty(file.Name))
				return null;
			lock (this)
			{
				SourceFile existing = _ByPath[file.Name] as SourceFile;
				if (existing != null)
					return existing;
				_ByPath[file.Name] = file;
				_DiskFiles.Add(file);
				return file;
			}
		}
		public SourceFile FindDiskFile(string path)
		{
			if (String.IsNullOrEmpty(path))
				return null;
			lock (this)
				return _ByPath[path] as SourceFile;
		}
		public SourceFile FindDiskFile(SourceFile file)
		{
			if (file == null)
				return null;
			return FindDiskFile(file.Name);
		}
		public void RemoveDiskFile(string path)
		{
			lock (this)
			{
				SourceFile file = FindDiskFile(path);
				if (file == null)
					return;
				_ByPath.Remove(path);
				_DiskFiles.Remove(file);
				_Alive.Remove(file);
			}
		}
		public void RenameDiskFile(string oldName, string newName)
		{
			if (String.IsNullOrEmpty(newName))
				return;
			lock (this)
			{
				SourceFile file = FindDiskFile(oldName);
				if (file == null)
					return;
				_ByPath.Remove(oldName);
				file.Name = newName;
				_ByPath[newName] = file;
			}
		}
		/// <summary>
		/// The parsed copy kept for diskFile, or null.
		/// </summary>
		public object GetAliveObject(SourceFile file)
		{
			if (file == null)
				return null;
			lock (this)
				return _Alive[file];
		}
		/// <summary>
		/// Keeps file as the parsed copy of diskFile; null drops the copy.
		/// </summary>
		public void ReplaceObject(SourceFile diskFile, SourceFile file)
		{
			if (diskFile == null)
				return;
			lock (this)
			{
				if (file == null)
					_Alive.Remove(diskFile);
				else
					_Alive[diskFile] = file;
			}
		}
		public void ReleaseObject(SourceFile file)
		{
			ReplaceObject(file, null);
		}
	}

	/// <summary>
	/// Watches the folder of a project's file and tells the project when one of its files changes
	/// on disk.
	/// </summary>
	public class DiskFilesWatcher
	{
		readonly ProjectElement _Project;
		FileSystemWatcher _Watcher;

		public DiskFilesWatcher(ProjectElement project)
		{
			_Project = project;
		}
		public void Start()
		{
			if (_Watcher != null || _Project == null)
				return;
			string folder = null;
			try
			{
				if (!String.IsNullOrEmpty(_Project.FullName) && File.Exists(_Project.FullName))
					folder = Path.GetDirectoryName(Path.GetFullPath(_Project.FullName));
				else if (Directory.Exists(_Project.FullName))
					folder = _Project.FullName;
				if (folder == null)
					return;
				FileSystemWatcher watcher = new FileSystemWatcher(folder);
				watcher.IncludeSubdirectories = true;
				watcher.NotifyFilter = NotifyFilters.LastWrite | NotifyFilters.FileName;
				watcher.Changed += new FileSystemEventHandler(OnChanged);
				watcher.EnableRaisingEvents = true;
				_Watcher = watcher;
			}
			catch (Exception)
			{
				_Watcher = null;
			}
		}
		void OnChanged(object sender, FileSystemEventArgs e)
		{
			if (_Project.FindDiskFile(e.FullPath) != null || String.Compare(e.FullPath, _Project.FilePath, true) == 0)
				_Project.NotifyFileChanged(e.FullPath);
		}
		public void Stop()
		{
			FileSystemWatcher watcher = _Watcher;
			_Watcher = null;
			if (watcher == null)
				return;
			watcher.EnableRaisingEvents = false;
			watcher.Dispose();
		}
	}

	/// <summary>
	/// A store of parsed files that a solution keeps between sessions; a language's project type
	/// supplies one (ProjectElement.CreateFilesCache).
	/// </summary>
	public abstract class FilesCacheBase
	{
		public abstract void SerializeCache(string fileName);
		public abstract void DeserializeCache(string fileName);
	}

	/// <summary>
	/// The background parse: queued solutions, projects and files are parsed one after another
	/// on a worker thread with the parser the language service gives for each file; Finished is
	/// raised when the queue runs empty.
	/// </summary>
	public class ParseWorkerThread
	{
		static ParseWorkerThread _Instance;
		static readonly object _Sync = new object();
		readonly Queue<object> _Queue = new Queue<object>();
		System.Threading.Thread _Thread;
		bool _Stopping;
		bool _IsParsing;

		public static ParseWorkerThread Instance
		{
			get
			{
				lock (_Sync)
				{
					if (_Instance == null)
						_Instance = new ParseWorkerThread();
					return _Instance;
				}
			}
		}
		public static void Start()
		{
			ParseWorkerThread worker = Instance;
			lock (worker._Queue)
			{
				worker._Stopping = false;
				if (worker._Thread != null)
					return;
				worker._Thread = new System.Threading.Thread(worker.Run);
				worker._Thread.IsBackground = true;
				worker._Thread.Name = "Parse worker";
				worker._Thread.Start();
			}
		}
		public static void Stop()
		{
			ParseWorkerThread worker;
			lock (_Sync)
				worker = _Instance;
			if (worker == null)
				return;
			System.Threading.Thread thread;
			lock (worker._Queue)
			{
				worker._Stopping = true;
				worker._Queue.Clear();
				thread = worker._Thread;
				worker._Thread = null;
				System.Threading.Monitor.PulseAll(worker._Queue);
			}
			if (thread != null && thread != System.Threading.Thread.CurrentThread)
				thread.Join(5000);
		}

		public event EventHandler Finished;

		public bool HasFilesToParse
		{
			get { lock (_Queue) return _Queue.Count > 0; }
		}
		public bool IsParsing
		{
			get { return _IsParsing || HasFilesToParse; }
		}
		void Enqueue(object item)
		{
			if (item == null)
				return;
			lock (_Queue)
			{
				_Queue.Enqueue(item);
				System.Threading.Monitor.PulseAll(_Queue);
			}
			if (_Thread == null)
				Start();
		}
		public void AddSolution(SolutionElement solution)
		{
			Enqueue(solution);
		}
		public void AddProject(ProjectElement project)
		{
			Enqueue(project);
		}
		public void AddFiles(NodeList files)
		{
			if (files != null)
				Enqueue(files.ToArray());
		}
		public void AddReference(AssemblyReference reference, DevExpress.ZenmeRix.MetaData.ScopeOptions options)
		{
			if (reference == null)
				return;
			Enqueue(new object[] { reference, options });
		}
		public void AddReference(MetaDataAssemblyModel model)
		{
			Enqueue(model);
		}
		void Run()
		{
			while (true)
			{
				object item;
				lock (_Queue)
				{
					while (_Queue.Count == 0 && !_Stopping)
						System.Threading.Monitor.Wait(_Queue);
					if (_Stopping)
						return;
					item = _Queue.Dequeue();
					_IsParsing = true;
				}
				try
				{
					Process(item);
				}
				catch (Exception e)
				{
					Diagnostics.General.Log.SendException("Parse worker", e);
				}
				bool finished;
				lock (_Queue)
				{
					_IsParsing = false;
					finished = _Queue.Count == 0;
				}
				if (finished && Finished != null)
					Finished(this, EventArgs.Empty);
			}
		}
		void Process(object item)
		{
			if (item is SolutionElement)
			{
				foreach (object project in ((SolutionElement)item).ProjectElements.ToArray())
					Process(project);
			}
			else if (item is ProjectElement)
				Process(((ProjectElement)item).AllFiles.ToArray());
			else if (item is object[] && ((object[])item).Length == 2 && ((object[])item)[0] is AssemblyReference)
			{
				AssemblyModelBase model = ((AssemblyReference)((object[])item)[0]).AssemblyModel;
				if (model != null)
					model.LoadIfNeeded((DevExpress.ZenmeRix.MetaData.ScopeOptions)((object[])item)[1]);
			}
			else if (item is object[])
			{
				foreach (object file in (object[])item)
					ParseFile(file as SourceFile);
			}
			else if (item is MetaDataAssemblyModel)
				((MetaDataAssemblyModel)item).LoadIfNeeded();
		}
		static void ParseFile(SourceFile file)
		{
			if (file == null || file.IsOpened || !ParserServices.HasLanguageService || !File.Exists(file.Name))
				return;
			ParserBase parser = ParserServices.LanguageService.GetParserFromFileExt(Path.GetExtension(file.Name));
			if (parser == null)
				return;
			SourceFile parsed = parser.GetSourceFile(file.Name);
			parser.ParseFile(parsed);
			ProjectElement project = file.Project;
			if (project != null)
				project.SynchronizeDiskFile(file.Name, parsed);
		}
	}

	public partial class SourceFile
	{
		/// <summary>
		/// Reads the symbols of the file into its project's symbol table; a project's symbol model
		/// (ProjectSourceModelCache) reads all of its files.
		/// </summary>
		public virtual void BuildProjectSymbols()
		{
			ProjectElement project = Project;
			if (project != null && project.SourceModel != null && project.SourceModel != this)
				project.SourceModel.BuildProjectSymbols(this);
		}
		/// <summary>
		/// Loads what a file keeps in a cache; a plain source file keeps none. Library models load
		/// their types here.
		/// </summary>
		internal virtual void LoadCache()
		{
		}
	}

	public partial interface ILanguageService
	{
		/// <summary>
		/// The project element for an IDE project, with its files and references.
		/// </summary>
		ProjectElement LoadProject(EnvDTE.Project project);
	}
}
