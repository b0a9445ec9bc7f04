/*
 * Selects members and type declarations from a source tree, and excludes elaborated type
 * references even when their element type would otherwise qualify.
 */
namespace DevExpress.SolriNex.StructuralParser
{
	public class MemberFilter : ElementFilterBase
	{
		public override bool Apply(IElement element)
		{
			return IsMember(element);
		}
		/// <summary>
		/// Uses the same test as Apply, so every element the filter accepts also has its children
		/// skipped.
		/// </summary>
		public override bool SkipChildren(IElement element)
		{
			return IsMember(element);
		}
		public static bool IsMember(IElement element)
		{
			if (element == null)
			{
				return false;
			}
			return !(element is ElaboratedTypeReference) && (TypeDeclarationFilter.IsTypeDeclaration(element) || element.ElementType == LanguageElementType.Method || element.ElementType == LanguageElementType.Property || element.ElementType == LanguageElementType.Event || element.ElementType == LanguageElementType.EnumElement || element.ElementType == LanguageElementType.Variable || element.ElementType == LanguageElementType.InitializedVariable || element.ElementType == LanguageElementType.Const || element is IMemberElement || element is IEnumElement);
		}
	}
}
