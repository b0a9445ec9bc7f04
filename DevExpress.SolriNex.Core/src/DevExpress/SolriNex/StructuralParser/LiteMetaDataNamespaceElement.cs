/*
 * Models a namespace loaded from metadata. It keeps its children in one ordered list and also
 * keeps three typed lists: one for nested namespaces, one for types and one for other members.
 * AddChild and the typed Add methods put each element into its typed list and into the children
 * list, and the Remove methods take it out of both. Only the children list is visited and
 * serialized, and ReadData rebuilds the typed lists by sending each element it reads back through
 * AddChild. Lists are created only when something is added; until then the public views return
 * shared empty collections.
 */
namespace DevExpress.SolriNex.StructuralParser
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.ComponentModel;

    [Serializable]
    class LiteMetaDataNamespaceElement : LiteMetaDataElement, INamespaceElement
    {
        private string _Name;
        /// <summary>
        /// Holds every child in the order added; visiting, serializing and CodeChildren use only
        /// this list, while the typed lists below hold the same elements sorted by kind.
        /// </summary>
        private IElementCollection _ChildrenList;
        private LiteTypeElementCollection _TypesList;
        private LiteNamespaceElementCollection _NamespacesList;
        private IElementCollection _GlobalsList;

        public LiteMetaDataNamespaceElement() { }
        public LiteMetaDataNamespaceElement(string name)
        {
            this._Name = name;
        }

        /// <summary>
        /// Walks only ChildrenList and not the typed lists, so each child is visited once even
        /// though it also sits in a typed list.
        /// </summary>
        protected override void Accept(IElementVisitor visitor)
        {
            if (_ChildrenList != null)
                LiteModelUtils.VisitNodeList(_ChildrenList, visitor);
        }

        /// <summary>
        /// Yields the children lazily; a namespace that never had a child yields an empty sequence
        /// rather than null.
        /// </summary>
        protected override IEnumerable<IElement> GetAllChildren()
        {
            if (_ChildrenList != null)
                foreach (IElement element in _ChildrenList)
                    yield return element;
        }

        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
        {
            if (source == null)
                return;
            base.CloneDataFrom(source, options);
            // A source that is not a namespace still gets its base data copied; only the name and
            // the children are skipped.
            if (!(source is LiteMetaDataNamespaceElement))
                return;
            LiteMetaDataNamespaceElement clone = (LiteMetaDataNamespaceElement)source;
            _Name = clone._Name;
            // ChildrenList is cloned once and the typed lists are filled from those copies, so the
            // clone's children and its typed lists hold the same objects in the source's order.
            if (clone._ChildrenList != null)
            {
                _ChildrenList = clone._ChildrenList.DeepClone(options);
                SetParent(_ChildrenList);
                for (int i = 0; i < _ChildrenList.Count; i++)
                {
                    // Index i pairs each copy with its original, so this relies on DeepClone
                    // keeping the count and order. The original's membership in the source's typed
                    // lists decides which typed list receives the copy.
                    LiteElement element = _ChildrenList[i] as LiteElement;
                    LiteElement sourceElement = clone._ChildrenList[i] as LiteElement;
                    // An entry that is not a LiteElement stays in ChildrenList but is placed in no
                    // typed list.
                    if (element == null || sourceElement == null)
                        continue;
                    if (LiteElementHelper.Contains(clone._TypesList, sourceElement))
                        LiteElementHelper.AddElement(this, TypesList, element);
                    else if (LiteElementHelper.Contains(clone._NamespacesList, sourceElement))
                        LiteElementHelper.AddElement(this, NamespacesList, element);
                    else if (LiteElementHelper.Contains(clone._GlobalsList, sourceElement))
                        LiteElementHelper.AddElement(this, GlobalsList, element);
                }
            }
        }

        /// <summary>
        /// Reads an Int32 count and then that many elements, passing each through AddChild so its
        /// kind rebuilds the typed lists. For example, a count of 2 followed by a type and a
        /// namespace gives one entry in TypesList, one in NamespacesList and both in ChildrenList,
        /// in the order they were read. Like WriteData, this reads no base data.
        /// </summary>
        public override void ReadData(BinaryReader reader)
        {
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                LiteElement element = LiteMetaDataElement.Read(reader);
                // An element that is none of namespace, type or member is read from the stream but
                // dropped by AddChild.
                AddChild(element);
            }
        }

        public override void WriteData(BinaryWriter writer)
        {
            // ReadData expects an Int32 count followed by that many elements, so whatever Write
            // emits for this list must follow that layout.
            Write(writer, _ChildrenList);
        }

        /// <summary>
        /// Replaces the element in ChildrenList first, then in at most one typed list, and stops
        /// after the first typed list that held oldElement.
        /// </summary>
        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
        {
            if (LiteElementHelper.Contains(_ChildrenList, oldElement))
                LiteElementHelper.Replace(_ChildrenList, oldElement, newElement);
            if (LiteElementHelper.Contains(_TypesList, oldElement))
            {
                LiteElementHelper.Replace(_TypesList, oldElement, newElement);
                return;
            }
            if (LiteElementHelper.Contains(_NamespacesList, oldElement))
            {
                LiteElementHelper.Replace(_NamespacesList, oldElement, newElement);
                return;
            }
            if (LiteElementHelper.Contains(_GlobalsList, oldElement))
                LiteElementHelper.Replace(_GlobalsList, oldElement, newElement);
        }

        /// <summary>
        /// Adds the element to TypesList and then to ChildrenList, and both getters create their
        /// list on first use; a type that is not a LiteElement is ignored.
        /// </summary>
        public void AddType(ITypeElement type)
        {
            if (type == null)
                return;
            LiteElement element = type as LiteElement;
            if (element == null)
                return;
            LiteElementHelper.AddElement(this, TypesList, element);
            LiteElementHelper.AddElement(this, ChildrenList, element);
        }

        public void RemoveType(ITypeElement type)
        {
            // Passes the backing fields instead of the properties, so removing from a namespace
            // that never had these lists does not create them.
            LiteElement element = type as LiteElement;
            if (element == null)
                return;
            LiteElementHelper.RemoveElement(_TypesList, element);
            LiteElementHelper.RemoveElement(_ChildrenList, element);
        }

        public void AddNamespace(INamespaceElement aNamespace)
        {
            // A null argument also becomes null through the as cast, so it is ignored like any
            // value that is not a LiteElement.
            LiteElement element = aNamespace as LiteElement;
            if (element == null)
                return;
            LiteElementHelper.AddElement(this, NamespacesList, element);
            LiteElementHelper.AddElement(this, ChildrenList, element);
        }

        public void RemoveNamespace(INamespaceElement aNamespace)
        {
            LiteElement element = aNamespace as LiteElement;
            if (element == null)
                return;
            LiteElementHelper.RemoveElement(_NamespacesList, element);
            LiteElementHelper.RemoveElement(_ChildrenList, element);
        }

        /// <summary>
        /// Globals are members that are neither types nor namespaces; each one goes into
        /// GlobalsList and also into ChildrenList.
        /// </summary>
        public void AddGlobal(LiteElement global)
        {
            if (global == null)
                return;
            LiteElementHelper.AddElement(this, GlobalsList, global);
            LiteElementHelper.AddElement(this, ChildrenList, global);
        }

        public void RemoveGlobal(LiteElement global)
        {
            LiteElementHelper.RemoveElement(_GlobalsList, global);
            LiteElementHelper.RemoveElement(_ChildrenList, global);
        }

        /// <summary>
        /// Tests for a namespace before a type and a type before a member, so an element that
        /// implements several of these interfaces goes only to the first list that matches.
        /// Anything else is dropped without notice.
        /// </summary>
        public override void AddChild(LiteElement element)
        {
            if (element is INamespaceElement)
                AddNamespace((INamespaceElement)element);
            else if (element is ITypeElement)
                AddType((ITypeElement)element);
            else if (element is IMemberElement)
                AddGlobal(element);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            LiteMetaDataNamespaceElement clone = new LiteMetaDataNamespaceElement();
            clone.CloneDataFrom(this, options);
            return clone;
        }

        /// <summary>
        /// The private getters create lists on demand and are used only when adding; read paths use
        /// the fields or the public views, so reading never creates a list.
        /// </summary>
        private IElementCollection ChildrenList
        {
            get
            {
                if (this._ChildrenList == null)
                    this._ChildrenList = new IElementCollection();
                return this._ChildrenList;
            }
        }

        private LiteTypeElementCollection TypesList
        {
            get
            {
                if (_TypesList == null)
                    _TypesList = new LiteTypeElementCollection();
                return _TypesList;
            }
        }
        private LiteNamespaceElementCollection NamespacesList
        {
            get
            {
                if (_NamespacesList == null)
                    _NamespacesList = new LiteNamespaceElementCollection();
                return _NamespacesList;
            }
        }
        private IElementCollection GlobalsList
        {
            get
            {
                if (_GlobalsList == null)
                    _GlobalsList = new IElementCollection();
                return _GlobalsList;
            }
        }

        /// <summary>
        /// Returns a shared empty collection until a child is added, so callers always receive a
        /// non-null value.
        /// </summary>
        public override IElementCollection CodeChildren
        {
            get
            {
                if (_ChildrenList == null)
                    return EmptyLiteElements.EmptyIElementCollection;
                return this._ChildrenList;
            }
        }

        public override string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        public override LanguageElementType ElementType
        {
            get { return LanguageElementType.Namespace; }
        }

        public override int ImageIndex
        {
            get { return 32; }
        }

        /// <summary>
        /// Namespaces, Types and Globals each return the shared empty collection while their list
        /// does not exist, and return the live list afterwards.
        /// </summary>
        public INamespaceElementCollection Namespaces
        {
            get
            {
                if (this._NamespacesList == null)
                    return EmptyLiteElements.EmptyINamespaceElementCollection;
                return this._NamespacesList;
            }
        }

        public ITypeElementCollection Types
        {
            get
            {
                if (this._TypesList == null)
                    return EmptyLiteElements.EmptyITypeElementCollection;
                return this._TypesList;
            }
        }

        /// <summary>
        /// Reads the list only when the sequence is enumerated, not when the property is read.
        /// </summary>
        public IEnumerable<IElement> AllNamespaces
        {
            get
            {
                if (_NamespacesList != null)
                    foreach (IElement element in _NamespacesList)
                        yield return element;
            }
        }

        public IEnumerable<IElement> AllTypes
        {
            get
            {
                if (_TypesList != null)
                    foreach (IElement element in _TypesList)
                        yield return element;
            }
        }

        public IElementCollection Globals
        {
            get
            {
                if (this._GlobalsList == null)
                    return EmptyLiteElements.EmptyIElementCollection;
                return this._GlobalsList;
            }
        }
    }
}
