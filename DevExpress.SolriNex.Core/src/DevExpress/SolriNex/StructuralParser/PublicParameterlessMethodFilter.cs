/*
 * Selects public methods that take no parameters by delegating to a ComplexAndFilter of a Public
 * MemberVisibilityFilter and a ParameterLessMethodFilter, built once in the constructor and reused
 * for every call.
 */
namespace DevExpress.SolriNex.StructuralParser
{
	public class PublicParameterLessMethodFilter : ElementFilterBase
	{
		private ComplexAndFilter _Filter;
		public PublicParameterLessMethodFilter()
			: base()
		{
			_Filter = BuildFilter();
		}

		private ComplexAndFilter BuildFilter()
		{
			MemberVisibilityFilter visibilityFilter = new MemberVisibilityFilter(MemberVisibility.Public);
			ParameterLessMethodFilter parameterFilter = new ParameterLessMethodFilter();
			ComplexAndFilter result = new ComplexAndFilter(
				visibilityFilter,
				parameterFilter); ;
			return result;
		}

		#region IElementFilter Methods ...
		public override bool Apply(IElement element)
		{
			if (element == null)
				return false;
			return _Filter.Apply(element);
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
		#endregion
	}
}
