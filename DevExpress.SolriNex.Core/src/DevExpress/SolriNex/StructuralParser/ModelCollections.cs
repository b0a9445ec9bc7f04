/*
 * Typed wrappers over LanguageElementCollectionBase: each Add and indexer forwards to the base
 * collection and casts on read, so callers get typed elements without casting themselves.
 */
using System;

namespace DevExpress.SolriNex.StructuralParser
{
	[Serializable]
	public class TypeParameterCollection : LanguageElementCollectionBase
	{
		public int Add(TypeParameter parameter)
		{
			return base.Add(parameter);
		}
		public new TypeParameter this[int index]
		{
			// A direct cast, so an element of another type stored through the base collection
			// makes this getter throw instead of returning null.
			get { return (TypeParameter)base[index]; }
			set { base[index] = value; }
		}
	}
	[Serializable]
	public class TypeParameterConstraintCollection : LanguageElementCollectionBase
	{
		public int Add(TypeParameterConstraint constraint)
		{
			return base.Add(constraint);
		}
		public new TypeParameterConstraint this[int index]
		{
			get { return (TypeParameterConstraint)base[index]; }
			set { base[index] = value; }
		}
	}
	[Serializable]
	public partial class HtmlAttributeCollection : LanguageElementCollectionBase
	{
		public int Add(HtmlAttribute attribute)
		{
			return base.Add(attribute);
		}
		public new HtmlAttribute this[int index]
		{
			get { return (HtmlAttribute)base[index]; }
			set { base[index] = value; }
		}
	}
}
