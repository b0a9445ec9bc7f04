/*
 * Selects methods that take no parameters; only the IMethodElement interface is checked, not
 * ElementType, and null never matches.
 */
namespace DevExpress.SolriNex.StructuralParser
{
	public class ParameterLessMethodFilter : ElementFilterBase
	{
		public ParameterLessMethodFilter()
			: base()
		{
		}

		#region IElementFilter Methods ...
		public override bool Apply(IElement element)
		{
			if (element == null)
				return false;
			IMethodElement methodRefE = element as IMethodElement;
			if (methodRefE == null)
				return false;
			// A null Parameters collection counts the same as an empty one, so both match.
			return methodRefE.Parameters == null || methodRefE.Parameters.Count == 0;
		}

		public override bool SkipChildren(IElement element)
		{
			return false;
		}

		public override IElementCollection Apply(IElementCollection elements)
		{
			return ElementCollector.CollectElements(elements, this);
		}
		#endregion
	}
}
