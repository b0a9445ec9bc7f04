/*
 * Decides whether a method's signature fits a given delegate declaration, for use as an element
 * filter. Apply rejects non-methods and compares parameter counts. It then compares the return
 * types through TypesMatch, and each parameter pair in order through ParameterTypesMatch.
 * TypesMatch counts a void type and a missing type as equal before it falls back to TypeComparer
 * with the resolver. The resolver and the delegate are fixed at construction and cannot be null.
 */
using System;
using DevExpress.SolriNex.StructuralParser.CodeAnalysis;
namespace DevExpress.SolriNex.StructuralParser
{
	public class MatchDelegateFilter : ElementFilterBase
	{
		private ISourceTreeResolver _Resolver;
		private IDelegateElement _Delegate;
		public MatchDelegateFilter(ISourceTreeResolver resolver, IDelegateElement delegateDecl) : base()
		{
			if (resolver == null)
			{
				throw new ArgumentNullException("resolver");
			}
			if (delegateDecl == null)
			{
				throw new ArgumentNullException("delegateDecl");
			}
			_Resolver = resolver;
			_Delegate = delegateDecl;
		}
		private bool IsVoidTypeRef(ITypeReferenceExpression typeRef)
		{
			return typeRef != null && (typeRef.Name == "void" || typeRef.Name == "System.Void");
		}
		/// <summary>
		/// Accepts the pair when both types are absent, or when one is void by name and the other
		/// is absent; two void references are left to TypeComparer.
		/// </summary>
		private bool CheckVoidTypes(ITypeReferenceExpression first, ITypeReferenceExpression second)
		{
			if (first == null && second == null)
			{
				return true;
			}
			return IsVoidTypeRef(first) && second == null || (first == null && IsVoidTypeRef(second));
		}
		private bool TypesMatch(IElement first, IElement second)
		{
			if (first == null || second == null)
			{
				return false;
			}
			ITypeReferenceExpression firstType = LiteModelUtils.GetElementType(first);
			ITypeReferenceExpression secondType = LiteModelUtils.GetElementType(second);
			if (CheckVoidTypes(firstType, secondType))
			{
				return true;
			}
			return TypeComparer.TypesAreEqual(_Resolver, firstType, secondType);
		}
		private bool ParameterTypesMatch(IParameterElementCollection first, IParameterElementCollection second)
		{
			if (first == null || second == null)
			{
				return false;
			}
			// Copies both lists into IElementCollection so the index-based overload below can
			// compare them pair by pair.
			IElementCollection firstElements = new IElementCollection();
			IElementCollection secondElements = new IElementCollection();
			firstElements.AddRange(first);
			secondElements.AddRange(second);
			return ParameterTypesMatch(firstElements, secondElements);
		}
		private bool ParameterTypesMatch(IElementCollection first, IElementCollection second)
		{
			if (first == null || second == null)
			{
				return false;
			}
			int count = first.Count;
			if (count != second.Count)
			{
				return false;
			}
			// Compares strictly by position, so a null entry or the first unequal pair rejects the
			// whole list.
			for (int i = 0; i < count; i = i + 1)
			{
				IElement firstElement = first[i];
				IElement secondElement = second[i];
				if (firstElement == null || secondElement == null)
				{
					return false;
				}
				if (!TypesMatch(firstElement, secondElement))
				{
					return false;
				}
			}
			return true;
		}
		public override bool Apply(IElement element)
		{
			IMethodElement method = element as IMethodElement;
			if (method == null)
			{
				return false;
			}
			IParameterElementCollection delegateParameters = _Delegate.Parameters;
			IParameterElementCollection methodParameters = method.Parameters;
			// Two missing lists count as a match before return types are compared; exactly one
			// missing list is a mismatch.
			if (delegateParameters == null && methodParameters == null)
			{
				return true;
			}
			if (delegateParameters == null || methodParameters == null)
			{
				return false;
			}
			// Comparing counts first avoids resolving any types when the lengths already differ.
			if (delegateParameters.Count != methodParameters.Count)
			{
				return false;
			}
			// Compares the delegate's declared type with the method's type, that is, their return
			// types.
			if (!TypesMatch(_Delegate, method))
			{
				return false;
			}
			if (!ParameterTypesMatch(delegateParameters, methodParameters))
			{
				return false;
			}
			return true;
		}
	}
}
