/*
 * Finds uses of a using-alias. A candidate must be a reference expression with a matching name,
 * and it is resolved with alias resolution switched on. It counts only if it resolves to an alias
 * declaration with the same name, file and first name position as the one searched for. Supports
 * accepts either the alias declaration or an alias namespace reference, and DeclarationsMatch
 * makes the final position comparison.
 */
namespace DevExpress.SolriNex.StructuralParser
{
	public class AliasDeclarationSearcher : SearcherBase
	{
		public AliasDeclarationSearcher(ISourceTreeResolver resolver)
			: base(resolver)
		{
		}

		protected override bool CheckElement(IElement element, IElement declaration)
		{
			if(declaration == null || element == null)
				return false;
			if(!(element is IReferenceExpression))
				return false;

			if(!NamesMatch(element, declaration))
				return false;
			INamespaceReference ns = element.Parent as INamespaceReference;
			// Inside the alias directive itself, the alias's own name is the declaration, not a
			// use. It is rejected either because it is the same object as the name expression or
			// because it has the same first name range.
			if(ns != null && ns.IsAlias)
			{
				IExpression nsExpression = ns.NameExpression;
				if(nsExpression == element)
					return false;
				SourceRange nsRange = (SourceRange)nsExpression.FirstNameRange;
				SourceRange exprRange = (SourceRange)element.FirstNameRange;
				if(nsRange == exprRange)
					return false;
			}

			string fullSignature = string.Empty;
			if(element is IReferenceExpression)
			{
				fullSignature = ((IReferenceExpression)element).FullSignature;
			}
			if((fullSignature == null) || (fullSignature.Length == 0))
				return false;
			// The resolver is shared with every other searcher built on it, so the option is
			// switched on only for this call. The finally block restores it, even on an early
			// return or an exception.
			bool oldResolveAliasesValue = Resolver.Options.ResolveAliases;
			Resolver.Options.ResolveAliases = true;

			try
			{
				IElement resolved = Resolver.ResolveFirst(element, fullSignature);
				if(!(resolved is IAliasDeclaration))
					return false;
				return DeclarationsMatch(declaration, resolved);
			}
			finally
			{
				Resolver.Options.ResolveAliases = oldResolveAliasesValue;
			}

		}
		protected override bool DeclarationsMatch(IElement first, IElement second)
		{
			IAliasDeclaration firstAlias = first as IAliasDeclaration;
			IAliasDeclaration secondAlias = second as IAliasDeclaration;
			if(firstAlias == null || secondAlias == null || firstAlias.AliasName != secondAlias.AliasName)
				return false;
			IExpression firstAliasExpression = firstAlias.Expression;
			IExpression secondAliasExpression = secondAlias.Expression;
			// Two aliases match only when their names, file names and first name ranges all agree;
			// any missing part gives false.
			if(firstAliasExpression == null || secondAliasExpression == null || firstAliasExpression.FirstFile == null || secondAliasExpression.FirstFile == null)
				return false;
			if(firstAliasExpression.FirstFile.Name != secondAliasExpression.FirstFile.Name)
				return false;
			if(firstAliasExpression.NameRanges == null || secondAliasExpression.NameRanges == null)
				return false;
			if(firstAliasExpression.NameRanges.Count == 0 || secondAliasExpression.NameRanges.Count == 0)
				return false;
			if(firstAliasExpression.NameRanges[0] != secondAliasExpression.NameRanges[0])
				return false;
			return true;
		}

		public override bool Supports(IElement declaration)
		{
			INamespaceReference nsd = declaration as INamespaceReference;
			if(nsd != null && nsd.IsAlias)
				return true;
			return declaration is IAliasDeclaration;
		}
	}
}
