/*
 * Reuses the conditional expression with no true branch: the public constructor passes null for
 * it, so the only children are the condition and the false expression. Clone is overridden so that
 * copies keep this type instead of becoming plain conditional expressions.
 */
using System;
using System.ComponentModel;

namespace DevExpress.SolriNex.StructuralParser
{
	[Serializable()]
	class LiteIfOperatorExpression : LiteConditionalExpression, IIfOperatorExpression
	{
		protected LiteIfOperatorExpression() : base()
		{
		}
		public LiteIfOperatorExpression(LiteExpression condition, LiteExpression falseExpression) : base(condition, null, falseExpression)
		{
		}
		#region Public methods
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteIfOperatorExpression node = new LiteIfOperatorExpression();
			node.CloneDataFrom(this, options);
			return node;
		}
		#endregion
		public override LanguageElementType ElementType { get { return LanguageElementType.IfOperatorExpression; } }
	}
}
