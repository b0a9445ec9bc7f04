/*
 * NodeList exposed as ITypeParameterConstraintCollection; IndexOf defers to NodeList, and the
 * typed indexer casts with "as", so an item of any other type reads back as null.
 */
using System;

namespace DevExpress.SolriNex.StructuralParser
{
	[Serializable()]
	class LiteTypeParameterConstraintCollection : NodeList, ITypeParameterConstraintCollection
	{
		protected override NodeList CreateInstance()
		{
			return new LiteTypeParameterConstraintCollection();
		}
		int ITypeParameterConstraintCollection.IndexOf(ITypeParameterConstraint t)
		{
			return IndexOf(t);
		}
		ITypeParameterConstraint ITypeParameterConstraintCollection.this[int index]
		{
			get { return this[index] as ITypeParameterConstraint; }
		}
	}
}
