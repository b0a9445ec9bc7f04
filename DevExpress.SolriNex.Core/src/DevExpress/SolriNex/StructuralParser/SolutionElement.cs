/*
 * Builds and maintains the in-memory model of an open solution: the projects, held both as child
 * nodes and in two lookup tables. LoadSolution starts the shared parse worker thread and
 * subscribes to its Finished event. It then attaches this solution to AssemblyReferenceManager and
 * adds each EnvDTE project. The first project added creates a files cache that is shared by every
 * project and read back from a per-solution storage folder. CloseSolution undoes these steps in
 * reverse: it stops parsing, saves that cache, detaches the manager and removes each project.
 * SolutionParseController queues parse work on the same worker thread, and RegionDirectiveFilter
 * accepts only region elements.
 */
using System;
using EnvDTE;
using System.Collections;
using System.IO;
using DevExpress.SolriNex.Common;
using System.ComponentModel;
using DevExpress.SolriNex.Diagnostics.Parser;
using DevExpress.ZenmeRix.MetaData;
using DevExpress.SolriNex.StructuralParser.Hidden;

namespace DevExpress.SolriNex.StructuralParser {
    #region SolutionElement
    /// <summary>
    /// Keeps three views of the projects in step: the Nodes list and the two hashtables keyed by
    /// Name and FullName. Every add, remove and rename touches all of them.
    /// </summary>
    public class SolutionElement : PathElement, ISolutionElement {
        private const string _CacheFileName = "cache.dat";
        /// <summary>
        /// AddProject(Project) compares a project's Kind against this with ordinal string equality
        /// and returns null on a match, so such projects never enter the model.
        /// </summary>
        private const string _UnmodeledProjectKind = "{67294A52-A4F0-11D2-AA88-00C04F688DDE}";
        /// <summary>
        /// Stays null until the first project is added. Load and save are no-ops before then, and
        /// once created the same instance is handed to every later project.
        /// </summary>
        private FilesCacheBase _FilesCache;
        /// <summary>
        /// Created on demand by the ResolvingCache property; setting it to null makes the next
        /// access build a fresh one.
        /// </summary>
        private ResolvingCache _ResolvingCache;

        public SolutionElement()
            : this(String.Empty) {
        }

        /// <summary>
        /// Keys compare case-insensitively under the current culture, so "Core" and "core" are the
        /// same key.
        /// </summary>
        private Hashtable _ProjectsHashByName = new Hashtable(StringComparer.CurrentCultureIgnoreCase);
        private Hashtable _ProjectsHashByFullName = new Hashtable(StringComparer.CurrentCultureIgnoreCase);
        /// <summary>
        /// Changed only through the IsEmpty property.
        /// </summary>
        private bool _IsEmpty = true;
        /// <summary>
        /// A null name becomes empty. The name is also passed to SetFilePath, so FilePath, and with
        /// it the cache location, follows the solution name.
        /// </summary>
        public SolutionElement(string name) {
            _Name = name;
            if (_Name == null)
                _Name = String.Empty;
            SetFilePath(_Name);
        }

        /// <summary>
        /// Returns empty for an unnamed solution. Otherwise it returns the hashed storage folder
        /// plus the cache file name; if that folder is empty, Path.Combine yields just the bare
        /// file name.
        /// </summary>
        private string GetCacheFileName() {
            if (_Name == null || _Name == String.Empty)
                return String.Empty;

            string basePath = GetStorageBasePath();
            return Path.Combine(basePath, _CacheFileName);
        }

        private void InvalidateAssemblyMetaData() {
            AssemblyReferenceManager.Instance.Rebuild();
        }

        /// <summary>
        /// Asks each project to rebuild its source model cache and skips any node that is not a
        /// ProjectElement.
        /// </summary>
        private void InvalidateProjectCaches() {
            NodeList projects = this.ProjectElements;
            if (projects == null)
                return;

            for (int i = 0, count = projects.Count; i < count; i++) {
                ProjectElement project = projects[i] as ProjectElement;
                if (project != null)
                    project.RebuildSourceModelCache();
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void SyncProjectSymbols() {
            // ToArray takes a snapshot of the nodes, so the loop walks that copy rather than the
            // live list. The same pattern is used by the Disable and Enable methods below.
            object[] projects = ProjectElements.ToArray();
            for (int i = 0, count = projects.Length; i < count; i++) {
                ProjectElement project = projects[i] as ProjectElement;
                if (project != null)
                    project.SourceModel.SyncProjectSymbols();
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void DisableProjectSymbolsSync() {
            // Paired with EnableProjectSymbolsSync, which switches each project's symbol sync back
            // on.
            object[] projects = ProjectElements.ToArray();
            for (int i = 0, count = projects.Length; i < count; i++) {
                ProjectElement project = projects[i] as ProjectElement;
                if (project != null)
                    project.SourceModel.DisableSymbolsSync();
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void EnableProjectSymbolsSync() {
            object[] projects = ProjectElements.ToArray();
            for (int i = 0, count = projects.Length; i < count; i++) {
                ProjectElement project = projects[i] as ProjectElement;
                if (project != null)
                    project.SourceModel.EnableSymbolsSync();
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void LoadParsedFilesCache() {
            // Before the first project has been added there is no cache to fill.
            if (_FilesCache == null)
                return;

            try {
                string fileName = GetCacheFileName();
                // A missing file is not an error; the cache simply starts empty.
                if (File.Exists(fileName))
                    _FilesCache.DeserializeCache(fileName);
            }
            catch (Exception e) {
                // Any read failure is logged and swallowed, so a damaged cache file never stops
                // the solution from loading.
                Log.SendException("Exception during cache loading ", e);
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void SaveParsedFilesCache() {
            if (_FilesCache == null)
                return;

            try {
                string fileName = GetCacheFileName();
                // Unlike loading, this does not check for an existing file and writes straight to
                // the computed path.
                _FilesCache.SerializeCache(fileName);
            }
            catch (Exception e) {
                Log.SendException("Exception during cache saving ", e);
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void LoadSolution(Solution solution) {
            // A null or closed solution is ignored entirely: the worker thread is not started and
            // no project is added.
            if (solution == null || !solution.IsOpen)
                return;

            ParseWorkerThread.Start();
            // This handler is removed again in CloseSolution. Removing a new EventHandler built on
            // the same target and method matches the one added here.
            ParseWorkerThread.Instance.Finished += new EventHandler(ehParseThreadFinished);

            AssemblyReferenceManager.Instance.SetParentSolution(this);

            ArrayList projects = EnvDTEUtils.GetProjects(solution);
            if (projects == null || projects.Count == 0)
                return;

            for (int i = 0, count = projects.Count; i < count; i++) {
                Project project = projects[i] as Project;
                if (project != null)
                    this.AddProject(project);
            }
        }

        /// <summary>
        /// Clears every scope held by ScopeManager each time the worker thread reports that parsing
        /// has finished.
        /// </summary>
        private void ehParseThreadFinished(object sender, EventArgs e) {
            ScopeManager.ClearAll();
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public ProjectElement AddProject(Project project) {
            if (project == null)
                return null;

            if (project.Kind == _UnmodeledProjectKind)
                return null;

            try {
                string fullName = project.FullName;
                if (fullName == null)
                    return null;

                if (_ProjectsHashByFullName.ContainsKey(fullName))
                    return (ProjectElement)_ProjectsHashByFullName[fullName];

                ProjectElement projectElement = ProjectElement.LoadProject(project);
                if (projectElement != null)
                    this.AddProject(projectElement);

                return projectElement;
            }
            catch (Exception e) {
                Log.SendException("Couldn't load project due to exception.", e);
            }
            return null;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void AddProject(ProjectElement project) {
            if (project == null)
                return;

            _ProjectsHashByName.Add(project.Name, project);
            _ProjectsHashByFullName.Add(project.FullName, project);

            AddNode(project);

            // The first project decides the concrete cache type through CreateFilesCache, and that
            // cache is filled from disk at once.
            if (_FilesCache == null) {
                _FilesCache = project.CreateFilesCache();
                LoadParsedFilesCache();
            }
            project.SetFilesCache(_FilesCache);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void RemoveProject(string projectName) {
            // An unknown name gives null, which the overload below ignores.
            ProjectElement project = GetProject(projectName);
            RemoveProject(project);
        }

        private void ClearSourceProjectFromReferences(ProjectElement prj, ProjectElement sourcePrj) {
            if (prj == null || prj.AssemblyReferences == null)
                return;
            // i holds the reference count, taken once, and j walks the references.
            // Non-AssemblyReference entries are skipped.
            for (int i = prj.AssemblyReferences.Count, j = 0 ; j < i ; j++) {
                AssemblyReference asmRef = prj.AssemblyReferences[j] as AssemblyReference;
                if (asmRef != null)
                    asmRef.ClearSourceProject(sourcePrj);
            }
        }

        /// <summary>
        /// Walks every other project and clears any assembly reference that points at the project
        /// being removed, so nothing keeps a link to a closed project.
        /// </summary>
        private void ClearSourceProject(ProjectElement project) {
            if (project == null)
                return;
            foreach (ProjectElement projElem in AllProjects) {
                if (projElem == project)
                    continue;
                ClearSourceProjectFromReferences(projElem, project);
            }
        }

        /// <summary>
        /// Delegates to the assembly reference manager, passing this solution as context.
        /// </summary>
        internal string GetAssemblyCachePath(string assemblyPath) {
            return AssemblyReferenceManager.Instance.GetAssemblyCachePath(this, assemblyPath);
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void RemoveProject(ProjectElement project) {
            if (project == null)
                return;

            if (!Nodes.Contains(project))
                return;

            ClearSourceProject(project);

            project.Close();
            RemoveNode(project);
            _ProjectsHashByName.Remove(project.Name);
            _ProjectsHashByFullName.Remove(project.FullName);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void RenameSolution(string newName) {
            _Name = newName;
            SetFilePath(_Name);
        }
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void RenameSolution(Solution solution) {
            // Unlike most methods here, a null solution throws instead of being ignored.
            if (solution == null)
                throw new ArgumentNullException("solution");
            RenameSolution(solution.FullName);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void RenameProject(Project project, string oldName) {
            if (project == null)
                return;

            ProjectElement projElement = GetProjectByFullName(oldName);
            if (projElement == null)
                return;

            _ProjectsHashByFullName.Remove(projElement.FullName);
            _ProjectsHashByName.Remove(projElement.Name);

            projElement.RenameProject(project.Name, project.FullName);

            _ProjectsHashByFullName.Add(projElement.FullName, projElement);
            _ProjectsHashByName.Add(projElement.Name, projElement);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void CloseSolution() {
            // The thread is stopped before the cache is saved and the projects are torn down. The
            // files cache field is not reset here.
            ParseWorkerThread.Instance.Finished -= new EventHandler(ehParseThreadFinished);
            ParseWorkerThread.Stop();
            SaveParsedFilesCache();
            AssemblyReferenceManager.Instance.SetParentSolution(null);
            AssemblyReferenceManager.Instance.Clear();
            CloseProjects();
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void StopFileWatchers() {
            // Stops the file watcher of each ProjectElement child.
            NodeList projects = this.ProjectElements;
            for (int i = 0, count = projects.Count; i < count; i++) {
                ProjectElement project = projects[i] as ProjectElement;
                if (project != null)
                    project.StopFileWatcher();
            }
        }

        public ProjectElement GetProject(string projectName) {
            // The null check matters because the Hashtable indexer throws on a null key; a key
            // that is simply absent returns null.
            return projectName != null ? _ProjectsHashByName[projectName] as ProjectElement : null;
        }

        public ProjectElement GetProjectByFullName(string fullName) {
            return fullName != null ? _ProjectsHashByFullName[fullName] as ProjectElement : null;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        private void CloseProjects() {
            // Walks backwards because each RemoveProject call shrinks Nodes. With three nodes it
            // removes index 2, then 1, then 0, so no index is skipped.
            for (int i = NodeCount - 1; i >= 0; i--)
                RemoveProject(Nodes[i] as ProjectElement);
        }

        /// <summary>
        /// Returns the first match in AllProjects order, or null when no project has the file.
        /// </summary>
        public SourceFile FindSourceFile(string fileName) {
            foreach (ProjectElement prjElement in AllProjects) {
                SourceFile temp = prjElement.FindDiskFile(fileName);
                if (temp != null)
                    return temp;
            }
            return null;
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void CompleteElementIfNeeded(LanguageElement element) {
            if (element == null)
                return;
            ProjectElement prj = element.Project;
            if (prj == null)
                return;
            prj.CompleteElementIfNeeded(element);
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void CompleteElement(LanguageElement element, bool full) {
            if (element == null)
                return;
            ProjectElement prj = element.Project;
            if (prj == null)
                return;
            prj.CompleteElement(element, full);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void NotifyOnBuildBegin() {
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void NotifyOnBuildDone() {
            InvalidateAssemblyMetaData();
        }
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void InvalidateResolvingCache() {
            InvalidateAssemblyMetaData();
            InvalidateProjectCaches();
            _ResolvingCache = null;
        }
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ClearResolvingCache() {
            _ResolvingCache = null;
        }
        
        public override BaseElement Clone(ElementCloneOptions options){
            // Starts from an unnamed solution and copies state from this one through CloneDataFrom
            // with the given options.
            SolutionElement result = new SolutionElement();
            result.CloneDataFrom(this, options);
            return result;
        }

        internal ResolvingCache ResolvingCache {
            get {
                if(_ResolvingCache == null)
                    _ResolvingCache = new ResolvingCache();
                return _ResolvingCache;
            }
        }

        IResolvingCache ISolutionElement.ResolvingCache {
            get { return ResolvingCache; }
        } 
        
        /// <summary>
        /// Returns empty when FilePath or the cache storage root is empty. Otherwise it returns the
        /// root combined with a hashed name derived from FilePath, giving each solution path its
        /// own folder.
        /// </summary>
        public string GetStorageBasePath(){
            if(String.IsNullOrEmpty(FilePath))
                return String.Empty;
            ZenmeRixPaths paths = new ZenmeRixPaths();
            string assemblyCacheFileName = paths.CacheStorageRoot;
            if(String.IsNullOrEmpty(assemblyCacheFileName))
                return String.Empty;
            return Path.Combine(assemblyCacheFileName, CacheUtils.GetHashedFileName(FilePath));
        }

        /// <summary>
        /// Gives the folder that holds the solution file; for example, C:\Work\App.sln gives
        /// C:\Work.
        /// </summary>
        public string GetSolutionRoot(){
            if(String.IsNullOrEmpty(FilePath))
                return String.Empty;
            return Path.GetDirectoryName(FilePath);
        }

        /// <summary>
        /// Returns null when no source model service is registered. Both overloads hand this
        /// solution to that service together with the page, or the category and page.
        /// </summary>
        public IDecoupledStorage GetStorage(string page){
            if(!ParserServices.HasSourceModelService)
                return null;
            ISourceModelService sourceModelService = ParserServices.SourceModelService;
            return sourceModelService.GetStorage(this, page);
        }

        public IDecoupledStorage GetStorage(string category, string page){
            if(!ParserServices.HasSourceModelService)
                return null;
            ISourceModelService sourceModelService = ParserServices.SourceModelService;
            return sourceModelService.GetStorage(this, category, page);
        }

#region props
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool IsEmpty {
            get {
                return _IsEmpty;
            }
            set {
                _IsEmpty = value;
            }
        }

        /// <summary>
        /// Setting the name also resets FilePath, as the constructor and RenameSolution do.
        /// </summary>
        public override string Name {
            get {
                return base.Name;
            }
            set {
                base.Name = value;
                SetFilePath(value);
            }
        }
        public NodeList ProjectElements {
            get {
                return Nodes;
            }
        }
        public override LanguageElementType ElementType {
            get {
                return LanguageElementType.SolutionElement;
            }
        }
        /// <summary>
        /// Builds a new enumerable over this solution's ProjectElement elements on every access.
        /// </summary>
        public IEnumerable AllProjects {
            get {
                return new ElementEnumerable(this, typeof(ProjectElement));
            }
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("Use AllOpenFiles instead.")]
        public IEnumerable AllSourceFiles {
            get {
                return AllOpenFiles;
            }
        }
        /// <summary>
        /// A lazy iterator that walks the projects again on each enumeration. AllFiles,
        /// AllNamespaces and AllTypes follow the same pattern.
        /// </summary>
        public IEnumerable AllOpenFiles {
            get {
                foreach(ProjectElement prjElement in AllProjects)
                    foreach(SourceFile sourceFile in prjElement.AllOpenFiles)
                        yield return sourceFile;
            }
        }
        public IEnumerable AllFiles {
            get {
                foreach (ProjectElement prjElement in AllProjects)
                    foreach (SourceFile sourceFile in prjElement.AllFiles)
                        yield return sourceFile;
            }
        }
        public IEnumerable AllNamespaces {
            get {
                foreach(ProjectElement prjElement in AllProjects)
                    foreach(Namespace ns in prjElement.AllNamespaces)
                        yield return ns;
            }
        }
        public IEnumerable AllTypes {
            get {
                foreach(ProjectElement prjElement in AllProjects)
                    foreach(TypeDeclaration type in prjElement.AllTypes)
                        yield return type;
            }
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public FilesCacheBase FilesCache {
            get {
                return _FilesCache;
            }
            set {
                _FilesCache = value;
            }
        }
        /// <summary>
        /// Returns a new collection copied from the nodes on every call, or a shared empty
        /// collection when there are no nodes.
        /// </summary>
        IProjectElementCollection ISolutionElement.Projects{
            get { 
                if (ProjectElements == null)
                    return EmptyLiteElements.EmptyIProjectElementCollection;
                
                LiteProjectElementCollection Result = new LiteProjectElementCollection();
                Result.AddRange(ProjectElements);
                return Result; 
            }
        }
#endregion        
    }
    #endregion

    #region SolutionParseController
    /// <summary>
    /// Queues work on the shared ParseWorkerThread instance and reports completion to an optional
    /// listener.
    /// </summary>
    public class SolutionParseController {
        private ParseWorkerThread _WorkerThread;
        private ISolutionParseControllerListener _Listener;

        public SolutionParseController() : this(null){}
        public SolutionParseController(ISolutionParseControllerListener listener) {
            _Listener = listener;
            _WorkerThread = ParseWorkerThread.Instance;
        }

        /// <summary>
        /// The handler detaches itself, so each ParseSolution call leads to at most one
        /// OnSolutionParsed call.
        /// </summary>
        private void ehFinished(object sender, EventArgs e) {
            _WorkerThread.Finished -= new EventHandler(ehFinished);
            if (_Listener != null)
                _Listener.OnSolutionParsed();
        }

        public void ParseSolution(SolutionElement solution) {
            // The handler is subscribed before the solution is queued, so a Finished event raised
            // soon after queueing still reaches it.
            _WorkerThread.Finished += new EventHandler(ehFinished);
            _WorkerThread.AddSolution(solution);
        }

        /// <summary>
        /// No Finished handler is attached here, so queueing a project, or files in ParseFiles,
        /// does not notify the listener.
        /// </summary>
        public void ParseProject(ProjectElement project) {
            _WorkerThread.AddProject(project);
        }

        public void ParseFiles(NodeList files) {
            _WorkerThread.AddFiles(files);
        }
    }
    #endregion

    /// <summary>
    /// Apply returns true only for non-null elements whose ElementType is Region.
    /// </summary>
    public class RegionDirectiveFilter : ElementFilterBase{
        public override bool Apply(IElement element) {
            if(element == null)
                return false;
            return element.ElementType == LanguageElementType.Region;
        }
    }

}
