/*
 * NodeList exposed as IExpressionCollection; IndexOf and the typed indexer defer to NodeList, and
 * a non-IExpression item reads back as null.
 */
using System;

namespace DevExpress.SolriNex.StructuralParser
{
	[Serializable()]
	class LiteExpressionCollection : NodeList, IExpressionCollection
	{
		protected override NodeList CreateInstance()
		{
			return new LiteExpressionCollection();
		}
		int IExpressionCollection.IndexOf(IExpression e)
		{
			return IndexOf(e);
		}
		IExpression IExpressionCollection.this[int index]
		{
			get { return this[index] as IExpression; }
		}
	}
}
