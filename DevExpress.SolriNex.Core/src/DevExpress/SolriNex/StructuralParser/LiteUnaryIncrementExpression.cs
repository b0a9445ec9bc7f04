/*
 * Represents an increment expression as a unary operator node built with UnaryOperatorType.Plus;
 * it adds only its element type and a Clone that fills a fresh instance through CloneDataFrom.
 */
using System;
using System.ComponentModel;

namespace DevExpress.SolriNex.StructuralParser {
	[Serializable]
	class LiteUnaryIncrementExpression : LiteUnaryOperatorExpression, IUnaryIncrementExpression {
		#region Constructors
		protected LiteUnaryIncrementExpression() { }
		/// <summary>
		/// Without an explicit flag the expression is built as postfix, with isPost set to true.
		/// </summary>
		public LiteUnaryIncrementExpression(LiteExpression unaryExpression) : this(unaryExpression, true) { }
		public LiteUnaryIncrementExpression(LiteExpression unaryExpression, bool isPost) : base(unaryExpression, isPost, UnaryOperatorType.Plus) { }
		#endregion

		#region ICloneable Members
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteUnaryIncrementExpression result = new LiteUnaryIncrementExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		#endregion

		#region Public members
		public override LanguageElementType ElementType {
			get { return LanguageElementType.UnaryIncrement; }
		}
		#endregion
	}
}
