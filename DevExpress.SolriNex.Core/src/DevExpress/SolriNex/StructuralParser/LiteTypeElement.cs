/*
 * Holds the shared structure of type declarations: an optional primary ancestor, secondary
 * ancestors, members, type parameters, and a weak link to the generic template a copy was cloned
 * from. Mutators such as SetPrimaryAncestor, AddMember and AddTypeParameter store elements in
 * lists created on first write, while the public read properties return shared empty collections
 * until then. Inheritance queries do not read the stored ancestors directly. Instead they ask an
 * ISourceTreeResolver for base types, defaulting to ParserServices.SourceTreeResolver, and they
 * match types by FullName.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Design;
using EnvDTE;
 

namespace DevExpress.SolriNex.StructuralParser
{
    [global::System.Serializable()]
    abstract class LiteTypeElement : LiteMemberElement, ITypeElement
    {
        /// <summary>
        /// Set only through SetPrimaryAncestor, which calls the new ancestor's SetParent with this
        /// type.
        /// </summary>
        private LiteTypeReferenceExpression _PrimaryAncestor;
        private LiteTypeReferenceExpressionCollection _SecondaryAncestorsList;
        private LiteMemberElementCollection _MembersList;
        private LiteTypeParameterCollection _TypeParametersList;
        /// <summary>
        /// Weak, so a copy holding it does not keep its template alive; see IsActivatedGeneric.
        /// </summary>
        private WeakReference _GenericTemplate;
        private bool _IsTypeParameter;

        protected LiteTypeElement()
        {
        }

        public LiteTypeElement(string name)
            : base(name)
        {
        }

        private static bool DescendsFrom(ITypeElement type, string fullTypeName, Hashtable types)
        {
            return DescendsFrom(ParserServices.SourceTreeResolver, type, fullTypeName, types);
        }

        /// <summary>
        /// Depth-first search over resolved base types. The table records every base already seen,
        /// and a base that was seen is skipped together with its own ancestry, so cycles and
        /// diamond-shaped hierarchies end. The starting type is not recorded, and a null result
        /// from GetBaseTypes counts as no bases. Example: C derives from B and B from A. Asking for
        /// A adds B, finds that B's name differs, recurses into B, adds A and returns true.
        /// </summary>
        private static bool DescendsFrom(ISourceTreeResolver resolver, ITypeElement type, string fullTypeName, Hashtable types)
        {
            ITypeElement[] bases = type.GetBaseTypes(resolver);
            if (bases == null)
                return false;

            foreach (ITypeElement b in bases)
            {

                if (!types.ContainsKey(b))
                {
                    types.Add(b, b);
                    if (b.FullName == fullTypeName)
                        return true;

                    if (DescendsFrom(resolver, b, fullTypeName, types))
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Each part is skipped while its field is null, so visiting never creates the lazy lists;
        /// the order is base, type parameters, primary ancestor, secondary ancestors, members.
        /// </summary>
        protected override void Accept(IElementVisitor visitor)
        {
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

        private IEnumerable<IElement> GetBaseAllChildren()
        {
            return base.GetAllChildren();
        }

        /// <summary>
        /// Yields lazily in the same order Accept visits, so callers see base children first and
        /// members last.
        /// </summary>
        protected override IEnumerable<IElement> GetAllChildren()
        {
            foreach (IElement item in GetBaseAllChildren())
                yield return item;

            if (_TypeParametersList != null)
                foreach (IElement item in _TypeParametersList)
                    yield return item;

            if (_PrimaryAncestor != null)
                yield return _PrimaryAncestor;

            if (_SecondaryAncestorsList != null)
                foreach (IElement item in _SecondaryAncestorsList)
                    yield return item;

            if (_MembersList != null)
                foreach (IElement item in _MembersList)
                    yield return item;
        }

        /// <summary>
        /// When KeepAsseccSpecifierTemplate is set, the source becomes this copy's generic
        /// template, but the setter stores it only if no template is held yet. Each list present on
        /// the source is copied with DeepClone, cast back to its concrete collection type and
        /// passed to SetParent. A list absent on the source leaves this element's list as it is.
        /// </summary>
        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
        {
            if (source == null)
                return;

            base.CloneDataFrom(source, options);

            LiteTypeElement that = source as LiteTypeElement;
            if (that == null)
                return;

            if (options.KeepAsseccSpecifierTemplate)
                this.GenericTemplate = that;

            if (that._PrimaryAncestor != null)
                SetPrimaryAncestor(that._PrimaryAncestor.Clone(options) as LiteTypeReferenceExpression);

            if (that._SecondaryAncestorsList != null)
            {
                _SecondaryAncestorsList = that._SecondaryAncestorsList.DeepClone(options) as LiteTypeReferenceExpressionCollection;
                SetParent(_SecondaryAncestorsList);
            }

            if (that._MembersList != null)
            {
                _MembersList = that._MembersList.DeepClone(options) as LiteMemberElementCollection;
                SetParent(_MembersList);
            }

            if (that._TypeParametersList != null)
            {
                _TypeParametersList = that._TypeParametersList.DeepClone(options) as LiteTypeParameterCollection;
                SetParent(_TypeParametersList);
            }
        }

        /// <summary>
        /// Parts are checked in a fixed order, and only the first one holding oldElement is
        /// changed. Replacing the primary ancestor with an element that is not a
        /// LiteTypeReferenceExpression clears it, because the cast yields null.
        /// </summary>
        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
        {
            if (_PrimaryAncestor == oldElement)
            {
                SetPrimaryAncestor(newElement as LiteTypeReferenceExpression);
                return;
            }

            if (LiteElementHelper.Contains(_SecondaryAncestorsList, oldElement))
            {
                LiteElementHelper.Replace(_SecondaryAncestorsList, oldElement, newElement);
                return;
            }

            if (LiteElementHelper.Contains(_MembersList, oldElement))
            {
                LiteElementHelper.Replace(_MembersList, oldElement, newElement);
                return;
            }

            if (LiteElementHelper.Contains(_TypeParametersList, oldElement))
                LiteElementHelper.Replace(_TypeParametersList, oldElement, newElement);
        }

        /// <summary>
        /// Null clears the primary ancestor; the previous ancestor's parent is not changed here.
        /// </summary>
        public void SetPrimaryAncestor(LiteTypeReferenceExpression ancestor)
        {
            _PrimaryAncestor = ancestor;
            if (_PrimaryAncestor != null)
                _PrimaryAncestor.SetParent(this);
        }

        /// <summary>
        /// Null is ignored; new ancestors are appended after any already present.
        /// </summary>
        public void AddSecondaryAncestor(LiteTypeReferenceExpression ancestor)
        {
            if (ancestor == null)
                return;

            LiteElementHelper.AddElement(this, SecondaryAncestorsList, ancestor);
        }

        public void RemoveSecondaryAncestor(LiteTypeReferenceExpression ancestor)
        {
            LiteElementHelper.RemoveElement(_SecondaryAncestorsList, ancestor);
        }

        public void AddTypeParameter(LiteTypeParameterElement typeParameter)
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

        /// <summary>
        /// Always clears first. Passing null, or a collection of another type (the TypeParameters
        /// setter casts with as), therefore leaves the type with no type parameters.
        /// </summary>
        public void SetTypeParameters(LiteTypeParameterCollection typeParameters)
        {
            TypeParametersList.Clear();
            AddTypeParameters(typeParameters);
        }

        public void RemoveTypeParameter(LiteTypeParameterElement typeParameter)
        {
            LiteElementHelper.RemoveElement(_TypeParametersList, typeParameter);
        }

        public void AddMember(LiteMemberElement member)
        {
            if (member == null)
                return;

            LiteElementHelper.AddElement(this, MembersList, member);
        }

        public void RemoveMember(LiteMemberElement member)
        {
            LiteElementHelper.RemoveElement(_MembersList, member);
        }

        /// <summary>
        /// Only elements that ElementFilters.IsMember accepts are stored, and they are stored as
        /// members; all others are dropped silently.
        /// </summary>
        public override void AddChild(LiteElement element)
        {
            if (element == null || !ElementFilters.IsMember(element))
                return;

            AddMember(element as LiteMemberElement);
        }

        #region ITypeElement Members

        public ITypeElement GetBaseType()
        {
            return GetBaseType(DevExpress.SolriNex.StructuralParser.ParserServices.SourceTreeResolver);
        }
        
        /// <summary>
        /// Returns the first resolved base type, or null when the resolver returns null or an empty
        /// array. Example: bases [B, IFoo] give B.
        /// </summary>
        public ITypeElement GetBaseType(ISourceTreeResolver resolver)
        {
            ITypeElement[] bases = GetBaseTypes(resolver);
            
            if (bases != null && bases.Length > 0)
                return bases[0];
            
            return null;
        }

        public ITypeElement[] GetBaseTypes()
        {
            return GetBaseTypes(DevExpress.SolriNex.StructuralParser.ParserServices.SourceTreeResolver);
        }
        
        /// <summary>
        /// Resolution is done entirely by the resolver. A null resolver throws
        /// ArgumentNullException, so the parameterless overloads throw too when
        /// ParserServices.SourceTreeResolver is null.
        /// </summary>
        public ITypeElement[] GetBaseTypes(ISourceTreeResolver resolver)
        {
            if(resolver == null)
                throw new ArgumentNullException("resolver");
            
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

        /// <summary>
        /// True when this type's FullName equals the argument or when any resolved ancestor's does.
        /// Checking this type itself is what separates Is from DescendsFrom, which looks only at
        /// ancestors.
        /// </summary>
        public bool Is(string fullTypeName)
        {
            return FullName == fullTypeName || this.DescendsFrom(fullTypeName);
        }
        
        /// <summary>
        /// Types are compared by FullName only. A null type gives false, and two elements with
        /// equal full names count as the same type.
        /// </summary>
        public bool Is(ITypeElement type)
        {
            if (type == null)
                return false;
            
            return Is(type.FullName);
        }
        
        public bool Is(Type type)
        {
            if (type == null)
                return false;
            
            return Is(type.FullName);
        }
        
        public bool Is(ISourceTreeResolver resolver, string fullTypeName)
        {
            return FullName == fullTypeName || this.DescendsFrom(resolver, fullTypeName);
        }
        
        public bool Is(ISourceTreeResolver resolver, ITypeElement type)
        {
            if (type == null)
                return false;
            
            return Is(resolver, type.FullName);
        }
        
        public bool Is(ISourceTreeResolver resolver, Type type)
        {
            if (type == null)
                return false;

            return Is(resolver, type.FullName);
        }
        
        /// <summary>
        /// Goes through the static overload, which starts a fresh search table and uses
        /// ParserServices.SourceTreeResolver.
        /// </summary>
        public bool DescendsFrom(string fullTypeName)
        {
            return DescendsFrom(this, fullTypeName);
        }
        
        public bool DescendsFrom(ITypeElement type)
        {
            if (type == null)
                return false;
            
            return DescendsFrom(type.FullName);
        }
        
        public bool DescendsFrom(Type type)
        {
            if (type == null)
                return false;
            
            return DescendsFrom(type.FullName);
        }
        
        public bool DescendsFrom(ISourceTreeResolver resolver, string fullTypeName)
        {
            return DescendsFrom(resolver, this, fullTypeName);
        }
        
        public bool DescendsFrom(ISourceTreeResolver resolver, ITypeElement type)
        {
            if (type == null)
                return false;
            
            return DescendsFrom(resolver, type.FullName);
        }
        
        public bool DescendsFrom(ISourceTreeResolver resolver, Type type)
        {
            if (type == null)
                return false;

            return DescendsFrom(resolver, type.FullName);
        }

        /// <summary>
        /// Searches ancestors by default and uses ElementFilters.Member as the filter.
        /// </summary>
        public IMemberElement FindMember(string name)
        {
            return FindMember(name, true);
        }
        
        public IMemberElement FindMember(string name, bool searchInAncestors)
        {
            return FindMember(name, ElementFilters.Member, searchInAncestors);
        }
        
        public IMemberElement FindMember(string name, IElementFilter filter, bool searchInAncestors)
        {
            return LiteModelUtils.FindMember(this, name, filter, searchInAncestors);
        }

        /// <summary>
        /// Same defaults as FindMember: ancestors are searched and ElementFilters.Member filters.
        /// </summary>
        public IMemberElementCollection FindMembers(string name)
        {
            return FindMembers(name, true);
        }
        
        public IMemberElementCollection FindMembers(string name, bool searchInAncestors)
        {
            return FindMembers(name, ElementFilters.Member, searchInAncestors);
        }
        
        public IMemberElementCollection FindMembers(string name, IElementFilter filter, bool searchInAncestors)
        {
            return LiteModelUtils.FindMembers(this, name, filter, searchInAncestors);
        }

        /// <summary>
        /// Each public entry point creates its own table, so bases seen in one search never
        /// suppress bases in the next.
        /// </summary>
        public static bool DescendsFrom(ITypeElement type, string fullTypeName)
        {
            Hashtable types = new Hashtable();
            return DescendsFrom(DevExpress.SolriNex.StructuralParser.ParserServices.SourceTreeResolver, type, fullTypeName, types);
        }
        
        public static bool DescendsFrom(ISourceTreeResolver resolver, ITypeElement type, string fullTypeName)
        {
            Hashtable types = new Hashtable();
            return DescendsFrom(resolver, type, fullTypeName, types);
        }

        #endregion

        /// <summary>
        /// Creates the list on first use. AddSecondaryAncestor writes through it, while the public
        /// SecondaryAncestors property reads the field and never allocates.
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


        #region ITypeElement Members

        /// <summary>
        /// The setter casts with as, so assigning any ITypeReferenceExpression that is not a
        /// LiteTypeReferenceExpression clears the primary ancestor.
        /// </summary>
        public ITypeReferenceExpression PrimaryAncestor
        {
            get { return _PrimaryAncestor; }
            set { SetPrimaryAncestor(value as LiteTypeReferenceExpression); }
        }

        /// <summary>
        /// Returns a shared empty collection rather than null while no secondary ancestor has been
        /// added.
        /// </summary>
        public ITypeReferenceExpressionCollection SecondaryAncestors
        {
            get
            {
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

        public ITypeParameterCollection TypeParameters
        {
            get
            {
                if (_TypeParametersList == null)
                    return EmptyLiteElements.EmptyITypeParameterCollection;
                return _TypeParametersList; 
            }
            set { SetTypeParameters(value as LiteTypeParameterCollection); }
        }

        /// <summary>
        /// Reads through the lazy TypeParametersList, so asking an element with no type parameters
        /// creates an empty list; the result stays false until a parameter is added.
        /// </summary>
        public bool IsGeneric
        {
            get
            {
                return TypeParametersList != null && TypeParametersList.Count > 0;
            }
        }

        /// <summary>
        /// True only while the template recorded by the GenericTemplate setter is still alive.
        /// After the template is garbage collected this turns false and GenericTemplate returns
        /// null.
        /// </summary>
        public virtual bool IsActivatedGeneric
        {
            get
            {
                return _GenericTemplate != null && _GenericTemplate.IsAlive;
            }
        }

        public bool IsTypeParameter
        {
            get { return _IsTypeParameter; }
            set { _IsTypeParameter = value; }
        }

        public virtual IGenericElement GenericTemplate
        {
            get
            {
                if(IsActivatedGeneric)
                    return _GenericTemplate.Target as IGenericElement;
                return null;
            }
            // Null discards the template. A non-null value is stored only when none is held, so
            // later assignments, even of a different element, are ignored until null is assigned
            // first. A reference whose target was collected still counts as held.
            set
            {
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
    }
}
