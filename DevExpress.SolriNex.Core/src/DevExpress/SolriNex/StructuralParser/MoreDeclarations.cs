/*
 * Declaration-side node types for the structural parser's tree: variants of variables, qualified
 * references, bodiless methods, lambda parameters, template parameters and type-parameter
 * constraints. Most subclasses add nothing but their own ElementType value, which is how the rest
 * of the tree tells them apart from their base classes. The few that own child nodes follow one
 * pattern: a lazily created collection or a single field, filled through an Add method that also
 * calls AddDetailNode, kept in step by ReplaceOwnedReference when a child is swapped, and rebuilt
 * by CloneDataFrom when the node is cloned.
 */
using System;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// C++ "volatile T x".
	/// </summary>
	[Serializable]
	public class Volatile : Variable
	{

		public Volatile()
		{
		}
		/// <summary>
		/// Passes both strings straight to Variable's constructor; no extra state is kept here.
		/// </summary>
		public Volatile(string dataType, string name) : base(dataType, name)
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.Volatile; } }
	}

	/// <summary>
	/// C++ "const volatile T x = v".
	/// </summary>
	[Serializable]
	public class ConstVolatile : Const
	{

		public ConstVolatile()
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.ConstVolatile; } }
	}

	/// <summary>
	/// C++ "volatile T x = v".
	/// </summary>
	[Serializable]
	public class InitializedVolatile : InitializedVariable
	{

		public InitializedVolatile()
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.InitializedVolatile; } }
	}

	/// <summary>
	/// C++ "A::b".
	/// </summary>
	[Serializable]
	public class CppQualifiedElementReference : QualifiedElementReference
	{

		/// <summary>
		/// The QualifiedElementReference variants below keep the base's qualifier and name and
		/// change only ElementType, so code that switches on ElementType can tell the A::b, p-&gt;b
		/// and nested forms apart.
		/// </summary>
		public CppQualifiedElementReference()
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.CppQualifiedElementReference; } }
	}

	/// <summary>
	/// C++ "p->b".
	/// </summary>
	[Serializable]
	public class PointerElementReference : QualifiedElementReference
	{

		public PointerElementReference()
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.PointerElementReference; } }
	}

	/// <summary>
	/// A reference qualified by the type it is nested in.
	/// </summary>
	[Serializable]
	public class QualifiedNestedReference : QualifiedElementReference
	{

		public QualifiedNestedReference()
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.QualifiedNestedReference; } }
	}

	/// <summary>
	/// A type named through the type it is nested in.
	/// </summary>
	[Serializable]
	public class QualifiedNestedTypeReference : TypeReferenceExpression
	{

		public QualifiedNestedTypeReference()
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.QualifiedNestedTypeReference; } }
	}

	/// <summary>
	/// C++ "A::m" naming a method.
	/// </summary>
	[Serializable]
	public class QualifiedMethodReference : MethodReferenceExpression
	{

		public QualifiedMethodReference()
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.QualifiedMethodReference; } }
	}

	/// <summary>
	/// C++ "p->m" naming a method.
	/// </summary>
	[Serializable]
	public class PointerMethodReference : MethodReferenceExpression
	{

		public PointerMethodReference()
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.PointerMethodReference; } }
	}

	/// <summary>
	/// A method declared without a body (C++ prototype, Basic Declare).
	/// </summary>
	[Serializable]
	public class MethodPrototype : Method
	{

		public MethodPrototype()
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.MethodPrototype; } }
	}

	/// <summary>
	/// A lambda parameter written without a type.
	/// </summary>
	[Serializable]
	public class LambdaImplicitlyTypedParam : Param
	{

		public LambdaImplicitlyTypedParam()
		{
		}
		/// <summary>
		/// Sets HasType to false so the parameter is marked as untyped; the parameterless
		/// constructor leaves HasType at whatever Param itself sets.
		/// </summary>
		public LambdaImplicitlyTypedParam(string name)
		{
			Name = name;
			HasType = false;
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.LambdaImplicitlyTypedParam; } }
	}

	/// <summary>
	/// Basic's "Imports &lt;xmlns:p=\"uri\"&gt;": Name is the namespace URI.
	/// </summary>
	[Serializable]
	public class XmlNamespaceReference : NamespaceReference
	{
		/// <summary>
		/// Prefix and NamespaceName are plain strings kept beside the inherited Name; they are not
		/// child nodes, so ReplaceOwnedReference is not overridden here.
		/// </summary>
		string _Prefix;
		string _NamespaceName;

		public XmlNamespaceReference()
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.XmlNamespaceReference; } }
		public string Prefix { get { return _Prefix; } set { _Prefix = value; } }
		public string NamespaceName { get { return _NamespaceName; } set { _NamespaceName = value; } }
		/// <summary>
		/// Base data is copied first; the prefix and namespace are copied only when source is an
		/// XmlNamespaceReference, so cloning from another NamespaceReference leaves them as they
		/// were.
		/// </summary>
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			XmlNamespaceReference element = source as XmlNamespaceReference;
			if (element == null)
				return;
			_Prefix = element._Prefix;
			_NamespaceName = element._NamespaceName;
		}
	}

	/// <summary>
	/// C++ "template &lt;params&gt; class T" as a template parameter.
	/// </summary>
	[Serializable]
	public class NestedTemplateParameter : TemplateParameter
	{
		/// <summary>
		/// Created on first read of Parameters and null until then, so an unused nested parameter
		/// never allocates a collection.
		/// </summary>
		LanguageElementCollection _Parameters;

		public NestedTemplateParameter()
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.NestedTemplateParameter; } }
		public LanguageElementCollection Parameters
		{
			get
			{
				if (_Parameters == null)
					_Parameters = new LanguageElementCollection();
				return _Parameters;
			}
		}
		/// <summary>
		/// Null is ignored. The item goes both into Parameters and into the detail nodes; adding
		/// straight to the Parameters collection skips the AddDetailNode call.
		/// </summary>
		public void AddParameter(LanguageElement item)
		{
			if (item == null)
				return;
			Parameters.Add(item);
			AddDetailNode(item);
		}
		/// <summary>
		/// Runs after the base replacement. Only the first matching entry is affected because
		/// IndexOf returns the first position, and a newNode of null fails the type test, so the
		/// entry is removed instead of leaving a null slot.
		/// </summary>
		protected override void ReplaceOwnedReference(LanguageElement oldNode, LanguageElement newNode)
		{
			base.ReplaceOwnedReference(oldNode, newNode);
			if (_Parameters != null && _Parameters.IndexOf(oldNode) >= 0)
			{
				int index = _Parameters.IndexOf(oldNode);
				if (newNode is LanguageElement)
					_Parameters[index] = newNode;
				else
					_Parameters.RemoveAt(index);
			}
		}
		/// <summary>
		/// The list is reset before rebuilding so the clone never keeps entries from its own
		/// earlier state. Each source entry goes through MapClonedChild and null results are
		/// dropped, so with three parameters of which one maps to null the clone holds two.
		/// </summary>
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			NestedTemplateParameter element = source as NestedTemplateParameter;
			if (element == null)
				return;
			_Parameters = null;
			if (element._Parameters != null)
			{
				_Parameters = new LanguageElementCollection();
				for (int i = 0; i < element._Parameters.Count; i++)
				{
					LanguageElement item = MapClonedChild(element, element._Parameters[i] as LanguageElement);
					if (item != null)
						_Parameters.Add(item);
				}
			}
		}
	}

	/// <summary>
	/// "where T : Base".
	/// </summary>
	[Serializable]
	public class NamedTypeParameterConstraint : TypeParameterConstraint
	{
		TypeReferenceExpression _TypeReference;

		public NamedTypeParameterConstraint()
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.NamedTypeParameterConstraint; } }
		public TypeReferenceExpression TypeReference
		{
			get { return _TypeReference; }
			set { SetDetail(ref _TypeReference, value); }
		}
		/// <summary>
		/// If oldNode is the constraint's type it is swapped; a newNode that is not a
		/// TypeReferenceExpression, including null, leaves the field null.
		/// </summary>
		protected override void ReplaceOwnedReference(LanguageElement oldNode, LanguageElement newNode)
		{
			base.ReplaceOwnedReference(oldNode, newNode);
			if (oldNode == _TypeReference)
				_TypeReference = newNode as TypeReferenceExpression;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			NamedTypeParameterConstraint element = source as NamedTypeParameterConstraint;
			if (element == null)
				return;
			_TypeReference = MapClonedChild(element, element._TypeReference);
		}
	}

	/// <summary>
	/// "where T : new()".
	/// </summary>
	[Serializable]
	public class NewTypeParameterConstraint : TypeParameterConstraint
	{

		public NewTypeParameterConstraint()
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.NewTypeParameterConstraint; } }
	}

	/// <summary>
	/// "where T : struct".
	/// </summary>
	[Serializable]
	public class StructTypeParameterConstraint : TypeParameterConstraint
	{

		public StructTypeParameterConstraint()
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.StructTypeParameterConstraint; } }
	}

	/// <summary>
	/// "where T : class".
	/// </summary>
	[Serializable]
	public class ClassTypeParameterConstraint : TypeParameterConstraint
	{

		public ClassTypeParameterConstraint()
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.ClassTypeParameterConstraint; } }
	}
}

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A type reference that stands for the element it was made from; resolving it resolves at
	/// that element.
	/// </summary>
	[Serializable]
	public class TypeReferenceExpressionWrapper : TypeReferenceExpression, IHasResolvePoint
	{
		/// <summary>
		/// Marked NonSerialized, so after deserialization the wrapper keeps its name but has no
		/// resolve point.
		/// </summary>
		[NonSerialized]
		IElement _ResolvePoint;

		public TypeReferenceExpressionWrapper()
		{
		}
		/// <summary>
		/// The wrapper takes the resolve point's Name as its own name; a null resolve point gives a
		/// null name and a null ResolvePoint.
		/// </summary>
		public TypeReferenceExpressionWrapper(IElement resolvePoint) : base(resolvePoint == null ? null : resolvePoint.Name)
		{
			_ResolvePoint = resolvePoint;
		}
		public IElement ResolvePoint { get { return _ResolvePoint; } set { _ResolvePoint = value; } }
		/// <summary>
		/// The resolve point is copied as a reference, so the clone resolves at the same element as
		/// the source.
		/// </summary>
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (source is TypeReferenceExpressionWrapper)
				_ResolvePoint = ((TypeReferenceExpressionWrapper)source)._ResolvePoint;
		}
	}
}
