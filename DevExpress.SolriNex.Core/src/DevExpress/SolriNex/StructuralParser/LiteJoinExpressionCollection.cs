/*
 * NodeList exposed as IJoinExpressionCollection; IndexOf defers to NodeList, and the typed indexer
 * casts with "as", so non-IJoinExpression items read back as null.
 */
using System;

namespace DevExpress.SolriNex.StructuralParser
{
	[Serializable()]
	class LiteJoinExpressionCollection : NodeList, IJoinExpressionCollection
	{
		protected override NodeList CreateInstance()
		{
			return new LiteJoinExpressionCollection();
		}
		int IJoinExpressionCollection.IndexOf(IJoinExpression e)
		{
			return IndexOf(e);
		}
		IJoinExpression IJoinExpressionCollection.this[int index]
		{
			get { return this[index] as IJoinExpression; }
		}
	}
}
