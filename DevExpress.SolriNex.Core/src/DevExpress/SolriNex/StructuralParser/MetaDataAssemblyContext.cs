/*
 * Builds lite code-model elements for the module of one metadata scope. LoadTypes indexes every
 * type of the module into three name-keyed tables. One holds types, with nested types gathered
 * under their parent. One holds namespaces with the types they contain, and one holds each
 * namespace with its direct child namespaces. Load rebuilds those tables, asks the collector for
 * one element per namespace, and then converts each indexed type through LiteMetaDataConverter and
 * fills in its members. The private lookups answer name queries from the same tables, yielding
 * either a type with its nested types or a namespace with its top-level types and child
 * namespaces.
 */
using System;
using System.Collections;
using DevExpress.ZenmeRix.MetaData;

namespace DevExpress.SolriNex.StructuralParser
{
    internal class MetaDataAssemblyContext
    {
        /// <summary>
        /// Maps a namespace name to a Hashtable from simple type name to ITypeInfo. Nested types
        /// are stored here too and are filtered out on lookup.
        /// </summary>
        HybridObjectStorage _Namespaces;
        /// <summary>
        /// Maps a full type name to its TypeInfoWrapper. A nested type is keyed by the
        /// MetaDataUtils full name and is also attached to its parent's wrapper.
        /// </summary>
        HybridObjectStorage _Types;
        /// <summary>
        /// Maps a parent namespace name to a Hashtable used as a set of the full names of its
        /// direct child namespaces.
        /// </summary>
        HybridObjectStorage _ChildNamespaces;

        IMetaDataScope _Scope;
        /// <summary>
        /// Load creates the converter, and it is null until then, so BuildType and BuildChildren
        /// depend on Load having run.
        /// </summary>
        LiteMetaDataConverter _Converter;

        public MetaDataAssemblyContext(IMetaDataScope scope)
        {
            this._Scope = scope;
            this._Namespaces = new HybridObjectStorage();
            this._Types = new HybridObjectStorage();
            this._ChildNamespaces = new HybridObjectStorage();
        }

        private void CollectChildNamespace(string name)
        {
            if (name == null || name.Length == 0)
                return;

            // Example: "A.B.C" is added under "A.B", the recursion adds "A.B" under "A", and then
            // "A" has no dot, so the walk stops.
            int index = name.LastIndexOf('.');
            if (index < 0)
                return;

            string parentName = name.Substring(0, index);
            Hashtable namespaces = this._ChildNamespaces[parentName] as Hashtable;

            if (namespaces != null)
            {
                if (!namespaces.ContainsKey(name))
                    namespaces.Add(name, name);
            }
            else
            {
                namespaces = new Hashtable();
                namespaces.Add(name, name);
                this._ChildNamespaces.Add(parentName, namespaces);
            }

            // Each call goes up one level and stops at a name with no dot, so a top-level
            // namespace is never recorded as anyone's child.
            CollectChildNamespace(parentName);            
        }

        private bool GetNamespace(string fullName, bool caseSensitive, out ITypeInfo[] types, out string[] childNamespaces)
        {
            // The outputs start as empty arrays and are never null.
            types = new ITypeInfo[0];
            childNamespaces = new string[0];
            object namespaceElement = this.Namespaces.Get(fullName, caseSensitive);

            if (namespaceElement != null)
            {
               Hashtable namespaces = (Hashtable)namespaceElement;
               ICollection namespaceValues = namespaces.Values;
               ArrayList list = new ArrayList();

               foreach (object item in namespaceValues)
               {
                   ITypeInfo type = item as ITypeInfo;

                   // Nested types share the namespace table, so they are skipped here to leave
                   // only top-level types.
                   if (type != null && !type.IsNested)
                        list.Add(type);
               }

               types = new ITypeInfo[list.Count];
               list.CopyTo(types, 0);
            }

            object children = this._ChildNamespaces.Get(fullName, caseSensitive);

            if (children != null)
            {
                ICollection childNamespacesCollection = ((Hashtable)children).Values;
                childNamespaces = new string[childNamespacesCollection.Count];
                childNamespacesCollection.CopyTo(childNamespaces, 0);
            }

            // A namespace counts as found when it has a non-nested type or a child namespace; one
            // that holds only nested types gives false.
            return types.Length > 0 || childNamespaces.Length > 0;
        }

        private bool GetTypeInfo(string fullName, bool caseSensitive, out ITypeInfo type, out ITypeInfo[] nestedTypes)
        {
            type = null;
            nestedTypes = null;
            object typeObject = this.Types.Get(fullName, !caseSensitive);

            if (typeObject != null)
            {
                // NestedTypes stays null when the type has no nested types.
                type = ((TypeInfoWrapper)typeObject).Type;
                nestedTypes = ((TypeInfoWrapper)typeObject).NestedTypes;        
            }

            return type != null;            
        }

        private bool GetMetaDataItem(string fullName, LanguageElementType elementType, bool caseSensitive, out MetaDataItem item)
        {
            item = null;

            // The element type decides which table is searched; a non-namespace kind is looked up
            // only as a type.
            if (elementType == LanguageElementType.Namespace)
            {
                ITypeInfo[] types;
                string[] namespaces;
                if (GetNamespace(fullName, caseSensitive, out types, out namespaces))
                {
                    item = new MetaDataItem(types, namespaces);
                    return true;
                }
            }
            else
            {
                ITypeInfo type;
                ITypeInfo[] nestedTypes;
                if (GetTypeInfo(fullName, caseSensitive, out type, out nestedTypes))
                {
                    item = new MetaDataItem(type, nestedTypes);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The name is tried as a type first, so a type and a namespace with the same full name
        /// resolve to the type.
        /// </summary>
        private bool GetMetaDataItem(string fullName, bool caseSensitive, out MetaDataItem item)
        {
            item = null;

            ITypeInfo type;
            ITypeInfo[] nestedTypes;
            if (GetTypeInfo(fullName, caseSensitive, out type, out nestedTypes))
            {
                item = new MetaDataItem(type, nestedTypes);
                return true;
            }

            ITypeInfo[] types;
            string[] namespaces;
            if (GetNamespace(fullName, caseSensitive, out types, out namespaces))
            {
                item = new MetaDataItem(types, namespaces);
                return true;
            }

            return false;
        }

        private INamespaceElement BuildNamespace(IElementCollection collector, string fullName, bool caseSensitive)
        {
            ITypeInfo[] types;
            string[] namespaces;
            // Existence is checked against the indexed tables, while the element itself comes from
            // the collector through RequestMetaDataNamespace.
            if (GetNamespace(fullName, caseSensitive, out types, out namespaces))
            {
                return LiteModelUtils.RequestMetaDataNamespace(collector, fullName);
            }
            else
                return null;
        }

        private IElement BuildType(IElementCollection collector, string fullName, bool caseSensitive)
        {
            ITypeInfo type;
            ITypeInfo[] nestedTypes;

            if (!GetTypeInfo(fullName, caseSensitive, out type, out nestedTypes))
                return null;

            if (type == null)
                return null;

            // A type with nested types may already be in the collector under its full name. If so,
            // that element is returned rather than converting the type a second time.
            if (nestedTypes != null && nestedTypes.Length > 0)
            {
                ITypeElement elem = LiteModelUtils.FindElementByFullName(collector, fullName, caseSensitive) as ITypeElement;

                if (elem != null)
                    return elem;
            }

            return this.Converter.BuildType(collector, type);

        }

        private IElement BuildNewElement(IElementCollection collector, string fullName, bool caseSensitive)
        {
            if (fullName == null || fullName.Length == 0)
                return null;

            // Any exception while building makes this return null, the same result as an unknown
            // name.
            try
            {
                IElement type = BuildType(collector, fullName, caseSensitive);
                if (type != null)
                    return type;

                INamespaceElement ns = BuildNamespace(collector, fullName, caseSensitive);
                if (ns != null)
                    return ns;
            }
            catch { }

            return null;
        }

        private void LoadTypes()
        {
            // The tables are rebuilt on every call, so a second load keeps no entries from an
            // earlier pass.
            this._Namespaces = new HybridObjectStorage();
            this._Types = new HybridObjectStorage();
            this._ChildNamespaces = new HybridObjectStorage();

            if (this.Scope == null)
                return;
            
            IModuleInfo module = this.Scope.Module;
            ITypeInfo[] types = module.Types;
            string fullName;

            foreach (ITypeInfo type in types)
            {
                if (type == null)
                    continue;

                fullName = type.FullName;

                if (type.IsNested)
                {
                    // A nested type's FullName is replaced with the MetaDataUtils form, so it is
                    // keyed separately from top-level types.
                    fullName = MetaDataUtils.GetFullTypeName(type);
                    ITypeInfo parentType = type.ParentType;

                    string parentTypeFullName = parentType.FullName;
                    if (parentType.IsNested)
                        parentTypeFullName = MetaDataUtils.GetFullTypeName(parentType);
                    
                    if (parentTypeFullName == null)
                        parentTypeFullName = string.Empty;

                    // The parent's wrapper is created here if the parent has not been seen yet.
                    // When the parent itself comes up later, the existing-entry check below keeps
                    // this wrapper, so nested types gathered early are not lost.
                    object typeInfo = this._Types[parentTypeFullName];
                    TypeInfoWrapper wrapper = null;

                    if (typeInfo == null)
                    {
                        wrapper = new TypeInfoWrapper(parentType);
                        this._Types.Add(parentTypeFullName, wrapper);
                    }
                    else
                        wrapper = (TypeInfoWrapper)typeInfo;

                    wrapper.AddNestedType(type);
                }

                if (fullName == null)
                    fullName = string.Empty;

                // The first type seen under a full name wins; a later type with the same key does
                // not replace it.
                object obj = this._Types[fullName];

                if (obj == null)
                    this._Types.Add(fullName, new TypeInfoWrapper(type));

                string ns = type.Namespace;
                if (ns == null)
                    ns = string.Empty;

                Hashtable namespaces = null;

                obj = this._Namespaces[ns];

                if (obj != null)
                {
                    namespaces = (Hashtable)obj;
                    // Types are keyed by simple name, so only the first type with a given Name in
                    // a namespace is kept.
                    obj = namespaces[type.Name];

                    if (obj == null)
                        namespaces.Add(type.Name, type);
                }
                else
                {
                    namespaces = new Hashtable();
                    namespaces.Add(type.Name, type);
                    this._Namespaces.Add(ns, namespaces);
                }
                
                // Each type registers its namespace chain, so parent namespaces learn of their
                // children even when they hold no types themselves.
                CollectChildNamespace(ns);
            }
        }

        private void SetTypes(IElementCollection rootElements, string[] names, bool caseSensitive)
        {
            if (names == null)
                return;

            for (int i = 0, count = names.Length; i < count; i++)
            {
                string name = names[i];
                
                if (string.IsNullOrEmpty(name))
                    continue;

                // BuildChildren gets whatever BuildType returned, including null, and stops early
                // unless it is a LiteElement.
                IElement element = BuildType(rootElements, name, caseSensitive);
                BuildChildren(name, element);
            }
        }
        
        private void SetNamespaces(IElementCollection rootElements, string[] names, bool caseSensitive)
        {
            if (names == null)
                return;

            for (int i = 0, count = names.Length; i < count; i++)
            {
                string name = names[i];

                if (string.IsNullOrEmpty(name))
                    continue;

                BuildNamespace(rootElements, name, caseSensitive);
            }
        }

        private void BuildChildren(string fullName, IElement element)
        {
            LiteElement liteElement = element as LiteElement;

            if (liteElement == null)
                return;

            MetaDataItem item;
            // The lookup is always case-sensitive, whatever case sensitivity was used to build the
            // element.
            if (!GetMetaDataItem(fullName, liteElement.ElementType, true, out item))
                return;

            // Only type elements get members filled in; namespace items are left as they are.
            if (!item.IsNamespace)
            {
                LiteMetaDataTypeElement typeElement = liteElement as LiteMetaDataTypeElement;

                if (typeElement == null)
                    return;

                this.Converter.BuildTypeChildren(typeElement, item.Members, null);
            }
        }

        public void Load(IElementCollection rootElements)
        {
            // Each load gets a new converter with its own string storage.
            this._Converter = new LiteMetaDataConverter(new GlobalStringStorage());
            this.LoadTypes();            

            bool caseSensitive = true;

            // All namespaces are requested from the collector before any type is converted.
            string[] names = this._Namespaces.GetAllNames(caseSensitive);
            SetNamespaces(rootElements, names, caseSensitive);

            names = this._Types.GetAllNames(caseSensitive);
            SetTypes(rootElements, names, caseSensitive);            
        }

        private IMetaDataScope Scope
        {
            get { return this._Scope; }
        }

        private LiteMetaDataConverter Converter
        {
            get { return this._Converter; }
        }

        public HybridObjectStorage Namespaces
        {
            get { return this._Namespaces; }
        }

        public HybridObjectStorage Types
        {
            get { return this._Types; }
        }

        public HybridObjectStorage ChildNamespaces
        {
            get { return this._ChildNamespaces; }
        }
    }

    internal class TypeInfoWrapper
    {
        ArrayList _NestedTypes;

        public readonly ITypeInfo Type;

        public TypeInfoWrapper(ITypeInfo type)
        {
            this.Type = type;
        }

        public void AddNestedType(ITypeInfo type)
        {
            if (this._NestedTypes == null)
                this._NestedTypes = new ArrayList();

            this._NestedTypes.Add(type);
        }

        /// <summary>
        /// Gives null when no nested type was added, and otherwise a new array on each call, so
        /// changing the array does not affect the wrapper.
        /// </summary>
        public ITypeInfo[] NestedTypes
        {
            get 
            {
                if (this._NestedTypes == null)
                    return null;

                return (ITypeInfo[])this._NestedTypes.ToArray(typeof(ITypeInfo));
            }
        }
    }
}
