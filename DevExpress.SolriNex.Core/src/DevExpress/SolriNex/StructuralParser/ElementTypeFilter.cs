using System;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Keeps the elements of one class (or classes derived from it).
	/// </summary>
	public partial class ElementTypeFilter : ElementFilterBase
	{
		Type _ElementType;
		LanguageElementType _LanguageElementType;
		bool _ByLanguageElementType;

		public ElementTypeFilter(Type elementType)
		{
			_ElementType = elementType;
		}
		/// <summary>
		/// Accepts the elements of that kind; LanguageElementType.Type accepts every type declaration.
		/// </summary>
		public ElementTypeFilter(LanguageElementType elementType)
		{
			_LanguageElementType = elementType;
			_ByLanguageElementType = true;
		}
		public override bool Apply(IElement element)
		{
			if (_ElementTypes != null)
				return IsOneOf(element);
			if (_ByLanguageElementType)
			{
				if (element == null)
					return false;
				if (_LanguageElementType == LanguageElementType.Type)
					return ElementFilters.IsType(element);
				return element.ElementType == _LanguageElementType;
			}
			return element != null && _ElementType != null && _ElementType.IsInstanceOfType(element);
		}
		public override IElementCollection Apply(IElementCollection elements)
		{
			IElementCollection result = new IElementCollection();
			if (elements == null)
				return result;
			for (int i = 0; i < elements.Count; i++)
				if (Apply(elements[i]))
					result.Add(elements[i]);
			return result;
		}
	}
}
