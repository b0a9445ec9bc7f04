/*
 * Finds the members that belong to the same override and interface-implementation cascade as a
 * given member. Each FindMembers call builds fresh helper searchers and a SearchTaskList, then
 * seeds the list with a SearchTask for the target. It runs the list as a worklist: each task's
 * Execute looks up base members, sibling overrides and implemented members, and adds tasks for
 * them through AddTask, which the running loop then also executes. The list skips members it
 * already holds, so the cascade ends, and the members it holds become the result. All per-call
 * state sits in fields between the resolver's BeginResolve and EndResolve, so an instance runs one
 * search at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser
{
    /// <summary>
    /// Holds the shared state that the running SearchTask instances reach back into through AddTask
    /// and the internal properties.
    /// </summary>
    public class CascadeMemberSearcher
    {
        #region Fields
        private SourceTreeResolver _Resolver;
        /// <summary>
        /// The worklist of the current search. FindMembers creates it and sets it back to null, so
        /// AddTask only works while a search is running.
        /// </summary>
        private SearchTaskList _TaskOrder;
        private ImplementedMemberSearcher _ImplementedSearcher;
        private OverridenMethodSearcher _OverridenSearcher;
        /// <summary>
        /// An optional limit for the searches. When it is null, the override search widens to the
        /// base member's project or solution.
        /// </summary>
        private LanguageElement _Scope;
        #endregion

        #region Constructors & Destructors
        public CascadeMemberSearcher()
            : base()
        {
            // The resolver lives as long as the instance. The other helpers are rebuilt for every
            // search.
            _Resolver = new SourceTreeResolver(new SourceTreeResolverOptions());
        }
        #endregion

        #region Methods
        private void ExecuteTasks()
        {
            // Count is read again on every pass. Tasks appended while earlier tasks execute are
            // therefore run too, in the order they were added.
            for (int i = 0; i < _TaskOrder.Count; i++)
            {
                SearchTask task = _TaskOrder[i];
                task.Execute();
            }
        }

        /// <summary>
        /// Returns the task a member already has in the hash, or creates a new one.
        /// SearchTaskList.AddTask can still reject a new task whose declaration matches a listed
        /// member that the resolver does not report as overridden. Such a task is returned to the
        /// caller but is never queued or run.
        /// </summary>
        internal SearchTask AddTask(IMemberElement member)
        {
            if (member == null)
                return null;
            SearchTask task = _TaskOrder[member];
            if (task != null)
                return task;
            task = new SearchTask(this, member);
            _TaskOrder.AddTask(task);
            return task;
        }
        #endregion

        #region Properties
        internal SourceTreeResolver Resolver
        {
            get
            {
                return _Resolver;
            }
        }

        internal ImplementedMemberSearcher ImplementedSearcher
        {
            get
            {
                return _ImplementedSearcher;
            }
        }


        internal OverridenMethodSearcher OverridenSearcher
        {
            get
            {
                return _OverridenSearcher;
            }
        }

        internal LanguageElement Scope
        {
            get
            {
                return _Scope;
            }
        }
        #endregion

        private IMemberElement[] FindMembers(IMemberElement target, bool checkReferencedAssembly, LanguageElement scope)
        {
            // checkReferencedAssembly only reaches the implemented-member searcher.
            _ImplementedSearcher = new ImplementedMemberSearcher(_Resolver, checkReferencedAssembly);
            _OverridenSearcher = new OverridenMethodSearcher(_Resolver);
            _Scope = scope;
            _TaskOrder = new SearchTaskList(_Resolver);
            _Resolver.BeginResolve();
            try
            {
                // The first task always enters the empty list, so the target itself is part of the
                // result.
                AddTask(target);
                ExecuteTasks();
                // The return value is read before the finally block runs. Clear then removes the
                // hash that Members reads from.
                return _TaskOrder.Members;
            }
            finally
            {
                // This runs even when a task throws, so the resolver is always ended and the
                // per-call helpers are released.
                _Resolver.EndResolve();
                _TaskOrder.Clear();
                _TaskOrder = null;
                _ImplementedSearcher.Clear();
                _ImplementedSearcher = null;
                _OverridenSearcher = null;
            }
        }

        public IMemberElement[] FindMembers(IMemberElement target)
        {
            // A null target returns an empty array without starting a search.
            if (target == null)
                return new IMemberElement[0];

            return FindMembers(target, false, null);
        }

        public IMemberElement[] FindMembers(IMemberElement target, LanguageElement scope)
        {
            if (target == null)
                return new IMemberElement[0];

            return FindMembers(target, false, scope);
        }

        public bool InReferencedAssembly(IMemberElement target, LanguageElement scope)
        {
            if (target == null)
                return false;

            // The target is among the found members, so this is also true when only the target is
            // in a referenced assembly.
            IMemberElement[] members = FindMembers(target, true, scope);
            if (members == null || members.Length == 0)
                return false;
            foreach (IMemberElement member in members)
                if (member.InReferencedAssembly)
                    return true;
            return false;
        }

        public bool InReferencedAssembly(IMemberElement target)
        {
            return InReferencedAssembly(target, null);
        }
    }

    /// <summary>
    /// One member of the cascade. Its flags let Execute skip a search that the task which
    /// discovered this member has already marked as done.
    /// </summary>
    class SearchTask
    {
        #region Fields
        private CascadeMemberSearcher _Searcher;
        private IMemberElement _Member;
        private ITypeElement _Type;
        private bool _OverridesWasSearched;
        private bool _ImplementorsWasSearched;
        #endregion

        #region Constructors & Destructors
        public SearchTask(CascadeMemberSearcher searcher, IMemberElement member)
            : base()
        {
            _Searcher = searcher;
            _Member = member;
            _Type = member.ParentType;
        }
        #endregion

        #region Methods
        private void SearchOverrides()
        {
            // Adding the base member queues its own task, which later climbs further up the
            // hierarchy.
            IMemberElement overriden = _Searcher.Resolver.GetBaseMember(_Member);
            if (overriden == null)
                return;
            _Searcher.AddTask(overriden);
            // The scope is the searcher's scope when one is set. Otherwise it is the base member's
            // project, widened to the project's solution when there is one. With neither a scope
            // nor a project, no overrides are searched.
            LanguageElement scope = _Searcher.Scope;
            if (scope == null)
                scope = overriden.Project as LanguageElement;
            if (scope == null)
                return;
            if ((_Searcher.Scope == null) && (overriden.Project.Solution != null))
                scope = overriden.Project.Solution as LanguageElement;
            IElementCollection overridingElements = _Searcher.OverridenSearcher.Search(scope, overriden);
            if (overridingElements == null)
                return;
            int count = overridingElements.Count;
            for (int i = 0; i < count; i++)
            {
                IMemberElement member = overridingElements[i] as IMemberElement;
                // The current member is skipped. Every other override found gets a task flagged as
                // searched for overrides, so its own Execute does not repeat that search.
                if (member == _Member)
                    continue;
                SearchTask task = _Searcher.AddTask(member);
                if (task != null)
                    task.OverridesWasSearched = true;
            }
        }

        private void SearchImplementors()
        {
            // Searches within the searcher's scope, which is null if none was given. Each member
            // found gets a task with its implementor search flagged as done.
            IMemberElementCollection implementedMembers = _Searcher.ImplementedSearcher.GetImplementedMembers(_Member, _Searcher.Scope);
            if (implementedMembers == null)
                return;
            foreach (IMemberElement member in implementedMembers)
            {
                if (member == null)
                    continue;
                SearchTask task = _Searcher.AddTask(member);
                if (task != null)
                    task._ImplementorsWasSearched = true;
            }
        }

        /// <summary>
        /// Explicit interface members skip the override search but are still flagged as done. Each
        /// search runs at most once per task, and not at all if a discovering task already flagged
        /// it.
        /// </summary>
        public void Execute()
        {
            if (!_OverridesWasSearched)
            {
                if (!_Member.IsExplicitInterfaceMember)
                    SearchOverrides();
                _OverridesWasSearched = true;
            }

            if (!_ImplementorsWasSearched)
            {
                SearchImplementors();
                _ImplementorsWasSearched = true;
            }
        }
        #endregion

        #region Properties
        public ITypeElement Type
        {
            get
            {
                return _Type;
            }
        }

        public IMemberElement Member
        {
            get
            {
                return _Member;
            }
        }

        public bool OverridesWasSearched
        {
            get
            {
                return _OverridesWasSearched;
            }
            set
            {
                _OverridesWasSearched = value;
            }
        }

        public bool ImplementorsWasSearched
        {
            get
            {
                return _ImplementorsWasSearched;
            }
            set
            {
                _ImplementorsWasSearched = value;
            }
        }
        #endregion
    }

    /// <summary>
    /// An ordered list of tasks plus a hash from member to task for lookup. AddTask fills both
    /// together.
    /// </summary>
    class SearchTaskList : System.Collections.CollectionBase
    {
        #region Fields
        private Hashtable _TaskHash;
        private SourceTreeResolver _Resolver;
        #endregion

        #region Constructors & Destructors
        public SearchTaskList(SourceTreeResolver resolver)
            : base()
        {
            _Resolver = resolver;
            _TaskHash = new Hashtable();
        }
        #endregion

        #region Methods
        public int AddTask(SearchTask task)
        {
            // A linear scan. A task is rejected with -1 when its member's declaration matches that
            // of a listed member and the resolver does not report one as overriding the other.
            // With a null resolver, no task is rejected.
            foreach (SearchTask searchTask in this)
                if (LiteModelUtils.DeclarationsMatch(new SourceTreeResolver(), task.Member, searchTask.Member) && _Resolver != null && !_Resolver.IsDeclarationOverriden(task.Member, searchTask.Member))
                    return -1;
            // Hashtable.Add throws on a key that is already present. CascadeMemberSearcher.AddTask
            // checks the hash before it creates a task.
            _TaskHash.Add(task.Member, task);
            return List.Add(task);
        }

        public void Remove(SearchTask task)
        {
            if (_TaskHash.Contains(task.Member))
                _TaskHash.Remove(task.Member);
            List.Remove(task);
        }

        protected override void OnClear()
        {
            base.OnClear();
            _TaskHash.Clear();
            // Setting the hash and resolver to null means the list cannot be reused, nor asked for
            // Members, after Clear.
            _TaskHash = null;
            _Resolver = null;
        }
        #endregion

        #region Properties
        public IMemberElement[] Members
        {
            get
            {
                ArrayList memberList = new ArrayList();
                // Members come from the hash keys, so their order follows the Hashtable and not
                // the order in which tasks were added.
                memberList.AddRange(_TaskHash.Keys);
                return (IMemberElement[])memberList.ToArray(typeof(IMemberElement));
            }
        }

        public SearchTask this[int index]
        {
            get
            {
                return (SearchTask)List[index];
            }
            set
            {
                List[index] = value;
            }
        }

        public SearchTask this[IMemberElement member]
        {
            get
            {
                // Returns null when the member has no task.
                return _TaskHash[member] as SearchTask;
            }
        }
        #endregion
    }
}
