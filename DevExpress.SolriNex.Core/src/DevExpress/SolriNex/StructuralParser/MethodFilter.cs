/*
 * Selects method elements, accepting an element if either its ElementType is Method or it
 * implements IMethodElement; null never matches.
 */
namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Finds methods (and nothing else)
	/// </summary>
	public class MethodFilter : ElementFilterBase
	{
		public MethodFilter()
			: base()
		{
		}

		public override bool Apply(IElement element)
		{
			if (element == null)
				return false;

			return element.ElementType == LanguageElementType.Method || element is IMethodElement;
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
