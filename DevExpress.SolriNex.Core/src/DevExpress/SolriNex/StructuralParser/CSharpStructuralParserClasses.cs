/*
 * Defines lightweight syntax-tree elements for initialized fields, constants, methods and
 * constructors, each owning child elements that it adopts as their parent when they are attached.
 * Visitors reach these children through Accept, enumerations through GetAllChildren or
 * GetDescendantChildrenOverride, and edits through ReplaceChild. Cloning follows one pattern at
 * every level: Clone builds an empty instance with the protected parameterless constructor and
 * then calls CloneDataFrom, which chains to the base class before copying its own fields and
 * deep-cloning children. Method elements create their child lists only on first write and report
 * shared empty collections while a list does not exist.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;
using System.Collections.Generic;
using DevExpress.SolriNex.Core;
using DevExpress.ZenmeRix.Model;
using System.Windows.Forms;
namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// Field element that also holds an initializer expression, which is the extra child it
	/// contributes to visiting, enumeration, replacement and cloning.
	/// </summary>
	[Serializable]
	internal class LiteInitializedFieldElement : LiteFieldElement {
		LiteExpression _Expression;
		protected LiteInitializedFieldElement() : base() { }
		public LiteInitializedFieldElement(string name, LiteTypeReferenceExpression type, LiteExpression expression) : base(name, type) {
			SetExpression(expression);
		}
		/// <summary>
		/// Every assignment of the initializer goes through here so the expression gets this field
		/// as its parent; null is stored as is and simply clears the initializer.
		/// </summary>
		protected void SetExpression(LiteExpression expression) {
			_Expression = expression;
			if (_Expression == null)
				return;
			_Expression.SetParent(this);
		}
		/// <summary>
		/// Runs base copying first, then clones the initializer only when the source is itself an
		/// initialized field, so a plain field source yields just the base data.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if (source == null) return;
			base.CloneDataFrom(source, options);
			if (!(source is LiteInitializedFieldElement)) return;
			LiteInitializedFieldElement casted = (LiteInitializedFieldElement)source;
			if (casted._Expression != null)
				SetExpression(casted._Expression.Clone(options) as LiteExpression);
		}
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			// Starts from the protected empty constructor so no expression is set before
			// CloneDataFrom copies one.
			LiteInitializedFieldElement result = new LiteInitializedFieldElement();
			result.CloneDataFrom(this, options);
			return result;
		}
		/// <summary>
		/// Swaps the initializer when it is the old child and otherwise lets the base class search
		/// its own children; a replacement that is not a LiteExpression becomes null.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
			if (_Expression == oldElement)
				SetExpression(newElement as LiteExpression);
			else
				base.ReplaceChild(oldElement, newElement);
		}
		protected override void Accept(IElementVisitor visitor) {
			base.Accept(visitor);
			if (_Expression != null)
				visitor.Visit(_Expression);
		}
		IEnumerable<IElement> GetBaseAllChildren() {
			return base.GetAllChildren();
		}
		/// <summary>
		/// Yields the base children first and the initializer last, matching the order Accept uses.
		/// </summary>
		protected override IEnumerable<IElement> GetAllChildren() {
			foreach (IElement child in GetBaseAllChildren())
				yield return child;
			if (_Expression != null)
				yield return _Expression;
		}
		public override IExpression Expression { get { return _Expression; } }
		public override LanguageElementType ElementType { get { return LanguageElementType.InitializedVariable; } }
	}
	/// <summary>
	/// Initialized field reported as constant; it adds no state, so only identity and element type
	/// differ.
	/// </summary>
	[Serializable]
	internal class LiteConstFieldElement : LiteInitializedFieldElement {
		protected LiteConstFieldElement() : base() { }
		public LiteConstFieldElement(string name, LiteTypeReferenceExpression type, LiteExpression expression) : base(name, type, expression) { }
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteConstFieldElement result = new LiteConstFieldElement();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override bool IsConst { get { return true; } }
		public override LanguageElementType ElementType { get { return LanguageElementType.Const; } }
	}
	[Serializable]
	internal abstract class LiteMethodElement : LiteMemberElement, IMethodElement {
		/// <summary>
		/// Three states so an explicit SetExtension answer can override the language service, while
		/// NotAssigned defers to it.
		/// </summary>
		enum ExtensionType {
			NotAssigned,
			IsExtensionMethod,
			NotExtensionMethod
		}
		/// <summary>
		/// Bit positions inside _Flags, read and written through LiteElementHelper.
		/// </summary>
		const byte IsMemberFunctionConstBit = 0;
		const byte IsExplicitInterfaceMemberBit = 1;
		LiteParameterElementCollection _ParametersList = null;
		LiteTypeParameterCollection _TypeParametersList = null;
		LiteExpressionCollection _HandlesExpressionsList = null;
		LiteExpressionCollection _ImplementsExpressionsList = null;
		/// <summary>
		/// Held weakly, so the template this element was activated from is not kept alive by it;
		/// IsActivatedGeneric turns false once the target is collected.
		/// </summary>
		System.WeakReference _GenericTemplate = null;
		IBaseVariable _ImplicitVariable = null;
		ExtensionType _ExtensionType = ExtensionType.NotAssigned;
		ushort _Flags = 0;
		string _Lib;
		string _Alias;
		MethodFlags _MethodFlags = 0;
		protected LiteMethodElement() : base() { }
		public LiteMethodElement(string name)
			: base(name) {
		}
		/// <summary>
		/// Adopts the variable as a child only when it implements IElementModifier; other
		/// implementations are stored without a parent link.
		/// </summary>
		protected void SetImplicitVariable(IBaseVariable value) {
			_ImplicitVariable = value;
			if ((_ImplicitVariable != null) && (_ImplicitVariable is IElementModifier))
				((IElementModifier)_ImplicitVariable).SetParent(this);
		}
		/// <summary>
		/// Visits the base parts first, then parameters, type parameters, handles and implements
		/// lists, skipping lists never created.
		/// </summary>
		protected override void Accept(IElementVisitor visitor) {
			base.Accept(visitor);
			if (_ParametersList != null)
				LiteModelUtils.VisitNodeList(_ParametersList, visitor);
			if (_TypeParametersList != null)
				LiteModelUtils.VisitNodeList(_TypeParametersList, visitor);
			if (_HandlesExpressionsList != null)
				LiteModelUtils.VisitNodeList(_HandlesExpressionsList, visitor);
			if (_ImplementsExpressionsList != null)
				LiteModelUtils.VisitNodeList(_ImplementsExpressionsList, visitor);
		}
		/// <summary>
		/// Uses the raw fields so enumerating never allocates empty lists; note the order differs
		/// from Accept, with type parameters before parameters.
		/// </summary>
		protected override IEnumerable<IElement> GetDescendantChildrenOverride() {
			if (_TypeParametersList != null)
				foreach (IElement element in _TypeParametersList)
					yield return element;
			if (_ParametersList != null)
				foreach (IElement element in _ParametersList)
					yield return element;
			if (_HandlesExpressionsList != null)
				foreach (IElement element in _HandlesExpressionsList)
					yield return element;
			if (_ImplementsExpressionsList != null)
				foreach (IElement element in _ImplementsExpressionsList)
					yield return element;
		}
		bool FlagIsSet(MethodFlags flag) {
			// True only when every bit of the given flag is present in _MethodFlags.
			return ((_MethodFlags & flag) == flag);
		}
		void SetFlagValue(MethodFlags flag, bool value) {
			// Setting ORs the flag in; clearing uses ~(~flags | flag), which equals flags & ~flag.
			// Example: flags 0110, flag 0010 gives ~flags …1001, OR 0010 gives …1011, inverted
			// 0100, so only that bit is cleared.
			_MethodFlags = (value ? (_MethodFlags | flag) : (~(~_MethodFlags | flag)));
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if (source == null) return;
			base.CloneDataFrom(source, options);
			if (!(source is LiteMethodElement)) return;
			LiteMethodElement casted = (LiteMethodElement)source;
			// With this option the copy gets a weak link back to the source as its generic
			// template, making IsActivatedGeneric true while the source lives.
			if (options.KeepAsseccSpecifierTemplate)
				this.GenericTemplate = casted;
			_ExtensionType = casted._ExtensionType;
			_Flags = casted._Flags;
			_Lib = casted._Lib;
			_Alias = casted._Alias;
			_MethodFlags = casted._MethodFlags;
			// Each list is deep-cloned and handed to SetParent; lists absent on the source stay
			// null on the copy.
			if (casted._ParametersList != null) {
				_ParametersList = casted._ParametersList.DeepClone(options) as LiteParameterElementCollection;
				SetParent(_ParametersList);
			}
			if (casted._TypeParametersList != null) {
				_TypeParametersList = casted._TypeParametersList.DeepClone(options) as LiteTypeParameterCollection;
				SetParent(_TypeParametersList);
			}
			if (casted._HandlesExpressionsList != null) {
				_HandlesExpressionsList = casted._HandlesExpressionsList.DeepClone(options) as LiteExpressionCollection;
				SetParent(_HandlesExpressionsList);
			}
			if (casted._ImplementsExpressionsList != null) {
				_ImplementsExpressionsList = casted._ImplementsExpressionsList.DeepClone(options) as LiteExpressionCollection;
				SetParent(_ImplementsExpressionsList);
			}
			// The cloned implicit variable is assigned straight to the field rather than through
			// SetImplicitVariable.
			if (casted._ImplicitVariable != null)
				this._ImplicitVariable = ((IElement)casted._ImplicitVariable).Clone(options) as IBaseVariable;
		}
		/// <summary>
		/// Lazily creating accessors used by the Add and Set methods, so a list exists only after
		/// something is written to it.
		/// </summary>
		LiteParameterElementCollection ParametersList {
			get {
				if (_ParametersList == null)
					_ParametersList = new LiteParameterElementCollection();
				return _ParametersList;
			}
		}
		LiteTypeParameterCollection TypeParametersList {
			get {
				if (_TypeParametersList == null)
					_TypeParametersList = new LiteTypeParameterCollection();
				return _TypeParametersList;
			}
		}
		LiteExpressionCollection HandlesExpressionsList {
			get {
				if (_HandlesExpressionsList == null)
					_HandlesExpressionsList = new LiteExpressionCollection();
				return _HandlesExpressionsList;
			}
		}
		LiteExpressionCollection ImplementsExpressionsList {
			get {
				if (_ImplementsExpressionsList == null)
					_ImplementsExpressionsList = new LiteExpressionCollection();
				return _ImplementsExpressionsList;
			}
		}
		/// <summary>
		/// Null parameters are ignored; LiteElementHelper attaches the parameter to this element
		/// through the lazily created list.
		/// </summary>
		public void AddParameter(LiteParameterElement parameter) {
			if (parameter == null)
				return;
			LiteElementHelper.AddElement(this, ParametersList, parameter);
		}
		public void AddParameters(LiteParameterElementCollection parameters) {
			if (parameters == null)
				return;
			LiteElementHelper.AddElements(this, ParametersList, parameters);
		}
		/// <summary>
		/// Clearing first makes this a replace; passing null leaves an empty but allocated list.
		/// </summary>
		public void SetParameters(LiteParameterElementCollection parameters) {
			ParametersList.Clear();
			AddParameters(parameters);
		}
		/// <summary>
		/// Passes the raw field so removal never allocates a list.
		/// </summary>
		public void RemoveParameter(LiteParameterElement parameter) {
			LiteElementHelper.RemoveElement(_ParametersList, parameter);
		}
		public void AddTypeParameter(LiteTypeParameterElement typeParameter) {
			if (typeParameter == null)
				return;
			LiteElementHelper.AddElement(this, TypeParametersList, typeParameter);
		}
		public void AddTypeParameters(LiteTypeParameterCollection typeParameters) {
			if (typeParameters == null)
				return;
			LiteElementHelper.AddElements(this, TypeParametersList, typeParameters);
		}
		public void SetTypeParameters(LiteTypeParameterCollection typeParameters) {
			TypeParametersList.Clear();
			AddTypeParameters(typeParameters);
		}
		public void RemoveTypeParameter(LiteTypeParameterElement typeParameter) {
			LiteElementHelper.RemoveElement(_TypeParametersList, typeParameter);
		}
		public void AddHandlesExpression(LiteExpression expr) {
			if (expr == null)
				return;
			LiteElementHelper.AddElement(this, HandlesExpressionsList, expr);
		}
		public void AddHandlesExpressions(LiteExpressionCollection expressions) {
			if (expressions == null)
				return;
			LiteElementHelper.AddElements(this, HandlesExpressionsList, expressions);
		}
		public void SetHandlesExpressions(LiteExpressionCollection expressions) {
			HandlesExpressionsList.Clear();
			AddHandlesExpressions(expressions);
		}
		public void AddImplementsExpression(LiteExpression expr) {
			if (expr == null)
				return;
			LiteElementHelper.AddElement(this, ImplementsExpressionsList, expr);
		}
		public void AddImplementsExpressions(LiteExpressionCollection expressions) {
			if (expressions == null)
				return;
			LiteElementHelper.AddElements(this, ImplementsExpressionsList, expressions);
		}
		/// <summary>
		/// Array overload adds one by one through AddImplementsExpression, so null entries are
		/// skipped individually.
		/// </summary>
		public void AddImplementsExpressions(LiteExpression[] expressions) {
			if (expressions == null)
				return;
			foreach (LiteExpression expression in expressions)
				AddImplementsExpression(expression);
		}
		public void SetImplementsExpressions(LiteExpressionCollection expressions) {
			ImplementsExpressionsList.Clear();
			AddImplementsExpressions(expressions);
		}
		public void RemoveTypeParameter(LiteExpression expression) {
			LiteElementHelper.RemoveElement(_TypeParametersList, expression);
		}
		/// <summary>
		/// Searches the children in a fixed order (parameters, type parameters, handles,
		/// implements, implicit variable) and replaces in the first place the old element is found;
		/// only if none matches does the base class handle it.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
			if (LiteElementHelper.Contains(_ParametersList, oldElement))
				LiteElementHelper.Replace(_ParametersList, oldElement, newElement);
			else
				if (LiteElementHelper.Contains(_TypeParametersList, oldElement))
					LiteElementHelper.Replace(_TypeParametersList, oldElement, newElement);
				else
					if (LiteElementHelper.Contains(_HandlesExpressionsList, oldElement))
						LiteElementHelper.Replace(_HandlesExpressionsList, oldElement, newElement);
					else
						if (LiteElementHelper.Contains(_ImplementsExpressionsList, oldElement))
							LiteElementHelper.Replace(_ImplementsExpressionsList, oldElement, newElement);
						else
							if ((object)_ImplicitVariable == (object)oldElement)
								this.ImplicitVariable = newElement as IBaseVariable;
							else
								base.ReplaceChild(oldElement, newElement);
		}
		public void SetExtension(bool value) {
			if (value) _ExtensionType = ExtensionType.IsExtensionMethod;
			else _ExtensionType = ExtensionType.NotExtensionMethod;
		}
		/// <summary>
		/// Constructors and destructors never count. Otherwise an explicit SetExtension answer
		/// wins; while unassigned, the language service is asked on each call and its answer is not
		/// stored.
		/// </summary>
		public bool IsExtensionMethod() {
			if (IsConstructor || IsDestructor) return false;
			switch (_ExtensionType) {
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
		/// <summary>
		/// Null or empty names never match. "_tmain" matches only when the current language service
		/// reports C++; "main" matches in any casing, so "Main" returns true.
		/// </summary>
		public bool IsMainProcedure() {
			if (Name == null || Name.Length == 0) return false;
			ILanguageService languageService= ParserServices.LanguageService;
			if (languageService != null && languageService.IsCPlusPlus) {
				if (Name == "_tmain")
					return true;
			}
			if (Name.ToLower() == "main") return true;
			return false;
		}
		public bool IsWebMethod { get { return SourceModelUtils.IsWebMethod(this); } }
		#region IMethodDeclaration Members
		public virtual ITypeReferenceExpression Type { get { return null; } }
		/// <summary>
		/// Reads return a shared empty collection instead of creating a list. The setter casts with
		/// as, so a collection of another type becomes null, and SetParameters then leaves an empty
		/// list.
		/// </summary>
		public IParameterElementCollection Parameters {
			get {
				if (_ParametersList == null)
					return EmptyLiteElements.EmptyIParameterElementCollection;
				return _ParametersList;
			}
			set { SetParameters(value as LiteParameterElementCollection); }
		}
		public bool HasImplicitVariable { get { return (ImplicitVariable != null); } }
		public string Lib {
			get { return _Lib; }
			set { _Lib = value; }
		}
		public string Alias {
			get { return _Alias; }
			set { _Alias = value; }
		}
		public IBaseVariable ImplicitVariable {
			get { return _ImplicitVariable; }
			set { SetImplicitVariable(value); }
		}
		public ITypeParameterCollection TypeParameters {
			get {
				if (_TypeParametersList == null)
					return EmptyLiteElements.EmptyITypeParameterCollection;
				return _TypeParametersList;
			}
			set { SetTypeParameters(value as LiteTypeParameterCollection); }
		}
		public IExpressionCollection HandlesExpressions {
			get {
				if (_HandlesExpressionsList == null)
					return EmptyLiteElements.EmptyIExpressionCollection;
				return _HandlesExpressionsList;
			}
			set { SetHandlesExpressions(value as LiteExpressionCollection); }
		}
		public IExpressionCollection ImplementsExpressions {
			get {
				if (_ImplementsExpressionsList == null)
					return EmptyLiteElements.EmptyIExpressionCollection;
				return _ImplementsExpressionsList;
			}
			set { SetImplementsExpressions(value as LiteExpressionCollection); }
		}
		#endregion
		#region IGenericElement Members
		/// <summary>
		/// Reads through the lazily creating property, so checking IsGeneric allocates an empty
		/// type-parameter list when none exists.
		/// </summary>
		public bool IsGeneric { get { return ((TypeParametersList != null) && (TypeParametersList.Count > 0)); } }
		#endregion
		public override LanguageElementType ElementType { get { return LanguageElementType.Method; } }
		public override int ImageIndex { get { return 30; } }
		public virtual bool IsConstructor { get { return false; } }
		public virtual bool IsDestructor { get { return false; } }
		public virtual bool IsTypeInitializer { get { return false; } }
		public virtual bool IsActivatedGeneric { get { return ((_GenericTemplate != null) && _GenericTemplate.IsAlive); } }
		public bool IsMemberFunctionConst {
			get { return LiteElementHelper.BitIsSet(_Flags, IsMemberFunctionConstBit); }
			set { LiteElementHelper.ChangeBit(ref _Flags, IsMemberFunctionConstBit, value); }
		}
		public override bool IsExplicitInterfaceMember {
			get { return LiteElementHelper.BitIsSet(_Flags, IsExplicitInterfaceMemberBit); }
			set { LiteElementHelper.ChangeBit(ref _Flags, IsExplicitInterfaceMemberBit, value); }
		}
		public virtual MethodTypeEnum MethodType { get { return MethodTypeEnum.Void; } }
		/// <summary>
		/// The getter returns the template only while the weak target is alive. The setter resets
		/// on null but otherwise stores a value only when no reference is held yet, so a second
		/// non-null assignment is ignored until null is assigned first.
		/// </summary>
		public virtual IGenericElement GenericTemplate {
			get {
				if (IsActivatedGeneric)
					return (_GenericTemplate.Target as IGenericElement);
				else return null;
			}
			set {
				if (value == null) { _GenericTemplate = null; return; }
				if (_GenericTemplate == null)
					_GenericTemplate = new WeakReference(value);
			}
		}
		public bool IsClassOperator {
			get { return FlagIsSet(MethodFlags.IsClassOperator); }
			set { SetFlagValue(MethodFlags.IsClassOperator, value); }
		}
		public bool IsImplicitCast {
			get { return FlagIsSet(MethodFlags.IsImplicitCast); }
			set { SetFlagValue(MethodFlags.IsImplicitCast, value); }
		}
		public bool IsExplicitCast {
			get { return FlagIsSet(MethodFlags.IsExplicitCast); }
			set { SetFlagValue(MethodFlags.IsExplicitCast, value); }
		}
	}
	/// <summary>
	/// Method element that also owns an optional constructor initializer, added after the base
	/// children in visiting and enumeration.
	/// </summary>
	[Serializable]
	internal class LiteConstructorElement : LiteMethodElement {
		LiteConstructorInitializerElement _Initializer;
		protected LiteConstructorElement() : base() { }
		public LiteConstructorElement(string name)
			: base(name) {
		}
		public LiteConstructorElement(string name, LiteConstructorInitializerElement initializer)
			: this(name) {
			SetInitializer(initializer);
		}
		/// <summary>
		/// Adopts the initializer as a child; null clears it without error.
		/// </summary>
		protected void SetInitializer(LiteConstructorInitializerElement initializer) {
			_Initializer = initializer;
			if (_Initializer != null)
				_Initializer.SetParent(this);
		}
		/// <summary>
		/// Copies base method data first, then clones the initializer only when the source is also
		/// a constructor.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if (source == null) return;
			base.CloneDataFrom(source, options);
			if (!(source is LiteConstructorElement)) return;
			LiteConstructorElement casted = (LiteConstructorElement)source;
			if (casted._Initializer != null)
				SetInitializer(casted._Initializer.Clone(options) as LiteConstructorInitializerElement);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteConstructorElement result = new LiteConstructorElement();
			result.CloneDataFrom(this, options);
			return result;
		}
		protected override void Accept(IElementVisitor visitor) {
			base.Accept(visitor);
			if (_Initializer != null)
				visitor.Visit(_Initializer);
		}
		IEnumerable<IElement> GetBaseDescendantChildrenOverride() {
			return base.GetDescendantChildrenOverride();
		}
		/// <summary>
		/// Base descendants come first and the initializer last, mirroring Accept.
		/// </summary>
		protected override IEnumerable<IElement> GetDescendantChildrenOverride() {
			foreach (IElement element in GetBaseDescendantChildrenOverride())
				yield return element;
			if (_Initializer != null)
				yield return _Initializer;
		}
		public override bool IsConstructor { get { return true; } }
		public override MethodTypeEnum MethodType { get { return MethodTypeEnum.Constructor; } }
		public IConstructorInitializerElement Initializer {
			get { return _Initializer; }
			// A value that is not a LiteConstructorInitializerElement is stored as null, removing
			// the initializer.
			set { SetInitializer(value as LiteConstructorInitializerElement); }
		}
	}
}
