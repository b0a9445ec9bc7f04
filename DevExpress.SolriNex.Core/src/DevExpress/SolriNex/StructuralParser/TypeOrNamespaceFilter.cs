/*
 * Accepts an element if either the type-declaration filter or the namespace filter accepts it;
 * null never matches.
 */
namespace DevExpress.SolriNex.StructuralParser
{
	public class TypeOrNamespaceFilter : ElementFilterBase
	{
		private TypeDeclarationFilter _TypeFilter;
		private NamespaceFilter _NamespaceFilter;
		public TypeOrNamespaceFilter()
		{
			_TypeFilter = new TypeDeclarationFilter();
			_NamespaceFilter = new NamespaceFilter();
		}

		#region IElementFilter Methods ...
		public override bool Apply(IElement element)
		{
			if (element == null)
				return false;
			return _TypeFilter.Apply(element) || _NamespaceFilter.Apply(element);
		}

		public override bool SkipChildren(IElement element)
		{
			// Both inner filters answer with MemberFilter.IsMember, so this reduces to skipping
			// children of members.
			return _TypeFilter.SkipChildren(element) || _NamespaceFilter.SkipChildren(element);
		}
		#endregion
	}
}
