/*
 * Represents a decrement expression as a unary operator node built with UnaryOperatorType.Minus;
 * it adds only its element type and a Clone that fills a fresh instance through CloneDataFrom.
 */
using System;
using System.ComponentModel;

namespace DevExpress.SolriNex.StructuralParser {
	[Serializable]
	class LiteUnaryDecrementExpression : LiteUnaryOperatorExpression, IUnaryDecrementExpression {
		#region Constructors
		protected LiteUnaryDecrementExpression() { }
		/// <summary>
		/// Without an explicit flag the expression is built as postfix, with isPost set to true.
		/// </summary>
		public LiteUnaryDecrementExpression(LiteExpression unaryExpression) : this(unaryExpression, true) { }
		public LiteUnaryDecrementExpression(LiteExpression unaryExpression, bool isPost) : base(unaryExpression, isPost, UnaryOperatorType.Minus) { }
		#endregion

		#region ICloneable Members
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteUnaryDecrementExpression result = new LiteUnaryDecrementExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		#endregion

		#region Public members
		public override LanguageElementType ElementType {
			get { return LanguageElementType.UnaryDecrement; }
		}
		#endregion
	}
}
