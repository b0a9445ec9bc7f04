namespace DevExpress.SolriNex.StructuralParser
{
	public class MemberSignatureFilter : ElementFilterBase
	{
		private ISourceTreeResolver _Resolver;
		private IMemberElement _Member;

		/// <summary>
		/// Both the resolver and the member are stored as given; neither is checked for null here.
		/// </summary>
		public MemberSignatureFilter(ISourceTreeResolver resolver, IMemberElement member)
		{
			_Resolver = resolver;
			_Member = member;
		}

		/// <summary>
		/// A member with parameters is compared by signature through the resolver, and any other
		/// member is compared by name.
		/// </summary>
		public override bool Apply(IElement element)
		{
			// only members with parameters are compared by signature
			if (_Member is IWithParameters)
			{
				// A parameterized member never matches an element that has no parameter list, even
				// when the names are equal.
				if (!(element is IWithParameters))
					// element has no parameters, return false
					return false;

				return SignatureHelper.SignaturesMatch(_Resolver, (IWithParameters) _Member, (IWithParameters) element);
			}
			else
			{
				// just match the names
				return LiteModelUtils.NamesMatch(element, _Member);
			}
		}
	}
}
