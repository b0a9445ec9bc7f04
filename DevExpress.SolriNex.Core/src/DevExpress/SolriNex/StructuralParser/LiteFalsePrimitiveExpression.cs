/*
 * Represents the literal false: Value always reads false, assignments are discarded, and
 * PrimitiveType is Boolean, so IsBooleanLiteral is true. Clone copies only the inherited location,
 * flag and statement data.
 */
using System;
using System.ComponentModel;

namespace DevExpress.SolriNex.StructuralParser
{
	[Serializable()]
	class LiteFalsePrimitiveExpression : LitePrimitiveExpressionBase
	{
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteFalsePrimitiveExpression node = new LiteFalsePrimitiveExpression();
			node.CloneDataFrom(this, options);
			return node;
		}
		#region IPrimitiveExpression Members

		public override object Value
		{
			get { return false; }
			set {}
		}
		public override PrimitiveType PrimitiveType { get { return PrimitiveType.Boolean; } }
		#endregion
	}
}
