/*
 * Walks an element tree and resolves every element the filter accepts to its declaration,
 * collecting the reference and declaration pairs into a ScopeResolveResult. A public Resolve call
 * creates a fresh cache and brackets the walk with the resolver's BeginResolve and EndResolve.
 * When walking project snapshots, it also syncs project symbols once and keeps syncing off until
 * the walk ends. Each element is visited before its children, which come either from
 * language-element detail nodes and nodes or, in project-cache mode, from projects, file snapshots
 * and AllChildren. Results are cached in a two-level table (scope element to source key to
 * declaration), so references with the same key in one type, namespace, file or method resolve
 * once.
 */
using System;
using System.Collections;

using DevExpress.SolriNex.Common;

namespace DevExpress.SolriNex.StructuralParser
{
    public class ScopeReferencesResolver
    {
        /// <summary>
        /// Optional filter: Apply decides whether an element is resolved, and SkipChildren decides
        /// whether its subtree is walked. A null filter means every element and every subtree is
        /// taken.
        /// </summary>
        private IElementFilter _Filter;
        private ISourceTreeResolver _Resolver;
        private ScopeReferencesFlags _Flags;
        /// <summary>
        /// Cache for the current Resolve call only; it is created at the start of the public
        /// Resolve and set back to null in its finally block.
        /// </summary>
        private Hashtable _ElementsCache;
        public ScopeReferencesResolver()
            : this(null, ScopeReferencesFlags.None)
        {
        }
        public ScopeReferencesResolver(IElementFilter filter)
            : this(filter, ScopeReferencesFlags.None)
        {
        }
        public ScopeReferencesResolver(IElementFilter filter, ScopeReferencesFlags flags)
            : base()
        {
            _Filter = filter;
            _Flags = flags;
        }
        /// <summary>
        /// HTML attributes resolve through their Value text rather than through the declaration
        /// lookups. Any other element gives null, so callers fall back to the resolver's own
        /// search.
        /// </summary>
        private IElement ResolveHtmlAttribute(IElement element)
        {
            if (element == null)
                return null;
            if (!(element is HtmlAttribute))
                return null;
            HtmlAttribute attribute = (HtmlAttribute)element;
            return Resolver.ResolveFirst(element, attribute.Value);
        }
        private IElement ResolveLocalDeclaration(IElement element)
        {
            IElement declaration = ResolveHtmlAttribute(element);
            if (declaration != null)
                return declaration;
            return Resolver.FindLocalDeclaration(element);
        }
        private IElement ResolveFieldDeclaration(IElement element)
        {
            IElement declaration = ResolveHtmlAttribute(element);
            if (declaration != null)
                return declaration;
            return Resolver.FindFieldDeclaration(element);
        }
        private IElement ResolveDeclaration(IElement element)
        {
            IElement declaration = ResolveHtmlAttribute(element);
            if (declaration != null)
                return declaration;
            return Resolver.FindFirstElementDeclaration(element);
        }
        /// <summary>
        /// The scope for non-local caching is the nearest enclosing type, else the namespace, else
        /// the file, so two references named Count in one class share a single cache entry.
        /// </summary>
        private IElement GetScope(IElement source)
        {
            IElement scope = source.ParentType;
            if (scope == null)
                scope = source.ParentNamespace;
            if (scope == null)
                scope = source.FirstFile;
            return scope;
        }
        private IElement GetLocalScope(IElement source)
        {
            return source.ParentMethodOrAccessor;
        }
        /// <summary>
        /// Reference expressions are keyed by FullSignature and other elements by Name, so
        /// qualified references that share a final name stay distinct. A null source is keyed as an
        /// empty string.
        /// </summary>
        private string GetSourceKey(IElement source)
        {
            if (source == null)
                return String.Empty;
            if (source is IReferenceExpression)
            {
                IReferenceExpression reference = (IReferenceExpression)source;
                return reference.FullSignature;
            }
            return source.Name;
        }
        /// <summary>
        /// Creates the inner table for a scope on first use. The first declaration stored for a key
        /// is kept, and later ones for the same key are ignored.
        /// </summary>
        private void AddDeclaration(Hashtable resolvedElements, IElement scope, IElement source, IElement declaration)
        {
            object obj = resolvedElements[scope];
            Hashtable cache = null;
            if (obj != null)
                cache = (Hashtable)obj;
            if (cache == null)
            {
                cache = new Hashtable();
                resolvedElements.Add(scope, cache);
            }
            string key = GetSourceKey(source);
            if ((key != null) && (!cache.Contains(key)))
                cache.Add(key, declaration);
        }
        /// <summary>
        /// Caches per enclosing method or accessor; an element outside any method gets false
        /// without a lookup.
        /// </summary>
        private bool GetResolvedLocal(IElement source, Hashtable resolvedElements, out IElement declaration)
        {
            declaration = null;
            IElement scope = GetLocalScope(source);
            if (scope != null)
            {
                if (GetResolvedElement(resolvedElements, scope, source, out declaration))
                    return true;
                // A failed lookup is stored too, as null. A later call for the same key in this
                // method then finds the entry and returns true with a null declaration instead of
                // searching again.
                declaration = ResolveLocalDeclaration(source);
                if (declaration != null)
                {
                    AddDeclaration(resolvedElements, scope, source, declaration);
                    return true;
                }
                else
                    AddDeclaration(resolvedElements, scope, source, declaration);    
            }
            return false;
        }
        private bool GetResolvedField(IElement source, Hashtable resolvedElements, out IElement declaration)
        {
            declaration = null;
            IElement scope = GetScope(source);
            if (scope != null)
            {
                // A cached entry counts only if it is a field; otherwise the field lookup runs
                // again, even when the key is already cached.
                if (GetResolvedElement(resolvedElements, scope, source, out declaration))
                    if ((declaration != null) && (declaration is IFieldElement))
                        return true;
                declaration = ResolveFieldDeclaration(source);
                if (declaration != null)
                {
                    // Because AddDeclaration keeps the existing entry for a key, a field found
                    // here is not stored when a non-field entry already holds that key.
                    AddDeclaration(resolvedElements, scope, source, declaration);
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Returns true whenever the key is present, including when the stored declaration is null,
        /// so callers must check declaration as well as the result.
        /// </summary>
        private bool GetResolvedElement(Hashtable resolvedElements, IElement scope, IElement source, out IElement declaration)
        {
            declaration = null;
            object resolvedObject = resolvedElements[scope];
            Hashtable cache = null;
            if (resolvedObject != null)
            {
                cache = (Hashtable)resolvedObject;
                string key = GetSourceKey(source);
                if (key != null)
                    if (cache.ContainsKey(key))
                    {
                        declaration = (IElement)cache[GetSourceKey(source)];
                        return true;
                    }
            }
            return false;
        }
        private IElement GetResolvedElement(IElement source, Hashtable resolvedElements)
        {
            IElement declaration = null;
            // The local lookup runs only when Flags equals ResolveLocals exactly. A cached null
            // local falls through to the type, namespace or file scope.
            if ((_Flags == ScopeReferencesFlags.ResolveLocals) && (GetResolvedLocal(source, resolvedElements, out declaration)))
                if (declaration != null)
                    return declaration;
            IElement scope = GetScope(source);
            if (scope != null)
            {
                // A cached non-type declaration is rejected when the resolver says source is used
                // as a type reference, so the name is resolved again below.
                if (GetResolvedElement(resolvedElements, scope, source, out declaration))
                {
                    bool success = true;
                    if (!(declaration is ITypeElement))
                        if (Resolver.IsTypeReference(declaration, source))
                            success = false;
                    if (success)
                        return declaration;
                }
                declaration = ResolveDeclaration(source);
                // A member found for a source that is used as a type is replaced by a type
                // resolved from the source's name.
                if (ElementFilters.IsMember(declaration))
                    if (Resolver.IsTypeReference(declaration, source))
                        if (!(declaration is ITypeElement))
                            declaration = Resolver.ResolveType(source, source.Name);
                // Null results are cached too, so an unresolved name is not searched for again in
                // this scope.
                AddDeclaration(resolvedElements, scope, source, declaration);
            }
            // An element with no enclosing type, namespace or file is not resolved and yields
            // null.
            return declaration;
        }
        /// <summary>
        /// Every visited element is recorded as a reference, even when its declaration is null;
        /// ScopeResolveResult ignores only the null declaration.
        /// </summary>
        private void ResolveElement(ScopeResolveResult result, IElement element, Hashtable resolvedElements)
        {
            IElement declaration = GetResolvedElement(element, resolvedElements);
            ResolvedReference reference = new ResolvedReference(element, declaration);
            result.AddDeclaration(declaration);
            result.AddReference(reference);
        }
        private void Resolve(ScopeResolveResult result, NodeList list, Hashtable resolvedElements)
        {
            if ((list == null) || (list.Count == 0))
                return;
            int count = list.Count;
            for (int i = 0; i < count; ++i)
                Resolve(result, (IElement)(list[i] as LanguageElement), resolvedElements, false);
        }
        private void ResolveElementCollection(ScopeResolveResult result, System.Collections.Generic.IEnumerable<IElement> list, Hashtable resolvedElements)
        {
            if (list == null)
                return;
            foreach (IElement element in list)
            {
                // Elements reached through collections stay in project-cache mode for their own
                // children.
                Resolve(result, element, resolvedElements, true);
            }
        }
        private void ResolveLanguageElementChildren(ScopeResolveResult result, LanguageElement scope, Hashtable resolvedElements)
        {
            if (scope == null)
                return;
            if ((Filter != null) && (Filter.SkipChildren(scope)))
                return;
            // Detail nodes are walked before ordinary nodes, so their references come first in the
            // result.
            Resolve(result, scope.DetailNodes, resolvedElements);
            Resolve(result, scope.Nodes, resolvedElements);
        }
        /// <summary>
        /// File contents come from the project's source model snapshot, looked up by file name;
        /// without a source model, nothing in the file is walked.
        /// </summary>
        private void ResolveSourceFileChildren(ScopeResolveResult result, ISourceFile file, Hashtable resolvedElements)
        {
            IProjectElement project = file.Project;
            ProjectSourceModelCache cache = project.SourceModel;
            if (cache == null)
                return;
            System.Collections.Generic.IEnumerable<IElement> list = cache.GetFileSnapshot(file.Name);
            ResolveElementCollection(result, list, resolvedElements);
        }
        private void ResolveProjectElementChildren(ScopeResolveResult result, IProjectElement project, Hashtable resolvedElements)
        {
            ISourceFileCollection files = project.GetAllFiles();
            if ((files == null) || (files.Count == 0))
                return;
            int count = files.Count;
            for (int i = 0; i < count; ++i)
                ResolveLightElementChildren(result, files[i], resolvedElements);
        }
        /// <summary>
        /// Chooses how to reach children: a project expands to its files, a file that has a project
        /// to its snapshot, and any other element to AllChildren.
        /// </summary>
        private void ResolveLightElementChildren(ScopeResolveResult result, IElement scope, Hashtable resolvedElements)
        {
            if (scope == null)
                return;
            if ((Filter != null) && (Filter.SkipChildren(scope)))
                return;
            if (scope is IProjectElement)
            {
                ResolveProjectElementChildren(result, (IProjectElement)scope, resolvedElements);
                return;
            }
            if ((scope is ISourceFile) && (scope.Project != null))
            {
                ResolveSourceFileChildren(result, (ISourceFile)scope, resolvedElements);
                return;
            }
            if (scope != null)
                ResolveElementCollection(result, scope.AllChildren, resolvedElements);
        }
        /// <summary>
        /// Visits scope itself before its children. A filter that rejects an element still lets its
        /// children be walked, unless SkipChildren says otherwise.
        /// </summary>
        private void Resolve(ScopeResolveResult result, IElement scope, Hashtable resolvedElements, bool useProjectCache)
        {
            if (scope == null)
                return;
            if ((Filter == null) || (Filter.Apply(scope)))
                ResolveElement(result, scope, resolvedElements);
            if (useProjectCache)
            {
                ResolveLightElementChildren(result, scope, resolvedElements);
                return;
            }
            ResolveLanguageElementChildren(result, scope as LanguageElement, resolvedElements);
        }
        private void SyncProjectSymbols()
        {
            SolutionElement solution = ParserServices.SourceModelService.ActiveSolution;
            if (solution != null)
                solution.SyncProjectSymbols();
        }
        private void DisableProjectSymbolsSync()
        {
            SolutionElement solution = ParserServices.SourceModelService.ActiveSolution;
            if (solution != null)
                solution.DisableProjectSymbolsSync();
        }
        private void EnableProjectSymbolsSync()
        {
            SolutionElement solution = ParserServices.SourceModelService.ActiveSolution;
            if (solution != null)
                solution.EnableProjectSymbolsSync();
        }
        /// <summary>
        /// Lite elements are walked through the project cache; other elements through their
        /// language-element nodes.
        /// </summary>
        public ScopeResolveResult Resolve(IElement scope)
        {
            bool useProjectCache = scope is LiteElement;
            return Resolve(scope, useProjectCache);
        }
        public ScopeResolveResult Resolve(IElement scope, bool useProjectCache)
        {
            ScopeResolveResult result = new ScopeResolveResult();
            _ElementsCache = new Hashtable();
            this.Resolver.BeginResolve();
            if (useProjectCache)
            {
                // Symbols are synced once before the walk, then sync is switched off so the
                // project symbol state stays fixed while the walk runs; the finally block switches
                // it back on.
                SyncProjectSymbols();
                DisableProjectSymbolsSync();
            }
            try
            {
                Resolve(result, scope, _ElementsCache, useProjectCache);
            }
            finally
            {
                // EndResolve, re-enabling sync and dropping the cache all run even if the walk
                // throws, so each BeginResolve here is paired with an EndResolve.
                this.Resolver.EndResolve();
                if (useProjectCache)
                    EnableProjectSymbolsSync();
                _ElementsCache = null;
            }
            return result;
        }
        /// <summary>
        /// This lookup and the ones below use ElementsCache, which holds a table only while a
        /// Resolve call is running.
        /// </summary>
        public IElement GetDeclaration(IElement element)
        {
            if (element == null)
                return null;
            return GetResolvedElement(element, ElementsCache);
        }
        public IElement GetLocalDeclaration(IElement element)
        {
            if (element == null)
                return null;
            IElement declaration;
            if (GetResolvedLocal(element, ElementsCache, out declaration))
                return declaration;
            return null;
        }
        public IElement GetFieldDeclaration(IElement element)
        {
            if (element == null)
                return null;
            IElement declaration;
            if (GetResolvedField(element, ElementsCache, out declaration))
                return declaration;
            return null;
        }
        public bool IsLocalDeclaration(IElement element)
        {
            return (GetLocalDeclaration(element) != null);
        }
        public bool IsFieldDeclaration(IElement element)
        {
            return (GetFieldDeclaration(element) != null);
        }
        /// <summary>
        /// Locals are tried first, and fields only when no local declaration is found.
        /// </summary>
        public bool IsLocalOrFieldDeclaration(IElement element)
        {
            return IsLocalDeclaration(element) || IsFieldDeclaration(element);
        }
        public IElementFilter Filter
        {
            get { return _Filter; }
            set { _Filter = value; }
        }
        /// <summary>
        /// Created on first access as a new SourceTreeResolver when none is set. Nothing else here
        /// assigns it, so one instance serves all calls on this object.
        /// </summary>
        public ISourceTreeResolver Resolver
        {
            get
            {
                if (_Resolver == null)
                    _Resolver = new SourceTreeResolver();
                return _Resolver;
            }
        }
        public Hashtable ElementsCache
        {
            get { return _ElementsCache; }
        }
        public ScopeReferencesFlags Flags
        {
            get { return _Flags; }
            set { _Flags = value; }
        }
    }
}
