/*
 * Abstract base for type-like metadata elements such as classes and delegates. It holds a primary
 * ancestor, secondary ancestors, members, type parameters, a weak link to a generic template and a
 * type-parameter flag. Ancestry queries (Is, DescendsFrom, GetBaseType) do not read the stored
 * ancestors; they ask an ISourceTreeResolver for base types and walk them recursively. Lists are
 * created lazily by private properties for additions, while the public getters return shared empty
 * collections. Serialization writes the primary ancestor, secondary ancestors, members, type
 * parameters and then the flag, and ReadData reads them in that same order.
 */
namespace DevExpress.SolriNex.StructuralParser
{
    using System;
    using System.Collections;
    using System.IO;
    using DevExpress.SolriNex.StructuralParser;
    using System.Collections.Generic;

    [Serializable]
    internal abstract class LiteMetaDataTypeElement : LiteMetaDataMemberElement, ITypeElement
    {

        /// <summary>
        /// Single parent reference, re-parented to this element whenever it is set through
        /// SetPrimaryAncestor.
        /// </summary>
        private LiteMetaDataTypeReferenceExpression _PrimaryAncestor;
        private LiteTypeReferenceExpressionCollection _SecondaryAncestorsList;
        private LiteMemberElementCollection _MembersList;
        private LiteTypeParameterCollection _TypeParametersList;
        /// <summary>
        /// Held weakly, so this reference does not keep the template alive; once the target is
        /// collected, IsActivatedGeneric turns false and GenericTemplate returns null.
        /// </summary>
        private WeakReference _GenericTemplate;
        /// <summary>
        /// Written and read as the last value of this class's serialized data.
        /// </summary>
        private bool _IsTypeParameter;
        
        public LiteMetaDataTypeElement() { }

        public LiteMetaDataTypeElement(string name)
            : base(name) { }

        private static bool DescendsFrom(ITypeElement type, string fullTypeName, Hashtable types)
        {
            return LiteMetaDataTypeElement.DescendsFrom(ParserServices.SourceTreeResolver, type, fullTypeName, types);
        }

        /// <summary>
        /// Depth-first walk over resolved base types. The table records each base already seen, so
        /// a type reached twice through diamond or cyclic hierarchies is checked only once, and a
        /// repeat is skipped before its name is compared. The starting type itself is never
        /// compared, so a type does not descend from itself. Example: C : B, B : A, searching "A":
        /// B is added and does not match, recursion resolves B's bases, A is added and matches,
        /// giving true. A null base array from the resolver gives false.
        /// </summary>
        private static bool DescendsFrom(ISourceTreeResolver resolver, ITypeElement type, string fullTypeName, Hashtable types)
        {
            ITypeElement[] baseTypes = type.GetBaseTypes(resolver);
            if (baseTypes == null)
                return false;

            foreach (ITypeElement baseType in baseTypes)
            {
                if (!types.ContainsKey(baseType))
                {
                    types.Add(baseType, baseType);

                    if (baseType.FullName == fullTypeName)
                        return true;

                    if (LiteMetaDataTypeElement.DescendsFrom(resolver, baseType, fullTypeName, types))
                        return true;
                }
            }
            return false;
        }

        public static bool DescendsFrom(ITypeElement type, string fullTypeName)
        {
            // Each public query gets a fresh visited table, so earlier calls cannot hide types
            // from later ones.
            Hashtable types = new Hashtable();
            return LiteMetaDataTypeElement.DescendsFrom(ParserServices.SourceTreeResolver, type, fullTypeName, types);
        }

        public static bool DescendsFrom(ISourceTreeResolver resolver, ITypeElement type, string fullTypeName)
        {
            Hashtable types = new Hashtable();
            return LiteMetaDataTypeElement.DescendsFrom(resolver, type, fullTypeName, types);
        }

        protected override void Accept(IElementVisitor visitor)
        {
            // Visiting order is base, type parameters, primary ancestor, secondary ancestors,
            // members; GetAllChildren yields children in the same order.
            base.Accept(visitor);

            if (_TypeParametersList != null)
                LiteModelUtils.VisitNodeList(_TypeParametersList, visitor);

            if (_PrimaryAncestor != null)
                visitor.Visit(_PrimaryAncestor);

            if (_SecondaryAncestorsList != null)
                LiteModelUtils.VisitNodeList(_SecondaryAncestorsList, visitor);

            if (_MembersList != null)
                LiteModelUtils.VisitNodeList(_MembersList, visitor);
        }      

        /// <summary>
        /// Lets the iterator reach the base enumeration without using base inside the iterator
        /// body.
        /// </summary>
        IEnumerable<IElement> GetBaseAllChildren()
        {
            return base.GetAllChildren();
        }

        protected override IEnumerable<IElement> GetAllChildren()
        {
            foreach (IElement el in GetBaseAllChildren())
            {
                yield return el;
            }

            if (_TypeParametersList != null)
                foreach (IElement el in _TypeParametersList)
                    yield return el;

            if (_PrimaryAncestor != null)
                yield return _PrimaryAncestor;

            if (_SecondaryAncestorsList != null)
                foreach (IElement el in _SecondaryAncestorsList)
                    yield return el;

            if (_MembersList != null)
                foreach (IElement el in _MembersList)
                    yield return el;
        }
        
        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
        {
            if (source == null)
                return;

            base.CloneDataFrom(source, options);

            // Base data is copied for any source, but type-level fields are copied only from
            // another LiteMetaDataTypeElement.
            if (!(source is LiteMetaDataTypeElement)) return;

            LiteMetaDataTypeElement lmte = (LiteMetaDataTypeElement)source;

            // With this option the source becomes the clone's generic template, which makes the
            // clone report IsActivatedGeneric while the source is alive.
            if (options.KeepAsseccSpecifierTemplate)
                GenericTemplate = lmte;

            // The ancestor is cloned and then set through SetPrimaryAncestor, so the copy is
            // parented to this element.
            if (lmte._PrimaryAncestor != null)
                this.SetPrimaryAncestor(lmte._PrimaryAncestor.Clone(options) as LiteMetaDataTypeReferenceExpression);

            if (lmte._SecondaryAncestorsList != null)
            {
                _SecondaryAncestorsList = lmte._SecondaryAncestorsList.DeepClone(options) as LiteTypeReferenceExpressionCollection;
                SetParent(_SecondaryAncestorsList);
            }

            if (lmte._MembersList != null)
            {
                _MembersList = lmte._MembersList.DeepClone(options) as LiteMemberElementCollection;
                SetParent(_MembersList);
            }

            if (lmte._TypeParametersList != null)
            {
                _TypeParametersList = lmte._TypeParametersList.DeepClone(options) as LiteTypeParameterCollection;
                SetParent(_TypeParametersList);
            }
        }

        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
        {
            // Identity comparison. A replacement of the wrong type becomes null through the as
            // cast, and an element held in none of these places is left alone.
            if (_PrimaryAncestor == oldElement)
            {
                this.SetPrimaryAncestor(newElement as LiteMetaDataTypeReferenceExpression);
            }

            else if (LiteElementHelper.Contains(_SecondaryAncestorsList, oldElement))
            {
                LiteElementHelper.Replace(_SecondaryAncestorsList, oldElement, newElement);
            }

            else if (LiteElementHelper.Contains(_MembersList, oldElement))
            {
                LiteElementHelper.Replace(_MembersList, oldElement, newElement);
            }

            else if (LiteElementHelper.Contains(_TypeParametersList, oldElement))
            {
                LiteElementHelper.Replace(_TypeParametersList, oldElement, newElement);
            }
        }
        
        public void SetPrimaryAncestor(LiteMetaDataTypeReferenceExpression ancestor)
        {
            // Null is accepted and clears the ancestor; only a non-null value gets its parent set.
            _PrimaryAncestor = ancestor;
            if (_PrimaryAncestor != null)
                _PrimaryAncestor.SetParent(this);
        }

        public void AddSecondaryAncestor(LiteMetaDataTypeReferenceExpression ancestor)
        {
            // Null is ignored before the lazy list is touched, so ignored input never creates the
            // collection.
            if (ancestor == null)
                return;

            LiteElementHelper.AddElement(this, SecondaryAncestorsList, ancestor);
        }

        public void RemoveSecondaryAncestor(LiteMetaDataTypeReferenceExpression ancestor)
        {
            // Uses the field, not the lazy property, so removal never creates the collection.
            LiteElementHelper.RemoveElement(_SecondaryAncestorsList, ancestor);
        }

        public void AddTypeParameter(LiteMetaDataTypeParameterElement typeParameter)
        {
            if (typeParameter == null)
                return;

            LiteElementHelper.AddElement(this, TypeParametersList, typeParameter);
        }

        public void AddTypeParameters(LiteTypeParameterCollection typeParameters)
        {
            if (typeParameters == null)
                return;

            LiteElementHelper.AddElements(this, TypeParametersList, typeParameters);
        }

        public void SetTypeParameters(LiteTypeParameterCollection typeParameters)
        {
            // Clearing goes through the lazy property, so the collection exists afterwards; a null
            // argument leaves the type with no type parameters.
            TypeParametersList.Clear();
            AddTypeParameters(typeParameters);
        }

        public void RemoveTypeParameter(LiteMetaDataTypeParameterElement typeParameter)
        {
            LiteElementHelper.RemoveElement(_TypeParametersList, typeParameter);
        }

        public void AddMember(LiteMetaDataMemberElement member)
        {
            if (member == null)
                return;

            LiteElementHelper.AddElement(this, MembersList, member);
        }

        public void RemoveMember(LiteMetaDataMemberElement member)
        {
            LiteElementHelper.RemoveElement(_MembersList, member);
        }

        public override void AddChild(LiteElement element)
        {
            // Only elements that pass ElementFilters.IsMember are added; any other child is
            // dropped without error.
            if (element == null || !ElementFilters.IsMember(element))
                return;

            this.AddMember(element as LiteMetaDataMemberElement);
        }
        #region ITypeElement Members
        /// <summary>
        /// Each of the three private list properties creates its collection on first use, giving
        /// the add and set methods a non-null target.
        /// </summary>
        private LiteTypeReferenceExpressionCollection SecondaryAncestorsList
        {
            get
            {
                if (_SecondaryAncestorsList == null)
                    _SecondaryAncestorsList = new LiteTypeReferenceExpressionCollection();
                return _SecondaryAncestorsList;
            }
        }

        private LiteMemberElementCollection MembersList
        {
            get
            {
                if (_MembersList == null)
                    _MembersList = new LiteMemberElementCollection();
                return _MembersList;
            }
        }

        private LiteTypeParameterCollection TypeParametersList
        {
            get
            {
                if (_TypeParametersList == null)
                    _TypeParametersList = new LiteTypeParameterCollection();
                return _TypeParametersList;
            }
        }

        public ITypeElement GetBaseType()
        {
            return GetBaseType(ParserServices.SourceTreeResolver);
        }

        public ITypeElement GetBaseType(ISourceTreeResolver resolver)
        {
            // The first entry of the resolver's array is treated as the base type; an empty or
            // null result gives null.
            ITypeElement[] baseTypes = GetBaseTypes(resolver);
            if (baseTypes != null && baseTypes.Length > 0)
                return baseTypes[0];
            return null;
        }

        public ITypeElement[] GetBaseTypes()
        {
            return GetBaseTypes(ParserServices.SourceTreeResolver);
        }

        public ITypeElement[] GetBaseTypes(ISourceTreeResolver resolver)
        {
            // An explicit null resolver throws here, while DescendsFrom falls back to the default
            // resolver instead.
            if (resolver == null)
                throw new ArgumentNullException("resolver");

            // Base types come from the resolver, not from the stored ancestor fields.
            return resolver.ResolveBaseTypes(this);
        }

        public ITypeElement[] GetDescendants()
        {
            return LiteModelUtils.GetDescendants(this);
        }

        public ITypeElement[] GetDescendants(IElement scope)
        {
            return LiteModelUtils.GetDescendants(this, scope);
        }

        public ITypeElement[] GetDescendants(ISourceTreeResolver resolver)
        {
            return LiteModelUtils.GetDescendants(resolver, this);
        }

        public ITypeElement[] GetDescendants(ISourceTreeResolver resolver, IElement scope)
        {
            return LiteModelUtils.GetDescendants(resolver, this, scope);
        }

        public bool Is(string fullTypeName)
        {
            // String equality on full names. For C : B, Is("C") is true by name, Is("B") is true
            // through DescendsFrom, and an unrelated name is false.
            return this.FullName == fullTypeName || this.DescendsFrom(fullTypeName);
        }

        public bool Is(ITypeElement type)
        {
            if (type == null)
                return false;

            return this.Is(type.FullName);
        }

        /// <summary>
        /// Matching uses Type.FullName, so it works only when the element's FullName uses the same
        /// format as reflection names.
        /// </summary>
        public bool Is(Type type)
        {
            if (type == null)
                return false;

            return this.Is(type.FullName);
        }

        public bool Is(ISourceTreeResolver resolver, string fullTypeName)
        {
            return ((IElement)this).FullName == fullTypeName || this.DescendsFrom(resolver, fullTypeName);
        }

        public bool Is(ISourceTreeResolver resolver, ITypeElement type)
        {
            if (type == null)
                return false;

            return this.Is(resolver, type.FullName);
        }

        public bool Is(ISourceTreeResolver resolver, Type type)
        {
            if (type == null)
                return false;

            return this.Is(resolver, type.FullName);
        }

        public bool DescendsFrom(string fullTypeName)
        {
            return LiteMetaDataTypeElement.DescendsFrom(this, fullTypeName);
        }

        public bool DescendsFrom(ITypeElement type)
        {
            if (type == null)
                return false;

            return this.DescendsFrom(type.FullName);
        }

        public bool DescendsFrom(Type type)
        {
            if (type == null)
                return false;

            return this.DescendsFrom(type.FullName);
        }

        public bool DescendsFrom(ISourceTreeResolver resolver, string fullTypeName)
        {
            // A null resolver falls back to ParserServices.SourceTreeResolver.
            return LiteMetaDataTypeElement.DescendsFrom(resolver ?? ParserServices.SourceTreeResolver, this, fullTypeName);
        }

        public bool DescendsFrom(ISourceTreeResolver resolver, ITypeElement type)
        {
            if (type == null)
                return false;

            return this.DescendsFrom(resolver, type.FullName);
        }

        public bool DescendsFrom(ISourceTreeResolver resolver, Type type)
        {
            if (type == null)
                return false;

            return this.DescendsFrom(resolver, type.FullName);
        }

        public IMemberElement FindMember(string name)
        {
            // By default ancestors are searched and only elements accepted by
            // ElementFilters.Member count.
            return this.FindMember(name, true);
        }

        public IMemberElement FindMember(string name, bool searchInAncestors)
        {
            return this.FindMember(name, ElementFilters.Member, searchInAncestors);
        }

        public IMemberElement FindMember(string name, IElementFilter filter, bool searchInAncestors)
        {
            // The search itself, including the walk into ancestors, happens in LiteModelUtils.
            return LiteModelUtils.FindMember(this, name, filter, searchInAncestors);
        }

        public IMemberElementCollection FindMembers(string name)
        {
            return this.FindMembers(name, true);
        }

        public IMemberElementCollection FindMembers(string name, bool searchInAncestors)
        {
            return this.FindMembers(name, ElementFilters.Member, searchInAncestors);
        }

        public IMemberElementCollection FindMembers(string name, IElementFilter filter, bool searchInAncestors)
        {
            return LiteModelUtils.FindMembers(this, name, filter, searchInAncestors);
        }

        public ITypeReferenceExpression PrimaryAncestor
        {
            get
            {
                return _PrimaryAncestor;
            }
            set
            {
                // The as cast stores any reference that is not a
                // LiteMetaDataTypeReferenceExpression as null.
                this.SetPrimaryAncestor(value as LiteMetaDataTypeReferenceExpression);
            }
        }

        public ITypeReferenceExpressionCollection SecondaryAncestors
        {
            get
            {
                // Returns a shared empty collection instead of allocating one, as Members and
                // TypeParameters also do.
                if (_SecondaryAncestorsList == null)
                    return EmptyLiteElements.EmptyITypeReferenceExpressionCollection;
                return _SecondaryAncestorsList;
            }
        }

        public IMemberElementCollection Members
        {
            get
            {
                if (_MembersList == null)
                    return EmptyLiteElements.EmptyIMemberElementCollection;
                return _MembersList;
            }
        }

        #endregion

        #region IGenericElement Members

        public bool IsGeneric
        {
            get
            {
                // True only when at least one type parameter exists; reading goes through the lazy
                // property, so an empty collection is created if none existed.
                return TypeParametersList != null && TypeParametersList.Count > 0;
            }
        }

        public ITypeParameterCollection TypeParameters
        {
            get
            {
                if (_TypeParametersList == null)
                    return EmptyLiteElements.EmptyITypeParameterCollection;
                return _TypeParametersList;
            }
            set
            {
                this.SetTypeParameters(value as LiteTypeParameterCollection);
            }
        }


        public virtual bool IsActivatedGeneric
        {
            get
            {
                // A template must be set and still alive.
                return _GenericTemplate != null && _GenericTemplate.IsAlive;
            }
        }
        /// <summary>
        /// Indicates that this type is a type parameter.
        /// </summary>
        public bool IsTypeParameter { get { return _IsTypeParameter; } set { _IsTypeParameter = value; } }
        /// <summary>
        /// Points to an element that contains the same (not activated) generic part.
        /// </summary>		
        public virtual IGenericElement GenericTemplate
        {
            get
            {
                // Returns null both when no template was set and when the weak target has been
                // collected.
                return IsActivatedGeneric? _GenericTemplate.Target as IGenericElement : null;
            }
            set
            {                
                // Null clears the link. A non-null value is stored only when no reference is held,
                // so the first template wins, even if its target has since been collected.
                if (value == null)
                {
                    _GenericTemplate = null;
                    return;
                }
                if (_GenericTemplate == null)
                    _GenericTemplate = new WeakReference(value);
            }
        }
        #endregion

        #region Io support

        public override void WriteData(BinaryWriter writer)
        {
            base.WriteData(writer);

            // The order here must match ReadData: primary ancestor, secondary ancestors, members,
            // type parameters, flag.
            LiteMetaDataElement.Write(writer, _PrimaryAncestor);
            Write(writer, _SecondaryAncestorsList);
            Write(writer, _MembersList);
            Write(writer, _TypeParametersList);
            writer.Write(_IsTypeParameter);
        }

        public override void ReadData(BinaryReader reader)
        {
            base.ReadData(reader);

            // Assigned through the property so SetPrimaryAncestor parents the element that was
            // read.
            this.PrimaryAncestor = (LiteMetaDataTypeReferenceExpression)LiteMetaDataElement.Read(reader);
            // All three collections are recreated, so after reading they are non-null even when
            // empty.
            _SecondaryAncestorsList = new LiteTypeReferenceExpressionCollection();
            this.ReadElements(_SecondaryAncestorsList, reader);
            _MembersList = new LiteMemberElementCollection();
            this.ReadElements(_MembersList, reader);
            _TypeParametersList = new LiteTypeParameterCollection();
            this.ReadElements(_TypeParametersList, reader);
            _IsTypeParameter = reader.ReadBoolean();
        }
        #endregion
    }
}
