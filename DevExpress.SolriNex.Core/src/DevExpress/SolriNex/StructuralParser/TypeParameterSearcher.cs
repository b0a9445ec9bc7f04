/*
 * Matches uses of a generic type parameter. A name-matching element counts only if it is an
 * unqualified expression, with no source object, that resolves to the same type parameter
 * declaration.
 */
namespace DevExpress.SolriNex.StructuralParser
{
	public class TypeParameterSearcher : SearcherBase
	{
		public TypeParameterSearcher(ISourceTreeResolver resolver)
			: base(resolver)
		{ }

		private bool IsSuitableForTypeParameterReference(IElement element)
		{
			if(!(element is IExpression))
				return false;
			if(!(element is IWithSource))
				return false;
			IWithSource s = (IWithSource)element;
			// A qualified access such as x.T has a source, so it cannot name a type parameter.
			if(s.Source != null)
				return false;
			return true;
		}

		protected override bool CheckElement(IElement element, IElement declaration)
		{
			if(declaration == null || element == null)
				return false;
			if(!NamesMatch(element, declaration))
				return false;
			if(!IsSuitableForTypeParameterReference(element))
				return false;
			IElement resolved = Resolver.FindFirstDeclaration((IExpression)element);
			return DeclarationsMatch(declaration, resolved);
		}
		public override bool Supports(IElement declaration)
		{
			return (declaration is ITypeParameter);
		}
	}
}
