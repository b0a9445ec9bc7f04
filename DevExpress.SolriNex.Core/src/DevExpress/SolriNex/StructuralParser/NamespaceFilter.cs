/*
 * Selects namespace elements by ElementType Namespace or the INamespaceElement interface, and
 * skips children of members as judged by MemberFilter.IsMember.
 */
namespace DevExpress.SolriNex.StructuralParser
{
	public class NamespaceFilter : ElementFilterBase
	{
		public NamespaceFilter()
		{
		}

		public override bool Apply(IElement element)
		{
			if (element == null)
				return false;

			return element.ElementType == LanguageElementType.Namespace ||
				element is INamespaceElement;
		}

		public override bool SkipChildren(IElement element)
		{
			return MemberFilter.IsMember(element);
		}
	}
}
