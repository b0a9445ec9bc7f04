/*
 * Selects variables: an element with ElementType Variable or InitializedVariable, or any element
 * implementing IBaseVariable, matches; null never does.
 */
namespace DevExpress.SolriNex.StructuralParser
{
	public class VariableFilter : ElementFilterBase
	{
		public VariableFilter()
		{
		}

		public override bool Apply(IElement element)
		{
			if (element == null)
				return false;

			return element.ElementType == LanguageElementType.Variable ||
				element.ElementType == LanguageElementType.InitializedVariable ||
				element is IBaseVariable;
		}

		/// <summary>
		/// Returns false for every element, so no subtree is marked for skipping.
		/// </summary>
		public override bool SkipChildren(IElement element)
		{
			return false;
		}

		public override IElementCollection Apply(IElementCollection elements)
		{
			return ElementCollector.CollectElements(elements, this);
		}
	}
}
