/*
 * Selects properties by ElementType Property or the IPropertyElement interface; either suffices,
 * and null never matches.
 */
namespace DevExpress.SolriNex.StructuralParser
{
	public class PropertyFilter : ElementFilterBase
	{
		public PropertyFilter()
		{
		}

		public override bool Apply(IElement element)
		{
			if (element == null)
				return false;

			return element.ElementType == LanguageElementType.Property || element is IPropertyElement;
		}
	}
}
