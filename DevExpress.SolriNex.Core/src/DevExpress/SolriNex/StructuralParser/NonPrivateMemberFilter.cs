/*
 * Negates a MemberVisibilityFilter for Private, built once in the constructor: an element passes
 * whenever that filter rejects it, and null never passes.
 */
namespace DevExpress.SolriNex.StructuralParser
{
	public class NonPrivateMemberFilter : ElementFilterBase
	{
		private MemberVisibilityFilter _PrivateMemberFilter;
		public NonPrivateMemberFilter()
		{
			_PrivateMemberFilter = new MemberVisibilityFilter(MemberVisibility.Private);
		}

		public override bool Apply(IElement element)
		{
			if (element == null)
				return false;

			return !_PrivateMemberFilter.Apply(element);
		}

		public override bool SkipChildren(IElement element)
		{
			return MemberFilter.IsMember(element);
		}
	}
}
