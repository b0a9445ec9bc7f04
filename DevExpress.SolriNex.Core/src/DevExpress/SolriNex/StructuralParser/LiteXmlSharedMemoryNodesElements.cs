/*
 * Defines lightweight tree nodes for XML doc elements, HTML elements, ASP code embeddings and
 * namespace references. Each class clones itself by creating a blank instance and calling
 * CloneDataFrom, which runs up the inheritance chain before copying that level's own fields. Child
 * lists stay null until the first add, and the public read accessors hand out shared empty
 * collections instead of allocating. Within each class, visiting, child enumeration, cloning and
 * ReplaceChild work over the same child fields, so a new child field must be handled in all of
 * them.
 */
namespace DevExpress.SolriNex.StructuralParser {
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using DevExpress.SolriNex.StructuralParser;

	#region LiteXmlElement
	[Serializable]
	class LiteXmlElement : LiteXmlNode, IXmlElement {
		#region Ctor
		public LiteXmlElement() {
		}
		#endregion
		#region Overrides
		protected override void Accept(IElementVisitor visitor) {
		}
		protected override IEnumerable<IElement> GetAllChildren() {
			yield break;
		}
		#endregion
		#region ILiteElement Members
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteXmlElement it = new LiteXmlElement();
			it.CloneDataFrom(this, options);
			return it;
		}
		#endregion
		#region IElement members
		/// <summary>
		/// Returns null without a resolver; otherwise it passes itself as an IXmlNode, so the
		/// resolver handles it as an XML node.
		/// </summary>
		public override IElement Resolve(ISourceTreeResolver resolver) {
			if (resolver == null)
				return null;
			return resolver.Resolve((IXmlNode)this);
		}
		#endregion
		#region LiteElement members
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
			// nothing to replace
		}
		#endregion
		#region ILiteElement members
		public override LanguageElementType ElementType { get { return LanguageElementType.XmlDocElement; } }
		public override int ImageIndex { get { return 134; } }
		#endregion
	}
	#endregion
	#region LiteHtmlElement
	[Serializable]
	class LiteHtmlElement : LiteXmlElement, IHtmlElement {
		private LiteHtmlAttributeCollection _Attributes;
		private IElementCollection _ChildrenList;

		#region Ctor
		public LiteHtmlElement() {
		}
		#endregion
		#region Overrides
		/// <summary>
		/// Attributes are visited before children, and GetAllChildren below yields them in the same
		/// order.
		/// </summary>
		protected override void Accept(IElementVisitor visitor) {
			if (_Attributes != null)
				LiteModelUtils.VisitNodeList(_Attributes, visitor);
			if (_ChildrenList != null)
				LiteModelUtils.VisitNodeList(_ChildrenList, visitor);
		}
		protected override IEnumerable<IElement> GetAllChildren() {
			if (_Attributes != null)
				foreach (IElement element in _Attributes)
					yield return element;
			if (_ChildrenList != null)
				foreach (IElement element in _ChildrenList)
					yield return element;
		}
		/// <summary>
		/// Base data is copied first. The lists are copied only when the source is itself an HTML
		/// element, and each deep copy is passed to SetParent with this element.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is LiteHtmlElement))
				return;
			LiteHtmlElement it = (LiteHtmlElement)source;
			if (it._Attributes != null) {
				_Attributes = it._Attributes.DeepClone(options) as LiteHtmlAttributeCollection;
				SetParent(_Attributes);
			}
			if (it._ChildrenList != null) {
				_ChildrenList = it._ChildrenList.DeepClone(options);
				SetParent(_ChildrenList);
			}
		}
		#endregion
		#region LiteElement Overrides
		/// <summary>
		/// Children are searched before attributes, so an element found in the children is replaced
		/// there and the attributes are not checked. If neither list holds it, the base class
		/// handles the request.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
			if (LiteElementHelper.Contains(this._ChildrenList, oldElement))
				LiteElementHelper.Replace(this._ChildrenList, oldElement, newElement);
			else if (LiteElementHelper.Contains(this._Attributes, oldElement))
				LiteElementHelper.Replace(this._Attributes, oldElement, newElement);
			else
				base.ReplaceChild(oldElement, newElement);
		}
		/// <summary>
		/// Goes through ChildrenList rather than the field, so the first child creates the list; a
		/// null element is ignored.
		/// </summary>
		public override void AddChild(LiteElement element) {
			if (element == null)
				return;
			LiteElementHelper.AddElement(this, ChildrenList, element);
		}
		#endregion

		#region IHtmlElement Members
		/// <summary>
		/// Interface entry point. An attribute that is not a LiteHtmlAttribute becomes null through
		/// the cast and is then ignored by the overload below.
		/// </summary>
		public void AddAttribute(IHtmlAttribute attribute) {
			AddAttribute(attribute as LiteHtmlAttribute);
		}
		#endregion

		public void AddAttribute(LiteHtmlAttribute attribute) {
			if (attribute == null)
				return;
			LiteElementHelper.AddElement(this, HtmlAttributes, attribute);
		}
		/// <summary>
		/// Works on the raw field, so it does not create the attribute list when no attribute was
		/// ever added.
		/// </summary>
		public void RemoveAttribute(LiteHtmlAttribute attribute) {
			LiteElementHelper.RemoveElement(_Attributes, attribute);
		}
		#region ILiteElement Members
		[global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteHtmlElement it = new LiteHtmlElement();
			it.CloneDataFrom(this, options);
			return it;
		}
		#endregion

		#region Attribute Management
		/// <summary>
		/// Creating accessor used when adding. Readers use Attributes instead, which returns a
		/// shared empty collection rather than allocating.
		/// </summary>
		LiteHtmlAttributeCollection HtmlAttributes {
			get {
				if (_Attributes == null)
					_Attributes = new LiteHtmlAttributeCollection();
				return _Attributes;
			}
		}
		#endregion
		#region ChildrenList Management
		IElementCollection ChildrenList {
			get {
				if (_ChildrenList == null)
					_ChildrenList = new IElementCollection();
				return _ChildrenList;
			}
		}
		#endregion
		#region IElement Members
		/// <summary>
		/// Returns the shared empty collection until a child is added, so reading never allocates.
		/// </summary>
		public override IElementCollection CodeChildren {
		  get {
			  if (_ChildrenList == null)
				  return EmptyLiteElements.EmptyIElementCollection;
			  return _ChildrenList;
			}
		}
		#endregion
		#region IHtmlElement Members
		public IHtmlAttributeCollection Attributes {
			get {
				if (_Attributes == null)
					return EmptyLiteElements.EmptyIHtmlAttributeCollection;
				return _Attributes;
			}
		}
		#endregion
	}
	#endregion
	#region LiteAspCodeEmbedding
	[Serializable]
	class LiteAspCodeEmbedding : LiteHtmlElement, IAspCodeEmbedding {
		private IElementCollection _ChildrenList;
		#region Ctor
		public LiteAspCodeEmbedding() {
		}
		#endregion
		#region Overrides
		protected override void Accept(IElementVisitor visitor) {
			if (_ChildrenList != null)
				LiteModelUtils.VisitNodeList(_ChildrenList, visitor);
		}
		protected override IEnumerable<IElement> GetAllChildren() {
			if (_ChildrenList != null)
				foreach (IElement element in _ChildrenList)
					yield return element;
		}
		/// <summary>
		/// The base call copies the inherited attributes and children. This level then deep-copies
		/// its own list, but only when the source is an ASP embedding.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is LiteAspCodeEmbedding))
				return;
			LiteAspCodeEmbedding it = (LiteAspCodeEmbedding)source;
			if (it._ChildrenList != null) {
				_ChildrenList = it._ChildrenList.DeepClone(options);
				SetParent(_ChildrenList);
			}
		}
		#endregion
		#region LiteElement Overrides
		public override void AddChild(LiteElement element) {
			if (element == null)
				return;
			LiteElementHelper.AddElement(this, ChildrenList, element);
		}
		/// <summary>
		/// Checks this class's own list first, then falls back to the HTML element's search of its
		/// children and attributes.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
			if (LiteElementHelper.Contains(this._ChildrenList, oldElement))
				LiteElementHelper.Replace(this._ChildrenList, oldElement, newElement);
			else
				base.ReplaceChild(oldElement, newElement);
		}
		#endregion

		#region ILiteElement Members
		[global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteAspCodeEmbedding it = new LiteAspCodeEmbedding();
			it.CloneDataFrom(this, options);
			return it;
		}
		#endregion
		#region IElement Members
		public override IElement Resolve(ISourceTreeResolver resolver) {
			if (resolver == null)
				return null;
			return resolver.Resolve((IXmlNode)this);
		}
		#endregion
		#region ChildrenList Management
		IElementCollection ChildrenList {
			get {
				if (_ChildrenList == null)
					_ChildrenList = new IElementCollection();
				return _ChildrenList;
			}
		}
		#endregion
		#region IElement Members
		public override IElementCollection CodeChildren {
		  get {
			  if (_ChildrenList == null)
				  return EmptyLiteElements.EmptyIElementCollection;
				return _ChildrenList;
			}
		}
		#endregion
		#region ILiteElement members
		public override LanguageElementType ElementType { get { return LanguageElementType.AspCodeEmbedding; } }
		public override int ImageIndex { get { return 7; } }
		#endregion
	}
	#endregion
	#region LiteNamespaceReference
	[Serializable]
	class LiteNamespaceReference : LiteSolidElement, INamespaceReference {
		string _Name;
		LiteElementReferenceExpression _NameExpression;
		LiteExpression _Expression;
		#region Ctors
		/// <summary>
		/// Parameterless constructor used by Clone, which fills the instance through CloneDataFrom.
		/// </summary>
		protected LiteNamespaceReference() {
		}
		public LiteNamespaceReference(string name, LiteExpression expression) {
			_Name = name;
			SetExpression(expression);
		}
		public LiteNamespaceReference(LiteElementReferenceExpression nameExpression, LiteExpression expression) {
			SetNameExpression(nameExpression);
			SetExpression(expression);
		}
		#endregion
		protected override void Accept(IElementVisitor visitor) {
			if (_NameExpression != null)
				visitor.Visit(_NameExpression);
			if (_Expression != null)
				visitor.Visit(_Expression);
		}
		protected override IEnumerable<IElement> GetAllChildren() {
			if (_NameExpression != null)
				yield return _NameExpression;
			if (_Expression != null)
				yield return _Expression;
		}
		/// <summary>
		/// Assigning null clears the slot, and a non-null expression gets this element as its
		/// parent. Constructors, cloning and ReplaceChild all assign the expressions through these
		/// two setters.
		/// </summary>
		protected void SetNameExpression(LiteElementReferenceExpression expression) {
			_NameExpression = expression;
			if (_NameExpression != null)
				_NameExpression.SetParent(this);
		}
		protected void SetExpression(LiteExpression expression) {
			_Expression = expression;
			if (_Expression != null)
				_Expression.SetParent(this);
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is LiteNamespaceReference))
				return;
			LiteNamespaceReference it = (LiteNamespaceReference)source;
			// The name string is copied as is, while the expressions are cloned, so the copy has
			// its own child elements.
			_Name = it._Name;
			if (it._NameExpression != null)
				SetNameExpression(it._NameExpression.Clone(options) as LiteElementReferenceExpression);
			if (it._Expression != null)
				SetExpression(it._Expression.Clone(options) as LiteExpression);
		}
		/// <summary>
		/// A replacement of the wrong type becomes null through the cast and empties the slot. An
		/// element that is neither child is ignored.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
			if (this._NameExpression == oldElement)
				SetNameExpression(newElement as LiteElementReferenceExpression);
			else if (this._Expression == oldElement)
				SetExpression(newElement as LiteExpression);
		}
		#region ILiteElement Members
		[global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteNamespaceReference it = new LiteNamespaceReference();
			it.CloneDataFrom(this, options);
			return it;
		}
		#endregion
		#region ILiteNamedElement Members
		/// <summary>
		/// The name expression takes precedence when present. The setter writes only the string, so
		/// with a name expression naming Foo, setting Name to Bar still reads back Foo.
		/// </summary>
		public override string Name {
			get {
				if (_NameExpression != null)
					return _NameExpression.Name;
				return _Name;
			}
			set {
				_Name = value;
			}
		}
		#endregion
		#region INamespaceReference Members
		public virtual bool IsAlias { get { return false; } }
		public virtual IExpression NameExpression { get { return _NameExpression; } }
		public virtual IExpression Expression { get { return _Expression; } }
		#endregion
		#region ILiteElement members
		public override LanguageElementType ElementType { get { return LanguageElementType.NamespaceReference; } }
		public override int ImageIndex { get { return 53; } }
		#endregion
	}
	#endregion
}
