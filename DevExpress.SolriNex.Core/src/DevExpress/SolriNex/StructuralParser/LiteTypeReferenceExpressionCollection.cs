/*
 * NodeList exposed as ITypeReferenceExpressionCollection; IndexOf defers to NodeList, and the
 * typed indexer casts with "as", so an item of any other type reads back as null.
 */
using System;

namespace DevExpress.SolriNex.StructuralParser
{
	[Serializable()]
	class LiteTypeReferenceExpressionCollection : NodeList, ITypeReferenceExpressionCollection
	{
		protected override NodeList CreateInstance()
		{
			return new LiteTypeReferenceExpressionCollection();
		}
		int ITypeReferenceExpressionCollection.IndexOf(ITypeReferenceExpression t)
		{
			return IndexOf(t);
		}
		ITypeReferenceExpression ITypeReferenceExpressionCollection.this[int index]
		{
			get { return this[index] as ITypeReferenceExpression; }
		}
	}
}
