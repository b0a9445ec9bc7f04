using System;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Keeps the elements of one class (or classes derived from it).
	/// </summary>
	public class ElementTypeFilter : IElementCollectionFilter, IElementFilter
	{
		Type _ElementType;

		public ElementTypeFilter(Type elementType)
		{
			_ElementType = elementType;
		}
		public bool Apply(IElement element)
		{
			return element != null && _ElementType != null && _ElementType.IsInstanceOfType(element);
		}
		public bool SkipChildren(IElement element)
		{
			return false;
		}
		public IElementCollection Apply(IElementCollection elements)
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
