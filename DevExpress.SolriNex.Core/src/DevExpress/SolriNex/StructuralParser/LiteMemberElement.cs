/*
 * Abstract base for member declarations. It holds a name, a visibility, specifier bit flags and
 * four child groups: attributes, a name qualifier, implements expressions and generic code
 * children. Private getters create the child lists only when something is added. The public read
 * properties return shared empty collections while a list is absent, so reading never allocates.
 * GetAllChildren yields attributes, qualifier, the descendant hook's children, implements, then
 * code children. Accept visits the same groups but leaves out the hook. Boolean modifier
 * properties such as IsStatic read and write bits of _Specifiers through two helpers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DevExpress.SolriNex.Core;

namespace DevExpress.SolriNex.StructuralParser {
	#region class LiteMemberElement
	[Serializable]
	internal abstract class LiteMemberElement : LitePartialElement, IMemberElement {
		string _Name;
		bool _IsDefaultVisibility, _HasDelimitedBlock;
		MemberVisibility _Visibility;
		AccessSpecifiersFlags _Specifiers;
		LiteAttributeElementCollection _AttributeList;
		LiteExpressionCollection _ImplementsList;
		IElementCollection _ChildrenList;
		LiteExpression _NameQualifier;

		#region Constructors
		/// <summary>
		/// New members start private with no specifier bits set, and every later flag property
		/// reads from this state.
		/// </summary>
		protected LiteMemberElement() {
			_Visibility = MemberVisibility.Private;
			_Specifiers = AccessSpecifiersFlags.None;
		}
		public LiteMemberElement(string name) : this() {
			_Name = name;
		}
		#endregion

		/// <summary>
		/// True only when every bit of flag is set, so a multi-bit flag needs all its bits. A flag
		/// of value zero always yields true.
		/// </summary>
		protected bool SpecifierIsSet(AccessSpecifiersFlags flag) {
			return (_Specifiers & flag) == flag;
		}
		protected void SetSpecifierValue(AccessSpecifiersFlags flag, bool value) {
			// Example: with Static set, setting Sealed to true gives Static|Sealed. Setting Static
			// to false afterwards leaves only Sealed. Clearing a multi-bit flag clears all of its
			// bits.
			_Specifiers = value ? _Specifiers | flag : _Specifiers & ~flag;
		}

		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if (source == null) return;
			base.CloneDataFrom(source, options);
			LiteMemberElement sourceMember = source as LiteMemberElement;
			if (sourceMember == null) return;
			_Name = sourceMember._Name;
			_Visibility = sourceMember._Visibility;
			_Specifiers = sourceMember._Specifiers;
			_IsDefaultVisibility = sourceMember._IsDefaultVisibility;
			_HasDelimitedBlock = sourceMember._HasDelimitedBlock;
			if (sourceMember._AttributeList != null) {
				// DeepClone results are cast with as. If the returned collection has another type,
				// the copy's list ends up null.
				_AttributeList = sourceMember._AttributeList.DeepClone(options) as LiteAttributeElementCollection;
				SetParent(_AttributeList);
			}
			if (sourceMember._ImplementsList != null) {
				_ImplementsList = sourceMember._ImplementsList.DeepClone(options) as LiteExpressionCollection;
				SetParent(_ImplementsList);
			}
			if (sourceMember._ChildrenList != null) {
				_ChildrenList = sourceMember._ChildrenList.DeepClone(options);
				SetParent(_ChildrenList);
			}
			if (sourceMember._NameQualifier != null)
				SetNameQualifier(sourceMember._NameQualifier.Clone(options) as LiteExpression);
		}
		/// <summary>
		/// Children supplied by GetDescendantChildrenOverride are not visited here, so descendants
		/// visit their own extra children after calling this method.
		/// </summary>
		protected override void Accept(IElementVisitor visitor) {
			if (_AttributeList != null)
				LiteModelUtils.VisitNodeList(_AttributeList, visitor);
			if (_NameQualifier != null)
				visitor.Visit(_NameQualifier);
			if (_ImplementsList != null)
				LiteModelUtils.VisitNodeList(_ImplementsList, visitor);
			if (_ChildrenList != null)
				LiteModelUtils.VisitNodeList(_ChildrenList, visitor);
		}
		protected override IEnumerable<IElement> GetAllChildren() {
			if (_AttributeList != null)
				foreach (IElement child in _AttributeList)
					yield return child;
			if (_NameQualifier != null)
				yield return _NameQualifier;
			// The descendant hook places its elements between the name qualifier and the
			// implements list in the enumeration order.
			foreach (IElement child in GetDescendantChildrenOverride())
				yield return child;
			if (_ImplementsList != null)
				foreach (IElement child in _ImplementsList)
					yield return child;
			if (_ChildrenList != null)
				foreach (IElement child in _ChildrenList)
					yield return child;
		}
		/// <summary>
		/// The default yields nothing, so a subclass that does not override it adds no elements at
		/// this position.
		/// </summary>
		protected virtual IEnumerable<IElement> GetDescendantChildrenOverride() {
			//overriden in descendants
			yield break;
		}
		#region Property Accessor Implementation
		protected void SetNameQualifier(LiteExpression expression) {
			_NameQualifier = expression;
			if (_NameQualifier == null)
				return;
			_NameQualifier.SetParent(this);
		}
		#endregion
		#region Adder Implementation
		/// <summary>
		/// A null element is ignored. Otherwise the element goes into the code-children list, which
		/// is created if needed.
		/// </summary>
		public override void AddChild(LiteElement element) {
			if (element == null)
				return;
			LiteElementHelper.AddElement(this, ChildrenList, element);
		}
		public override string Name {
			get { return _Name; }
			set { _Name = value; }
		}
		public IExpression NameQualifier {
			get { return _NameQualifier; }
			set { SetNameQualifier(value as LiteExpression); }
		}
		public void AddAttribute(LiteAttributeElement attr) {
			if (attr == null)
				return;
			LiteElementHelper.AddElement(this, AttributeList, attr);
		}
		public void AddAttributes(LiteAttributeElementCollection attributes) {
			if (attributes == null)
				return;
			LiteElementHelper.AddElements(this, AttributeList, attributes);
		}
		/// <summary>
		/// Clears first and then adds, so passing null leaves an empty but allocated attribute
		/// list.
		/// </summary>
		public void SetAttributes(LiteAttributeElementCollection attributes) {
			AttributeList.Clear();
			AddAttributes(attributes);
		}
		public IAttributeElementCollection Attributes {
			get {
				if (_AttributeList == null)
					return EmptyLiteElements.EmptyIAttributeElementCollection;
				return _AttributeList;
			}
			// The value is cast with as, so a collection of another type arrives as null and
			// simply clears the attributes.
			set { SetAttributes(value as LiteAttributeElementCollection); }
		}
		public void AddImplements(LiteExpression expression) {
			if (expression == null)
				return;
			LiteElementHelper.AddElement(this, ImplementsList, expression);
		}
		public void AddImplements(LiteExpressionCollection expressions) {
			if (expressions == null)
				return;
			LiteElementHelper.AddElements(this, ImplementsList, expressions);
		}
		/// <summary>
		/// Works like SetAttributes: it replaces the contents, and null leaves an empty list.
		/// </summary>
		public void SetImplements(LiteExpressionCollection expressions) {
			ImplementsList.Clear();
			AddImplements(expressions);
		}
		/// <summary>
		/// Lists are searched in order: children, attributes, implements, then the qualifier. The
		/// first match is replaced. If nothing matches, the call does nothing.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
			if (LiteElementHelper.Contains(_ChildrenList, oldElement)) {
				LiteElementHelper.Replace(_ChildrenList, oldElement, newElement);
				return;
			}
			if (LiteElementHelper.Contains(_AttributeList, oldElement)) {
				LiteElementHelper.Replace(_AttributeList, oldElement, newElement);
				return;
			}
			if (LiteElementHelper.Contains(_ImplementsList, oldElement)) {
				LiteElementHelper.Replace(_ImplementsList, oldElement, newElement);
				return;
			}
			if (_NameQualifier == oldElement) {
				SetNameQualifier(newElement as LiteExpression);
				return;
			}
		}
		#endregion
		#region Override Code
		/// <summary>
		/// The overloads all forward to SourceModelUtils. By default the base call is off and the
		/// surrounding code is empty.
		/// </summary>
		public string GetOverrideCode() {
			return SourceModelUtils.GetOverrideCode(this, false, string.Empty, string.Empty);
		}
		public string GetOverrideCode(bool callBase) {
			return SourceModelUtils.GetOverrideCode(this, callBase, string.Empty, string.Empty);
		}
		public string GetOverrideCode(bool callBase, string codeBefore, string codeAfter) {
			return SourceModelUtils.GetOverrideCode(this, callBase, codeBefore, codeAfter);
		}
		#endregion
		#region Read-Only Collection Generation
		/// <summary>
		/// These private getters are used by the adders and setters, so those paths create lists on
		/// demand while the public read properties stay allocation-free.
		/// </summary>
		IElementCollection ChildrenList {
			get {
				if (_ChildrenList == null)
					_ChildrenList = new IElementCollection();
				return _ChildrenList;
			}
		}
		LiteAttributeElementCollection AttributeList {
			get {
				if (_AttributeList == null)
					_AttributeList = new LiteAttributeElementCollection();
				return _AttributeList;
			}
		}
		LiteExpressionCollection ImplementsList {
			get {
				if (_ImplementsList == null)
					_ImplementsList = new LiteExpressionCollection();
				return _ImplementsList;
			}
		}
		#endregion
		#region Specifier Property Getter / Setters
		public string Signature {
			// Computed by SignatureBuilder on every read. Nothing is cached.
			get { return SignatureBuilder.GetSignature(this); }
		}
		public MemberVisibility Visibility {
			get { return _Visibility; }
			set { _Visibility = value; }
		}
		public bool IsDefaultVisibility {
			get { return _IsDefaultVisibility; }
			set { _IsDefaultVisibility = value; }
		}
		public bool IsAbstract {
			get { return SpecifierIsSet(AccessSpecifiersFlags.Abstract); }
			set { SetSpecifierValue(AccessSpecifiersFlags.Abstract, value); }
		}
		public bool IsVirtual {
			get { return SpecifierIsSet(AccessSpecifiersFlags.Virtual); }
			set { SetSpecifierValue(AccessSpecifiersFlags.Virtual, value); }
		}
		public bool IsOverride {
			get { return SpecifierIsSet(AccessSpecifiersFlags.Override); }
			set { SetSpecifierValue(AccessSpecifiersFlags.Override, value); }
		}
		public bool IsNew {
			get { return SpecifierIsSet(AccessSpecifiersFlags.New); }
			set { SetSpecifierValue(AccessSpecifiersFlags.New, value); }
		}
		public virtual bool IsVolatile {
			get { return SpecifierIsSet(AccessSpecifiersFlags.Volatile); }
			set { SetSpecifierValue(AccessSpecifiersFlags.Volatile, value); }
		}
		public virtual bool IsConst {
			get { return SpecifierIsSet(AccessSpecifiersFlags.Const); }
			set { SetSpecifierValue(AccessSpecifiersFlags.Const, value); }
		}
		public bool IsConstVolatile {
			get { return SpecifierIsSet(AccessSpecifiersFlags.ConstVolatile); }
			set { SetSpecifierValue(AccessSpecifiersFlags.ConstVolatile, value); }
		}
		public bool IsPartial {
			get { return SpecifierIsSet(AccessSpecifiersFlags.Partial); }
			set { SetSpecifierValue(AccessSpecifiersFlags.Partial, value); }
		}
		public bool IsStatic {
			get { return SpecifierIsSet(AccessSpecifiersFlags.Static); }
			set { SetSpecifierValue(AccessSpecifiersFlags.Static, value); }
		}
		public bool IsSealed {
			get { return SpecifierIsSet(AccessSpecifiersFlags.Sealed); }
			set { SetSpecifierValue(AccessSpecifiersFlags.Sealed, value); }
		}
		public bool IsExtern {
			get { return SpecifierIsSet(AccessSpecifiersFlags.Extern); }
			set { SetSpecifierValue(AccessSpecifiersFlags.Extern, value); }
		}
		/// <summary>
		/// The setter ignores its value, so the property stays false unless a subclass overrides
		/// it.
		/// </summary>
		public virtual bool IsExplicitInterfaceMember {
			get { return false; }
			set { }
		}
		public IExpressionCollection Implements {
			get {
				if (_ImplementsList == null)
					return EmptyLiteElements.EmptyIExpressionCollection;
				return _ImplementsList;
			}
			// A value that is not a LiteExpressionCollection becomes null through the cast, which
			// leaves the implements list empty.
			set { SetImplements(value as LiteExpressionCollection); }
		}
		#endregion
		#region IMemberElement Implementation
		/// <summary>
		/// Returns the shared empty collection while no child has been added, so callers never see
		/// null.
		/// </summary>
		public override IElementCollection CodeChildren {
			get {
				if (_ChildrenList == null)
					return EmptyLiteElements.EmptyIElementCollection;
				return _ChildrenList;
			}
		}
		public bool HasDelimitedBlock {
			get { return _HasDelimitedBlock; }
			set { _HasDelimitedBlock = value; }
		}
		#endregion
	}

	#endregion
}
