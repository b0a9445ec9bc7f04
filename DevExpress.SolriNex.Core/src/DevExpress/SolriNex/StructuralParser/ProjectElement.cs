/*
 * Models one project in the parser's element tree: it keeps the project's identity (name, file
 * path, kind, language, root and default namespaces), tracks its files and assembly references,
 * and answers symbol lookups. Project items from the IDE enter through AddProjectItem and
 * LoadDiskFiles, become SourceFile objects through AddDiskFile, and become parse targets once
 * OpenDiskFile attaches them as child nodes. Name lookups search in a fixed order: project symbols
 * first, then projects reached through project references, then the assembly cache held by a
 * lazily created ProjectSourceModelCache. Most lookups return null while the shared parse worker
 * is busy, and every cache-backed operation does nothing once Close has marked the project closed.
 */
using System;
using System.IO;
using Microsoft.Win32;
using System.Threading;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using DevExpress.SolriNex.VSCore;
using DevExpress.SolriNex.Common;
using EnvDTE;
using DevExpress.SolriNex.Patterns;
using DevExpress.ZenmeRix.MetaData;

#pragma warning disable 0618
namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// The element keeps three stores apart: InnerNodes holds only files currently open for
	/// parsing, DetailNodes holds AssemblyReference objects only (FindAssembly casts every entry),
	/// and the DiskFilesManager holds every known file of the project whether open or not.
	/// </summary>
	public class ProjectElement : PathElement, IProjectElement
	{
		private const string STR_Dot = ".";

		// Static Fields
		private static bool _UsingCodeModel;
		/// <summary>
		/// Static and shared by every project; when it is false, CreateSourceModel returns null, so
		/// SourceModel stays null and all cache-backed lookups return null or do nothing for caches
		/// created after the change.
		/// </summary>
		private static bool _UseSourceModelCache = true;
		// Fields
		private OptionStrict _OptionStrict;
		private string _Kind;
		private string _FullName;
		private string _RootNamespace;
		private string _DefaultNamespace;
		private string _Language;
		private bool _IsClosed;
		private bool _IsCaseSensitiveLanguage;
		/// <summary>
		/// Marks whether _IsCaseSensitiveLanguage has been computed; IsCaseSensitiveLanguage fills
		/// both fields on first read and returns the stored value after that.
		/// </summary>
		private bool _IsCaseSensitiveLanguageSet;
		/// <summary>
		/// Decides whether FilePath names a project file or a folder: GetFullPath takes the
		/// directory of FilePath only when this is true, and CanUseAspImportedNamespaces is true
		/// only when it is false.
		/// </summary>
		private bool _HasProjectFile = true;
		private bool _IsWebSite;

		/// <summary>
		/// Project-wide imports that GetFileImportedNamespaces merges into each file's own list;
		/// the parameterless constructor leaves it null until CloneDataFrom supplies a copy.
		/// </summary>
		private StringCollection _ImportedNamespaces;

		/// <summary>
		/// Created on first access through GetSourceModelCache and dropped by
		/// ClearSourceModelCache; the next access then builds a fresh one.
		/// </summary>
		private ProjectSourceModelCache _SourceModel;
		private SourceFileManager _DiskFilesManager;
		private DiskFilesWatcher _DiskFilesWatcher;

		// CLR Support settings
		private CLRSupportType _CLRSupport = CLRSupportType.ManagedWithMixedAssembly;

		/// <summary>
		/// Leaves every field at its default, _ImportedNamespaces included; Clone uses it and then
		/// fills the fields through CloneDataFrom.
		/// </summary>
		public ProjectElement()
		{
		}

		public ProjectElement(string name) : this(name, string.Empty)
		{
		}

		public ProjectElement(string name, string fullName) : this(name, fullName, string.Empty)
		{
		}

		/// <summary>
		/// The shorter constructors pass empty strings for the missing full name and kind;
		/// SetFullName also stores the full name as the element's file path, which GetFullPath,
		/// BuildFilePath and GetStorageBasePath read later.
		/// </summary>
		public ProjectElement(string name, string fullName, string kind)
		{
			_Name = name;
			SetKind(kind);
			SetFullName(fullName);
			_ImportedNamespaces = new StringCollection();
		}

		// methods
		private ProjectSourceModelCache CreateSourceModel(ScopeOptions options)
		{
			// With the cache switched off no model exists, so every member that checks SourceModel
			// for null quietly returns null or skips its work.
			if (!_UseSourceModelCache)
				return null;

			ProjectSourceModelCache cache = new ProjectSourceModelCache(this, IsCaseSensitiveLanguage);
			// The core assembly is loaded before the language's default references, so both are in
			// the cache before any project reference arrives through AddReference.
			cache.LoadCoreAssembly(options);

			if (ParserServices.HasLanguageService)
			{
				ILanguageService lang = ParserServices.LanguageService;
				StringCollection names = lang.GetDefaultAssemblyReferences(Language);
				cache.AddAssemblyReferencesByName(names);
			}

			return cache;
		}

		private void LoadSubProjects(EnvDTE.Project project)
		{
			if (project == null)
				return;

			ProjectItems itemCollection = project.ProjectItems;
			if (itemCollection == null)
				return;

			int projectItemCount = itemCollection.Count;
			if (projectItemCount == 0)
				return;

			// EnvDTE collections are one-based, so the loop runs from 1 up to Count inclusive.
			for (int i = 1; i <= projectItemCount; i++)
			{
				ProjectItem item = itemCollection.Item(i);
				AddProjectItem(item);
			}
		}

		private void LoadSubProject(ProjectItem projectItem)
		{
			if (projectItem == null)
				return;

			// Only items that are themselves EnvDTE projects qualify; they are loaded through the
			// language service and added as child nodes, so a null result from LoadProject is
			// passed straight to AddNode.
			EnvDTE.Project project = projectItem as EnvDTE.Project;
			if (project == null)
				return;

			ProjectElement element = LoadProject(project);
			AddNode(element);
		}

		private void RemoveDiskFiles(EnvDTE.Project project)
		{
			if (project == null)
				return;

			RemoveDiskFiles(project.ProjectItems);
		}

		private void LoadDiskFiles(ProjectItem projectItem)
		{
			LoadDiskFiles(null, projectItem);
		}

		/// <summary>
		/// The collector, when given, receives each SourceFile created while walking the item's
		/// children; null means the files are added without being gathered.
		/// </summary>
		private void LoadDiskFiles(NodeList collector, ProjectItem projectItem)
		{
			if (projectItem == null)
				return;

			LoadDiskFiles(collector, projectItem.ProjectItems);
		}

		private void RemoveDiskFiles(ProjectItem projectItem)
		{
			if (projectItem == null)
				return;

			RemoveDiskFiles(projectItem.ProjectItems);
		}

		private void LoadDiskFiles(ProjectItems items)
		{
			LoadDiskFiles(null, items);
		}

		private void LoadDiskFiles(NodeList collector, ProjectItems items)
		{
			if (items == null)
				return;

			foreach (ProjectItem projectItem in items)
				AddProjectItem(collector, projectItem);
		}

		private void RemoveDiskFiles(ProjectItems items)
		{
			if (items == null)
				return;

			foreach (ProjectItem projectItem in items)
				RemoveProjectItem(projectItem);
		}

		/// <summary>
		/// Strips the root namespace and its following dot: with root "A.B", "A.B.C.D" becomes
		/// "C.D", while "A.B" itself and names that don't start with the root come back unchanged,
		/// and null or empty input gives null.
		/// </summary>
		private string RemoveRootNamespacePrefix(string fullName)
		{
			if (fullName == null || fullName.Length == 0)
				return null;

			if (!HasRootNamespace)
				return fullName;

			if (fullName == RootNamespace)
				return fullName;

			if (!fullName.StartsWith(RootNamespace))
				return fullName;

			return fullName.Substring(RootNamespace.Length + 1);
		}

		private bool ParserThreadIsActive()
		{
			ParseWorkerThread pwt = ParseWorkerThread.Instance;
			return pwt.IsParsing;
		}

		private void WaitForCacheParsingThreadIfNeeded()
		{
			ParseWorkerThread pwt = ParseWorkerThread.Instance;
			// Polls every millisecond until the parse worker is idle and its queue is empty,
			// giving up after 60000 steps; the counter adds the requested sleep, so the real wait
			// can run longer than 60 seconds.
			const int MaxWaitTime = 60* 1000;
			int stepTime = 1;
			int counted = 0;
			while (counted < MaxWaitTime)
			{
				if (pwt.IsParsing == false && pwt.HasFilesToParse == false)
					break;

				System.Threading.Thread.Sleep(stepTime);
				counted += stepTime;
			}
		}

		/// <summary>
		/// Retries a lookup with each prefix of the root namespace placed in front of the name,
		/// which lets a name written relative to the root still resolve against fully qualified
		/// project symbols.
		/// </summary>
		private IElement FindElementUsingRootNamespace(string fullName)
		{
			if (fullName == null || fullName.Length == 0)
				return null;

			if (SupportsRootNamespace == false)
				return null;

			if (RootNamespace == null || RootNamespace.Length == 0)
				return null;

			// Fix for B122096
			string[] ranges = RootNamespace.Split(STR_Dot.ToCharArray());
			string parentName = string.Empty;
			for (int i = 0; i < ranges.Length; i++)
			{
				string partName = ranges[i];
				if (i == 0)
					parentName = partName;
				else
					parentName += (STR_Dot + partName);

				// For root "A.B" and name "C" the loop probes "A.C" and then "A.B.C", returning
				// the first hit; if neither is a project symbol the method returns null.
				string totalFullName = parentName + STR_Dot + fullName;
				object element = ProjectSymbols[totalFullName];
				if (element != null)
					return element as IElement;
			}

			return null;
		}

		private IElement FindElementByFullNameInsideProjectSymbols(string fullName)
		{
			if (fullName == null || fullName.Length == 0)
				return null;

			// While the background parser runs, the symbol table is being rebuilt, so the lookup
			// returns null instead of reading it; callers can't tell this apart from "not found".
			if (ParserThreadIsActive())
				return null;

			// Sync pulls in pending symbol changes before the table is read, so names added since
			// the last parse are visible; the root-namespace retry below reads the table without
			// syncing again.
			SyncProjectSymbols();
			object firstAttempt = ProjectSymbols[fullName];
			if (firstAttempt != null)
				return firstAttempt as IElement;

			return FindElementUsingRootNamespace(fullName);
		}

		private IElementCollection FindExtensionMethodsInsideProject(string nameSpace, string name, bool isCaseSensitive)
		{
			if (ParserThreadIsActive())
				return null;

			SyncProjectSymbols();

			return SourceModel.FindExtensionMethodsInsideProject(nameSpace, name, isCaseSensitive);
		}

		private IElementCollection FindExtensionMethodsInsideReferencedProjects(string nameSpace, string name, bool isCaseSensitive)
		{
			// Only project references are searched, in the order they appear in
			// AssemblyReferences; the first referenced project that returns a non-empty collection
			// wins, and the rest are not searched.
			int count = AssemblyReferences.Count;
			for (int i = 0; i < count; i++)
			{
				AssemblyReference reference = (AssemblyReference)AssemblyReferences[i];
				if (reference.IsProjectReference)
				{
					ProjectElement project = GetReferencedProject(reference);
					if (project != null)
					{
						IElementCollection result = project.FindExtensionMethodsInsideProject(nameSpace, name, isCaseSensitive);
						if (result != null && result.Count > 0)
							return result;
					}
				}
			}

			return null;
		}

		private IElementCollection FindExtensionMethodsInsideAssemblies(string nameSpace, string name, bool isCaseSensitive)
		{
			IElementCollection elements = FindExtensionMethodsInsideReferencedProjects(nameSpace, name, isCaseSensitive);
			if (elements != null && elements.Count > 0)
				return elements;

			// Compiled assemblies are consulted only after every referenced project came back
			// empty.
			return SourceModel.FindExtensionMethodsInsideAssemblies(nameSpace, name, isCaseSensitive);
		}

		private IElement FindTypeOrNamespaceByFullNameInternal(string fullName, bool caseSensitive)
		{
			if (fullName == null || fullName.Length == 0)
				return null;

			// The caseSensitive argument is not passed on; matching follows whatever the project
			// symbol table does.
			return FindElementByFullNameInsideProjectSymbols(fullName);
		}

		private IElement FindElementInsideNamespaceInternal(string namespaceFullName, string name)
		{
			return FindElementInsideNamespaceInternal(namespaceFullName, name, IsCaseSensitiveLanguage);
		}

		private IElement FindElementInsideNamespaceInternal(string namespaceFullName, string name, bool isCaseSensitive)
		{
			// Only an empty name is rejected here; a null name still reaches the concatenation
			// below.
			if (name == string.Empty)
				return null;

			string fullName = name;
			if (namespaceFullName != null && namespaceFullName.Length > 0)
				fullName = namespaceFullName + STR_Dot + name;

			IElement element = FindElementByFullNameInsideProjectSymbols(fullName);
			if (element != null)
				return element;

			// A null namespace restricts the search to project symbols, while an empty namespace
			// also searches referenced projects and assemblies for the bare name, with caching
			// requested.
			if (namespaceFullName != null)
			{
				element = FindByFullNameInsideAssemblies(fullName, true, isCaseSensitive);
				if (element != null)
					return element;
			}

			return null;
		}

		private string GetParentName(string name)
		{
			if (name == null || name.Length == 0)
				return string.Empty;

			int index = name.LastIndexOf(STR_Dot);
			// Index 0 or -1 means no usable dot: "A" and ".A" both give an empty parent, which
			// ends the walk in FindInParentNamespaceInternal.
			if (index <= 0)
				return string.Empty;

			return name.Substring(0, index);
		}

		private IElement FindInParentNamespaceInternal(string namespaceFullName, string name, bool isCaseSensitive)
		{
			if (namespaceFullName == null || namespaceFullName.Length == 0)
				return null;

			string parentNamespaceFullName = namespaceFullName;
			// Walks outward from the given namespace: for "A.B.C" and name "X" it tries "A.B.C.X",
			// then "A.B.X", then "A.X", returning the first hit; the global namespace itself is
			// not tried.
			while (parentNamespaceFullName.Length > 0)
			{
				IElement element = FindElementInsideNamespaceInternal(parentNamespaceFullName, name, isCaseSensitive);
				if (element != null)
					return element;

				parentNamespaceFullName = GetParentName(parentNamespaceFullName);
			}

			return null;
		}

		private IElement FindInDefaultNamespaceInternal(string name)
		{
			return FindInDefaultNamespaceInternal(name, IsCaseSensitiveLanguage);
		}

		private IElement FindInDefaultNamespaceInternal(string name, bool isCaseSensitive)
		{
			if (name == null || name.Length == 0)
				return null;

			// Passing null (not an empty string) as the namespace keeps this lookup inside project
			// symbols and skips referenced projects and assemblies.
			return FindElementInsideNamespaceInternal(null, name, isCaseSensitive);
		}

		private void OpenProjectItemFile(ProjectItem projectItem)
		{
			if (projectItem == null)
				return;

			if (EnvDTEUtils.IsPhysicalFile(projectItem) == false)
				return; // otherwise EnvDTE throws unspecified COM error

			if (projectItem.FileCount > 0)
			{
				string path = projectItem.get_FileNames(1); // file names are one-based!
				// The file's editor document is bound only when document services exist and an
				// open document matches the path; otherwise the file stays an unopened disk file.
				if (ParserServices.HasDocumentServices == false)
					return;

				IDocumentServices docService = ParserServices.DocumentServices;
				IDocument document = docService.GetIDocumentImplementor(path);
				if (document == null)
					return;

				// OpenDiskFile attaches the file as an open child node, adding it first only in a
				// misc project, and the document set afterwards connects the parsed file to its
				// editor buffer.
				SourceFile file = OpenDiskFile(document.FullName);
				if (file == null)
					return;

				file.SetDocument(document);
			}
		}

		private ProjectElement GetReferencedProject(AssemblyReference reference)
		{
			if (reference == null)
				return null;

			// Resolution of a project reference to its ProjectElement is left to the reference
			// itself, looked up within the owning solution.
			return reference.GetSourceProject(Solution);
		}

		private IElement FindInReferencedProjects(string fullName, bool caseSensitive)
		{
			if (fullName == null || fullName.Length == 0)
				return null;

			// Only project references are followed, and each referenced project answers from its
			// own symbol table, so during active parsing they all return null.
			for (int i = 0; i < AssemblyReferences.Count; i++)
			{
				AssemblyReference reference = (AssemblyReference)AssemblyReferences[i];
				if (reference.IsProjectReference)
				{
					ProjectElement project = GetReferencedProject(reference);
					if (project != null)
					{
						IElement element = project.FindElementByFullNameInsideProjectSymbols(fullName);
						if (element != null)
							return element;
					}
				}
			}

			return null;
		}

		private SourceFileManager CloneDiskFileManager(ProjectElement source)
		{
			if (source == null || source.DiskFilesManager == null)
				return null;

			// A fresh manager for the same language service; files are cloned from the source tree
			// when possible, and a file that can't be cloned is re-added by name only.
			SourceFileManager result = new SourceFileManager(source.DiskFilesManager.LanguageService);
			for (int i = 0; i < source.DiskFilesManager.DiskFiles.Count; i++)
			{
				// AllFiles returns the source manager's DiskFiles, so the index walks the same
				// list whose Count bounds the loop.
				SourceFile file = source.AllFiles[i] as SourceFile;
				if (file != null)
				{
					SourceFile addedFile = SourceModelUtils.GetCloneFromNodes(this, source, file) as SourceFile;
					if (addedFile != null)
						result.AddDiskFile(addedFile);
					else
						result.AddDiskFile(file.Name);
				}
			}

			return result;
		}

		// file path example: c:\All\tmp\TestXamlGen\TestXamlGen\MainWindow.xaml
		private string GetXamlGeneratedFileExt(string filePath)
		{
			if (filePath == null || filePath.Length == 0)
				return string.Empty;

			// For "MainWindow.xaml.cs" the extension is ".cs" and the stem "MainWindow.xaml"; a
			// parser exists for ".cs" and the stem's own extension is ".xaml", so ".cs" is
			// returned.
			string ext = Path.GetExtension(filePath);
			string fileName = Path.GetFileNameWithoutExtension(filePath);

			ILanguageService service = ParserServices.LanguageService;
			ParserBase parser = service.GetParserFromFileExt(ext);
			if (parser == null)
				return string.Empty;

			string fileExt = Path.GetExtension(fileName);
			// The comparison ignores case, so ".XAML" stems qualify too; any file whose stem has
			// another extension, or whose extension has no parser, returns an empty string.
			if (string.Compare(fileExt, ".xaml", true) == 0)
				return ext;

			return string.Empty;
		}

		private string GetXamlGeneratedFilePath(string filePath)
		{
			// returns '.cs' or '.vb' for XAML generated files only
			string targetExt = GetXamlGeneratedFileExt(filePath);
			if (targetExt == null || targetExt.Length == 0)
				return string.Empty;

			string objOutputDir = GetObjOutputDirectory();
			if (objOutputDir == null || objOutputDir.Length == 0)
				return string.Empty;

			// The two strips turn "MainWindow.xaml.cs" into "MainWindow.xaml" and then
			// "MainWindow".
			string fileName = Path.GetFileNameWithoutExtension(filePath); // remove '.Xaml'
			fileName = Path.GetFileNameWithoutExtension(fileName); // remove '.g'

			string afterObjOutputDirPath = Path.Combine(objOutputDir, fileName);
			// Continuing the trace, "obj\Debug\MainWindow" becomes "obj\Debug\MainWindow.g.i" and
			// the returned path ends in "MainWindow.g.i.cs".
			afterObjOutputDirPath = Path.ChangeExtension(afterObjOutputDirPath, ".g.i"); // add '.g'
			return afterObjOutputDirPath + targetExt;
		}

		// For more details see understanding build process documentation.
		private string GetObjOutputDirectory()
		{
			string projectFilePath = FullName;
			if (projectFilePath == null || projectFilePath.Length == 0)
				return string.Empty;

			string projectRoot = Path.GetDirectoryName(projectFilePath);

			ISourceModelService sourceService = ParserServices.SourceModelService;
			string configName = sourceService.GetProjectConfigurationName(this);
			if (configName == null || configName.Length == 0)
				return string.Empty;

			// For a configuration named Debug the result is the project folder followed by
			// "obj\Debug"; without a configuration name or project file path the empty string
			// stops the generated-file lookup.
			return Path.Combine(projectRoot, "obj\\" + configName);
		}

		private void AddXamlAutoGeneratedFile(string filePath)
		{
			if (filePath == null || filePath.Length == 0)
				return;

			// Failures while building the generated path are logged and swallowed, so adding the
			// code-behind file itself still goes ahead.
			try
			{
				string objFilePath = GetXamlGeneratedFilePath(filePath);
				if (objFilePath == null || objFilePath.Length == 0)
					return;

				// Passing false stops AddDiskFile from running the XAML step again for the
				// generated file.
				AddDiskFile(objFilePath, false);
			}
			catch (Exception x)
			{
				Diagnostics.General.Log.SendException(x);
			}
		}

		private void RemoveXamlAutoGeneratedFile(string filePath)
		{
			if (filePath == null || filePath.Length == 0)
				return;

			try
			{
				string objFilePath = GetXamlGeneratedFilePath(filePath);
				if (objFilePath == null || objFilePath.Length == 0)
					return;

				RemoveDiskFile(objFilePath, false);
			}
			catch (Exception x)
			{
				Diagnostics.General.Log.SendException(x);
			}
		}

		private void RenameXamlAutoGeneratedFile(string oldPath, string newPath)
		{
			if (oldPath == null || oldPath.Length == 0)
				return;

			if (newPath == null || newPath.Length == 0)
				return;

			try
			{
				string oldObjFilePath = GetXamlGeneratedFilePath(oldPath);
				if (oldObjFilePath == null || oldObjFilePath.Length == 0)
					return;

				string newObjFilePath = GetXamlGeneratedFilePath(newPath);
				if (newObjFilePath == null || newObjFilePath.Length == 0)
					return;

				// The rename happens only when both old and new paths map to generated files;
				// otherwise nothing is renamed.
				RenameDiskFile(oldObjFilePath, newObjFilePath, false);
			}
			catch (Exception x)
			{
				Diagnostics.General.Log.SendException(x);
			}
		}

		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;

			// The base copy runs before the type check, so a source of another element type still
			// contributes its base data.
			base.CloneDataFrom(source, options);
			if (source is ProjectElement == false)
				return;

			ProjectElement projectSource = (ProjectElement)source;
			_Kind = projectSource._Kind;
			_FullName = projectSource._FullName;
			_RootNamespace = projectSource._RootNamespace;
			_DefaultNamespace = projectSource._DefaultNamespace;
			_Language = projectSource._Language;
			_IsClosed = projectSource._IsClosed;
			_IsCaseSensitiveLanguage = projectSource._IsCaseSensitiveLanguage;
			_IsCaseSensitiveLanguageSet = projectSource._IsCaseSensitiveLanguageSet;
			// Imported namespaces are copied into a new collection and disk files go through
			// CloneDiskFileManager; the source model cache and file watcher are not copied, and
			// the clone builds its own on first use.
			_ImportedNamespaces = DevExpress.SolriNex.Text.StringUtils.CloneStringCollection(projectSource._ImportedNamespaces);
			_DiskFilesManager = CloneDiskFileManager(projectSource);
		}

		protected virtual void OnClose()
		{
		}

		/// <summary>
		/// Picks the parser for a parse request: by project language when one is set, otherwise by
		/// the source file's extension, then may hand over to the document's own parser.
		/// </summary>
		protected virtual ParserBase GetAppropriateParser(ParserContext context)
		{
			if (context == null)
				return null;

			if (ParserServices.HasLanguageService == false)
				return null;

			// Step 1. Try to get an appropriate parser based on provided language
			// or based on source file extension
			ILanguageService service = ParserServices.LanguageService;
			ParserBase target = null;
			string languageID = Language;
			if (languageID != null && languageID.Length > 0)
				target = service.GetParserFromLanguageID(languageID);
			else
			{
				// if languageID doesn't specified, will return parser by file extension
				SourceFile file = context.SourceFile;
				if (file != null)
				{
					string ext = Path.GetExtension(file.Name);
					target = service.GetParserFromFileExt(ext);
				}
			}

			// When no language parser is found, the document's parser is the fallback; with no
			// document the parse request gets no parser and Parse returns null.
			if (target == null)
			{
				if (context.Document != null)
					return context.Document.Parser;
				return null; // return support for #ext only
			}

			// Step 2. If document provides parser, use the best one
			if (context.Document == null || context.Document.Parser == null)
				return target;

			// Step 3. if document can provide a better parser, use it
			string fileName = context.Document.FullName;
			if (fileName == null || fileName.Length == 0)
				return target;

			// If current language parser doesn't support a file extension
			// then use the document source parser
			if (target.SupportsFileExtension(Path.GetExtension(fileName)))
				return target;

			return context.Document.Parser;
		}

		/// <summary>
		/// Answers only from the project-language parser; with no language set the result is false
		/// even if some other parser would accept the extension.
		/// </summary>
		public bool SupportFileExtension(string ext)
		{
			if (ext == null || ext == string.Empty)
				return false;

			if (ParserServices.HasLanguageService == false)
				return false;

			ILanguageService service = ParserServices.LanguageService;
			ParserBase target = null;
			string languageID = Language;
			if (languageID != null && languageID.Length > 0)
				target = service.GetParserFromLanguageID(languageID);

			if (target != null && target.SupportsFileExtension(ext))
				return true;

			return false;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public static ProjectElement LoadProject(EnvDTE.Project project)
		{
			if (project == null)
				return null;

			if (ParserServices.HasLanguageService == false)
				return null;

			ILanguageService service = ParserServices.LanguageService;
			// Project construction is delegated to the language service, so the concrete element
			// type depends on that service.
			return service.LoadProject(project);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void LoadDiskFiles(EnvDTE.Project project)
		{
			if (project == null)
				return;

			LoadDiskFiles(project.ProjectItems);
			// Starting the watcher after the load means disk changes are tracked only for files
			// already added.
			DiskFilesWatcher.Start(); // Probe
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void AddReference(VSLangProj.Reference assembly)
		{
			if (assembly == null)
				return;

			AssemblyReference asmRef = new AssemblyReference(assembly);
			AddReference(asmRef);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void AddReferenceByName(string assemblyName)
		{
			if (assemblyName == null || assemblyName.Length == 0)
				return;

			// The name is resolved to a path through FrameworkHelper before the reference is
			// built.
			string assemblyPath = FrameworkHelper.GetAssemblyPath(assemblyName);
			AssemblyReference assRef = new AssemblyReference(assemblyPath);
			AddReference(assRef);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void AddReference(AssemblyReference assembly)
		{
			if (assembly == null)
				return;

			// The detail list is prepared before anything else, but the reference is kept only
			// when a source model exists; with the cache disabled or the project closed, nothing
			// is recorded.
			PrepareDetailNodeList();
			if (SourceModel == null)
				return;

			AssemblyReference addedReference = SourceModel.AddAssemblyReference(assembly);
			if (addedReference == null)
				return;

			// The cache may hand back a reference it already holds; ContainsReference compares
			// instances, so that same object is not listed twice.
			if (ContainsReference(addedReference))
				return;

			PrepareDetailNodeList();
			DetailNodes.Add(addedReference);
		}

		// Imported by VB.NET
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void AddImportedNamespace(string nameSpace)
		{
			// No duplicate check happens here; GetFileImportedNamespaces skips repeated entries
			// later when merging.
			_ImportedNamespaces.Add(nameSpace);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void AddProjectItem(ProjectItem projectItem)
		{
			AddProjectItem(null, projectItem);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void AddProjectItem(NodeList collector, string path)
		{
			if (path == null || path.Length == 0)
				return;

			try
			{
				// Each added file goes into the collector too when one is given; an exception is
				// logged with the path and the item is skipped.
				SourceFile file = AddDiskFile(path);
				if (collector != null && file != null)
					collector.Add(file);
			}
			catch (Exception x)
			{
				if (path == null)
					path = "??";

				Diagnostics.General.Log.SendException(string.Format("Skipping project item: {0} due to exception.", path), x);
			}
		}

		private void LogProjectItemProperties(ProjectItem item)
		{
			if (item == null)
				return;

			EnvDTEUtils.LogProperties(item.Properties);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void AddProjectItem(NodeList collector, ProjectItem projectItem)
		{
			// A null item is logged with a stack trace rather than thrown, so callers walking
			// collections continue.
			if (projectItem == null)
			{
				Diagnostics.General.Log.SendErrorWithStackTrace("Cannot add ProjectItem because \"projectItem\" is null.");
				return;
			}

			string name = null;
			SourceFile file = null;
			// Physical files are added, tagged with their build action, bound to an open editor
			// document if one exists, and then their nested items are walked the same way.
			if (EnvDTEUtils.IsPhysicalFile(projectItem))
			{
				try
				{
					name = projectItem.Name;
					if (projectItem.FileCount > 0)
					{
						string path = projectItem.get_FileNames(1);
						file = AddDiskFile(path);
						if (collector != null && file != null)
							collector.Add(file);

						if (file != null)
							file.LoadBuildAction = EnvDTEUtils.GetBuildAction(projectItem);

						// fix for B83642 and B89930
						OpenProjectItemFile(projectItem);
						// Nested items of a physical file are walked through the same
						// AddProjectItem path, each getting the same error handling.
						LoadDiskFiles(collector, projectItem.ProjectItems);
					}
				}
				catch (Exception x)
				{
					if (name == null)
						name = "??";

					// "??" stands in when the failure happened before the item name was read.
					Diagnostics.General.Log.SendException(string.Format("Skipping project item: {0} due to exception.", name), x);
				}
			}
			// Add support for files in misc. items project that are not saved yet.
				//This occures for example when running the Word Add-in on a new document.
				//Seems the FileCount shows 1 even if the document is not yet saved.
			else if (EnvDTEUtils.IsMiscItem(projectItem) && (projectItem.FileCount == 1))
			{
				try
				{
					name = projectItem.Name;
					if (projectItem.FileCount > 0)
					{
						string path = projectItem.get_FileNames(1);
						file = AddDiskFile(path);
						if (collector != null && file != null)
							collector.Add(file);

						if (file != null)
							file.LoadBuildAction = EnvDTEUtils.GetBuildAction (projectItem);

						// fix for B83642 and B89930
						OpenProjectItemFile(projectItem);
					}
				}
				catch (Exception x)
				{
					if (name == null)
						name = "??";

					Diagnostics.General.Log.SendException(string.Format("Skipping project item: {0} due to exception.", name), x);
				}
			}
			else
				LoadDiskFiles(collector, projectItem);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void AddSourceFile(SourceFile file)
		{
			AddVisualStudioDocument(file);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void AddVisualStudioDocument(VisualStudioDocument document)
		{
			if (document == null)
				return;

			// The project is assigned before the node is added, so the document already knows its
			// project when it appears in the tree.
			document.AssignProject(this);
			PrepareNodeList();
			InnerNodes.Add(document);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public SourceFile AddDiskFile(string path)
		{
			return AddDiskFile(path, true);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual SourceFile AddDiskFile(string path, bool addXaml)
		{
			// Any added file can change name resolution, so the resolving caches are cleared
			// before the file is registered.
			OnFarCacheChanged();

			// The XAML-generated companion is added before the file itself; a failure there is
			// logged and doesn't stop the main add.
			if (addXaml)
				AddXamlAutoGeneratedFile(path);

			// The manager may return null for a path it won't accept; only accepted files are
			// bound to this project.
			SourceFile addedFile = DiskFilesManager.AddDiskFile(path);
			if (addedFile == null)
				return null;

			addedFile.AssignProject(this);
			return addedFile;
		}

		// public methods
		public AssemblyReference FindAssembly(AssemblyReference reference)
		{
			// Matching is by object identity, so an equal but separate reference object is not
			// found.
			for (int i = 0; i < DetailNodes.Count; i++)
			{
				AssemblyReference asm = (AssemblyReference)DetailNodes[i];

				if (asm == reference) // Compare by references!
					return asm;
			}

			return null;
		}

		public AssemblyReference FindAssembly(VSLangProj.Reference reference)
		{
			for (int i = 0; i < DetailNodes.Count; i++)
			{
				AssemblyReference asm = (AssemblyReference)DetailNodes[i];
				if (asm.IsEqual(reference))
					return asm;
			}

			return null;
		}

		public AssemblyReference FindAssembly(string name)
		{
			// With null token and version those parts act as wildcards, and the name comparison is
			// case-sensitive.
			return FindAssembly(name, null, null, false);
		}

		public AssemblyReference FindAssembly(string name, string publicKeyToken, string version, bool ignoreCase)
		{
			for (int i = 0; i < DetailNodes.Count; i++)
			{
				AssemblyReference asm = (AssemblyReference)DetailNodes[i];
				if (String.Compare(asm.Name, name, ignoreCase) == 0)
				{
					// A null token or version skips that check; otherwise each part must match
					// under the same case rule as the name.
					if (publicKeyToken == null || String.Compare(asm.PublicKeyToken, publicKeyToken, ignoreCase) == 0)
					{
						if (version == null || String.Compare(asm.Version, version, ignoreCase) == 0)
							return asm;
					}
				}
			}
			return null;
		}

		public SourceFile FindDiskFile(string path)
		{
			return DiskFilesManager.FindDiskFile(path);
		}

		public SourceFile FindDiskFile(SourceFile file)
		{
			return DiskFilesManager.FindDiskFile(file);
		}

		public SourceFile FindSourceFile(string fullName)
		{
			if (fullName == null || fullName.Length == 0)
				return null;

			// Only open files live in Nodes, and names compare without regard to case, so
			// disk-only files are never returned.
			for (int i = 0; i < NodeCount; i++)
			{
				if (Nodes[i] is SourceFile)
				{
					SourceFile sf = (SourceFile)Nodes[i];
					if (string.Compare(sf.Name, fullName, true) == 0)
						return sf;
				}
			}

			return null;
		}

		public IElement FindByFullNameInsideAssemblies(string fullName)
		{
			// Defaults to no caching and case-sensitive matching.
			return FindByFullNameInsideAssemblies(fullName, false, true);
		}

		public IElement FindByFullNameInsideAssemblies(string fullName, bool cache, bool caseSensitive)
		{
			// Search in the referenced projects first.
			IElement element1 = FindInReferencedProjects(fullName, caseSensitive);
			if (element1 != null)
				return element1;

			if (SourceModel != null)
				return SourceModel.FindElementByFullName(fullName, cache, caseSensitive);

			return null;
		}

		public IElement FindElementByFullName(string fullName)
		{
			// The short overloads leave searchInAssemblies false, so by default only project
			// symbols are searched.
			return FindElementByFullName(fullName, false, false);
		}

		public IElement FindElementByFullName(string fullName, bool caseSensitive)
		{
			return FindElementByFullName(fullName, false, false, caseSensitive);
		}

		public IElement FindElementByFullName(string fullName, bool searchInAssemblies, bool cache)
		{
			return FindElementByFullName(fullName, searchInAssemblies, cache, true);
		}

		public IElement FindElementByFullName(string fullName, bool searchInAssemblies, bool cache, bool caseSensitive)
		{
			// Project symbols first; assemblies, including referenced projects, only when
			// searchInAssemblies is true.
			IElement element = FindTypeOrNamespaceByFullNameInternal(fullName, caseSensitive);
			if (element != null)
				return element;

			if (searchInAssemblies)
			{
				element = FindByFullNameInsideAssemblies(fullName, cache, caseSensitive);
				if (element != null)
					return element;
			}

			return null;
		}

		public IElement FindElementInsideNamespace(string namespaceFullName, string name)
		{
			return FindElementInsideNamespaceInternal(namespaceFullName, name, IsCaseSensitiveLanguage);
		}

		public IElement FindElementInsideNamespace(string namespaceFullName, string name, bool isCaseSensitive)
		{
			return FindElementInsideNamespaceInternal(namespaceFullName, name, isCaseSensitive);
		}

		public IElement FindElementInsideParentNamespace(string namespaceFullName, string name)
		{
			return FindInParentNamespaceInternal(namespaceFullName, name, IsCaseSensitiveLanguage);
		}

		public IElement FindElementInsideParentNamespace(string namespaceFullName, string name, bool isCaseSensitive)
		{
			return FindInParentNamespaceInternal(namespaceFullName, name, isCaseSensitive);
		}

		public virtual IElement FindElementInsideIncludes(string filePath, string name)
		{
			return null;
		}

		public IElementCollection FindExtensionMethods(string nameSpace, string name, bool isCaseSensitive)
		{
			// Project source first, then referenced projects and compiled assemblies; empty
			// results are reported as null rather than an empty collection.
			IElementCollection elements = FindExtensionMethodsInsideProject(nameSpace, name, isCaseSensitive);
			if (elements != null && elements.Count > 0)
				return elements;

			elements = FindExtensionMethodsInsideAssemblies(nameSpace, name, isCaseSensitive);
			if (elements != null && elements.Count > 0)
				return elements;

			return null;
		}

		[Obsolete("Use FindElementByFullName instead."), EditorBrowsable(EditorBrowsableState.Never)]
		public IElement FindTypeOrNamespaceByFullName(string fullName, bool searchInAssemblies, bool cache, bool caseSensitive)
		{
			return FindElementByFullName(fullName, searchInAssemblies, cache, caseSensitive);
		}

		[Obsolete("Use FindElementByFullName instead."), EditorBrowsable(EditorBrowsableState.Never)]
		public IElement FindTypeOrNamespaceByFullName(string fullName)
		{
			return FindElementByFullName(fullName);
		}

		[Obsolete("Use FindElementByFullName instead."), EditorBrowsable(EditorBrowsableState.Never)]
		public IElement FindTypeOrNamespaceByFullName(string fullName, bool searchInAssemblies, bool cache)
		{
			return FindElementByFullName(fullName, searchInAssemblies, cache);
		}

		[Obsolete("Use FindElementInsideNamespace instead."), EditorBrowsable(EditorBrowsableState.Never)]
		public IElement FindInTheCurrentNamespace(string namespaceFullName, string name)
		{
			return FindElementInsideNamespace(namespaceFullName, name);
		}

		[Obsolete("Use FindElementInsideParentNamespace instead."), EditorBrowsable(EditorBrowsableState.Never)]
		public IElement FindInTheParentNamespace(string namespaceFullName, string name)
		{
			return FindElementInsideParentNamespace(namespaceFullName, name);
		}

		[Obsolete("Use FindElementInDefaultNamespace instead."), EditorBrowsable(EditorBrowsableState.Never)]
		public IElement FindInDefaultNamespace(string name)
		{
			return FindElementInsideDefaultNamespace(name);
		}

		public IElement FindElementInsideDefaultNamespace(string name)
		{
			return FindInDefaultNamespaceInternal(name);
		}

		public IElement FindElementInsideDefaultNamespace(string name, bool isCaseSensitive)
		{
			return FindInDefaultNamespaceInternal(name, isCaseSensitive);
		}

		public NodeList FilterDiskFiles(string name)
		{
			// Syncs first so FileTables reflects recent edits; the result holds one
			// FilteredSourceFile per file that mentions the name, carrying the matching line
			// numbers.
			SyncProjectSymbols();
			NodeList nodeList = new NodeList();
			IDictionaryEnumerator enumerator = FileTables.GetEnumerator();
			while (enumerator.MoveNext())
			{
				SourceFile tableKey = enumerator.Key as SourceFile;
				FileReferencesCache cache = enumerator.Value as FileReferencesCache;
				// Entries whose key isn't a SourceFile or whose value isn't a FileReferencesCache
				// are skipped.
				if (tableKey != null && cache != null && cache.Contains(name))
				{
					int[] lines = cache.GetLines(name);
					FilteredSourceFile node = new FilteredSourceFile(tableKey, lines);
					nodeList.Add(node);
				}
			}
			return nodeList;
		}

		public NodeList FilterDiskFiles(StringCollection names)
		{
			// Same walk as the single-name overload, but a file qualifies when its cache contains
			// the given names and keeps the lines for them.
			SyncProjectSymbols();
			NodeList list = new NodeList();
			IDictionaryEnumerator enumerator = FileTables.GetEnumerator();
			while (enumerator.MoveNext())
			{
				SourceFile tableKey = enumerator.Key as SourceFile;
				FileReferencesCache cache = enumerator.Value as FileReferencesCache;
				if (tableKey != null && cache != null && cache.Contains(names))
				{
					int[] lines = cache.GetLines(names);
					FilteredSourceFile node = new FilteredSourceFile(tableKey, lines);
					list.Add(node);
				}
			}
			return list;
		}

		protected virtual string[] GetImportedNamespacesFromIncludeFiles(SourceFile file)
		{
			return new string[0];
		}

		public StringCollection GetFileImportedNamespaces(SourceFile file)
		{
			StringCollection result = new StringCollection();
			if (file == null)
				return result;

			// File-level usings come first, then project-wide imports not already present, then
			// namespaces from include files, which are appended without a duplicate check.
			SortedList usingList = file.UsingList;
			if (usingList != null)
			{
				for (int i = 0; i < usingList.Count; i++)
					result.Add((string)usingList.GetByIndex(i));
			}

			StringCollection projectNS = ImportedNamespaces;
			if (projectNS != null && projectNS.Count > 0)
			{
				for (int i = 0; i < projectNS.Count; i++)
				{
					if (result.Contains(projectNS[i]) == false)
						result.Add(projectNS[i]);
				}
			}

			string[] includedNamespaces = GetImportedNamespacesFromIncludeFiles(file);
			if (includedNamespaces != null)
				result.AddRange(includedNamespaces);

			return result;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void SetKind(string newValue)
		{
			_Kind = newValue;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void SetLanguage(string newValue)
		{
			_Language = newValue;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void SetFullName(string fullName)
		{
			// The full name doubles as the element's file path, which the path helpers below read
			// through FilePath.
			_FullName = fullName;
			SetFilePath(_FullName);
		}

		//Fix for B82488 and B79934
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void RenameProject(string newName)
		{
			_Name = newName;
		}

		//Fix for B80375
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void RenameProject(string newName, string newFullName)
		{
			// The two-argument rename stores the new full name without calling SetFilePath, so
			// FilePath keeps its earlier value.
			_Name = newName;
			_FullName = newFullName; // B212714. Fixed old typo.
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ClearSourceModelCache()
		{
			// ClearCache runs before the reference is dropped; the next SourceModel read builds a
			// new cache.
			if (_SourceModel != null)
			{
				_SourceModel.ClearCache();
				_SourceModel = null;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void RebuildSourceModelCache()
		{
			ClearSourceModelCache();

			// restore assembly references
			if (DetailNodeCount > 0)
			{
				// The first SourceModel read in the loop builds a new cache, and every listed
				// assembly reference is fed back into it; if caching is off the loop adds nothing.
				for (int i = 0; i < DetailNodeCount; i++)
				{
					AssemblyReference reference = DetailNodes[i] as AssemblyReference;
					if (reference != null && SourceModel != null)
						SourceModel.AddAssemblyReference(reference);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void RemoveReference(AssemblyReference assembly)
		{
			if (assembly == null)
				return;

			// NodeList.Empty is the shared placeholder used before a detail list is prepared, so
			// there is nothing to remove.
			if (DetailNodes == NodeList.Empty)
				return;

			DetailNodes.Remove(assembly);

			if (SourceModel != null)
				SourceModel.RemoveAssemblyReference(assembly);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void RemoveReference(VSLangProj.Reference assembly)
		{
			if (assembly == null)
				return;

			AssemblyReference asm = FindAssembly(assembly);
			if (asm != null) 
				RemoveReference(asm);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ChangeReference(VSLangProj.Reference changeReference)
		{
			if (changeReference == null)
				return;

			// The name match is case-sensitive and ignores token and version, so the first
			// reference with that name is replaced.
			AssemblyReference assemblyReference = FindAssembly(changeReference.Name);
			if (assemblyReference != null)
				ChangeReference(assemblyReference, changeReference);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ChangeReference(AssemblyReference assemblyReference, VSLangProj.Reference changeReference)
		{
			if (assemblyReference == null || changeReference == null)
				return;

			// The new reference is built before the old one is removed, and AddReference then
			// registers it in both DetailNodes and the source model.
			AssemblyReference newAssemblyReference = AssemblyReference.CreateFromReference(changeReference);
			RemoveReference(assemblyReference);

			AddReference(newAssemblyReference);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void RemoveProjectItem(string path)
		{
			RemoveDiskFile(path);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void RemoveProjectItem(ProjectItem projectItem)
		{
			// A physical file is removed by path; anything else has its nested items removed one
			// by one.
			if (EnvDTEUtils.IsPhysicalFile(projectItem))
			{
				string path = projectItem.get_FileNames(0);
				RemoveDiskFile(path);
			}
			else
			{
				RemoveDiskFiles(projectItem);
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void RenameProjectItem(string oldName, ProjectItem projectItem)
		{
			if (EnvDTEUtils.IsPhysicalFile(projectItem))
			{
				// The old path is rebuilt from the new path's folder, so only renames that keep
				// the file in the same folder are mapped correctly.
				string newPath = projectItem.get_FileNames(0);
				string projectDir = Path.GetDirectoryName(newPath);
				string oldPath = Path.Combine(projectDir, oldName);
				RenameDiskFile(oldPath, newPath);
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ReleaseAllDiskFiles()
		{
			int count = AllFilesCount;
			if (count <= 0)
				return;

			NodeList nodeList = AllFiles;
			for (int i = 0; i < count; i++)
			{
				SourceFile file = nodeList[i] as SourceFile;
				// Open files stay in memory; only files no editor is using are handed back to the
				// manager.
				if (file != null && file.IsOpened == false)
					ReleaseDiskFile(file);
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ReleaseDiskFile(SourceFile file)
		{
			DiskFilesManager.ReleaseObject(file);
		}


		public bool HasReferenceTo(AssemblyReference assembly)
		{
			if (assembly == null)
				return false;
			return FindAssembly(assembly) != null;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ClearAssemblies()
		{
			if (DetailNodes != NodeList.Empty)
				DetailNodes.Clear();
		}

		// Fix for B81933
		public bool ContainsReference(AssemblyReference reference)
		{
			return FindAssembly (reference) != null;
		}


		public void CompleteElementIfNeeded(IElement element)
		{
			if (element == null)
				return;

			// An element that is already a project symbol after syncing needs nothing; otherwise
			// the source model completes it, for example one loaded from an assembly.
			IElement itemAfterSync = FindElementByFullNameInsideProjectSymbols(element.FullName);
			if (itemAfterSync != null)
				return;

			if (SourceModel != null)
				SourceModel.CompleteElementIfNeeded(element);
		}


		public void CompleteElement(IElement element, bool full)
		{
			if (SourceModel != null)
				SourceModel.CompleteElement(element, full);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void RemoveDiskFile(string path)
		{
			RemoveDiskFile(path, true);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual void RemoveDiskFile(string path, bool removeXaml)
		{
			// The generated XAML companion is removed first; the file's symbols are cleared while
			// it is still findable and only then is it dropped from the manager.
			if (removeXaml)
				RemoveXamlAutoGeneratedFile(path);

			SourceFile file = FindDiskFile(path);
			if (file == null)
				return;

			// Clears all references proxening by file
			ClearProjectSymbols(file);
			DiskFilesManager.RemoveDiskFile(path);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void RemoveDiskFile(SourceFile file)
		{
			if (file == null)
				return;

			RemoveDiskFile(file.Name);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void RenameDiskFile(string oldName, string newName)
		{
			RenameDiskFile(oldName, newName, true);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual void RenameDiskFile(string oldName, string newName, bool renameXaml)
		{
			if (renameXaml)
				RenameXamlAutoGeneratedFile(oldName, newName);

			DiskFilesManager.RenameDiskFile(oldName, newName);
		}

		//Fix for B80375
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void RenameDirectory(string oldPath, string newPath)
		{
			if (oldPath == null || newPath == null)
				return;

			string[] files = null;
			try
			{
				// The folder is read under its new path because the rename already happened on
				// disk; a failed read is treated as no files.
				files = Directory.GetFiles(newPath);
			}
			catch
			{
				files = null;
			}

			if (files == null || files.Length == 0)
				return;

			int count = files.Length;
			for (int i = 0; i < count; i++)
			{
				// Each top-level file is mapped from old folder to new; subfolders are not
				// visited.
				string fileName = Path.GetFileName(files[i]);
				string oldPath2 = Path.Combine(oldPath, fileName);
				string newPath2 = Path.Combine(newPath, fileName);
				RenameDiskFile(oldPath2, newPath2);
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public SourceFile OpenDiskFile(string path)
		{
			// Misc projects add unknown files on demand; in other projects a file unknown to the
			// manager can't be opened.
			SourceFile file = DiskFilesManager.FindDiskFile(path);
			if (file == null)
			{
				if (IsMiscProject)
					file = AddDiskFile(path);

				if (file == null)
					return null;
			}

			if (file.IsOpened)
				return file;

			// A live cached instance, if the manager still holds one, is opened as well, and the
			// tracked file is then attached as a child and opened.
			SourceFile cachedFile = DiskFilesManager.GetAliveObject(file) as SourceFile;
			if (cachedFile != null)
				cachedFile.Open();

			AddSourceFile(file);

			// fix for B74019
			file.Open();
			return file;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void CloseDiskFile(string path)
		{
			SourceFile file = DiskFilesManager.FindDiskFile(path);
			CloseDiskFile(file);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void CloseDiskFile(SourceFile file)
		{
			if (file == null)
				return;

			// Removing the file from the tree clears its parent, so the project is assigned again
			// right after, before Close runs.
			RemoveSourceFile(file);

			// fix for B93054. don't move!
			file.AssignProject(this);
			file.Close();
			// If project was loaded into misc. project then bring it back to
			// the proxied mode
			if (IsMiscProject)
				RemoveDiskFile(file);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public SourceFile SynchronizeDiskFile(string path, SourceFile file)
		{
			if (path == null || path.Length == 0)
				return file;

			SourceFile diskFile = DiskFilesManager.FindDiskFile(path);
			if (diskFile == null)
				return file;

			// The lock on the tracked file keeps two synchronizations of the same path from
			// interleaving; the caller's file is merged into it and cached as its alive object.
			lock (diskFile)
			{
				if (file != null)
				{
					file.AssignProject(this);
					diskFile.Synchronize(file);
				}

				// Caching
				DiskFilesManager.ReplaceObject(diskFile, file);
			}

			// Callers get the tracked instance, or their own file back when the path is empty or
			// unknown.
			return diskFile;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void RemoveSourceFile(string fullName)
		{
			SourceFile file = FindSourceFile(fullName);
			RemoveSourceFile(file);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void RemoveSourceFile(SourceFile file)
		{
			if (file == null)
				return;

			// NodeList.Empty means no child list exists yet, so the file can't be a child.
			if (InnerNodes == NodeList.Empty)
				return;

			if (InnerNodes.Contains(file) == false)
				return;

			InnerNodes.Remove(file);
			// Parent and index are reset so the detached file no longer claims a place in this
			// tree.
			file.SetParent(null);
			file.SetIndex(-1);
		}

		// Imported by VB.NET
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void RemoveImportedNamespace(string nameSpace)
		{
			_ImportedNamespaces.Remove(nameSpace);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void SyncProjectSymbolsAfterWait()
		{
			// Blocks for up to the wait limit so the sync sees the worker's finished results
			// instead of skipping.
			WaitForCacheParsingThreadIfNeeded();
			SyncProjectSymbols();
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void SyncProjectSymbols()
		{
			// While parsing is active the sync is skipped entirely, leaving the symbol table as it
			// was.
			if (ParserThreadIsActive())
				return;

			if (SourceModel != null)
				SourceModel.SyncProjectSymbols();
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void BuildProjectSymbols(SourceFile file)
		{
			if (SourceModel != null)
				SourceModel.BuildProjectSymbols(file);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void BuildProjectSymbols()
		{
			if (SourceModel != null)
				SourceModel.BuildProjectSymbols();
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ClearProjectSymbols()
		{
			if (SourceModel != null)
				SourceModel.ClearProjectSymbols();
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ClearProjectSymbols(SourceFile proxy)
		{
			if (SourceModel != null)
				SourceModel.ClearProjectSymbols(proxy);
		}

		private void InvalidateProjectSymbolsForChildren(SourceFile fileNode)
		{
			// Child file paths come from the open document; each known child has its symbols
			// invalidated, and errors from the document are swallowed.
			IDocument document = fileNode.Document;
			if (document == null || document.IsDisposed || document.IsDisposing)
				return;

			try
			{
				string[] children = document.GetChildFilePaths();
				if (children == null || children.Length == 0)
					return;

				for (int i = children.Length, j = 0; j < i; j++)
				{
					string path = children[j];
					if (path != null && path.Length > 0)
						InvalidateProjectSymbols(path);
				}
			}
			catch
			{
			}
		}

		public string GetFullPath(string path)
		{
			// A rooted path returns as is; otherwise a leading "~/" or "~\" is dropped and the
			// rest is joined to the project folder, so "~/a/b.cs" resolves under the folder
			// holding the project file.
			if (Path.IsPathRooted(path))
				return path;

			string projectPath = FilePath;

			// With a project file, FilePath names that file and its directory is used; without one
			// FilePath is taken as the folder itself.
			if (HasProjectFile)
				projectPath = Path.GetDirectoryName(FilePath);

			if (path.StartsWith("~/") || path.StartsWith("~\\"))
				path = path.Remove(0, 2);

			path = Path.Combine(projectPath, path);
			return Path.GetFullPath(path);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void InvalidateProjectSymbols(string path)
		{
			SourceFile file = FindDiskFile(path);
			if (file == null)
				return;

			InvalidateProjectSymbols(file);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void InvalidateProjectSymbols(SourceFile fileNode)
		{
			if (fileNode == null)
				return;

			// The closed check repeats after OnFarCacheChanged because that call reaches the
			// solution and the source model service, which can close the project or drop its
			// cache.
			if (IsClosed || SourceModel == null)
				return;

			OnFarCacheChanged();
			if (IsClosed || SourceModel == null)
				return;

			SourceModel.InvalidateProjectSymbols(fileNode);
		}

		/// <summary>
		/// Clears the solution's resolving cache first, then tells the source model service, when
		/// present, that cached resolution may be stale.
		/// </summary>
		protected virtual void OnFarCacheChanged()
		{
			SolutionElement solution = Solution;
			if (solution != null)
				solution.ClearResolvingCache();

			if (ParserServices.HasSourceModelService == false)
				return;

			ISourceModelService msg = ParserServices.SourceModelService;
			msg.OnFarCacheChanged();
		}

		[Obsolete("Use GetOpenFiles instead."), EditorBrowsable(EditorBrowsableState.Never)]
		public LanguageElementCollection GetSourceFiles()
		{
			return GetOpenFiles();
		}

		/// <summary>
		/// Get all open files, not include disk files
		/// </summary>
		public LanguageElementCollection GetOpenFiles()
		{
			LanguageElementCollection result = new LanguageElementCollection();
			// Open files are the SourceFile children added through AddVisualStudioDocument; other
			// child nodes are left out.
			for (int i = Nodes.Count, j = 0; j < i; j++)
			{
				if (Nodes[j] is SourceFile)
					result.Add((SourceFile)Nodes[j]);
			}

			return result;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public LanguageElementCollection GetTypesOrNamespaces()
		{
			// Walks every tracked file, open or not, collecting the types and namespaces in each.
			LanguageElementCollection result = new LanguageElementCollection();
			NodeList nodeList = AllFiles;
			for (int i = 0; i < nodeList.Count; i++)
				result.Add(SourceModelUtils.GetTypesOrNamespaces(nodeList[i] as LanguageElement));

			return result;
		}

		public virtual IElementFilter GetDirectlyVisibleMembersFilter()
		{
			return new ElementTypeFilter(LanguageElementType.Type);
		}

		public virtual FilesCacheBase CreateFilesCache()
		{
			return null;
		}

		public virtual void SetFilesCache(FilesCacheBase cache)
		{
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public IElementCollection GetModuleMembers(string name)
		{
			IElementCollection moduleMembers = new IElementCollection();
			// The symbol values are copied into an array first, so the loop does not enumerate the
			// live Hashtable while members are read.
			ICollection symbolCollection = ProjectSymbols.Values;
			object[] symbolArray = new object[symbolCollection.Count];
			symbolCollection.CopyTo(symbolArray, 0);
			IElementFilter filter = GetDirectlyVisibleMembersFilter();
			foreach (object symbol in symbolArray)
			{
				IElement element = symbol as IElement;
				if ((element != null) && filter.Apply(element))
				{
					ITypeElement type = element as ITypeElement;
					if (type != null)
					{
						IMemberElementCollection members = type.Members;
						IElementCollection filterResult = new IElementCollection();
						filterResult.AddRange(members);
						bool hasGenericNameSeparator = LiteModelUtils.HasGenericNameSeparator(name);
						// Each type's members are filtered by name with the project's case rule;
						// the separator flag lets generic names match by their generic form.
						ElementNameFilter nameFilter = new ElementNameFilter(name, IsCaseSensitiveLanguage, hasGenericNameSeparator);
						filterResult = nameFilter.Apply(filterResult);
						if (filterResult != null && filterResult.Count > 0)
							moduleMembers.AddRange(filterResult);
					}
				}
			}

			return moduleMembers;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void SetRootNamespace(string namespaceName)
		{
			_RootNamespace = namespaceName;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void SetDefaultNamespace(string namespaceName)
		{
			_DefaultNamespace = namespaceName;
		}

		// Receives notification from VisualStudioWrapper when file is changed on disk
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void NotifyFileChanged(string path)
		{
			if (path == null || path.Length == 0)
				return;

			// A change to the project file itself refreshes the CLR setting from the IDE; the file
			// lookup below then finds no tracked file for it in the usual case.
			if (!string.IsNullOrEmpty(path) && string.Compare(path, FilePath, true) == 0)
				UpdateCLRSupportType();

			SourceFile file = FindDiskFile(path);
			if (file == null)
				return;

			InvalidateProjectSymbols(file);
			// After invalidating symbols, the cached object is replaced with null so the next
			// access reloads the file from disk.
			DiskFilesManager.ReplaceObject(file, null);
		} 

		// B95333/B98814: It was realized that Show All Files will produce a Setup Exception
		// while the project is open. Because project element is the parser, Setup Exception was trying to
		// rebuild the project while it was closing and therefore getting exception (project is 'closed').
		// So to fix this the project element needs to release all resources.
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void Close()
		{
			// The lock is the same one GetSourceModelCache takes, so a cache can't be created
			// halfway through closing.
			lock (this)
			{
				try
				{
					// Clean 'xaml.cs' files
					OnFarCacheChanged();

					// Close project
					OnClose();
					ClearAssemblies();

					ClearSourceModelCache();

					// fix for B96258
					DiskFilesWatcher.Stop();
				}
				finally
				{
					// VS2005 B172560
					// After solution/project was closed and parser still exists.
					// To reduce overheads we should not rebuild parser after close.
					_IsClosed = true;
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void StopFileWatcher()
		{
			if (_DiskFilesWatcher == null)
				return;

			_DiskFilesWatcher.Stop();
		}

		public string GenerateUniqueBaseFileName(string baseFileName)
		{
			return GenerateUniqueBaseFileName(baseFileName, (string)null);
		}

		public string GenerateUniqueBaseFileName(string baseFileName, string ext)
		{
			if (baseFileName == null || baseFileName.Length == 0)
			{
				Diagnostics.General.Log.SendErrorWithStackTrace("Could not get a unique base file name because \"baseFileName\" is null or empty.");
				return string.Empty;
			}

			string generatedName = baseFileName;
			// Tries the base name first, then the base with 1, 2 and so on: if "Form" exists and
			// "Form1" doesn't, "Form1" is returned; if every candidate up to the one ending in 99
			// exists, the name ending in 100 is returned unchecked.
			for (int i = 1; i <= 100; i++)
			{
				bool alreadyExists = SearchProjectForBaseFileName(generatedName, ext);
				if (!alreadyExists)
					break;

				generatedName = baseFileName + i;
			}

			return generatedName;
		}

		public bool SearchProjectForBaseFileName(string baseFileName)
		{
			return SearchProjectForBaseFileName(baseFileName, (string)null);
		}

		public bool SearchProjectForBaseFileName(string baseFileName, string ext)
		{
			if (AllFiles == null)
				return false;

			if (baseFileName == null || baseFileName.Length == 0)
				return false;

			// Existence is checked on disk under the project folder, not against the files the
			// project tracks.
			return File.Exists(BuildFilePath(baseFileName, ext));
		}

		public string BuildFilePath(string baseFileName)
		{
			return BuildFilePath(baseFileName, (string)null);
		}

		public string BuildFilePath(string baseFileName, string ext)
		{
			if (FilePath == null || FilePath.Length == 0)
				return string.Empty;

			if (baseFileName == null || baseFileName.Length == 0)
				return string.Empty;

			if (ext == null)
			{
				ILanguageService parser = ParserServices.LanguageService;
				// Without an explicit extension the first entry of the language's
				// semicolon-separated list is used, so ".a;.b" gives ".a".
				string[] fileExts = parser.SupportedFileExtensions.Split(';');
				if (fileExts == null || fileExts.Length == 0)
				{
					Diagnostics.General.Log.SendErrorWithStackTrace("Could not get file path because the list of support file extensions for the active language could not be retrieved.");
					return string.Empty;
				}

				ext = fileExts[0]; // get default file extension;
			}

			// ChangeExtension replaces any extension already present in the base name.
			string fileNameWithExt = Path.ChangeExtension(baseFileName, ext);
			string projectPath = Path.GetDirectoryName(FilePath);
			return Path.Combine(projectPath, fileNameWithExt);
		}

		public override BaseElement Clone(ElementCloneOptions options)
		{
			// The clone is a plain ProjectElement filled by CloneDataFrom, so a subclass instance
			// clones to the base type.
			ProjectElement cloned = new ProjectElement();
			cloned.CloneDataFrom(this, options);
			return cloned;
		}

		public bool IsBuiltInType(string name)
		{
			return IsBuiltInType(null, name);
		}

		public bool IsBuiltInType(IElement element, string name)
		{
			if (ParserServices.HasLanguageService == false)
				return false;

			ILanguageService service = ParserServices.LanguageService;
			// An element's own language wins over the project language, which matters when one
			// project mixes languages.
			string languageID = (element != null) ? service.GetLanguageID(element) : Language;
			return service.IsBuiltInType(name, languageID);
		}

		public string GetFullTypeName(string name)
		{
			return GetFullTypeName(null, name);
		}

		public string GetFullTypeName(IElement element, string name)
		{
			if (ParserServices.HasLanguageService == false)
				return name;

			ILanguageService service = ParserServices.LanguageService;
			string languageID = (element != null) ? service.GetLanguageID(element) : Language;
			return service.GetFullTypeName(name, languageID);
		}

		public string GetSimpleTypeName(string name)
		{
			return GetSimpleTypeName(null, name);
		}

		public string GetSimpleTypeName(IElement element, string name)
		{
			if (ParserServices.HasLanguageService == false)
				return name;

			ILanguageService service = ParserServices.LanguageService;
			string languageID = (element != null) ? service.GetLanguageID(element) : Language;
			return service.GetSimpleTypeName(name, languageID);
		}

		public virtual LanguageElement Parse(ParserContext context, ISourceReader reader)
		{
			ParserBase target = GetAppropriateParser(context);
			if (target == null)
				return null;

			return target.Parse(context, reader);
		}

		public virtual LanguageElementCollection GetDefaultProjectSymbols()
		{
			return null;
		}

		// Storage

		public string GetStorageBasePath()
		{
			// A storage path exists only for projects with a file path whose parent is a solution;
			// the project part is a hashed form of its file path under the solution's path.
			if (string.IsNullOrEmpty(FilePath) || Parent is SolutionElement == false)
				return string.Empty;

			SolutionElement solution = Parent as SolutionElement;

			string solutionBasePath = solution.GetStorageBasePath();
			if (string.IsNullOrEmpty(solutionBasePath))
				return string.Empty;

			return Path.Combine(solutionBasePath, CacheUtils.GetHashedFileName(FilePath));
		}

		public string GetProjectRoot()
		{
			if (string.IsNullOrEmpty(FilePath))
				return string.Empty;

			return Path.GetDirectoryName(FilePath);
		}

		public IDecoupledStorage GetStorage(string page)
		{
			if (ParserServices.HasSourceModelService == false)
				return null;

			ISourceModelService modelService = ParserServices.SourceModelService;
			return modelService.GetStorage(this, page);
		}

		public IDecoupledStorage GetStorage(string category, string page)
		{
			if (ParserServices.HasSourceModelService == false)
				return null;

			ISourceModelService modelService = ParserServices.SourceModelService;
			return modelService.GetStorage(this, category, page);
		}

		// protected properties
		protected SourceFileManager DiskFilesManager
		{
			get
			{
				// Created on first read; AllFiles and AllFilesCount read the field directly, so
				// they report nothing without creating the manager.
				if (_DiskFilesManager == null)
					_DiskFilesManager = new SourceFileManager(ParserServices.LanguageService);

				return _DiskFilesManager;
			}
		}

		private DiskFilesWatcher DiskFilesWatcher
		{
			get
			{
				if (_DiskFilesWatcher == null)
					_DiskFilesWatcher = new DiskFilesWatcher(this);

				return _DiskFilesWatcher;
			}
		}

		// properties
		public bool SupportsRootNamespace
		{
			get
			{
				if (ParserServices.HasLanguageService == false)
					return false;

				ILanguageService service = ParserServices.LanguageService;
				return service.SupportsRootNamespace(Language);
			}
		}

		public bool IsClosed
		{
			get { return _IsClosed; }
		}

		public string Kind
		{
			get { return _Kind; }
		}

		public string FullName
		{
			get { return _FullName; }
		}

		[Obsolete("Use OpenFileCount instead."), EditorBrowsable(EditorBrowsableState.Never)]
		public int SourceFileCount
		{
			get { return OpenFileCount; }
		}

		public int OpenFileCount
		{
			get
			{
				NodeList items = GetOpenFiles();
				if (items == null)
					return 0;

				return items.Count;
			}
		}

		[Obsolete("Use OpenFiles instead.")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public NodeList SourceFiles
		{
			get { return OpenFiles; }
		}

		public NodeList OpenFiles
		{
			get { return GetOpenFiles(); }
		}

		[Obsolete("Use AllFilesCount instead."), EditorBrowsable(EditorBrowsableState.Never)]
		public int DiskFileCount
		{
			get { return AllFilesCount; }
		}

		public int AllFilesCount
		{
			get
			{
				if (_DiskFilesManager == null)
					return 0;

				return AllFiles.Count;
			}
		}

		[Obsolete("Use AllFiles instead."), EditorBrowsable(EditorBrowsableState.Never)]
		public NodeList DiskFiles
		{
			get { return AllFiles; }
		}

		public NodeList AllFiles
		{
			get
			{
				if (_DiskFilesManager == null)
					return NodeList.Empty;

				return _DiskFilesManager.DiskFiles;
			}
		}

		public NodeList AssemblyReferences
		{
			get { return DetailNodes; }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public ProjectSourceModelCache SourceModel
		{
			get { return GetSourceModelCache(ScopeOptions.None); }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public ProjectSourceModelCache GetSourceModelCache(ScopeOptions options)
		{
			// A closed project never creates a cache; an existing cache is returned without taking
			// the lock.
			if (_IsClosed)
				return null;

			if (_SourceModel != null)
				return _SourceModel;

			ProjectSourceModelCache result;
			lock (this)
			{
				// The options only affect the first creation; later calls return the cache built
				// with whatever options came first.
				_SourceModel = CreateSourceModel(options);
				if (_SourceModel != null)
					_SourceModel.AssignProject(this);

				result = _SourceModel;
			}

			return result;
		}

		// source model cache
		[EditorBrowsable(EditorBrowsableState.Never)]
		public Hashtable ProjectSymbols
		{
			get
			{
				// Null when no cache exists, so callers such as the root-namespace lookup index
				// into it only after a cache is available.
				if (SourceModel == null)
					return null;

				return SourceModel.ProjectSymbols;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public Hashtable FileTables
		{
			get
			{
				if (SourceModel == null)
					return null;

				return SourceModel.FileTables;
			}
		}

		// override ProjectElement Project
		public override ProjectElement Project
		{
			get { return this; }
		}

		public bool IsMiscProject
		{
			get { return EnvDTEUtils.IsMiscProject(Kind); }
		}

		public bool IsUnmodeledProject
		{
			get { return EnvDTEUtils.IsUnmodeledProject(Kind); }
		}

		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.ProjectElement; }
		}


		// IProjectElement Members
		public StringCollection ImportedNamespaces
		{
			get { return _ImportedNamespaces; }
		}

		public string RootNamespace
		{
			get { return _RootNamespace; }
		}

		public bool HasRootNamespace
		{
			// Any non-null root counts, including an empty string, while
			// FindElementUsingRootNamespace separately rejects empty roots.
			get { return _RootNamespace != null; }
		}

		public string DefaultNamespace
		{
			get { return _DefaultNamespace; }
		}

		public bool HasDefaultNamespace
		{
			get { return _DefaultNamespace != null; }
		}

		public bool IsCaseSensitive(IElement element)
		{
			if (LanguageElement._LanguageService == null || element == null)
				return IsCaseSensitiveLanguage;

			return LanguageElement._LanguageService.IsLanguageCaseSensitive(element);
		}

		public bool IsCaseSensitiveLanguage
		{
			get
			{
				// The answer is fixed at first read; without a language service it is true, and
				// later language changes don't update it.
				if (_IsCaseSensitiveLanguageSet)
					return _IsCaseSensitiveLanguage;

				_IsCaseSensitiveLanguageSet = true;
				if (ParserServices.HasLanguageService == false)
					return (_IsCaseSensitiveLanguage = true);

				ILanguageService service = ParserServices.LanguageService;
				return (_IsCaseSensitiveLanguage = service.IsCaseSensitiveLanguage(Language));
			}
		}

		// properties
		public string Language
		{
			get { return _Language; }
			set { _Language = value; }
		}

		public virtual bool SupportsCLRSettings
		{
			get { return false; }
		}

		private EnvDTE.Property GetCLRSupportProperty()
		{
			// Fix for B220696, only if the language is not managed then only return null 
			if (SupportsCLRSettings == false && ParserServices.SolutionService!=null)
				return null;

			EnvDTE.Project project = ParserServices.SolutionService.FindEnvDTEProject(Name);
			if (project == null)
				return null;

			try
			{
				// Reads the active configuration's "ManagedExtensions" property; any COM failure
				// yields null.
				return project.ConfigurationManager.ActiveConfiguration.Properties.Item("ManagedExtensions");
			}
			catch
			{
			}

			return null;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void SetCLRSupport (CLRSupportType type)
		{
			_CLRSupport = type;
		}

		private void UpdateCLRSupportType()
		{
			// When the property can't be read the setting falls back to ManagedWithMixedAssembly;
			// if its value can't be cast, the previous setting stays.
			CLRSupportType native = CLRSupportType.ManagedWithMixedAssembly;
			EnvDTE.Property p = GetCLRSupportProperty();
			if (p == null)
			{
				_CLRSupport = native;
				return;
			}

			try
			{
				_CLRSupport = (CLRSupportType)p.Value;
			}
			catch
			{
			}
		}

		public CLRSupportType CLRSupport
		{
			get {return _CLRSupport;}
			// The setter writes only to the IDE property; the cached value read by the getter
			// changes through SetCLRSupport or UpdateCLRSupportType.
			set
			{
				EnvDTE.Property p = GetCLRSupportProperty();
				if (p == null)
					return;

				try
				{
					p.Value = value;
				}
				catch(Exception)
				{
					
				}
			}
		}

		public bool HasNativeCompileOptions
		{
			get
			{
				return CLRSupport == CLRSupportType.Native;
			}
			set
			{
				if (SupportsCLRSettings == false)
					return;

				// Requests that match the current state return early; turning native off selects
				// ManagedWithMixedAssembly.
				CLRSupportType CLRSupport = this.CLRSupport;
				if (value && CLRSupport == CLRSupportType.Native)
					return;

				if (value == false && CLRSupport != CLRSupportType.Native)
					return;

				if (value)
					this.CLRSupport = CLRSupportType.Native;
				else
					this.CLRSupport = CLRSupportType.ManagedWithMixedAssembly;
			}
		}

		public bool HasOldSyntaxCompileOptions
		{
			get
			{
				// VS2005 (Orcas) beta2 - Just work on C++/Cli
				return CLRSupport == CLRSupportType.ManagedWithOldSyntax;
			}
			set
			{
				// Here the guard asks the language service rather than the project's
				// SupportsCLRSettings; clearing the flag changes the mode only when old syntax was
				// active.
				if (ParserServices.LanguageService == null ||
					!ParserServices.LanguageService.SupportsCLRSettings)
					return;

				if (value)
					CLRSupport = CLRSupportType.ManagedWithOldSyntax;
				else if (CLRSupport == CLRSupportType.ManagedWithOldSyntax)
					CLRSupport = CLRSupportType.ManagedWithMixedAssembly;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("Use AllOpenFiles instead.")]
		public IEnumerable AllSourceFiles
		{
			get { return AllOpenFiles; }
		}

		public IEnumerable AllOpenFiles
		{
			get
			{
				LanguageElementCollection nodeList = GetOpenFiles();
				return nodeList;
			}
		}

		public IEnumerable AllNamespaces
		{
			get
			{
				// Iterates lazily over every tracked file, open or not, so the file list should
				// not change while a caller is enumerating.
				foreach (SourceFile file in AllFiles)
				{
					foreach (Namespace nameSpace in file.AllNamespaces)
						yield return nameSpace;
				}
			}
		}

		public IEnumerable AllTypes
		{
			get
			{
				foreach (SourceFile file in AllFiles)
				{
					foreach (TypeDeclaration typeDeclaration in file.AllTypes)
						yield return typeDeclaration;
				}
			}
		}

		// methods
		public override int GetImageIndex()
		{
			return 135;
		}

		public static bool UsingCodeModel
		{
			get { return _UsingCodeModel; }
			set
			{
				if (_UsingCodeModel == value)
					return;

				_UsingCodeModel = value;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public static bool UseSourceModelCache
		{
			get { return _UseSourceModelCache; }
			// Changing it affects only caches created later; existing caches stay until cleared.
			set { _UseSourceModelCache = value; }
		}

		public bool HasProjectFile
		{
			get { return _HasProjectFile; }
			set { _HasProjectFile = value; }
		}

		public bool IsWebSite
		{
			get { return _IsWebSite; }
			internal set { _IsWebSite = value; }
		}

		public OptionStrict OptionStrict
		{
			get { return _OptionStrict; }
			set { _OptionStrict = value; }
		}

		FilteredSourceFile[] IProjectElement.FilterDiskFiles(string name)
		{
			// The interface form returns an empty array instead of null so callers can loop
			// without a check.
			NodeList filteredFiles = FilterDiskFiles(name);
			if (filteredFiles == null)
				return new FilteredSourceFile[0];

			return (FilteredSourceFile[])filteredFiles.ToArray(typeof(FilteredSourceFile));
		}

		FilteredSourceFile[] IProjectElement.FilterDiskFiles(StringCollection names)
		{
			NodeList filteredFiles = FilterDiskFiles(names);
			if (filteredFiles == null)
				return new FilteredSourceFile[0];

			return (FilteredSourceFile[])filteredFiles.ToArray(typeof(FilteredSourceFile));
		}

		ISourceFileCollection IProjectElement.GetAllFiles()
		{
			// The result is a new collection, so adding to it doesn't change the project's file
			// list.
			LiteSourceFileCollection list = new LiteSourceFileCollection();
			NodeList nodes = AllFiles;
			if (nodes == null)
				return list;

			list.AddRange(nodes);
			return list;
		}

		IElement IProjectElement.FindByFullNameInsideAssemblies(string fullName, bool cache, bool caseSensitive)
		{
			return FindByFullNameInsideAssemblies(fullName, cache, caseSensitive);
		}

		IElement IProjectElement.FindElementInsideDefaultNamespace(string name)
		{
			return FindElementInsideDefaultNamespace(name);
		}

		IElement IProjectElement.FindElementInsideDefaultNamespace(string name, bool isCaseSensitive)
		{
			return FindElementInsideDefaultNamespace(name, isCaseSensitive);
		}

		IElement IProjectElement.FindElementInsideNamespace(string namespaceFullName, string name)
		{
			return FindElementInsideNamespace(namespaceFullName, name);
		}

		IElement IProjectElement.FindElementInsideNamespace(string namespaceFullName, string name, bool isCaseSensitive)
		{
			return FindElementInsideNamespace(namespaceFullName, name, isCaseSensitive);
		}

		IElement IProjectElement.FindElementInsideParentNamespace(string namespaceFullName, string name)
		{
			return FindElementInsideParentNamespace(namespaceFullName, name);
		}

		IElement IProjectElement.FindElementInsideParentNamespace(string namespaceFullName, string name, bool isCaseSensitive)
		{
			return FindElementInsideParentNamespace(namespaceFullName, name, isCaseSensitive);
		}

		IElement IProjectElement.FindTypeOrNamespaceByFullName(string fullName, bool searchInAssemblies, bool cache)
		{
			return FindElementByFullName(fullName, searchInAssemblies, cache);
		}

		StringCollection IProjectElement.GetFileImportedNamespaces(ISourceFile file)
		{
			return GetFileImportedNamespaces(file as SourceFile);
		}

		IElementCollection IProjectElement.GetModuleMembers(string name)
		{
			return GetModuleMembers(name);
		}

		ISourceFile IProjectElement.FindDiskFile(string path)
		{
			return FindDiskFile(path);
		}

		ISourceFile IProjectElement.FindDiskFile(ISourceFile file)
		{
			return FindDiskFile(file as SourceFile);
		}

		ISolutionElement IProjectElement.Solution
		{
			get { return Solution; }
		}

		bool IProjectElement.CanUseAspImportedNamespaces
		{
			// True only when the project has no project file.
			get { return HasProjectFile == false; }
		}
	}
}
#pragma warning restore 0618
