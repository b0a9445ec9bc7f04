/*
 * Front end for finding references to any declaration. It owns a list of specialised searchers
 * that all share one resolver, picks the first one whose Supports accepts the declaration, and
 * hands it the scope or scopes to search. The LanguageElement overloads wrap scopes into a lite
 * element collection, run the lite search and convert the results back through
 * LanguageElementRestorer. The Start, ReferenceFound and Stop events are not stored here:
 * subscriptions are forwarded to each searcher, and CheckOverriden is passed down the same way.
 */
using System;
using System.Collections;
using System.ComponentModel;
using CR_Diagnostics = DevExpress.SolriNex.Diagnostics;

namespace DevExpress.SolriNex.StructuralParser
{
    public class ReferenceSearcher
    {
        public ReferenceSearcher()
            : this(ParserServices.SourceModelService, ParserServices.LanguageService)
        {
        }
        public ReferenceSearcher(ILanguageService languageService)
            : this(ParserServices.SourceModelService, languageService)
        {
        }
        /// <summary>
        /// With no resolver given, a new one is built with default options over the given services;
        /// the parameterless and one-argument forms take the missing services from ParserServices.
        /// </summary>
        public ReferenceSearcher(ISourceModelService sourceModelService, ILanguageService languageService)
        {
            SourceTreeResolverOptions options = new SourceTreeResolverOptions();
            ISourceTreeResolver resolver = new SourceTreeResolver(options, sourceModelService, languageService);
            Initialize(resolver);
        }
        public ReferenceSearcher(ISourceTreeResolver resolver)
        {
            Initialize(resolver);
        }

        /// <summary>
        /// Every constructor ends here, so the searcher list exists before any event subscription
        /// or CheckOverriden change can reach it.
        /// </summary>
        void Initialize(ISourceTreeResolver resolver)
        {
            this._Resolver = resolver;
            this.LoadSearchers();
        }

        private ISourceTreeResolver _Resolver;
        private ArrayList _Searchers;
        /// <summary>
        /// Order is priority: GetAppropriateSearcher stops at the first match, so a searcher placed
        /// earlier wins any declaration that a later one would also accept. All searchers get the
        /// same resolver instance, which is why AliasDeclarationSearcher restores the resolver
        /// option it changes.
        /// </summary>
        private void LoadSearchers()
        {
            _Searchers = new ArrayList();
            _Searchers.Add(new LocalSearcher(this._Resolver));
            _Searchers.Add(new FieldSearcher(this._Resolver));
            _Searchers.Add(new PropertySearcher(this._Resolver));
            _Searchers.Add(new MethodCallSearcher(this._Resolver));
            _Searchers.Add(new ObjectCreationSearcher(this._Resolver));
            _Searchers.Add(new TypeSearcher(this._Resolver));
            _Searchers.Add(new TypeDefSearcher(this._Resolver));
            _Searchers.Add(new EventSearcher(this._Resolver));
            _Searchers.Add(new TypeParameterSearcher(this._Resolver));
            _Searchers.Add(new NamespaceSearcher(this._Resolver));
            _Searchers.Add(new PreprocessorDirectiveSearcher(this._Resolver));

            _Searchers.Add(new AliasDeclarationSearcher(_Resolver));
        }
        /// <summary>
        /// Returns null when no searcher accepts the declaration; the FindLiteReferences overloads
        /// turn that into an empty result.
        /// </summary>
        private ISearcher GetAppropriateSearcher(IElement declaration)
        {
            foreach(ISearcher searcher in _Searchers)
            {
                if(searcher.Supports(declaration))
                    return searcher;
            }
            return null;
        }

        /// <summary>
        /// Starts true; the setter below passes a value to the searchers only when it differs from
        /// this field.
        /// </summary>
        private bool _CheckOverriden = true;

        #region Search events
        /// <summary>
        /// A handler is attached to each searcher in the list, and removal walks the same list, so
        /// it must be removed through this class to be detached from all of them.
        /// </summary>
        private void AddStartHandler(FarStartHandler handler)
        {
            foreach(ISearcher searcher in _Searchers)
            {
                searcher.Start += handler;
            }
        }
        private void RemoveStartHandler(FarStartHandler handler)
        {
            foreach(ISearcher searcher in _Searchers)
            {
                searcher.Start -= handler;
            }
        }
        private void AddReferenceFoundHandler(FarReferenceFoundHandler handler)
        {
            foreach(ISearcher searcher in _Searchers)
            {
                searcher.ReferenceFound += handler;
            }
        }
        private void RemoveReferenceFoundHandler(FarReferenceFoundHandler handler)
        {
            foreach(ISearcher searcher in _Searchers)
            {
                searcher.ReferenceFound -= handler;
            }
        }
        private void AddStopHandler(FarStopHandler handler)
        {
            foreach(ISearcher searcher in _Searchers)
            {
                searcher.Stop += handler;
            }
        }
        private void RemoveStopHandler(FarStopHandler handler)
        {
            foreach(ISearcher searcher in _Searchers)
            {
                searcher.Stop -= handler;
            }
        }
        #endregion

        /// <summary>
        /// Kept only as forwarders to FindReferences with the same arguments.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never), Obsolete("Use FindReferences instead")]
        public LanguageElementCollection FindAllReferences(LanguageElement scope, LanguageElement declaration)
        {
            return FindReferences(scope, declaration);
        }
        [EditorBrowsable(EditorBrowsableState.Never), Obsolete("Use FindReferences instead")]
        public LanguageElementCollection FindAllReferences(LanguageElementCollection scopes, LanguageElement declaration)
        {
            return FindReferences(scopes, declaration);
        }

        /// <summary>
        /// A count of 0 is what every shorter overload passes on to the searcher.
        /// </summary>
        public LanguageElementCollection FindReferences(LanguageElement scope, LanguageElement declaration)
        {
            return FindReferences(scope, declaration, 0);
        }
        public LanguageElementCollection FindReferences(LanguageElement scope, LanguageElement declaration, int count)
        {
            IElementCollection elements = FindLiteReferences(scope, declaration, count);

            return LanguageElementRestorer.ConvertToLanguageElements(elements);
        }

        public LanguageElementCollection FindReferences(LanguageElementCollection scopes, LanguageElement declaration)
        {
            return FindReferences(scopes, declaration, 0);
        }

        /// <summary>
        /// A null scope list or declaration gives the shared empty collection. Otherwise the scopes
        /// are copied into a lite collection and searched, and the lite hits are converted back.
        /// </summary>
        public LanguageElementCollection FindReferences(LanguageElementCollection scopes, LanguageElement declaration, int count)
        {
            if(scopes == null || declaration == null)
                return LanguageElementCollection.Empty;
            IElementCollection les = new IElementCollection();
            les.AddRange(scopes);
            IElementCollection references = FindLiteReferences(les, declaration, count);
            return LanguageElementRestorer.ConvertToLanguageElements(references);
        }

        public IElementCollection FindLiteReferences(IElement scope, IElement declaration)
        {
            return FindLiteReferences(scope, declaration, 0);
        }
        /// <summary>
        /// When no searcher supports the declaration, a new empty collection is returned instead of
        /// null.
        /// </summary>
        public IElementCollection FindLiteReferences(IElement scope, IElement declaration, int count)
        {
            ISearcher s = GetAppropriateSearcher(declaration);
            if(s == null)
                return new IElementCollection();
            return s.Search(scope, declaration, count);
        }
        public IElementCollection FindLiteReferences(IElementCollection scopes, IElement declaration)
        {
            return FindLiteReferences(scopes, declaration, 0);
        }
        public IElementCollection FindLiteReferences(IElementCollection scopes, IElement declaration, int count)
        {
            ISearcher s = GetAppropriateSearcher(declaration);
            if(s == null)
                return new IElementCollection();
            return s.Search(scopes, declaration, count);
        }

        /// <summary>
        /// Enables/disables elements replacement searching
        /// </summary>
        public bool CheckOverriden
        {
            get { return _CheckOverriden; }
            set
            {
                // An unchanged value returns early; a change is copied to each loaded searcher
                // through its SearcherBase property.
                if(_CheckOverriden == value)
                    return;
                _CheckOverriden = value;
                if(_Searchers == null)
                    return;
                int count = _Searchers.Count;
                for(int i = 0; i < count; i++)
                {
                    SearcherBase sb = _Searchers[i] as SearcherBase;
                    sb.CheckOverriden = value;
                }
            }
        }

        /// <summary>
        /// Fires before scope will be applied for references searching
        /// </summary>
        public event FarStartHandler Start
        {
            // Subscribing attaches the handler to each searcher's own event, so it is invoked by
            // whichever searcher raises that event.
            add { AddStartHandler(value); }
            remove { RemoveStartHandler(value); }

        }
        /// <summary>
        /// Fires each time when reference will be found
        /// </summary>
        public event FarReferenceFoundHandler ReferenceFound
        {
            add { AddReferenceFoundHandler(value); }
            remove { RemoveReferenceFoundHandler(value); }
        }
        /// <summary>
        /// Fires when references searching is finished
        /// </summary>
        public event FarStopHandler Stop
        {
            add { AddStopHandler(value); }
            remove { RemoveStopHandler(value); }
        }
    }
}
