using System;
using System.Text;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// The image indexes of element kinds in the shared element image list.
	/// </summary>
	public enum ElementIcon
	{
		Class = 0,
		Attribute = 1,
		Delegate = 2,
		Event = 3,
		Enum = 4,
		Extern = 5,
		Field = 6,
		Interface = 7,
		Method = 8,
		Namespace = 9,
		Struct = 10,
		Property = 11,
		ElaboratedType = 12
	}
	/// <summary>
	/// The image indexes of library (metadata) elements and statements in the shared list.
	/// </summary>
	public enum MetaDataImages
	{
		Class = 0,
		ControlFlowStatement = 20,
		WithStatement = 21
	}

	/// <summary>
	/// The element tests the model and the searchers share, as predicates and as filters.
	/// </summary>
	public static partial class ElementFilters
	{
		class PredicateFilter : ElementFilterBase
		{
			readonly Predicate<IElement> _Test;

			public PredicateFilter(Predicate<IElement> test)
			{
				_Test = test;
			}
			public override bool Apply(IElement element)
			{
				return element != null && _Test(element);
			}
			public override IElementCollection Apply(IElementCollection elements)
			{
				IElementCollection result = new IElementCollection();
				if (elements == null)
					return result;
				for (int i = 0; i < elements.Count; i++)
					if (Apply(elements[i]))
						result.Add(elements[i]);
				return result;
			}
		}

		/// <summary>A type of the lite model or of a parsed file (a type declaration or a delegate).</summary>
		public static bool IsType(IElement element)
		{
			return element is ITypeElement || element is TypeDeclaration || element is DelegateDefinition;
		}
		public static bool IsNamespace(IElement element)
		{
			return element is INamespaceElement || element is Namespace;
		}
		public static bool IsTypeOrNamespace(IElement element)
		{
			return IsType(element) || IsNamespace(element);
		}
		/// <summary>
		/// A member of a type (of the lite model or of a parsed file) that is not itself a type.
		/// </summary>
		public static bool IsMember(IElement element)
		{
			return (element is IMemberElement || element is Member) && !IsType(element);
		}
		public static bool IsNonPrivateMember(IElement element)
		{
			return IsMember(element) && ((IMemberElement)element).Visibility != MemberVisibility.Private;
		}
		public static bool IsExternMember(IElement element)
		{
			if (element is IMethodElement)
				return ((IMethodElement)element).IsExtern;
			if (element is IFieldElement)
				return ((IFieldElement)element).IsExtern;
			return false;
		}
		public static bool IsConstructor(IElement element)
		{
			return element is IMethodElement && ((IMethodElement)element).IsConstructor;
		}
		public static bool IsMethod(IElement element)
		{
			return element is IMethodElement;
		}
		public static bool IsProperty(IElement element)
		{
			return element is IPropertyElement;
		}
		public static bool IsEvent(IElement element)
		{
			return element is IEventElement;
		}
		public static bool IsField(IElement element)
		{
			return element is IFieldElement;
		}
		public static bool IsLocal(IElement element)
		{
			return element is IBaseVariable && ((IBaseVariable)element).IsLocal;
		}

		public static readonly ElementFilterBase Type = new PredicateFilter(IsType);
		public static readonly ElementFilterBase Namespace = new PredicateFilter(IsNamespace);
		public static readonly ElementFilterBase Member = new PredicateFilter(IsMember);
		public static readonly ElementFilterBase Method = new PredicateFilter(IsMethod);
		public static readonly ElementFilterBase Property = new PredicateFilter(IsProperty);
		public static readonly ElementFilterBase Local = new PredicateFilter(IsLocal);
		public static readonly PredicateFilterField Field = new PredicateFilterField();

		/// <summary>
		/// The field filter; it also filters a collection, as callers apply it to a scope's
		/// children.
		/// </summary>
		public class PredicateFilterField : ElementFilterBase
		{
			readonly PredicateFilter _Filter = new PredicateFilter(IsField);

			public override bool Apply(IElement element)
			{
				return _Filter.Apply(element);
			}
			public override IElementCollection Apply(IElementCollection elements)
			{
				return _Filter.Apply(elements);
			}
		}
	}

	/// <summary>
	/// The signature that tells overloads apart: the name, and for members with parameters
	/// their types in brackets ("M(System.Int32,System.String)").
	/// </summary>
	public static class SignatureBuilder
	{
		public static string GetSignature(IElement element)
		{
			if (element == null)
				return String.Empty;
			IParameterElementCollection parameters = null;
			if (element is IMethodElement)
				parameters = ((IMethodElement)element).Parameters;
			else if (element is IPropertyElement && element is IWithParameters)
				parameters = ((IWithParameters)element).Parameters;
			if (parameters == null)
				return element.Name;
			StringBuilder result = new StringBuilder(element.Name);
			result.Append('(');
			for (int i = 0; i < parameters.Count; i++)
			{
				if (i > 0)
					result.Append(',');
				IParameterElement parameter = parameters[i];
				if (parameter != null && parameter.Type != null)
					result.Append(parameter.Type.FullSignature);
			}
			result.Append(')');
			return result.ToString();
		}
	}
}

namespace DevExpress.SolriNex.StructuralParser.CodeAnalysis
{
	/// <summary>
	/// Compares type references: through the declarations the resolver finds, or by their
	/// written signatures when there is no resolver or a type does not resolve.
	/// </summary>
	public static partial class TypeComparer
	{
		public static bool TypesAreEqual(ISourceTreeResolver resolver, ITypeReferenceExpression first, ITypeReferenceExpression second)
		{
			if (first == null || second == null)
				return first == second;
			if (resolver != null)
			{
				IElement firstDeclaration = resolver.ResolveType(first);
				IElement secondDeclaration = resolver.ResolveType(second);
				if (firstDeclaration != null && secondDeclaration != null)
					return firstDeclaration == secondDeclaration || firstDeclaration.FullName == secondDeclaration.FullName;
			}
			return first.FullSignature == second.FullSignature;
		}
	}
}

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Compares the signatures of members with parameters.
	/// </summary>
	public static partial class SignatureHelper
	{
		public static bool IsParameterListEmpty(IWithParameters member)
		{
			return member == null || member.Parameters == null || member.Parameters.Count == 0;
		}
		public static bool SignaturesMatch(ISourceTreeResolver resolver, IWithParameters first, IWithParameters second)
		{
			return SignaturesMatch(resolver, first, second, false);
		}
		/// <summary>
		/// Same name (without the interface an explicit member names, when asked), same number
		/// of parameters, and parameters of the same types and directions in order.
		/// </summary>
		public static bool SignaturesMatch(ISourceTreeResolver resolver, IWithParameters first, IWithParameters second, bool ignoreInterfaceName)
		{
			if (first == null || second == null)
				return false;
			string firstName = first.Name;
			string secondName = second.Name;
			if (ignoreInterfaceName)
			{
				firstName = firstName.Substring(firstName.LastIndexOf('.') + 1);
				secondName = secondName.Substring(secondName.LastIndexOf('.') + 1);
			}
			if (firstName != secondName)
				return false;
			int firstCount = first.Parameters == null ? 0 : first.Parameters.Count;
			int secondCount = second.Parameters == null ? 0 : second.Parameters.Count;
			if (firstCount != secondCount)
				return false;
			for (int i = 0; i < firstCount; i++)
			{
				IParameterElement firstParameter = first.Parameters[i];
				IParameterElement secondParameter = second.Parameters[i];
				if (firstParameter == null || secondParameter == null)
					return false;
				if (firstParameter.Direction != secondParameter.Direction)
					return false;
				if (!CodeAnalysis.TypeComparer.TypesAreEqual(resolver, firstParameter.Type, secondParameter.Type))
					return false;
			}
			return true;
		}
	}

	/// <summary>
	/// Tests whether a declaration can be the one a reference means.
	/// </summary>
	public static partial class DeclarationTester
	{
		/// <summary>
		/// A local is seen by a reference inside the block that declares it, after the
		/// declaration (a query's range variable: inside the query); a parameter is seen in the
		/// whole member.
		/// </summary>
		public static bool IsSuitableForLocalReference(IElement local, IElement reference)
		{
			if (local == null || reference == null)
				return false;
			IElement scope = local is IQueryIdent ? local.GetParent(LanguageElementType.QueryExpression) : local.Parent;
			if (scope == null || !reference.IsParentedBy(scope))
				return false;
			if (local is IParameterElement)
				return true;
			if (local.FirstFile != null && reference.FirstFile != null && local.FirstFile != reference.FirstFile)
				return false;
			SourcePoint declared = local.FirstNameRange.Start;
			SourcePoint used = reference.FirstNameRange.Start;
			if (declared.IsEmpty || used.IsEmpty)
				return true;
			return declared <= used;
		}
	}
}
