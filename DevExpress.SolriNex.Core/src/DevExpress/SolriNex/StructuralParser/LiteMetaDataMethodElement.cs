/*
 * Base for method elements built from metadata. It owns a lazily created parameter list and type
 * parameter list, a weak link to a generic template, an extension-method state and a bit set of
 * operator and cast flags. Accept and GetAllChildren walk the two lists after the base's own
 * children. WriteData and ReadData stream base data, parameters, type parameters, extension state
 * and flags in that order, so the two methods must change together. Constructor, destructor and
 * finalizer subclasses override only virtual identity properties such as IsConstructor and
 * MethodType.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser
{
    [ Serializable]
    internal abstract class LiteMetaDataMethodElement : LiteMetaDataMemberElement, IMethodElement
    {
        /// <summary>
        /// Null until a parameter is added, a clone copies a list in, or ReadData runs; the
        /// Parameters getter substitutes a shared empty collection while it is null.
        /// </summary>
        private LiteParameterElementCollection _ParametersList = null;
        private LiteTypeParameterCollection _TypeParametersList = null;
        /// <summary>
        /// Weak, so a method does not keep its template alive; once the template is collected,
        /// IsActivatedGeneric turns false and GenericTemplate returns null.
        /// </summary>
        private WeakReference _GenericTemplate = null;
        /// <summary>
        /// NotAssigned means IsExtensionMethod asks the language service each time; SetExtension
        /// replaces it with a fixed answer.
        /// </summary>
        private ExtensionType _ExtensionType = ExtensionType.NotAssigned;
        /// <summary>
        /// Bit set accessed only through FlagIsSet and SetFlagValue; it backs IsClassOperator,
        /// IsImplicitCast and IsExplicitCast.
        /// </summary>
        private MethodFlags _MethodFlags;

        public LiteMetaDataMethodElement() : base() { }
        public LiteMetaDataMethodElement(string name) : base(name) { }

        #region Visitor support
        /// <summary>
        /// Base first, then each parameter, then each type parameter; a list that was never created
        /// is skipped.
        /// </summary>
        protected override void Accept(IElementVisitor visitor)
        {
            base.Accept(visitor);

            if (_ParametersList != null)
                LiteModelUtils.VisitNodeList(_ParametersList, visitor);
            if (_TypeParametersList != null)
                LiteModelUtils.VisitNodeList(_TypeParametersList, visitor);
        }
        #endregion
        #region GetAllChildren

        IEnumerable<IElement> GetBaseAllChildren()
        {
            return base.GetAllChildren();
        }
        /// <summary>
        /// An iterator, so nothing runs until the caller enumerates; it yields the base's children,
        /// then the parameters, then the type parameters.
        /// </summary>
        protected override IEnumerable<IElement> GetAllChildren()
        {
            foreach(IElement element in GetBaseAllChildren())
                yield return element;
            if (_ParametersList != null)
                foreach(IElement element in _ParametersList)
                    yield return element;
            if (_TypeParametersList != null)
                foreach(IElement element in _TypeParametersList)
                    yield return element;
        }
        #endregion

        private bool FlagIsSet(MethodFlags flag)
        {
            // True only when every bit of flag is set, so a combined mask needs all of its bits,
            // not just one.
            return (_MethodFlags & flag) == flag;
        }

        private void SetFlagValue(MethodFlags flag, bool value)
        {
            // Clears the flag's bits, then ORs them back in when value is true, leaving other
            // flags untouched. For example, with IsClassOperator set, SetFlagValue(IsImplicitCast,
            // true) gives IsClassOperator | IsImplicitCast, and a later
            // SetFlagValue(IsClassOperator, false) leaves only IsImplicitCast.
            _MethodFlags = (_MethodFlags & ~flag) | (value ? flag : 0);
        }
        #region CloneDataFrom
        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
        {
            if (source == null)
                return;

            base.CloneDataFrom(source, options);
            // Any LiteMetaDataMethodElement is accepted, not only the same subclass; a source of
            // another type gets only the base data copied.
            LiteMetaDataMethodElement template = source as LiteMetaDataMethodElement;
            if (template == null)
                return;

            // With this option the copy records its source as its generic template, held weakly;
            // the base setter keeps an existing template rather than replacing it.
            if(options.KeepAsseccSpecifierTemplate)
                this.GenericTemplate = template;
			this._ExtensionType = template._ExtensionType;
            _MethodFlags = template._MethodFlags;

            if (template._ParametersList != null)
            {
                // DeepClone gives the copy its own list instead of sharing the source's; the new
                // list is then passed to SetParent.
                _ParametersList = template._ParametersList.DeepClone(options) as LiteParameterElementCollection;
                SetParent(_ParametersList);
            }
            if (template._TypeParametersList != null)
            {
                _TypeParametersList = template._TypeParametersList.DeepClone(options) as LiteTypeParameterCollection;
                SetParent(_TypeParametersList);
            }
        }
        #endregion
        #region ReadWrite support
        /// <summary>
        /// Layout: base data, parameters, type parameters, extension state as an int, and flags as
        /// an int. ReadData consumes the same sequence, so a change here must be mirrored there.
        /// </summary>
        public override void WriteData(System.IO.BinaryWriter writer)
        {
            base.WriteData(writer);
            Write(writer, _ParametersList);
			Write(writer, _TypeParametersList);
			writer.Write((int)_ExtensionType);
            writer.Write((int)_MethodFlags);
        }
        public override void ReadData(System.IO.BinaryReader reader)
        {
            base.ReadData(reader);
            // Both lists are always created here, even when empty, so after a read Parameters and
            // TypeParameters return these instances rather than the shared empty collections.
            _ParametersList = new LiteParameterElementCollection();
            ReadElements(_ParametersList, reader);
			_TypeParametersList = new LiteTypeParameterCollection();
			ReadElements(_TypeParametersList, reader);

			// The raw int is cast with no range check; a value outside the three members falls to
			// the default branch of IsExtensionMethod, which asks the language service.
			this._ExtensionType = (ExtensionType)reader.ReadInt32();
            _MethodFlags = (MethodFlags)reader.ReadInt32();
        }
        #endregion

        #region Parameters manipulations
        private LiteParameterElementCollection ParametersList
        {
            // Creates the list on first access. The add paths use this property, while read paths
            // check the field or go through Parameters and never allocate.
            get
            {
                if (_ParametersList == null)
                {
                    _ParametersList = new LiteParameterElementCollection();
                }
                return _ParametersList;
            }
        }
        private LiteTypeParameterCollection TypeParametersList
        {
            get
            {
                if (_TypeParametersList == null)
                {
                    _TypeParametersList = new LiteTypeParameterCollection();
                }
                return _TypeParametersList;
            }
        }
        private void ClearParameters()
        {
            // Returns early when no list exists yet, so clearing never allocates.
            if (_ParametersList == null)
                return;
            _ParametersList.Clear();
        }

        public void AddParameter(LiteMetaDataParameterElement parameter)
        {
            if (parameter == null) return;

            // The lazy property creates the list when the first parameter is added; a null
            // parameter is ignored above.
            LiteElementHelper.AddElement(this, ParametersList, parameter);
        }
        public void AddParameters(LiteParameterElementCollection parameters)
        {
            // Null or empty input returns before ParametersList is touched, so no list is created.
            if ((parameters == null) || (parameters.Count == 0)) return;
            
            LiteElementHelper.AddElements(this, ParametersList, parameters);
        }
        public void SetParameters(LiteParameterElementCollection parameters)
        {
            // Clears first and then adds, so passing null or an empty collection leaves the
            // parameter list empty.
            ClearParameters();
            AddParameters(parameters);
        }
        public void RemoveParameter(LiteMetaDataParameterElement parameter)
        {
            LiteElementHelper.RemoveElement(_ParametersList, parameter);
        }
        #endregion
        #region TypeParameters manipulations
        public void AddTypeParameter(LiteMetaDataTypeParameterElement typeParameter)
        {
            if (typeParameter == null) return;

            LiteElementHelper.AddElement(this, TypeParametersList, typeParameter);
        }
        public void AddTypeParameters(LiteTypeParameterCollection typeParameters)
		{
			// Unlike AddParameters, an empty collection still reaches the helper, and
			// TypeParametersList is created even if nothing is added.
			if (typeParameters == null) return;

            LiteElementHelper.AddElements(this, TypeParametersList, typeParameters);
		}
        public void SetTypeParameters(LiteTypeParameterCollection typeParameters)
		{
			// Uses the lazy property, so this creates the type parameter list even when the
			// replacement is null.
			TypeParametersList.Clear();
			AddTypeParameters(typeParameters);
		}
        public void RemoveTypeParameter( LiteMetaDataTypeParameterElement typeParameter )
		{
            LiteElementHelper.RemoveElement(_TypeParametersList, typeParameter);
		}
        #endregion
        #region ReplaceChild and ReplaceChildByNode support
        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
        {
            // Parameters are searched first, then type parameters, then the base. The first match
            // is replaced and the search stops.
            if (LiteElementHelper.Contains(_ParametersList, oldElement))
            {
                LiteElementHelper.Replace(_ParametersList, oldElement, newElement);
                return;
            }
            if (LiteElementHelper.Contains(_TypeParametersList, oldElement))
            {
                LiteElementHelper.Replace(_TypeParametersList, oldElement, newElement);
                return;
            }
            base.ReplaceChild(oldElement, newElement);
        }
        #endregion

		public void SetExtension(bool value) {
			// Replaces the NotAssigned state with a fixed answer; IsExtensionMethod then stops
			// consulting the language service.
			if(value) {
				this._ExtensionType = ExtensionType.IsExtensionMethod;
			}
			else {
				this._ExtensionType = ExtensionType.NotExtensionMethod;
			}
		}

        public bool IsExtensionMethod()
        {
			// Constructors and destructors return false before the stored state is read, even if
			// SetExtension(true) was called.
			if(IsConstructor || IsDestructor)
				return false;
			switch(this._ExtensionType)
			{
				// The answer is not stored, so the language service decides on every call.
				case ExtensionType.NotAssigned:
					return ParserServices.LanguageService.IsExtensionMethod(this);
				case ExtensionType.IsExtensionMethod:
					return true;
				case ExtensionType.NotExtensionMethod:
					return false;
				default:
					return ParserServices.LanguageService.IsExtensionMethod(this);
			}
        }
        public bool IsMainProcedure()
        {
            // A null or empty name is never a main procedure. "_tmain" counts only when the
            // language service reports C++, and that comparison is case-sensitive. "main" is
            // compared after lowercasing, so "Main" and "MAIN" also match.
            if (Name == null || Name.Length == 0)
                return false;
            ILanguageService languageService = ParserServices.LanguageService;
            // The null check lets this run when no language service is set; the C++ branch is then
            // skipped.
            if (languageService != null && languageService.IsCPlusPlus)
            {
                if (Name == "_tmain")
                    return true;
            }
            if (Name.ToLower() == "main")
		        return true;
	        return false;
        }
        public bool IsWebMethod
        {
	        get
            { 
                // Computed on every read; nothing is cached.
                return SourceModelUtils.IsWebMethod(this); 
            }
        }
		#region IMethodElement members
	    public override LanguageElementType ElementType
	    {
	        get { return LanguageElementType.Method; }
	    }
		public override int ImageIndex
		{
			get
			{
				return 30;
			}
		}
		#region IMethodElement members
		public virtual bool IsConstructor
		{
			get { return false; }
		}
		public virtual bool IsDestructor
		{
			get { return false; }
		}
		public virtual bool IsTypeInitializer
		{
			get { return false; }
		}
        public virtual ITypeReferenceExpression Type
        {
            get { return null; }
            set { }
        }
        /// <summary>
        /// The getter returns a shared empty collection instead of allocating. The setter casts
        /// with as, so a collection of another type becomes null and leaves the list cleared.
        /// </summary>
        public IParameterElementCollection Parameters
        {
            get
            {
                if (_ParametersList == null)
                    return EmptyLiteElements.EmptyIParameterElementCollection;
                return _ParametersList; 
            }
            set { SetParameters(value as LiteParameterElementCollection); }
        }
		public bool HasImplicitVariable
		{
			get { return false; }
		}
		public string Lib
		{
			get { return string.Empty;}
		}
		public string Alias
		{
			get { return string.Empty;}
		}
		public IBaseVariable ImplicitVariable
		{
			get { return null;}
		}
		/// <summary>
		/// Same pattern as Parameters: a shared empty collection while unset, and a collection of
		/// another type assigned here clears the type parameters.
		/// </summary>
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
		public IExpressionCollection HandlesExpressions
		{
			get { return EmptyLiteElements.EmptyIExpressionCollection;}
		}
		public IExpressionCollection ImplementsExpressions
		{
			get { return EmptyLiteElements.EmptyIExpressionCollection;}
		}
		public virtual bool IsActivatedGeneric
		{
			get
			{
                // True only while the weak target is still alive; a collected template makes this
                // false without any field changing.
                return (_GenericTemplate != null) && (_GenericTemplate.IsAlive);
            }
		}
		public bool IsGeneric
		{
			// Reads through the lazy property, so asking whether a method is generic creates an
			// empty type parameter list when none exists; the null check therefore always passes.
			get { return (TypeParametersList != null) && (TypeParametersList.Count > 0);}
		}
        public bool IsMemberFunctionConst
        {
            get { return false; }
            set { }
        }
        public override bool IsExplicitInterfaceMember
        {
            get { return false; }
            set { }
        }
		public virtual MethodTypeEnum MethodType
		{
			get {return  MethodTypeEnum.Void;}
		}
		public virtual IGenericElement GenericTemplate
		{
			get
			{
				// Returns null when no template was set or it was collected, and also when the
				// target is not an IGenericElement.
				if (IsActivatedGeneric)
					return _GenericTemplate.Target as IGenericElement;
				return null;
			}
			set
			{
                // Null clears the link. A non-null value is stored only when no reference exists
                // yet, so a later assignment leaves the first reference in place, even if its
                // target has been collected.
                if (value == null)
                    _GenericTemplate = null;
                else
                {
                    if (_GenericTemplate == null)
                        _GenericTemplate = new System.WeakReference(value);
                }
			}
		}

		#endregion
		#endregion

        /// <summary>
        /// Each of these three properties maps to one bit of _MethodFlags, so setting one keeps the
        /// others; the values travel with that field through cloning and serialization.
        /// </summary>
        public bool IsClassOperator
        {
            get
            {
                return FlagIsSet(MethodFlags.IsClassOperator);
            }
            set
            {
                SetFlagValue(MethodFlags.IsClassOperator, value);
            }
        }

        public bool IsImplicitCast
        {
            get
            {
                return FlagIsSet(MethodFlags.IsImplicitCast);
            }
            set
            {
                SetFlagValue(MethodFlags.IsImplicitCast, value);
            }
        }

        public bool IsExplicitCast
        {
            get
            {
                return FlagIsSet(MethodFlags.IsExplicitCast);
            }
            set
            {
                SetFlagValue(MethodFlags.IsExplicitCast, value);
            }
        }

		/// <summary>
		/// Three states let an unset answer defer to the language service. WriteData stores the
		/// value as an int, so the order of the members fixes the serialized values.
		/// </summary>
		private enum ExtensionType
		{
			NotAssigned,
			IsExtensionMethod,
			NotExtensionMethod
		}
    }
}
