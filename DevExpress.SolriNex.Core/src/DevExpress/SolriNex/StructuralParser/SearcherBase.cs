/*
 * Runs a find-all-references walk. It maps the declaration to its snapshot counterpart or its
 * prototype, walks each scope, and collects the elements that the subclass's CheckElement accepts.
 * Projects are searched only through the disk files the project reports for the declaration's
 * names. Inside such a file, elements whose range holds none of the file's candidate lines are
 * skipped, apart from their attributes. All walk state lives in fields (active project, current
 * file and lines, results, dedupe table, stop flag), so one instance serves one search at a time,
 * and PerformFar resets that state when done.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using System.Collections.Specialized;

namespace DevExpress.SolriNex.StructuralParser
{
    public abstract class SearcherBase : ISearcher, IElementVisitor
    {
        private ISourceTreeResolver _Resolver;
        /// <summary>
        /// Results of the current search. PerformFar creates it fresh and drops it in its finally
        /// block.
        /// </summary>
        private IElementCollection _References;
        /// <summary>
        /// Result limit. Zero means no limit; otherwise reaching the limit sets _Stop.
        /// </summary>
        private int _ReferencesCount;
        /// <summary>
        /// Set when the limit is reached. The walk's loops check it after each item and break out.
        /// </summary>
        private bool _Stop;

        /// <summary>
        /// Location strings of the references already collected, used as a set so the same name
        /// range in the same file is reported once.
        /// </summary>
        private Hashtable _ReferenceRanges;
        /// <summary>
        /// Searched declaration after mapping to the snapshot and, where one exists, to its
        /// prototype.
        /// </summary>
        private IElement _Declaration;

        /// <summary>
        /// Candidate lines of _File, sorted ascending, and FilterScopeByLines relies on that order.
        /// The field is null outside a disk-file walk, which turns line filtering off.
        /// </summary>
        private int[] _Lines;
        /// <summary>
        /// Disk file being walked. Its index in a scope's file list selects which of the scope's
        /// ranges is tested.
        /// </summary>
        private SourceFile _File;

        /// <summary>
        /// Project of the current walk. Whichever entry point first finds it null sets it, and that
        /// same entry clears it in its finally block, so nested calls keep the outer project.
        /// NamesMatch takes case sensitivity from it.
        /// </summary>
        private IProjectElement _ActiveProject;

        private FarStartHandler _StartHandler;
        private FarReferenceFoundHandler _ReferenceFoundHandler;
        private FarStopHandler _StopHandler;

        private bool _CheckOverriden = true;

        public SearcherBase(ISourceTreeResolver resolver){
            _Resolver = resolver;
        }

        /// <summary>
        /// Decides whether element is a reference to declaration. The walk calls it on every
        /// element that passes line filtering.
        /// </summary>
        protected abstract bool CheckElement(IElement element, IElement declaration);

        /// <summary>
        /// A null list is ignored, and iteration ends at the first scope that sets _Stop.
        /// </summary>
        private void SearchInNodeList(System.Collections.Generic.IEnumerable<IElement> list){
            if (list == null)
                return;

            foreach (IElement node in list) {
                SearchInScope(node);
                
                if (_Stop)
                    break;
            }
        }

        private void SearchInAttributeList(IAttributeElementCollection list){
            if (list == null)
                return;

            for (int n = 0; n < list.Count; n++){
                SearchInScope(list[n]);
                
                if (_Stop)
                    return;
            }
        }

        /// <summary>
        /// Null scopes and type parameters are exempt from line filtering and are always searched.
        /// </summary>
        private bool CanFilterScopeByLines(IElement scope){
            if (scope == null)
                return false;

            if (scope is ITypeParameter){
                return false;
            }

            return true;
        }

        private void FilterScopeByLines(IElement scope, ref bool searchInElement){
            if (!CanFilterScopeByLines(scope)){
                searchInElement = true;
                return;
            }

            if (_Lines == null || _Lines.Length == 0)
                return;

            searchInElement = false;

            if (scope.Files == null || scope.Files.Count == 0){
                searchInElement = true;
                return;
            }

            int fileIndex = scope.Files.IndexOf(_File);
            if (fileIndex < 0)
                return;

            if (scope.Ranges == null || scope.Ranges.Count == 0){
                searchInElement = true;
                return;
            }

            TextRange range = scope.Ranges[fileIndex];
            if (range.Start.IsEmpty || range.End.IsEmpty){
                searchInElement = true;
                return;
            }

            int beginLine = range.Start.Line;
            int endLine = range.End.Line;

            for (int n = 0; n < _Lines.Length; n++){
                if (_Lines[n] >= beginLine && _Lines[n] <= endLine){
                    searchInElement = true;
                    continue;
                }

                // Because the lines are sorted, once one passes endLine none of the remaining
                // lines can fall inside the range.
                if (_Lines[n] > endLine){
                    return;
                }
            }
        }

        /// <summary>
        /// Keeps the project active for the whole disk-file walk and clears it afterwards, even if
        /// the walk throws.
        /// </summary>
        private void SearchInProjectElement(IProjectElement project){

            _ActiveProject = project;
            try{

                SearchInDiskFiles(_ActiveProject);

            }finally{

                _ActiveProject = null;

            }
        }

        /// <summary>
        /// Walks the project's snapshot nodes for this file, looked up by name, instead of the file
        /// element itself; without a source model nothing is searched. The active project is set
        /// only when none is set, and only in that case is it cleared.
        /// </summary>
        private void SearchInSourceFile(ISourceFile scope){
            IProjectElement project = scope.Project;

            bool changed = false;
            if (_ActiveProject == null){
                changed = true;
                _ActiveProject = project;
            }

            try{
                ProjectSourceModelCache model = project.SourceModel;
                if (model != null){
                    System.Collections.Generic.IEnumerable<IElement> fileSnapshot = model.GetFileSnapshot(scope.Name);
                    SearchInNodeList(fileSnapshot);
                }

            }finally{

                if (changed)
                    _ActiveProject = null;

            }
        }

        /// <summary>
        /// Builds the dedupe key from path and range. An empty range yields null, which
        /// IsReferenceCollected treats as already collected, so such elements are never reported. A
        /// null path becomes an empty string.
        /// </summary>
        private string GetLocationString(string path, SourceRange range){
            if (range.IsEmpty)
                return null;

            if (path == null)
                path = "";

            return String.Format("[path: {0}][range: {1}]", path, range);
        }

        private void SearchInElement(IElement element){
            DoSearchInElement(element);
        }

        /// <summary>
        /// Checks the element, then descends into its children and any query translation. When line
        /// filtering rules the element out, only its attribute list is walked, and both its own
        /// check and its children are skipped.
        /// </summary>
        private void DoSearchInElement(IElement element){
            bool changed = false;
            if (_ActiveProject == null){
                changed = true;
                IProjectElement elementProject = element.Project;
                _ActiveProject = elementProject;
            }                

            try{
                // Test if we should search in depended elements
                bool searchInElement = true;
                FilterScopeByLines(element, ref searchInElement);
                
                if (!searchInElement){
                    // Search in attributes                
                    if (element is IHasAttributes) {
                      SearchInAttributeList(((IHasAttributes)element).Attributes);
                    }
                }

                if (searchInElement){
                    // Add found reference
                    if (CheckElement(element, _Declaration)){
                        if (AddFoundReference(element))
                            return;
                    }

                    SearchInChildren(element);
                    SearchInQueryTranslation(element);
                }
 
            }finally{

                if (changed) 
                    _ActiveProject = null;

            }
        }

        /// <summary>
        /// Returns true if search should stop.
        /// </summary>
        /// <param name="element"></param>
        private bool AddFoundReference(IElement element){
            // Only the first name range and the first file form the key, so two elements at the
            // same name position in the same file count once.
            ITextRangeCollection nameRanges = element.NameRanges;
            TextRange range = nameRanges.Count > 0 ? nameRanges[0] : TextRange.Empty;

            ISourceFileCollection files = element.Files;
            SourceFile file = files.Count > 0 ? files[0] as SourceFile : null;
            string path = file != null ? file.FilePath : null;

            string location = GetLocationString(path, range);

            if (!IsReferenceCollected(location)){
                _ReferenceRanges.Add(location, location);
                _References.Add(element);
                OnReferenceFound(element);

                // Example: with a limit of 2, the second distinct reference sets _Stop and the
                // caller returns at once. With a limit of 0 this branch never triggers.
                if (_ReferencesCount > 0 && _ReferencesCount == _References.Count){
                    _Stop = true;
                    return true;
                }
            }

            return false;
        }

        private bool IsReferenceCollected(string location){
            return location == null || location.Length == 0 || _ReferenceRanges.ContainsKey(location);
        }

        /// <summary>
        /// CheckChildren lets subclasses prune the walk. Each child goes back through
        /// SearchInScope, so projects and files below are routed to their own handlers.
        /// </summary>
        private void SearchInChildren(IElement element){
            if (element == null)
                return;

            if (!CheckChildren(element))
                return;

            System.Collections.Generic.IEnumerable<IElement> children = element.AllChildren;
            if (children == null)
                return;

            foreach (IElement item in children) {
              SearchInScope(item);

              if (_Stop)
                  break;
            }

        }

        /// <summary>
        /// A query expression's translation is searched as a separate scope, so references that
        /// occur in it are found as well.
        /// </summary>
        private void SearchInQueryTranslation(IElement element){
            IQueryExpression queryExp = element as IQueryExpression;
            if (queryExp == null || queryExp.Translation == null)
                return;

            SearchInScope(queryExp.Translation);
        }

        /// <summary>
        /// Routes a scope by kind. Projects go through their filtered disk files, and source files
        /// that belong to a project go through the project's snapshot. Anything else, including a
        /// source file with no project, is checked and walked directly.
        /// </summary>
        private void SearchInScope(IElement scope){
            if (scope is IProjectElement){
                SearchInProjectElement((IProjectElement) scope);
                return;
            }

            if (scope is ISourceFile && scope.Project != null){
                SearchInSourceFile((ISourceFile) scope);
                return;
            }

            if (scope != null)
                SearchInElement(scope);
        }
        
        /// <summary>
        /// Returns the name and, when it ends with the Attribute suffix, the name without that
        /// suffix, so both spellings of an attribute usage are looked for. When not case-sensitive,
        /// the suffix test ignores case. Example: ObsoleteAttribute gives ObsoleteAttribute and
        /// Obsolete.
        /// </summary>
        private StringCollection GetAttributeNames(string name, bool isCaseSensetive){
            StringCollection result = new StringCollection();

            result.Add(name);

            string lowerCaseName = isCaseSensetive ? name : name.ToLower();
            string attributePostfix = isCaseSensetive ? "Attribute" : "attribute";

            if (lowerCaseName.EndsWith(attributePostfix)){
                int length = name.Length - attributePostfix.Length;

                result.Add(name.Substring(0, length));
            }

            return result;
        }

        /// <summary>
        /// Returns the files of the project (with their lines) 
        /// the declaration may be referenced at.
        /// </summary>
        /// <param name="project"></param>
        private FilteredSourceFile[] FilterDiskFiles(IProjectElement project){
            string targetName = GetDeclarationName(_Declaration);
            if (targetName == null)
                return null;

            IMethodElement method = _Declaration as IMethodElement;
            // A constructor is looked up under its type's name, under its own name when that
            // differs, and under two fixed marker names.
            if (method != null && method.IsConstructor){
                StringCollection names = new StringCollection();

                names.Add(targetName);
                if (method.Name != targetName)
                    names.Add(method.Name);

                names.Add("$this$");
                names.Add("$base$");

                return project.FilterDiskFiles(names);
            }

            // Types also match attribute usages that drop the suffix. The project's case rule for
            // the declaration decides how the suffix is tested.
            if (_Declaration is ITypeElement){
                StringCollection names = GetAttributeNames(targetName, project.IsCaseSensitive(_Declaration));
                return project.FilterDiskFiles(names);
            }
                
            FilteredSourceFile[] files = project.FilterDiskFiles(targetName);
            if (files != null && files.Length > 0)
                return files;

            // Try to find files for indexers.
            if (targetName.StartsWith("[")){
                // The cleaned-up name is tried only when the plain name finds no files and starts
                // with a bracket.
                targetName = SourceModelUtils.CleanUpName(targetName);
                return project.FilterDiskFiles(targetName);
            }

            return null;
        }

        /// <summary>
        /// Each candidate file is walked with its own sorted line set. The file is locked and
        /// flagged as being handled during its walk, and the flag is cleared even if the walk
        /// throws. _Lines and _File are cleared afterwards, so later scopes are not line-filtered.
        /// </summary>
        private void SearchInDiskFiles(IProjectElement project){
            FilteredSourceFile[] usageFiles = FilterDiskFiles(project);
            if (usageFiles == null)
                return;
                    
            int count = usageFiles.Length;
            for (int n = 0; n < count; n++){

                // file usage handling
                FilteredSourceFile usageFile = usageFiles[n];

                int[] lines = usageFile.Lines;
                // The lines are sorted in place, and FilterScopeByLines ends its scan early based
                // on this order.
                Array.Sort(lines);

                _Lines = lines;
                _File = usageFile.File;

                lock (_File) {
                  _File.IsThreadHandling = true;
                  try {
                    SearchInScope(_File);
                    if (_Stop)
                        break;
                  } finally {
                    _File.IsThreadHandling = false;
                  }
                }
            }

            _Lines = null;
            _File = null;
        }

        /// <summary>
        /// Does nothing if (scope == null).
        /// </summary>
        private void ReleaseProjectFiles(IElement scope){
            if (scope == null)
                return;

            // A project scope is released directly; any other scope releases the project it
            // belongs to.
            IProjectElement project = scope is IProjectElement ? 
                (IProjectElement) scope : scope.Project;

            if (project != null)
                project.ReleaseAllDiskFiles();
        }

        /// <summary>
        /// Does nothing if (scope == null).
        /// </summary>
        private void ReleaseSolutionFiles(IElement scope){
            // A solution releases each of its projects, and any other scope goes through
            // ReleaseProjectFiles.
            if (scope is ISolutionElement){
                ISolutionElement solution = (ISolutionElement) scope;

                foreach (IElement project in solution.Projects)
                    ReleaseProjectFiles(project);

            }else
                ReleaseProjectFiles(scope);
        }

        /// <summary>
        /// Does nothing if (scopes == null).
        /// </summary>
        private void ReleaseSolutionFiles(IElementCollection scopes){
            if (scopes == null) 
                return;
            
            int count = scopes.Count;
            for (int n = 0; n < count; n++)
                ReleaseSolutionFiles(scopes[n]);
        }

        /// <summary>
        /// A constructor takes its parent's name, because constructor usages are written with the
        /// type name. Other declarations, and constructors without a parent, keep their own name.
        /// </summary>
        private string GetDeclarationName(IElement declaration){
            if (declaration == null)
                return null;

            string name = declaration.Name;

            if (declaration is IMethodElement && declaration.Parent != null){
                IMethodElement method = (IMethodElement) declaration;
                if (method.IsConstructor)
                    name = method.Parent.Name;
            }

            return name;
        }

        /// <summary>
        /// Returns the element's counterpart in the snapshot structure,
        /// or the element itself if no counterpart is found.
        /// </summary>
        private IElement FindElementInSnapshotStructure(IElement element){
            IElement result = LiteModelUtils.FindElementInSnapshotStructure(element);
            return result != null ? result : element;           
        }

        /// <summary>
        /// Files, projects and solutions are kept as they are. Any other scope is swapped for its
        /// snapshot counterpart, or kept when it has none.
        /// </summary>
        private IElement PrepareScope(IElement scope){
            if (scope == null)
                return null;

            if (scope is ISourceFile || 
                scope is IProjectElement || 
                scope is ISolutionElement)
                return scope;

            return FindElementInSnapshotStructure(scope);           
        }

        /// <summary>
        /// Lazy: each scope is prepared only as SearchInNodeList consumes it, which happens inside
        /// the resolver's BeginResolve and EndResolve bracket. Null results are skipped.
        /// </summary>
        private System.Collections.Generic.IEnumerable<IElement> PrepareScopes(IElementCollection scopes){

          if (scopes == null || scopes.Count == 0)
            yield break;

          int count = scopes.Count;
          for (int n = 0; n < count; n++) {
            IElement scope = PrepareScope(scopes[n]);
            if (scope == null)
              continue;

            yield return scope;
          }
        }

        /// <summary>
        /// Returns a method's prototype or a variable's field prototype, so a search started from a
        /// definition looks for its prototype. Null tells the caller to keep the declaration as it
        /// is.
        /// </summary>
        private IElement FindStartDeclaration(IElement active){
            if (active == null)
                return null;

            if (active is IMethodElement){
                IMethodPrototypeElement prototype = _Resolver.FindPrototype((IMethodElement) active);
                if (prototype != null)
                    return prototype;
            }

            if (active is IBaseVariable){
                IFieldElement prototype = _Resolver.FindPrototype((IBaseVariable) active);
                if (prototype != null)
                    return prototype;
            }

            return null;
        }
        
        private void SyncProjectSymbols(){
            SolutionElement solution = ParserServices.SourceModelService.ActiveSolution;
            if (solution != null)
                solution.SyncProjectSymbols();
        }

        private void DisableProjectSymbolsSync(){
            SolutionElement solution = ParserServices.SourceModelService.ActiveSolution;            
            if (solution != null)
                solution.DisableProjectSymbolsSync();
        }

        private void EnableProjectSymbolsSync(){
            SolutionElement solution = ParserServices.SourceModelService.ActiveSolution;            
            if (solution != null)
                solution.EnableProjectSymbolsSync();
        }

        /// <summary>
        /// Lets subclasses stop the walk from entering an element's children; the base class enters
        /// all of them.
        /// </summary>
        protected virtual bool CheckChildren(IElement declaration){
            return true;
        }

        protected virtual bool DeclarationsMatch(IElement first, IElement second){
            return DeclarationsMatch(first, second, true);
        }

        protected virtual bool DeclarationsMatch(IElement first, IElement second, bool checkOverriden){
            return LiteModelUtils.DeclarationsMatch(_Resolver, first, second, checkOverriden);
        }

        /// <summary>
        /// True when the declaration matches any one prototype. Null or empty input gives false.
        /// </summary>
        protected virtual bool DeclarationsMatch(IElement declaration, IElement[] prototypes){
            if (prototypes == null || prototypes.Length == 0)
                return false;

            int count = prototypes.Length;
            for (int n = 0; n < count; n++){
                if (DeclarationsMatch(declaration, prototypes[n]))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// With an active project, the comparison uses that project's case rule for the element;
        /// otherwise the default overload decides.
        /// </summary>
        protected virtual bool NamesMatch(IElement element, string name){
            if (_ActiveProject == null)
                return LiteModelUtils.NamesMatch(element, name);

            return LiteModelUtils.NamesMatch(element, name, _ActiveProject.IsCaseSensitive(element));
        }

        protected virtual bool NamesMatch(IElement element, IElement declaration){
            if (_ActiveProject == null)
                return LiteModelUtils.NamesMatch(element, declaration);
            
            return LiteModelUtils.NamesMatch(element, declaration, _ActiveProject.IsCaseSensitive(element), true);
        }

        protected virtual bool NamesMatch(IElement element, IElement declaration, bool useTypeArgs){
            if (_ActiveProject == null)
                return LiteModelUtils.NamesMatch(element, declaration, useTypeArgs);
            
            return LiteModelUtils.NamesMatch(element, declaration, _ActiveProject.IsCaseSensitive(element), useTypeArgs);
        }

        /// <summary>
        /// Results are created first, so every early exit returns an empty collection. The
        /// declaration is mapped to the snapshot and Supports is checked again on the mapped
        /// element. Then any prototype replaces it, and finally the prepared scopes are walked.
        /// </summary>
        protected virtual IElementCollection PerformFar(IElementCollection scopes, IElement declaration, int count){
            _References = new IElementCollection();
            _ReferenceRanges = new Hashtable();

            if (scopes == null || declaration == null || !Supports(declaration))
                return _References;

            _Resolver.BeginResolve();
            try{
            
                _ReferencesCount = count;
                _Declaration = FindElementInSnapshotStructure(declaration);
                if (_Declaration == null || !Supports(_Declaration)) {
                    return _References;
                }

                IElement activeDeclaration = FindStartDeclaration(_Declaration);
                if (activeDeclaration != null) {
                    _Declaration = activeDeclaration;
                }

                System.Collections.Generic.IEnumerable<IElement> validScopes = PrepareScopes(scopes);
                SearchInNodeList(validScopes);

                // The returned collection survives the finally block, which only clears the
                // field's reference to it.
                return _References;
            
            } finally {
            
                // Cleanup runs on every exit: the resolver bracket is closed, disk files held by
                // the scopes' projects are released, and the per-search fields are reset for the
                // next search.
                _Resolver.EndResolve();
                ReleaseSolutionFiles(scopes);

                _References = null;
                _ReferencesCount = 0;
                _Stop = false;
                _ReferenceRanges = null;
                _Declaration = null;

                _Lines = null;
                _File = null;
            }
        }

        protected ISourceTreeResolver Resolver{
            get{ return _Resolver; }
        }

        protected IProjectElement ActiveProject{
            get{ return _ActiveProject; }
        }

        public bool CheckOverriden{
            get{ return _CheckOverriden; }
            set{ _CheckOverriden = value; }
        }

        public virtual IElementCollection Search(IElement scope, IElement declaration){
            return Search(scope, declaration, 0);
        }

        /// <summary>
        /// A single scope is wrapped in a collection. A null scope or declaration returns an empty
        /// collection without raising Start or Stop.
        /// </summary>
        public virtual IElementCollection Search(IElement scope, IElement declaration, int count){
            if (scope == null || declaration == null)
                return new IElementCollection();

            IElementCollection scopes = new IElementCollection();
            scopes.Add(scope);

            return Search(scopes, declaration, count);
        }

        public virtual IElementCollection Search(IElementCollection scopes, IElement declaration){
            return Search(scopes, declaration, 0);
        }

        /// <summary>
        /// Project symbols are synced once up front, and syncing stays disabled while the walk
        /// runs, then is re-enabled in the finally block. Stop fires there too, with null results
        /// if PerformFar throws.
        /// </summary>
        public virtual IElementCollection Search(IElementCollection scopes, IElement declaration, int count){
            IElementCollection result = null;
            
            this.OnStart(declaration);
            this.SyncProjectSymbols();
            this.DisableProjectSymbolsSync();

            try{

                result = PerformFar(scopes, declaration, count);

            }finally{
                
                EnableProjectSymbolsSync();
                OnStop(result);
            }

            return result;
        }

        #region Events

        /// <summary>
        /// The accessors are synchronized, so handlers can be added or removed from other threads.
        /// </summary>
        public event FarStartHandler Start {
            [MethodImplAttribute(MethodImplOptions.Synchronized)] add{
                _StartHandler += value;
            }

            [MethodImplAttribute(MethodImplOptions.Synchronized)] remove{
                _StartHandler -= value;
            }
        }

        public event FarReferenceFoundHandler ReferenceFound {
            [MethodImplAttribute(MethodImplOptions.Synchronized)] add{
                _ReferenceFoundHandler += value;
            }

            [MethodImplAttribute(MethodImplOptions.Synchronized)] remove{
                _ReferenceFoundHandler -= value;
            }
        }

        public event FarStopHandler Stop {
            [MethodImplAttribute(MethodImplOptions.Synchronized)] add{
                _StopHandler += value;
            }

            [MethodImplAttribute(MethodImplOptions.Synchronized)] remove{
                _StopHandler -= value;
            }
        }

        protected virtual void OnStart(IElement declaration){
            if (_StartHandler != null)
                _StartHandler(this, declaration);
        }

        protected virtual void OnReferenceFound(IElement reference){
            if (_ReferenceFoundHandler != null)
                _ReferenceFoundHandler(this, reference);
        }

        protected virtual void OnStop(IElementCollection references){
            if (_StopHandler != null)
                _StopHandler(this, references);
        }
        #endregion Events

        #region ISearcher Members
        public abstract bool Supports(IElement declaration);

        #endregion

        #region IElementVisitor Members
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void Visit(IElement element){
            if (element == null)
                return;

            SearchInScope(element);           
        }
        #endregion

    }
}
