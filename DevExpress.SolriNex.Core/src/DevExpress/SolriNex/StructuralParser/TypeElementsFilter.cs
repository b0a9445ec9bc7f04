/*
 * Matches elements that a given TypeDeclaration declares, as answered by its Declares method; a
 * null scope or null element never matches.
 */
namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Applies to all elements declared in a type
	/// </summary>
	public class TypeElementsFilter : ElementFilterBase
	{
		private TypeDeclaration _Scope;
		private bool _SearchBaseClasses;

		/// <summary>
		/// Base classes are left out unless the two-argument constructor is given true.
		/// </summary>
		public TypeElementsFilter(TypeDeclaration scope)
			: this(scope, false)
		{
		}

		public TypeElementsFilter(TypeDeclaration scope, bool searchBaseClasses)
			: base()
		{
			_Scope = scope;
			_SearchBaseClasses = searchBaseClasses;
		}

		public override bool Apply(IElement element)
		{
			return _Scope != null && element != null && _Scope.Declares(element, _SearchBaseClasses);
		}

		public override bool SkipChildren(IElement element)
		{
			// Returns false for every element, so no subtree is marked for skipping.
			return false;
		}

		public override IElementCollection Apply(IElementCollection elements)
		{
			return ElementCollector.CollectElements(elements, this);
		}

		public TypeDeclaration Scope { get { return _Scope; } }
	}
}
