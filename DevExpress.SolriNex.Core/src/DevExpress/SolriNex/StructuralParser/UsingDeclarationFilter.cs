/*
 * Accepts namespace references directly, and using-declaration statements only when their
 * NamespaceReference is set; anything else, including null, is rejected.
 */
namespace DevExpress.SolriNex.StructuralParser
{
	public class UsingDeclarationFilter : ElementFilterBase
	{
		public override bool Apply(IElement element)
		{
			if (element == null)
				return false;
			if (element is INamespaceReference)
				return true;
			IUsingDeclarationStatement usingE = element as IUsingDeclarationStatement;
			if (usingE == null)
				return false;
			if (usingE.NamespaceReference == null)
				return false;
			return true;
		}
	}

}
