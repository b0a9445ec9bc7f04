/*
 * Finds references to a variable marked as a type definition; other variables are left to other
 * searchers. Candidates are filtered by DeclarationTester, and an element that passes the
 * preconditions is resolved to its first declaration and compared with the one searched for.
 */
using DevExpress.SolriNex.Diagnostics;

namespace DevExpress.SolriNex.StructuralParser
{
	public class TypeDefSearcher : SimpleSearcher
	{
		public TypeDefSearcher(ISourceTreeResolver resolver)
			: base(resolver)
		{ }
		protected override bool IsValidElement(IElement element)
		{
			return DeclarationTester.IsSuitableForTypeDefReference(element);
		}
		public override bool Supports(IElement declaration)
		{
			if(!(declaration is IBaseVariable))
				return false;
			IBaseVariable var = (IBaseVariable)declaration;
			return var.IsTypeDef;
		}
		protected override bool CheckElement(IElement element, IElement declaration)
		{
			if(!CheckPreConditions(element, declaration))
				return false;
			IExpression e = (IExpression)element;
			IElement resolved = Resolver.FindFirstDeclaration(e);
			if(resolved == null)
				return false;
			return DeclarationsMatch(declaration, resolved);
		}
	}
}
