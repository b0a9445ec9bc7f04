/*
 * Defines parse-tree nodes for a function pointer type and for a chain of generic, plain,
 * qualified, C++-qualified and pointer name references, each keeping its child nodes parented to
 * itself. Each class exposes its children in one order two ways: by passing them to a visitor in
 * Accept and by yielding them from GetAllChildren, with the base class's children first. Cloning
 * runs through Clone, which builds an empty instance and calls CloneDataFrom. Each level copies
 * its base's data first, then its own fields, deep-cloning child nodes and reparenting them.
 * ReplaceChild swaps a direct child through the same setters used when the node is built, and
 * FullSignature joins a reference's signature onto its source's.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
namespace DevExpress.SolriNex.StructuralParser {
	#region LiteFunctionPointerTypeReference
	/// <summary>
	/// Type node for a function pointer, holding a return type and a parameter list, both optional
	/// and both parented to this node.
	/// </summary>
	[Serializable]
	internal class LiteFunctionPointerTypeReference : LiteTypeReferenceExpression, IFunctionPointerTypeReference {
		/// <summary>
		/// Created only on demand by the Parameters getter or by cloning, so a node that never had
		/// parameters keeps this null.
		/// </summary>
		private IElementCollection _Parameters;
		private LiteTypeReferenceExpression _ReturnType;
		/// <summary>
		/// Visits the base children, then the return type, then each parameter, in the same order
		/// GetAllChildren yields them.
		/// </summary>
		protected override void Accept(IElementVisitor visitor) {
			base.Accept(visitor);
			if(_ReturnType != null)
				visitor.Visit(_ReturnType);
			if(_Parameters != null)
				LiteModelUtils.VisitNodeList(_Parameters, visitor);
		}
		/// <summary>
		/// Wrapper so the iterator below can enumerate the base children before adding its own.
		/// </summary>
		private IEnumerable<IElement> GetBaseAllChildren() { return base.GetAllChildren(); }
		protected override IEnumerable<IElement> GetAllChildren() {
			foreach (IElement element in GetBaseAllChildren()) {
				yield return element;
			}
			if (_ReturnType != null) {
				yield return _ReturnType;
			}
			if (_Parameters != null) {
				foreach (IElement element in _Parameters) {
					yield return element;
				}
			}
		}
		/// <summary>
		/// Any source that is not null still has its base data copied before the type check, so
		/// cloning from an unrelated element type fills only the inherited part. The return type
		/// and parameters are deep-cloned, so the copy shares no child nodes with the source.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if(source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is LiteFunctionPointerTypeReference))
				return;
			LiteFunctionPointerTypeReference functionPointerTypeReference =(LiteFunctionPointerTypeReference)source;
			if(functionPointerTypeReference._ReturnType != null) {
				SetReturnType((functionPointerTypeReference._ReturnType.Clone(options)) as LiteTypeReferenceExpression);
			}
			if(functionPointerTypeReference._Parameters != null) {
				_Parameters = functionPointerTypeReference._Parameters.DeepClone(options);
				// Reparents the cloned parameters to this node; without this they would still
				// point at the parent chosen during the deep clone.
				SetParent(_Parameters);
			}
		}
		public override void AddTypeArgument(ITypeReferenceExpression argument) {
		}
		/// <summary>
		/// A null argument is ignored rather than clearing the return type, so the current return
		/// type stays in place.
		/// </summary>
		public void SetReturnType(LiteTypeReferenceExpression returnType) {
			if(returnType == null)
				return;
			_ReturnType = returnType;
			_ReturnType.SetParent(this);
		}
		public void AddParameter(IElement parameter) {
			if(parameter == null)
				return;
			// Goes through the Parameters property so the list is created on the first add.
			LiteElementHelper.AddElement(this, Parameters, parameter as LiteElement);
		}
		/// <summary>
		/// The return type is checked first. When the new element is not a
		/// LiteTypeReferenceExpression, the cast yields null and SetReturnType keeps the old return
		/// type. A parameter is replaced only if it is actually in the list.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
			if(_ReturnType == oldElement) {
				SetReturnType(newElement as LiteTypeReferenceExpression);
				return;
			}
			if(LiteElementHelper.Contains(_Parameters, oldElement))
				LiteElementHelper.Replace(_Parameters, oldElement, newElement);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			// Built with the parameterless constructor; all state then comes from CloneDataFrom.
			LiteFunctionPointerTypeReference result =new LiteFunctionPointerTypeReference();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override IElement Resolve(ISourceTreeResolver resolver) {
			return null;
		}
		/// <summary>
		/// Lazily creates the list, so reading this property allocates one even when no parameters
		/// are ever added.
		/// </summary>
		public IElementCollection Parameters { get {
				if(_Parameters == null)
					_Parameters = new IElementCollection();
				return _Parameters;
			}
		}
		/// <summary>
		/// Reads the field directly so that counting never allocates a list; an unset list counts
		/// as 0.
		/// </summary>
		public int ParametersCount { get { return _Parameters == null ? 0 : _Parameters.Count; } }
		public override LanguageElementType ElementType { get { return LanguageElementType.FunctionPointerTypeReference; } }
		public LiteTypeReferenceExpression ReturnType { get { return _ReturnType; } }
		ITypeReferenceExpression IFunctionPointerTypeReference.ReturnType { get { return _ReturnType; } }
	}
	#endregion
	#region LiteElementReferenceExpression
	/// <summary>
	/// Reference to an element by name, with a flag recording whether the reference is modified.
	/// Both values are copied on cloning and are otherwise set only through the constructors and
	/// properties.
	/// </summary>
	[Serializable]
	internal class LiteElementReferenceExpression : LiteReferenceExpression, IElementReferenceExpression {
		private string _Name;
		private bool _IsModified;
		/// <summary>
		/// Used only by Clone, which fills the name and flag through CloneDataFrom afterward.
		/// </summary>
		protected LiteElementReferenceExpression() {
		}
		public LiteElementReferenceExpression(string name)
			: this(name, false) {
		}
		public LiteElementReferenceExpression(string name, bool isModified) {
			_Name = name;
			_IsModified = isModified;
		}
		protected override void Accept(IElementVisitor visitor) {
			base.Accept(visitor);
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if(source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is LiteElementReferenceExpression))
				return;
			// Name and flag are plain values copied as is; child nodes such as the name qualifier
			// and type arguments are cloned by the base classes.
			LiteElementReferenceExpression reference =(LiteElementReferenceExpression)source;
			_Name = reference._Name;
			_IsModified = reference._IsModified;
		}
		/// <summary>
		/// A plain name reference has no children of its own to replace. The name qualifier is
		/// replaced through the base handling; type arguments are not replaced through this path.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) { base.ReplaceChild(oldElement, newElement); }
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteElementReferenceExpression result =new LiteElementReferenceExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override IElement Resolve(ISourceTreeResolver resolver) {
			// The cast selects the resolver's element-reference overload; with no resolver the
			// result is null.
			return resolver == null ? null : resolver.Resolve((IElementReferenceExpression)this);
		} 
		public override LanguageElementType ElementType { get { return LanguageElementType.ElementReferenceExpression; } }
		public override int ImageIndex { get { return 96; } }
		public override string Name { get { return _Name; } set { _Name = value; } }
		public bool IsModified { get { return _IsModified; } set { _IsModified = value; } }
	}
	#endregion
	#region LiteQualifiedElementReferenceExpression
	/// <summary>
	/// Name reference reached through a source expression. Overriding Source is what makes
	/// FullSignature prefix the source's signature.
	/// </summary>
	[Serializable]
	internal class LiteQualifiedElementReferenceExpression : LiteElementReferenceExpression, IQualifiedElementReferenceExpression {
		private LiteExpression _Source;
		protected LiteQualifiedElementReferenceExpression() {
		}
		public LiteQualifiedElementReferenceExpression(LiteExpression source, string name)
			: this(source, name, false) {
		}
		public LiteQualifiedElementReferenceExpression(LiteExpression source, string name, bool isModified)
			: base(name, isModified) {
			SetSource(source);
		}
		/// <summary>
		/// Unlike SetReturnType, a null source is stored, which clears the source.
		/// </summary>
		protected void SetSource(LiteExpression source) {
			_Source = source;
			if(_Source == null)
				return;
			_Source.SetParent(this);
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if(source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is LiteQualifiedElementReferenceExpression))
				return;
			LiteQualifiedElementReferenceExpression reference =(LiteQualifiedElementReferenceExpression)source;
			// A source that is not a LiteExpression becomes null after the cast, so the clone ends
			// up without a source.
			if(reference._Source != null)
				SetSource(reference._Source.Clone(options) as LiteExpression);
		}
		/// <summary>
		/// Visits base children, meaning the type arguments and name qualifier, before the source,
		/// matching GetAllChildren.
		/// </summary>
		protected override void Accept(IElementVisitor visitor) {
			base.Accept(visitor);
			if(_Source != null)
				visitor.Visit(_Source);
		}
		private IEnumerable<IElement> GetBaseAllChildren() {
			return base.GetAllChildren();
		}
		protected override IEnumerable<IElement> GetAllChildren() {
			foreach (IElement element in GetBaseAllChildren()) {
				yield return element;
			}
			if (_Source != null)
				yield return _Source;
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
			// The source is matched first. Anything else falls through to the base handling, which
			// replaces the name qualifier.
			if(oldElement == _Source) {
				SetSource(newElement as LiteExpression);
				return;
			}
			base.ReplaceChild(oldElement, newElement);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteQualifiedElementReferenceExpression result =new LiteQualifiedElementReferenceExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override IExpression Source { get { return _Source; } }
	}
	#endregion
	/// <summary>
	/// C++ form of a qualified reference; it keeps the source and name handling of its base and
	/// changes only its element type, image index and Resolve.
	/// </summary>
	[Serializable]
	internal class LiteCppQualifiedElementReferenceExpression : LiteQualifiedElementReferenceExpression, ICppQualifiedElementReferenceExpression {
		protected LiteCppQualifiedElementReferenceExpression() {
		}
		public LiteCppQualifiedElementReferenceExpression(LiteExpression source, string name)
			: base(source, name) {
		}
		public LiteCppQualifiedElementReferenceExpression(LiteExpression source, string name, bool isModified)
			: base(source, name, isModified) {
		}
		/// <summary>
		/// Same dispatch as the base Resolve: the cast picks the element-reference overload and a
		/// null resolver gives null.
		/// </summary>
		public override IElement Resolve(ISourceTreeResolver resolver) {
			if(resolver != null)
				return resolver.Resolve((IElementReferenceExpression)this);
			else return null;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteCppQualifiedElementReferenceExpression result =new LiteCppQualifiedElementReferenceExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.CppQualifiedElementReference; } }
		public override int ImageIndex { get { return 18; } }
	}
	/// <summary>
	/// Pointer form of the C++ qualified reference; it shares the same image index and differs only
	/// in element type and Clone.
	/// </summary>
	[Serializable]
	internal class LitePointerElementReference : LiteCppQualifiedElementReferenceExpression, IPointerElementReference {
		protected LitePointerElementReference() {
		}
		public LitePointerElementReference(LiteExpression source, string name)
			: base(source, name) {
		}
		public LitePointerElementReference(LiteExpression source, string name, bool isModified)
			: base(source, name, isModified) {
		}
		public override IElement Resolve(ISourceTreeResolver resolver) {
			if(resolver != null)
				return resolver.Resolve((IElementReferenceExpression)this);
			else return null;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LitePointerElementReference result =new LitePointerElementReference();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.PointerElementReference; } }
		public override int ImageIndex { get { return 18; } }
	}
	#region LiteGenericExpression
	/// <summary>
	/// Base for expressions that can carry type arguments, plus a separately stored type arity.
	/// </summary>
	[Serializable]
	internal abstract class LiteGenericExpression : LiteExpression, IGenericExpression {
		private LiteTypeReferenceExpressionCollection _TypeArgumentsList;
		private int _TypeArity;
		/// <summary>
		/// Visits only the type arguments; the base Accept is not called here.
		/// </summary>
		protected override void Accept(IElementVisitor visitor) {
			if(_TypeArgumentsList != null)
				LiteModelUtils.VisitNodeList(_TypeArgumentsList, visitor);
		}
		protected override IEnumerable<IElement> GetAllChildren() {
			if (_TypeArgumentsList != null) {
				foreach (IElement element in _TypeArgumentsList) {
					yield return element;
				}
			}
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if(source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is LiteGenericExpression))
				return;
			LiteGenericExpression expression =(LiteGenericExpression)source;
			if(expression._TypeArgumentsList != null) {
				_TypeArgumentsList = expression._TypeArgumentsList.DeepClone(options) as LiteTypeReferenceExpressionCollection;
				SetParent(_TypeArgumentsList);
			}
			// The arity is copied as a plain value and is not derived from the cloned argument
			// list.
			_TypeArity = expression.TypeArity;
		}
		/// <summary>
		/// Only replaces an element that is in the type-argument list; a null list means nothing
		/// matches.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
			if(LiteElementHelper.Contains(_TypeArgumentsList, oldElement))
				LiteElementHelper.Replace(_TypeArgumentsList, oldElement, newElement);
		}
		public void AddTypeArgument(LiteTypeReferenceExpression argument) {
			if(argument == null)
				return;
			LiteElementHelper.AddElement(this, TypeArgumentsList, argument);
		}
		public void RemoveTypeArgument(LiteTypeReferenceExpression argument) {
			// Works on the field, so removing from a node that never had arguments creates no
			// list.
			LiteElementHelper.RemoveElement(_TypeArgumentsList, argument);
		}
		private LiteTypeReferenceExpressionCollection TypeArgumentsList {
			get {
				if(_TypeArgumentsList == null)
					_TypeArgumentsList = new LiteTypeReferenceExpressionCollection();
				return _TypeArgumentsList;
			}
		}
		/// <summary>
		/// True only when at least one argument is in the list. TypeArity does not affect this: a
		/// node with TypeArity 2 and no arguments reports false.
		/// </summary>
		public bool IsGeneric { get { return _TypeArgumentsList != null && _TypeArgumentsList.Count > 0; } }
		public ITypeReferenceExpressionCollection TypeArguments {
			// Returns a shared empty collection instead of allocating one when no arguments were
			// added.
			get { return _TypeArgumentsList != null ? _TypeArgumentsList : EmptyLiteElements.EmptyITypeReferenceExpressionCollection; }
		}
		public int TypeArity { get { return _TypeArity; } set { _TypeArity = value; } }
	}
	#endregion
	#region LiteReferenceExpression
	/// <summary>
	/// Adds an optional name qualifier and a multiplication-operator flag to generic expressions,
	/// and builds the dotted full signature.
	/// </summary>
	[Serializable]
	internal abstract class LiteReferenceExpression : LiteGenericExpression, IReferenceExpression {
		private LiteExpression _NameQualifier;
		private bool _IsMulOperator;
		/// <summary>
		/// Visits type arguments through the base, then the name qualifier, matching
		/// GetAllChildren.
		/// </summary>
		protected override void Accept(IElementVisitor visitor) {
			base.Accept(visitor);
			if(_NameQualifier != null)
				visitor.Visit(_NameQualifier);
		}
		private IEnumerable<IElement> GetBaseAllChildren() { return base.GetAllChildren(); }
		protected override IEnumerable<IElement> GetAllChildren() {
			foreach (IElement element in GetBaseAllChildren()) {
				yield return element;
			}
			if (_NameQualifier != null)
				yield return _NameQualifier;
		}
		/// <summary>
		/// A null expression clears the qualifier, and the setter of NameQualifier relies on that.
		/// A value that is not a LiteExpression becomes null through the cast.
		/// </summary>
		protected void SetNameQualifier(LiteExpression expression) {
			_NameQualifier = expression;
			if(_NameQualifier == null)
				return;
			_NameQualifier.SetParent(this);
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if(source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is LiteReferenceExpression))
				return;
			LiteReferenceExpression reference =(LiteReferenceExpression)source;
			_IsMulOperator = reference._IsMulOperator;
			if(reference._NameQualifier != null)
				SetNameQualifier(reference._NameQualifier.Clone(options) as LiteExpression);
		}
		/// <summary>
		/// Handles only the name qualifier; the base type-argument replacement is not called from
		/// here.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
			if(_NameQualifier == oldElement)
				SetNameQualifier(newElement as LiteExpression);
		}
		/// <summary>
		/// Returns null here, so only subclasses that override it, such as the qualified reference,
		/// get a prefix in FullSignature.
		/// </summary>
		public virtual IExpression Source { get { return null; } }
		public IExpression NameQualifier { get { return _NameQualifier; } set { SetNameQualifier(value as LiteExpression); } }
		public string QuaifiedName { get { return FullSignature; } }
		public bool IsMulOperator { get { return _IsMulOperator; } set { _IsMulOperator = value; } }
		/// <summary>
		/// Example: if Source is a reference whose FullSignature is "a.b" and this part is "c", the
		/// result is "a.b.c". Because the source's FullSignature recurses the same way, a chain of
		/// qualified references joins every level. When Source is not an IReferenceExpression, or
		/// its signature is null or empty, only this node's part is returned.
		/// </summary>
		public virtual string FullSignature {
			get {
				string signaturePart =GetSignaturePart();
				if(Source == null)
					return signaturePart;
				string sourceSignature = String.Empty;
				if(Source != null && Source is IReferenceExpression)
					sourceSignature = ((IReferenceExpression)Source).FullSignature;
				if(sourceSignature == null || sourceSignature.Length == 0)
					return signaturePart;
				return String.Format("{0}.{1}", sourceSignature, signaturePart);
			}
		}
	}
	#endregion
}
