/*
 * Resolves types and namespaces of a referenced assembly by full name and describes the reference
 * itself. AssemblyModelBase answers lookups in a fixed order: a record of names that failed
 * before, then completed elements, then a hash of root types and namespaces, then a scan of
 * RootElements, and finally a build step that subclasses supply. Elements found or built are
 * completed once per name, and every cache is emptied together by Clear. AssemblyReference copies
 * reference metadata from several sources, compares references field by field, and creates its
 * AssemblyModelBase on first use unless it points at a project. AssemblyReferenceProxy forwards
 * every member to a wrapped reference, and AssemblyReferenceCollection offers both identity-based
 * and IsEqual-based lookup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

using System.Runtime.InteropServices;
using EnvDTE;

using System.ComponentModel;
using DevExpress.ZenmeRix.Win32;
using DevExpress.ZenmeRix.MetaData;
namespace DevExpress.SolriNex.StructuralParser
{
    public abstract partial class AssemblyModelBase : SourceFile, IAssemblyModel
    {
        /// <summary>
        /// The reference whose contents this model describes; set once by the constructor and
        /// exposed through Assembly.
        /// </summary>
        private AssemblyReference _Assembly;
        /// <summary>
        /// Types and namespaces found by scanning RootElements, keyed by their FullName, so a
        /// repeated lookup skips the scan.
        /// </summary>
        private HybridObjectStorage _RootElementsHash;
        /// <summary>
        /// Elements for which CompleteElement returned true, keyed by the name they were requested
        /// under; checked first by FindInCache.
        /// </summary>
        private HybridObjectStorage _CompletedElements;
        /// <summary>
        /// Names whose lookup built nothing; a hit makes FindElementByFullName return null at once,
        /// and only Clear removes entries.
        /// </summary>
        private HybridObjectStorage _NullElements;
        private IElementCollection _RootElements;
        private ExtensionMethodsCache _ExtensionsCache;
        /// <summary>
        /// All storages exist from construction, so no lookup needs a null check; only the
        /// failed-name storage has LimitSize set, and RootElements is created lazily by its getter.
        /// </summary>
        public AssemblyModelBase(AssemblyReference assembly)
        {
            _Assembly = assembly;
            _CompletedElements = new HybridObjectStorage();
            _NullElements = new HybridObjectStorage();
            _NullElements.LimitSize = true;
            _RootElementsHash = new HybridObjectStorage();
            _ExtensionsCache = new ExtensionMethodsCache();
        }
        /// <summary>
        /// Reparents each non-null root element to this model unless it already points here;
        /// elements that do not implement IElementModifier keep their parent unchanged. Called
        /// after a subclass builds into the shared RootElements.
        /// </summary>
        protected void AddElementsToNodes(IElementCollection rootElements)
        {
            if (rootElements == null)
            {
                return;
            }
            for (int i = 0; i < rootElements.Count; i++)
            {
                IElement element = rootElements[i];
                if (element == null)
                {
                    continue;
                }
                if (!(ReferenceEquals(element.Parent, this)))
                {
                    if (element is IElementModifier)
                    {
                        (element as IElementModifier).SetParent(this);
                    }
                }
            }
        }
        /// <summary>
        /// Keeps only types and namespaces and never replaces an entry: for a key already present,
        /// the first element stored wins. Null elements are ignored.
        /// </summary>
        protected void AddElementToRootHash(IElement element)
        {
            lock (this)
            {
                if (element == null)
                {
                    return;
                }
                if (!ElementFilters.IsTypeOrNamespace(element)) return;
                string key = element.FullName;
                object value = RootElementsHash[key];
                if (value != null)
                {
                    return;
                }
                RootElementsHash.Add(key, element);
            }
        }
        #region Abstract Methods
        /// <summary>
        /// Fills in the members of a root element; returning false leaves the name out of the
        /// completed set, so the next CompleteElementIfNeeded call for it tries again.
        /// </summary>
        protected abstract bool CompleteElement(IElement element, string fullName);
        /// <summary>
        /// Builds the element for fullName into collector and returns it, or null if the assembly
        /// has no such element.
        /// </summary>
        protected abstract IElement BuildNewElement(IElementCollection collector, string fullName, bool caseSensitive);
        public abstract void LoadIfNeeded();
        /// <summary>
        /// Loads with the given options; LoadCache chooses this overload whenever SetScopeOptions
        /// stored a non-zero value.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public abstract void LoadIfNeeded(ScopeOptions options);
        public abstract void Load();
        /// <summary>
        /// Lookups answer null while this is false; FindElementByFullName does not trigger a load
        /// itself.
        /// </summary>
        protected abstract bool IsLoaded { get; }
        #endregion

        /// <summary>
        /// Searches the cheapest source first: completed elements, then the root hash, then a
        /// linear scan of RootElements. The storages are queried with the negation of
        /// caseSensitive; a scan hit is put into the root hash so the next request for that name
        /// stops earlier.
        /// </summary>
        protected IElement FindInCache(string fullName, bool caseSensitive)
        {
            IElement element = _CompletedElements.Get(fullName, !caseSensitive) as IElement;
            if (element != null)
                return element;
            object HashElementresult = RootElementsHash.Get(fullName, !caseSensitive);
            if (HashElementresult != null)
            {
                return HashElementresult as IElement;
            }
            element = LiteModelUtils.FindElementByFullName(RootElements, fullName, caseSensitive);
            if (element != null)
            {
                AddElementToRootHash(element);
            }
            return element;
        }
        /// <summary>
        /// With cache set, the element is built into the shared RootElements and then reparented to
        /// this model, so later scans find it. Without it, a throwaway collection receives the
        /// element, which is returned but neither kept in RootElements nor reparented.
        /// </summary>
        protected virtual IElement BuildNewElement(string fullName, bool cache, bool caseSensitive)
        {
            if (fullName == null)
                return null;

            IElement element = null;
            if (cache)
            {
                element = BuildNewElement(RootElements, fullName, caseSensitive);
                AddElementsToNodes(RootElements);          
            }
            else
            {
                IElementCollection temporaryCollection = new IElementCollection();
                element = BuildNewElement(temporaryCollection, fullName, caseSensitive);
                if (element == null)
                {
                    return null;
                }
            }
            return element;
        }
        /// <summary>
        /// An options value of zero means SetScopeOptions was never called with real options, so
        /// the parameterless LoadIfNeeded is used.
        /// </summary>
        internal override void LoadCache()
        {
            HighResolutionTimer.StartNew(); //reset parser timer

            if (_OptionsForCacheLoad == 0)
            {
                LoadIfNeeded();
            }
            else
            {
                LoadIfNeeded(_OptionsForCacheLoad);
            }
        }
        #region AssemblyModel Members
        /// <summary>
        /// Remembered for LoadCache only; Clear does not reset it.
        /// </summary>
        ScopeOptions _OptionsForCacheLoad;
        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual void SetScopeOptions(ScopeOptions options)
        {
            _OptionsForCacheLoad = options;
        }
        private HybridObjectStorage RootElementsHash
        {
            get
            {
                return _RootElementsHash;
            }
        }
        private HybridObjectStorage CompletedElements
        {
            get
            {
                return _CompletedElements;
            }
        }
        private HybridObjectStorage NullElements
        {
            get
            {
                return _NullElements;
            }
        }
        public AssemblyReference Assembly
        {
            get
            {
                return _Assembly;
            }
        }
        /// <summary>
        /// Created empty on first access under the instance lock, and recreated the same way after
        /// Clear sets it back to null.
        /// </summary>
        public IElementCollection RootElements
        {
            get
            {
                lock (this)
                {
                    if (_RootElements == null)
                    {
                        _RootElements = new IElementCollection();
                    }
                    return _RootElements;
                }
            }
        }

        /// <summary>
        /// Elements that belong to a project are skipped, since only assembly elements are
        /// completed here. With full set, the method recurses over Children depth first, so a
        /// namespace completes its types and their members; the child count is read once before the
        /// loop.
        /// </summary>
        public virtual void CompleteElement(IElement element, bool full)
        {
            if (element == null)
            {
                return;
            }
            if (element.Project != null)
            {
                return;
            }
            CompleteElementIfNeeded(element);
            if (full)
            {
                IElementCollection children = element.Children;
                if (children == null)
                {
                    return;
                }
                int count = children.Count;
                for (int i = 0; i < count; i++)
                {
                    IElement child = children[i];
                    CompleteElement(child, true);
                }
            }
        }
        /// <summary>
        /// Completion happens at most once per name while it succeeds: a name already in the
        /// completed set returns early, and only a true result from CompleteElement records it. A
        /// null fullName falls back to element.FullName, so the key matches the overload without a
        /// name.
        /// </summary>
        public virtual void CompleteElementIfNeeded(IElement element, string fullName)
        {
            if (element == null)
            {
                return;
            }
            if (element.Project != null)
            {
                return;
            }
            lock (this)
            {
                if (fullName == null)
                {
                    fullName = element.FullName;
                }
                object value = _CompletedElements[fullName];
                if (value != null)
                {
                    return;
                }
                if (CompleteElement(element, fullName))
                {
                    _CompletedElements.Add(fullName, element);
                }
            }
        }
        /// <summary>
        /// Takes the instance lock before calling the two-argument overload, which locks again; C#
        /// locks are reentrant on the same thread, so this nesting does not block.
        /// </summary>
        public virtual void CompleteElementIfNeeded(IElement element)        
        {
            if (element == null)
            {
                return;
            }
            if (element.Project != null)
            {
                return;
            }
            lock (this)
            {
                string fullName = element.FullName;
                CompleteElementIfNeeded(element, fullName);
            }
        }        

        /// <summary>
        /// Shorthand that caches new elements and completes the result.
        /// </summary>
        public IElement FindElementByFullName(string fullName, bool caseSensitive)
        {
            return FindElementByFullName(fullName, true, caseSensitive);
        }
        public IElement FindElementByFullName(string fullName, bool cache, bool caseSensitive)
        {
            return FindElementByFullName(fullName, cache, caseSensitive, true);
        }
        /// <summary>
        /// The full lookup path. Null or empty names and an unloaded model yield null. The name is
        /// normalized, then checked against the failed-name storage, the caches and finally the
        /// build step; a found element is completed when complete is set, and a build that returns
        /// null records the name as failed.
        /// </summary>
        public virtual IElement FindElementByFullName(string fullName, bool cache, bool caseSensitive, bool complete)
        {
            if (fullName == null || fullName.Length == 0)
            {
                return null;
            }
            if (!IsLoaded)
            {
                return null;
            }
            // Normalized before any storage is consulted, so every cache key uses the normalized
            // form.
            fullName = SourceModelUtils.ReplaceAccessOperators(fullName);
            // This lock is taken before the instance lock that FindInCache and
            // CompleteElementIfNeeded take inside it, giving a fixed nesting order for this path.
            lock (_NullElementsLock)
            {
                IElement result = null;
                // The failed-name storage is keyed by the name alone, not by caseSensitive or
                // cache, so a recorded failure answers every later lookup of that name until
                // Clear.
                object NullElementsresult = _NullElements[fullName];
                if (NullElementsresult != null)
                {
                    return null;
                }
                result = FindInCache(fullName, caseSensitive);
                if (result != null)
                {
                    if (complete)
                    {
                        CompleteElementIfNeeded(result, fullName);
                    }
                    return result;
                }
                // Reached only on a cache miss; with cache false the built element is returned but
                // the next lookup of the same name builds it again.
                result = BuildNewElement(fullName, cache, caseSensitive);
                if (result == null)
                {
                    // The stored value only needs to be non-null, because the check above tests
                    // the lookup result against null.
                    _NullElements.Add(fullName, string.Empty);
                }
                else
                {
                    if (complete)
                    {
                        CompleteElementIfNeeded(result, fullName);
                    }
                }
                return result;
            }
        }
        /// <summary>
        /// The namespace is resolved with caching and completion; when it is missing or is not a
        /// namespace element, scope is null and is passed to the extension cache unchanged.
        /// </summary>
        public IElementCollection FindExtensionMethods(string nameSpace, string name, bool isCaseSensitive)
        {
            INamespaceElement scope = FindElementByFullName(nameSpace, isCaseSensitive) as INamespaceElement;
            return _ExtensionsCache.Get(scope, name, isCaseSensitive);
        }
        /// <summary>
        /// Empties every cache under the instance lock and drops RootElements so it is recreated
        /// empty on next access; IsLoaded and the stored scope options are left as they are.
        /// </summary>
        public virtual void Clear()
        {
            lock (this)
            {
                if (_RootElements != null)
                {
                    _RootElements.Clear();
                    _RootElements = null;
                }
                _CompletedElements.Clear();
                _NullElements.Clear();
                _RootElementsHash.Clear();
                _ExtensionsCache.Clear();
            }
        }
        /// <summary>
        /// Guards only the lookup path in FindElementByFullName; the other members lock on the
        /// instance.
        /// </summary>
        private object _NullElementsLock = new object();

        #endregion
    }

    /// <summary>
    /// Holds the metadata of one reference, taken from another reference, an AssemblyName, a plain
    /// path, a project reference or a web site reference. Lookups are forwarded to a model created
    /// on first use, which is never created for project references.
    /// </summary>
    public class AssemblyReference : PathElement
    {
        private VSLangProj.prjReferenceType _Type;

        private bool _StrongName;
        private string _Version;
        private int _RevisionNumber;
        private string _PublicKeyToken;
        private int _MinorVersion;
        private int _MajorVersion;
        private string _Identity;
        private string _Description;
        private string _Culture;
        private bool _CopyLocal;
        private int _BuildNumber;
        private string _FullName;

        // Track when assemblies are no longer valid and need to be updated
        private bool _IsBroken;

        private string _SourceProjectFullName;

        protected AssemblyReference()
        {
        }

        /// <summary>
        /// Copies every metadata field, with the path going through SetFilePath; the cached source
        /// project and the assembly model are not copied, so the copy resolves its own on first
        /// use.
        /// </summary>
        public AssemblyReference(AssemblyReference reference)
        {
            _BuildNumber = reference.BuildNumber;
            _CopyLocal = reference.CopyLocal;
            _Culture = reference.Culture;
            _Description = reference.Description;
            _Identity = reference.Identity;
            _MajorVersion = reference.MajorVersion;
            _MinorVersion = reference.MinorVersion;
            _Name = reference.Name;
            SetFilePath(reference.FilePath);
            _PublicKeyToken = reference.PublicKeyToken;
            _RevisionNumber = reference.RevisionNumber;
            _StrongName = reference.StrongName;
            _Type = reference.Type;
            _Version = reference.Version;
            _FullName = reference.FullName;
            _IsBroken = reference.IsBroken;
            _SourceProjectFullName = reference.SourceProjectFullName;
        }

        public AssemblyReference(System.Reflection.AssemblyName assemblyName)
        {
            if (assemblyName == null) throw new ArgumentNullException("assemblyName");

            Version assemblyVersion = assemblyName.Version;

            _BuildNumber = assemblyVersion.Build;
            _MajorVersion = assemblyVersion.Major;
            _MinorVersion = assemblyVersion.Minor;
            _RevisionNumber = assemblyVersion.Revision;

            _CopyLocal = false;
            _Culture = assemblyName.CultureInfo.Name;
            _Description = string.Empty;
            _Identity = string.Empty;
            _Name = assemblyName.Name;
            // CodeBase is used as the file path, so references built this way compare by that
            // location in IsEqual.
            SetFilePath(assemblyName.CodeBase);
            _PublicKeyToken = GetPublicKeyToken(assemblyName);
            _StrongName = !String.IsNullOrEmpty(_PublicKeyToken);
            _Type = VSLangProj.prjReferenceType.prjReferenceTypeAssembly;
            _Version = assemblyName.Version.ToString();
        }

        /// <summary>
        /// Only the path is set; every other field keeps its default, and SourceProjectFullName
        /// stays null, so this is not a project reference.
        /// </summary>
        public AssemblyReference(string assemblyPath)
        {
            if (assemblyPath == null) throw new ArgumentNullException("assemblyPath");
            SetFilePath(assemblyPath);
        }

        /// <summary>
        /// Version, public key token, description and source project are read through helpers that
        /// tolerate failures of the underlying reference object, leaving null or empty values
        /// instead.
        /// </summary>
        public AssemblyReference(VSLangProj.Reference reference)
        {
            _BuildNumber = reference.BuildNumber;
            _CopyLocal = reference.CopyLocal;
            _Culture = reference.Culture;
            _Description = GetDescription(reference);
            _Identity = reference.Identity;
            _MajorVersion = reference.MajorVersion;
            _MinorVersion = reference.MinorVersion;
            _Name = reference.Name;
            SetFilePath(reference.Path);
            SetPublicKeyToken(reference);
            _RevisionNumber = reference.RevisionNumber;
            _StrongName = reference.StrongName;
            _Type = reference.Type;
            SetVersion(reference);
            SetSourceProjectFullName(reference);
        }

        /// <summary>
        /// Only the name, path, strong-name flag and source project are filled in. Any exception
        /// while reading the referenced project's FullName is swallowed, leaving
        /// SourceProjectFullName null and the reference treated as an assembly reference.
        /// </summary>
        public AssemblyReference(DevExpress.ZenmeRix.WebProjectInfo.WebSiteReferenceInfo reference)
        {
            Name = reference.Name;

            SetFilePath(reference.FullPath);
            _StrongName = reference.StrongName != null;
            if (reference.ReferencedProject != null)
            {
                try
                {
                    SetSourceProjectFullName(reference.ReferencedProject.FullName);
                }
                catch (System.Exception) { }
            }
        }

        /// <summary>
        /// A reference that throws NotImplementedException for Description gives an empty string,
        /// as does a null reference, so IsEqual can compare descriptions on every reference.
        /// </summary>
        private string GetDescription(VSLangProj.Reference reference)
        {
            if (reference == null)
            {
                return string.Empty;
            }
            try
            {
                return reference.Description;
            }
            catch (NotImplementedException)
            {
                return string.Empty;
            }
        }
        /// <summary>
        /// Turns the token bytes into a lowercase hex string of two characters per byte; an absent
        /// or empty token gives an empty string.
        /// </summary>
        private string GetPublicKeyToken(System.Reflection.AssemblyName assemblyName)
        {
            byte[] publicKey = assemblyName.GetPublicKeyToken();
            if (publicKey == null || publicKey.Length == 0)
            {
                return string.Empty;
            }

            StringBuilder publicKeyToken = new StringBuilder();
            for (int i = 0; i < publicKey.Length; i++)
            {
                // PadLeft keeps each byte at two digits: the byte 0x0A formats as "a" and becomes
                // "0a".
                publicKeyToken.Append(System.Convert.ToString(publicKey[i], 16).PadLeft(2, '0'));
            }

            return publicKeyToken.ToString();
        }

        /// <summary>
        /// A NullReferenceException while reading the token leaves _PublicKeyToken null.
        /// </summary>
        private void SetPublicKeyToken(VSLangProj.Reference reference)
        {
            _PublicKeyToken = null;
            try
            {
                _PublicKeyToken = reference.PublicKeyToken;
            }
            catch (NullReferenceException)
            {
                _PublicKeyToken = null;
            }
        }

        private void SetVersion(VSLangProj.Reference reference)
        {
            _Version = null;
            try
            {
                _Version = reference.Version;
            }
            catch (NullReferenceException)
            {
                _Version = null;
            }
        }

        /// <summary>
        /// The name is null when the reference is null, has no source project, or throws
        /// NullReferenceException while it is read.
        /// </summary>
        private void SetSourceProjectFullName(VSLangProj.Reference reference)
        {
            _SourceProjectFullName = null;
            if (reference == null)
            {
                return;
            }

            try
            {
                if (reference.SourceProject == null)
                {
                    return;
                }
                _SourceProjectFullName = reference.SourceProject.FullName;
            }
            catch (NullReferenceException)
            {
                _SourceProjectFullName = null;
            }
        }

        /// <summary>
        /// Matches first by a case-insensitive string compare, so two nulls are equal. Otherwise
        /// both strings are parsed as absolute URIs, which lets a local path match its file URI
        /// form; a null, relative or malformed path makes the constructor throw and gives false.
        /// </summary>
        private bool PathsAreEqual(string first, string second)
        {
            if (string.Compare(first, second, true) == 0) return true;
            try
            {
                Uri uri1 = new Uri(first);
                Uri uri2 = new Uri(second);
                return uri1 == uri2;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Copies the base data first and then, only when the source is an AssemblyReference, the
        /// metadata fields; other element types contribute just the base data.
        /// </summary>
        protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
        {
            if (source == null)
            {
                return;
            }

            base.CloneDataFrom(source, options);
            if (!(source is AssemblyReference))
            {
                return;
            }

            AssemblyReference assembly = (AssemblyReference)source;
            _Type = assembly._Type;
            _StrongName = assembly._StrongName;
            _Version = assembly._Version;
            _RevisionNumber = assembly._RevisionNumber;
            _PublicKeyToken = assembly._PublicKeyToken;
            _MinorVersion = assembly._MinorVersion;
            _MajorVersion = assembly._MajorVersion;
            _Identity = assembly._Identity;
            _Description = assembly._Description;
            _Culture = assembly._Culture;
            _CopyLocal = assembly._CopyLocal;
            _BuildNumber = assembly._BuildNumber;
            _FullName = assembly._FullName;
            _IsBroken = assembly._IsBroken;
            _SourceProjectFullName = assembly._SourceProjectFullName;
        }

        AssemblyReferenceManager AssemblyManager { get { return AssemblyReferenceManager.Instance; } }

        /// <summary>
        /// Returns the cached project when present; otherwise looks it up by SourceProjectFullName
        /// and caches the result, so a lookup that finds nothing is repeated on the next call.
        /// </summary>
        internal ProjectElement GetSourceProject(SolutionElement solution)
		{
            if (_SourceProject != null)
            {
                return _SourceProject;
            }

            if (solution == null)
            {
                return null;
            }

            _SourceProject = solution.GetProjectByFullName(SourceProjectFullName);
            return _SourceProject;
        }

        public static AssemblyReference CreateFromReference(AssemblyReference reference)
        {
            if (reference == null)
            {
                return null;
            }

            return new AssemblyReference(reference);
        }
        public static AssemblyReference CreateFromReference(VSLangProj.Reference reference)
        {
            if (reference == null)
            {
                return null;
            }

            return new AssemblyReference(reference);
        }

        public static AssemblyReference CreateFromReference(DevExpress.ZenmeRix.WebProjectInfo.WebSiteReferenceInfo reference)
        {
            if (reference == null)
            {
                return null;
            }

            return new AssemblyReference(reference);
        }
        #region AssemblyConfigurationElement Members
        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual void SetSourceProjectFullName(string fullName)
        {
            _SourceProjectFullName = fullName;
        }

        /// <summary>
        /// Compares against a project reference, including its description but not its source
        /// project; versions are compared by their four numbers, not by the Version string.
        /// </summary>
        public virtual bool IsEqual(VSLangProj.Reference reference)
        {
            bool result = false;
            if (reference == null)
            {
                return result;
            }

            return Name == reference.Name &&
                   StrongName == reference.StrongName &&
                   PublicKeyToken == reference.PublicKeyToken &&
                   PathsAreEqual(FilePath, reference.Path) &&
                   Culture == reference.Culture &&
                   Description == GetDescription(reference) &&
                   MajorVersion == reference.MajorVersion &&
                   MinorVersion == reference.MinorVersion &&
                   RevisionNumber == reference.RevisionNumber &&
                   BuildNumber == reference.BuildNumber;
        }

        /// <summary>
        /// Compares two references by the same fields, plus the source project name and without the
        /// description.
        /// </summary>
        public virtual bool IsEqual(AssemblyReference reference)
        {
            if (reference == null)
            {
                return false;
            }

            return Name == reference.Name &&
                   StrongName == reference.StrongName &&
                   PublicKeyToken == reference.PublicKeyToken &&
                   PathsAreEqual(FilePath, reference.FilePath) &&
                   Culture == reference.Culture &&
                   MajorVersion == reference.MajorVersion &&
                   MinorVersion == reference.MinorVersion &&
                   RevisionNumber == reference.RevisionNumber &&
                   BuildNumber == reference.BuildNumber &&
                   SourceProjectFullName == reference.SourceProjectFullName;
        }

        public virtual IElement FindElementByFullName(string fullName, bool cache, bool caseSensitive)
        {
            return FindElementByFullName(fullName, cache, caseSensitive, true);
        }

        /// <summary>
        /// Project references have no model, so lookups through them return null.
        /// </summary>
        public virtual IElement FindElementByFullName(string fullName, bool cache, bool caseSensitive, bool complete)
        {
            AssemblyModelBase assemblyModel = AssemblyModel;
            if (assemblyModel == null)
            {
                return null;
            }
            return assemblyModel.FindElementByFullName(fullName, cache, caseSensitive, complete);
        }
        public IElementCollection FindExtensionMethods(string nameSpace, string name, bool isCaseSensitive)
        {
            AssemblyModelBase assemblyModel = AssemblyModel;
            if (assemblyModel == null)
            {
                return null;
            }
            return assemblyModel.FindExtensionMethods(nameSpace, name, isCaseSensitive);
        }

        /// <summary>
        /// Does nothing for project references, which have no model.
        /// </summary>
        public virtual void InvalidateAssembly()
        {
            AssemblyModelBase assemblyModel = AssemblyModel;
            if (assemblyModel == null)
            {
                return;
            }
            assemblyModel.Invalidate();
        }

        /// <summary>
        /// Built through the protected constructor so that CloneDataFrom fills every field,
        /// including those a public constructor would derive from its source.
        /// </summary>
        public override BaseElement Clone(ElementCloneOptions options)
        {
            AssemblyReference result = new AssemblyReference();
            result.CloneDataFrom(this, options);
            return result;
        }

        #endregion

        #region Properties
        public virtual VSLangProj.prjReferenceType Type { get { return _Type; } }
        public virtual bool StrongName { get { return _StrongName; } }
        public virtual string Version { get { return _Version; } }
        public virtual int RevisionNumber { get { return _RevisionNumber; } }
        public virtual string PublicKeyToken { get { return _PublicKeyToken; } }
        public virtual int MinorVersion { get { return _MinorVersion; } }
        public virtual int MajorVersion { get { return _MajorVersion; } }
        public virtual string Identity { get { return _Identity; } }
        public virtual string Description { get { return _Description; } }
        public virtual string Culture { get { return _Culture; } }
        public virtual bool CopyLocal { get { return _CopyLocal; } }
        public virtual int BuildNumber { get { return _BuildNumber; } }
        public override LanguageElementType ElementType { get { return LanguageElementType.AssemblyReference; } }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual bool HasFullName { get { return _FullName != null && _FullName.Length > 0; } }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual string FullName
        {
            get { return _FullName; }
            set
            {
                if (_FullName == value)
                {
                    return;
                }
                _FullName = value;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual bool IsBroken { get { return _IsBroken; } set { _IsBroken = value; } }

        public virtual string SourceProjectFullName { get { return _SourceProjectFullName; } }
        /// <summary>
        /// Drops the cached project only when it is the very instance given, so removing an
        /// unrelated project leaves the cache intact.
        /// </summary>
        internal void ClearSourceProject(ProjectElement proj)
        {
            if (proj == null)
            {
                return;
            }
            if (_SourceProject != null && ReferenceEquals(_SourceProject, proj))
            {
                _SourceProject = null;
            }
        }
        private ProjectElement _SourceProject;
        /// <summary>
        /// Falls back to the active solution of the source model service when nothing is cached.
        /// </summary>
        public ProjectElement SourceProject
        {
            get
            {
                if (_SourceProject != null)
                {
                    return _SourceProject;
                }
                ISourceModelService service = ParserServices.SourceModelService;
                SolutionElement solution = service.ActiveSolution;
                return GetSourceProject(solution);
            }
        }

        /// <summary>
        /// A reference with a non-empty source project name is treated as a project reference and
        /// gets no assembly model.
        /// </summary>
        public virtual bool IsProjectReference { get { return _SourceProjectFullName != null && _SourceProjectFullName.Length > 0; } }

        private AssemblyModelBase _AssemblyModel;

        /// <summary>
        /// Created by the shared AssemblyReferenceManager on first access and kept for later calls;
        /// project references get null.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual AssemblyModelBase AssemblyModel
        {
            get
            {
                if (IsProjectReference)
                {
                    return null;
                }
                if (_AssemblyModel != null)
                {
                    return _AssemblyModel;
                }
                lock (this)
                {
                    _AssemblyModel = AssemblyManager.CreateAssemblyModel(this);
                    return _AssemblyModel;
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// Forwards every member to the wrapped reference. With no wrapped reference, members return
    /// empty strings, zero, false or null, and setters do nothing. FindExtensionMethods is
    /// inherited and reaches the wrapped reference's model through the overridden AssemblyModel.
    /// </summary>
    class AssemblyReferenceProxy : AssemblyReference
    {
        private AssemblyReference _Assembly;
        protected AssemblyReferenceProxy()
        {
        }

        public AssemblyReferenceProxy(AssemblyReference assembly)
        {
            _Assembly = assembly;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void SetSourceProjectFullName(string fullName)
        {
            if (Assembly != null)
            {
                Assembly.SetSourceProjectFullName(fullName);
            }
        }

        public override bool IsEqual(VSLangProj.Reference reference)
        {
            if (Assembly != null)
            {
                return Assembly.IsEqual(reference);
            }
            return false;
        }

        public override bool IsEqual(AssemblyReference reference)
        {
            if (Assembly != null)
            {
                return Assembly.IsEqual(reference);
            }
            return false;
        }

        public override IElement FindElementByFullName(string fullName, bool cache, bool caseSensitive)
        {
            if (Assembly != null)
            {
                return Assembly.FindElementByFullName(fullName, cache, caseSensitive);
            }
            return null;
        }

        public override IElement FindElementByFullName(string fullName, bool cache, bool caseSensitive, bool complete)
        {
            if (Assembly != null)
            {
                return Assembly.FindElementByFullName(fullName, cache, caseSensitive, complete);
            }
            return null;
        }

        public override void InvalidateAssembly()
        {
            if (Assembly != null)
            {
                Assembly.InvalidateAssembly();
            }
        }

        /// <summary>
        /// The clone wraps the same reference instance rather than a copy, so changes through
        /// either proxy reach one shared reference.
        /// </summary>
        public override BaseElement Clone(ElementCloneOptions options)
        {
            return new AssemblyReferenceProxy(Assembly);
        }

        /// <summary>
        /// The fallback values for a missing wrapped reference: zero for numbers and the reference
        /// type, empty strings for text, false for flags.
        /// </summary>
        public override VSLangProj.prjReferenceType Type { get { return Assembly == null ? 0 : Assembly.Type; } }
        public override bool StrongName { get { return Assembly == null ? false : Assembly.StrongName; } }
        public override string Version { get { return Assembly == null ? string.Empty : Assembly.Version; } }
        public override int RevisionNumber { get { return Assembly == null ? 0 : Assembly.RevisionNumber; } }
        public override string PublicKeyToken { get { return Assembly == null ? string.Empty : Assembly.PublicKeyToken; } }
        public override int MinorVersion { get { return Assembly == null ? 0 : Assembly.MinorVersion; } }
        public override int MajorVersion { get { return Assembly == null ? 0 : Assembly.MajorVersion; } }
        public override string Identity { get { return Assembly == null ? string.Empty : Assembly.Identity; } }
        public override string Description { get { return Assembly == null ? string.Empty : Assembly.Description; } }
        public override string Culture { get { return Assembly == null ? string.Empty : Assembly.Culture; } }
        public override bool CopyLocal { get { return Assembly == null ? false : Assembly.CopyLocal; } }
        public override int BuildNumber { get { return Assembly == null ? 0 : Assembly.BuildNumber; } }
        public override LanguageElementType ElementType { get { return LanguageElementType.AssemblyReference; } }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override bool HasFullName { get { return Assembly == null ? false : Assembly.HasFullName; } }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override string FullName
        {
            get { return Assembly == null ? string.Empty : Assembly.FullName; }
            set
            {
                if (Assembly != null)
                {
                    Assembly.FullName = value;
                }
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override bool IsBroken { get { return Assembly == null ? false : Assembly.IsBroken; } set { if (Assembly != null) { Assembly.IsBroken = value; } } }

        public override string SourceProjectFullName { get { return Assembly == null ? string.Empty : Assembly.SourceProjectFullName; } }
        public AssemblyReference Assembly { get { return _Assembly; } }
        public override bool IsProjectReference { get { return Assembly == null ? false : Assembly.IsProjectReference; } }

        /// <summary>
        /// Forwarded so that the proxy and the wrapped reference share one model instead of
        /// creating a second one.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override AssemblyModelBase AssemblyModel { get { return Assembly == null ? null : Assembly.AssemblyModel; } }
    }

    /// <summary>
    /// Holds references in insertion order. Contains, Find and IndexOf match by object identity,
    /// while ContainsEqual, FindEqual and the unique adds match by IsEqual.
    /// </summary>
    public class AssemblyReferenceCollection : CollectionBase
    {
        public AssemblyReferenceCollection()
        {
        }
        public int Add(AssemblyReference reference)
        {
            return List.Add(reference);
        }
        /// <summary>
        /// A reference equal by IsEqual to one already stored is skipped, even when it is a
        /// different object.
        /// </summary>
        public void AddUnique(AssemblyReference reference)
        {
            if (ContainsEqual(reference))
            {
                return;
            }

            Add(reference);
        }
        public void AddRangeUnique(AssemblyReferenceCollection assemblies)
        {
            if (assemblies == null)
            {
                return;
            }

            int count = assemblies.Count;
            for (int i = 0; i < count; i++)
            {
                AddUnique(assemblies[i]);
            }
        }

        /// <summary>
        /// Matches by identity only, so an equal but distinct reference gives -1.
        /// </summary>
        public int IndexOf(AssemblyReference reference)
        {
            for (int i = 0; i < List.Count; i++)
            {
                if (ReferenceEquals(this[i], reference))
                {
                    return i;
                }
            }

            return -1;
        }
        public void Insert(int index, AssemblyReference reference)
        {
            List.Insert(index, reference);
        }

        /// <summary>
        /// Removes the first reference that IsEqual matches against the project reference.
        /// </summary>
        public void Remove(VSLangProj.Reference reference)
        {
            Remove(FindEqual(reference));
        }

        public void Remove(AssemblyReference reference)
        {
            List.Remove(reference);
        }

        /// <summary>
        /// Matches by identity only; use FindEqual for a field-by-field match.
        /// </summary>
        public AssemblyReference Find(AssemblyReference reference)
        {
            foreach (AssemblyReference element in this)
            {
                if (ReferenceEquals(element, reference))
                {
                    return element;
                }
            }
            return null;
        }

        public AssemblyReference FindEqual(VSLangProj.Reference reference)
        {
            if (reference == null)
            {
                return null;
            }

            int count = Count;
            for (int i = 0; i < count; i++)
            {
                if (this[i].IsEqual(reference))
                {
                    return this[i];
                }
            }
            return null;
        }

        public AssemblyReference FindEqual(AssemblyReference reference)
        {
            if (reference == null)
            {
                return null;
            }

            int count = Count;
            for (int i = 0; i < count; i++)
            {
                if (this[i].IsEqual(reference))
                {
                    return this[i];
                }
            }
            return null;
        }

        /// <summary>
        /// True when any stored reference is equal by IsEqual, not only the same instance.
        /// </summary>
        public bool ContainsEqual(AssemblyReference reference)
        {
            return FindEqual(reference) != null;
        }

        public bool Contains(AssemblyReference reference)
        {
            return Find(reference) != null;
        }

        /// <summary>
        /// Copies the references into a new typed array in their current order.
        /// </summary>
        public AssemblyReference[] ToArray()
        {
            return (AssemblyReference[])InnerList.ToArray(typeof(AssemblyReference));
        }

        public AssemblyReference this[int index]
        {
            get { return (AssemblyReference)List[index]; }
            set { List[index] = value; }
        }
    }
}
