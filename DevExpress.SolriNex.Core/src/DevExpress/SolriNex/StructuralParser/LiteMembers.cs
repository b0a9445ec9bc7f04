/*
 * Defines lightweight syntax-tree nodes for enum members, events, page-declared fields, primitive
 * literals, template parameters, special parameters, and body-less or special constructor,
 * destructor and finalizer methods. Every class clones itself the same way. Clone makes an empty
 * instance through the protected parameterless constructor, then CloneDataFrom copies the base
 * data before the class's own fields. Child nodes live in private fields, and every assignment
 * goes through a Set method that points the child's parent at the owner. Accept, GetAllChildren,
 * ReplaceChild and CloneDataFrom each cover the same child fields in the same order, so a new
 * child field has to be added to all four.
 */
using System;
using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A member of an enumeration and its value.
	/// </summary>
	[Serializable]
	internal class LiteEnumElement : LiteMemberElement, IEnumElement
	{
		/// <summary>
		/// Null when the member has no explicit value; every assignment goes through
		/// SetValueExpression.
		/// </summary>
		LiteExpression _ValueExpression;

		/// <summary>
		/// Used only by Clone, which fills the empty instance through CloneDataFrom.
		/// </summary>
		protected LiteEnumElement()
		{
		}
		public LiteEnumElement(string name) : base(name)
		{
		}
		/// <summary>
		/// Makes the new value's parent this member; a null value just clears the field, and the
		/// node previously held is left as it was.
		/// </summary>
		protected void SetValueExpression(LiteExpression value)
		{
			_ValueExpression = value;
			if (value != null)
				value.SetParent(this);
		}
		/// <summary>
		/// Visits the base content first and then the value expression, the same order
		/// GetAllChildren yields them.
		/// </summary>
		protected override void Accept(IElementVisitor visitor)
		{
			base.Accept(visitor);
			if (_ValueExpression != null)
				visitor.Visit(_ValueExpression);
		}
		/// <summary>
		/// Calls base.GetAllChildren outside the iterator below, because base access inside an
		/// iterator body produces unverifiable code.
		/// </summary>
		IEnumerable<IElement> GetBaseChildren()
		{
			return base.GetAllChildren();
		}
		/// <summary>
		/// Yields the base children and then the value expression if present; for a member written
		/// "A = 5" the literal 5 comes last.
		/// </summary>
		protected override IEnumerable<IElement> GetAllChildren()
		{
			foreach (IElement child in GetBaseChildren())
				yield return child;
			if (_ValueExpression != null)
				yield return _ValueExpression;
		}
		/// <summary>
		/// Copies base data first, then deep-clones the value expression with the same options and
		/// parents the copy to this member. A null source returns before anything is copied, and a
		/// source of another class gets only the base copy.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteEnumElement element = source as LiteEnumElement;
			if (element == null)
				return;
			if (element._ValueExpression != null)
				SetValueExpression(element._ValueExpression.Clone(options) as LiteExpression);
		}
		/// <summary>
		/// Matches by reference. If the old node is the value expression, the new node takes its
		/// place; a new node that is not a LiteExpression leaves the value null. Any other node
		/// goes to the base class.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (oldElement == null)
				return;
			if (_ValueExpression == oldElement)
			{
				SetValueExpression(newElement as LiteExpression);
				return;
			}
			base.ReplaceChild(oldElement, newElement);
		}
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteEnumElement result = new LiteEnumElement();
			result.CloneDataFrom(this, options);
			return result;
		}
		public IExpression ValueExpression { get { return _ValueExpression; } }
		public override LanguageElementType ElementType { get { return LanguageElementType.EnumElement; } }
		public override int ImageIndex { get { return 15; } }
		/// <summary>
		/// Goes through SetValueExpression so that the value's parent is this member.
		/// </summary>
		public LiteEnumElement(string name, LiteExpression valueExpression) : base(name)
		{
			SetValueExpression(valueExpression);
		}
	}
	/// <summary>
	/// An event: its type, parameters, initializer and accessors.
	/// </summary>
	[Serializable]
	internal class LiteEventElement : LiteMemberElement, IEventElement
	{
		/// <summary>
		/// Each child below is null when absent and gets this event as its parent through its Set
		/// method.
		/// </summary>
		LiteTypeReferenceExpression _EventType;
		LiteExpression _InitializerExpression;
		/// <summary>
		/// The accessors are stored as LiteElement and read back as IMethodElement by cast, so a
		/// stored node of another kind reads as null through AddMethod, RemoveMethod and
		/// RaiseMethod.
		/// </summary>
		LiteElement _AddMethodElement;
		LiteElement _RemoveMethodElement;
		LiteElement _RaiseMethodElement;
		/// <summary>
		/// Null until AddParameter, SetParameters or CloneDataFrom fills it; while null, Parameters
		/// returns a shared empty collection.
		/// </summary>
		LiteParameterElementCollection _ParameterList;

		protected LiteEventElement()
		{
		}
		public LiteEventElement(string name, LiteTypeReferenceExpression eventType) : base(name)
		{
			SetEventType(eventType);
		}
		protected void SetEventType(LiteTypeReferenceExpression value)
		{
			_EventType = value;
			if (value != null)
				value.SetParent(this);
		}
		protected void SetInitializerExpression(LiteExpression value)
		{
			_InitializerExpression = value;
			if (value != null)
				value.SetParent(this);
		}
		protected void SetAddMethodElement(LiteElement value)
		{
			_AddMethodElement = value;
			if (value != null)
				value.SetParent(this);
		}
		protected void SetRemoveMethodElement(LiteElement value)
		{
			_RemoveMethodElement = value;
			if (value != null)
				value.SetParent(this);
		}
		protected void SetRaiseMethodElement(LiteElement value)
		{
			_RaiseMethodElement = value;
			if (value != null)
				value.SetParent(this);
		}
		/// <summary>
		/// Null items are ignored and the first call creates the list. The item's parent is set to
		/// this event, not to the collection.
		/// </summary>
		public void AddParameter(LiteParameterElement item)
		{
			if (item == null)
				return;
			if (_ParameterList == null)
				_ParameterList = new LiteParameterElementCollection();
			_ParameterList.Add(item);
			item.SetParent(this);
		}
		/// <summary>
		/// Order is base, type, initializer, add, remove, raise, then each parameter;
		/// GetAllChildren yields in the same order.
		/// </summary>
		protected override void Accept(IElementVisitor visitor)
		{
			base.Accept(visitor);
			if (_EventType != null)
				visitor.Visit(_EventType);
			if (_InitializerExpression != null)
				visitor.Visit(_InitializerExpression);
			if (_AddMethodElement != null)
				visitor.Visit(_AddMethodElement);
			if (_RemoveMethodElement != null)
				visitor.Visit(_RemoveMethodElement);
			if (_RaiseMethodElement != null)
				visitor.Visit(_RaiseMethodElement);
			if (_ParameterList != null)
				LiteModelUtils.VisitNodeList(_ParameterList, visitor);
		}
		/// <summary>
		/// Keeps base access out of the iterator below, for the same reason as in the enum member
		/// class.
		/// </summary>
		IEnumerable<IElement> GetBaseChildren()
		{
			return base.GetAllChildren();
		}
		/// <summary>
		/// Absent children are skipped, so an event with only a type yields the base children and
		/// then the type.
		/// </summary>
		protected override IEnumerable<IElement> GetAllChildren()
		{
			foreach (IElement child in GetBaseChildren())
				yield return child;
			if (_EventType != null)
				yield return _EventType;
			if (_InitializerExpression != null)
				yield return _InitializerExpression;
			if (_AddMethodElement != null)
				yield return _AddMethodElement;
			if (_RemoveMethodElement != null)
				yield return _RemoveMethodElement;
			if (_RaiseMethodElement != null)
				yield return _RaiseMethodElement;
			if (_ParameterList != null)
				foreach (IElement child in _ParameterList)
					yield return child;
		}
		/// <summary>
		/// A null source returns before anything is copied, and a source of another class gets only
		/// the base copy. Each single child is cloned with the same options and set through its Set
		/// method, which parents it to this event; the parameter list is deep-cloned as a whole
		/// rather than item by item.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteEventElement element = source as LiteEventElement;
			if (element == null)
				return;
			if (element._EventType != null)
				SetEventType(element._EventType.Clone(options) as LiteTypeReferenceExpression);
			if (element._InitializerExpression != null)
				SetInitializerExpression(element._InitializerExpression.Clone(options) as LiteExpression);
			if (element._AddMethodElement != null)
				SetAddMethodElement(element._AddMethodElement.Clone(options) as LiteElement);
			if (element._RemoveMethodElement != null)
				SetRemoveMethodElement(element._RemoveMethodElement.Clone(options) as LiteElement);
			if (element._RaiseMethodElement != null)
				SetRaiseMethodElement(element._RaiseMethodElement.Clone(options) as LiteElement);
			if (element._ParameterList != null)
			{
				_ParameterList = element._ParameterList.DeepClone(options) as LiteParameterElementCollection;
				SetParent(_ParameterList);
			}
		}
		/// <summary>
		/// Checks the single children in field order and stops at the first reference match. A new
		/// node of the wrong type stores null in that slot. Only when none match is the parameter
		/// list searched, and after that the base class.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (oldElement == null)
				return;
			if (_EventType == oldElement)
			{
				SetEventType(newElement as LiteTypeReferenceExpression);
				return;
			}
			if (_InitializerExpression == oldElement)
			{
				SetInitializerExpression(newElement as LiteExpression);
				return;
			}
			if (_AddMethodElement == oldElement)
			{
				SetAddMethodElement(newElement as LiteElement);
				return;
			}
			if (_RemoveMethodElement == oldElement)
			{
				SetRemoveMethodElement(newElement as LiteElement);
				return;
			}
			if (_RaiseMethodElement == oldElement)
			{
				SetRaiseMethodElement(newElement as LiteElement);
				return;
			}
			if (LiteElementHelper.Contains(_ParameterList, oldElement))
			{
				LiteElementHelper.Replace(_ParameterList, oldElement, newElement);
				return;
			}
			base.ReplaceChild(oldElement, newElement);
		}
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteEventElement result = new LiteEventElement();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.Event; } }
		public override int ImageIndex { get { return 3; } }
		/// <summary>
		/// Replaces the whole list, dropping any parameters added before; passing null makes
		/// Parameters return the empty collection.
		/// </summary>
		public void SetParameters(LiteParameterElementCollection parameters)
		{
			_ParameterList = parameters;
			SetParent(parameters);
		}
		/// <summary>
		/// Never returns null.
		/// </summary>
		public IParameterElementCollection Parameters { get { return _ParameterList != null ? (IParameterElementCollection)_ParameterList : EmptyLiteElements.EmptyIParameterElementCollection; } }
		public ITypeReferenceExpression Type { get { return _EventType; } }
		/// <summary>
		/// The setter casts to LiteExpression, so a value of another implementation clears the
		/// initializer.
		/// </summary>
		public IElement Initializer { get { return _InitializerExpression; } set { SetInitializerExpression(value as LiteExpression); } }
		/// <summary>
		/// The accessor setters cast to LiteElement, so a value that is not one clears the slot.
		/// </summary>
		public IMethodElement AddMethod { get { return _AddMethodElement as IMethodElement; } set { SetAddMethodElement(value as LiteElement); } }
		public IMethodElement RemoveMethod { get { return _RemoveMethodElement as IMethodElement; } set { SetRemoveMethodElement(value as LiteElement); } }
		public IMethodElement RaiseMethod { get { return _RaiseMethodElement as IMethodElement; } set { SetRaiseMethodElement(value as LiteElement); } }
	}
	/// <summary>
	/// A field a page declares through a server tag; it links to the tag.
	/// </summary>
	[Serializable]
	internal class LiteAspxFieldElement : LiteFieldElement
	{
		/// <summary>
		/// Backs both RunAtServer and IsRunAtServer, so the two properties always agree;
		/// CloneDataFrom copies it.
		/// </summary>
		bool _RunAtServer;

		protected LiteAspxFieldElement()
		{
		}
		public LiteAspxFieldElement(string name, LiteTypeReferenceExpression type) : base(name, type)
		{
		}
		/// <summary>
		/// Only the server flag is added to the base copy; the tag link is not copied.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteAspxFieldElement element = source as LiteAspxFieldElement;
			if (element == null)
				return;
			_RunAtServer = element._RunAtServer;
		}
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteAspxFieldElement result = new LiteAspxFieldElement();
			result.CloneDataFrom(this, options);
			return result;
		}
		public bool RunAtServer { get { return _RunAtServer; } set { _RunAtServer = value; } }
		/// <summary>
		/// Not serialized and not copied by CloneDataFrom, so a deserialized or cloned field starts
		/// with no link.
		/// </summary>
		[NonSerialized]
		LanguageElement _NodeLink;
		/// <summary>
		/// The tag in the page the field stands for.
		/// </summary>
		public override IElement NodeLink { get { return _NodeLink; } set { _NodeLink = value as LanguageElement; } }
		/// <summary>
		/// Typed setter that stores the node without the cast the property setter applies.
		/// </summary>
		public void SetNodeLink(LanguageElement node)
		{
			_NodeLink = node;
		}
		/// <summary>
		/// Always true for this class.
		/// </summary>
		public override bool IsAspxTag { get { return true; } }
		public override bool IsRunAtServer { get { return _RunAtServer; } set { _RunAtServer = value; } }
	}
	/// <summary>
	/// A literal of a primitive type and its value.
	/// </summary>
	[Serializable]
	internal class LitePrimitiveExpression : LitePrimitiveExpressionBase
	{
		/// <summary>
		/// Value and PrimitiveValue both read and write this field.
		/// </summary>
		object _PrimitiveValue;

		public LitePrimitiveExpression()
		{
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LitePrimitiveExpression element = source as LitePrimitiveExpression;
			if (element == null)
				return;
			// Copies the object reference, so the clone and the source hold the same value object.
			_PrimitiveValue = element._PrimitiveValue;
		}
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LitePrimitiveExpression result = new LitePrimitiveExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public object PrimitiveValue { get { return _PrimitiveValue; } set { _PrimitiveValue = value; } }
		public override int ImageIndex { get { return 18; } }
		/// <summary>
		/// Set only by the constructor that takes a PrimitiveType.
		/// </summary>
		PrimitiveType _PrimitiveType;
		public LitePrimitiveExpression(PrimitiveType primitiveType)
		{
			_PrimitiveType = primitiveType;
		}
		public override PrimitiveType PrimitiveType { get { return _PrimitiveType; } }
		public override object Value { get { return _PrimitiveValue; } set { _PrimitiveValue = value; } }
	}
	/// <summary>
	/// C++ "typename T = D" template parameter.
	/// </summary>
	[Serializable]
	internal class LiteNamedTemplateParameterElement : LiteTemplateParameterElement, INamedTemplateParameter
	{

		protected LiteNamedTemplateParameterElement()
		{
		}
		public LiteNamedTemplateParameterElement(string name, LiteExpression defaultValue) : base(name, defaultValue)
		{
		}
		/// <summary>
		/// The class adds no data, so the type check only ends early and all copying is done by the
		/// base class.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteNamedTemplateParameterElement element = source as LiteNamedTemplateParameterElement;
			if (element == null)
				return;
		}
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteNamedTemplateParameterElement result = new LiteNamedTemplateParameterElement();
			result.CloneDataFrom(this, options);
			return result;
		}
		/// <summary>
		/// This ElementType is what sets this parameter apart from the class-template form below,
		/// which has the same shape.
		/// </summary>
		public override LanguageElementType ElementType { get { return LanguageElementType.NamedTemplateParameter; } }
	}
	/// <summary>
	/// C++ "class T = D" template parameter.
	/// </summary>
	[Serializable]
	internal class LiteClassTemplateParameterElement : LiteTemplateParameterElement, IClassTemplateParameter
	{

		protected LiteClassTemplateParameterElement()
		{
		}
		public LiteClassTemplateParameterElement(string name, LiteExpression defaultValue) : base(name, defaultValue)
		{
		}
		/// <summary>
		/// No data of its own; everything is copied by the base class.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteClassTemplateParameterElement element = source as LiteClassTemplateParameterElement;
			if (element == null)
				return;
		}
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteClassTemplateParameterElement result = new LiteClassTemplateParameterElement();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.ClassTemplateParameter; } }
	}
	/// <summary>
	/// The "this" parameter of an extension method.
	/// </summary>
	[Serializable]
	internal class LiteExtensionMethodParam : LiteParameterElement, IExtensionMethodParam
	{

		protected LiteExtensionMethodParam()
		{
		}
		public LiteExtensionMethodParam(string name, LiteTypeReferenceExpression type) : base(name, type)
		{
		}
		/// <summary>
		/// No data of its own; the class matters only through its type and the
		/// IExtensionMethodParam interface.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteExtensionMethodParam element = source as LiteExtensionMethodParam;
			if (element == null)
				return;
		}
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteExtensionMethodParam result = new LiteExtensionMethodParam();
			result.CloneDataFrom(this, options);
			return result;
		}
	}
	/// <summary>
	/// A lambda parameter written without a type.
	/// </summary>
	[Serializable]
	internal class LiteLambdaImplicitlyTypedParam : LiteParameterElement, ILambdaImplicitlyTypedParam
	{

		protected LiteLambdaImplicitlyTypedParam()
		{
		}
		/// <summary>
		/// Passes a null type to the base because the parameter is written without one.
		/// </summary>
		public LiteLambdaImplicitlyTypedParam(string name) : base(name, null)
		{
		}
		/// <summary>
		/// No data of its own; the parameter stays without a type after cloning too.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteLambdaImplicitlyTypedParam element = source as LiteLambdaImplicitlyTypedParam;
			if (element == null)
				return;
		}
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteLambdaImplicitlyTypedParam result = new LiteLambdaImplicitlyTypedParam();
			result.CloneDataFrom(this, options);
			return result;
		}
	}
	/// <summary>
	/// A constructor declared without a body.
	/// </summary>
	[Serializable]
	internal class LiteConstructorPrototype : LiteConstructorElement, IMethodPrototypeElement
	{

		protected LiteConstructorPrototype()
		{
		}
		public LiteConstructorPrototype(string name, LiteConstructorInitializerElement initializer) : base(name, initializer)
		{
		}
		/// <summary>
		/// No data of its own; the base copies the name and the initializer.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteConstructorPrototype element = source as LiteConstructorPrototype;
			if (element == null)
				return;
		}
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteConstructorPrototype result = new LiteConstructorPrototype();
			result.CloneDataFrom(this, options);
			return result;
		}
		/// <summary>
		/// Destructor and finalizer prototypes report the same ElementType, so ElementType alone
		/// does not tell the three apart.
		/// </summary>
		public override LanguageElementType ElementType { get { return LanguageElementType.MethodPrototype; } }
	}
	/// <summary>
	/// A destructor ("~T()").
	/// </summary>
	[Serializable]
	internal class LiteDestructorElement : LiteMethodElement
	{

		/// <summary>
		/// Has no ElementType override, so it reports whatever LiteMethodElement reports.
		/// </summary>
		protected LiteDestructorElement()
		{
		}
		public LiteDestructorElement(string name) : base(name)
		{
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteDestructorElement element = source as LiteDestructorElement;
			if (element == null)
				return;
		}
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteDestructorElement result = new LiteDestructorElement();
			result.CloneDataFrom(this, options);
			return result;
		}
	}
	/// <summary>
	/// A destructor declared without a body.
	/// </summary>
	[Serializable]
	internal class LiteDestructorPrototype : LiteDestructorElement, IMethodPrototypeElement
	{

		protected LiteDestructorPrototype()
		{
		}
		public LiteDestructorPrototype(string name) : base(name)
		{
		}
		/// <summary>
		/// No data of its own; only the reported ElementType differs from the destructor it derives
		/// from.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteDestructorPrototype element = source as LiteDestructorPrototype;
			if (element == null)
				return;
		}
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteDestructorPrototype result = new LiteDestructorPrototype();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.MethodPrototype; } }
	}
	/// <summary>
	/// A C++/CLI finalizer ("!T()").
	/// </summary>
	[Serializable]
	internal class LiteFinalizerElement : LiteMethodElement
	{

		/// <summary>
		/// Like the destructor, it keeps the base ElementType; only the class type sets it apart.
		/// </summary>
		protected LiteFinalizerElement()
		{
		}
		public LiteFinalizerElement(string name) : base(name)
		{
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteFinalizerElement element = source as LiteFinalizerElement;
			if (element == null)
				return;
		}
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteFinalizerElement result = new LiteFinalizerElement();
			result.CloneDataFrom(this, options);
			return result;
		}
	}
	/// <summary>
	/// A finalizer declared without a body.
	/// </summary>
	[Serializable]
	internal class LiteFinalizerPrototype : LiteFinalizerElement, IMethodPrototypeElement
	{

		protected LiteFinalizerPrototype()
		{
		}
		public LiteFinalizerPrototype(string name) : base(name)
		{
		}
		/// <summary>
		/// No data of its own; only the reported ElementType differs from the finalizer it derives
		/// from.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteFinalizerPrototype element = source as LiteFinalizerPrototype;
			if (element == null)
				return;
		}
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteFinalizerPrototype result = new LiteFinalizerPrototype();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.MethodPrototype; } }
	}
}
