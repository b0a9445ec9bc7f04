/*
 * Binary equality node whose operands and their cloning come from the binary-operator base; this
 * type supplies only its element kind and image index.
 */
using System;

namespace DevExpress.SolriNex.StructuralParser
{
	[Serializable]
	class LiteEqualsExpression : LiteBinaryOperatorExpression, IEqualsExpression
	{
		protected LiteEqualsExpression()
		{
		}
		public LiteEqualsExpression(LiteExpression leftSide, LiteExpression rightSide)
			: base(leftSide, rightSide)
		{

		}
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteEqualsExpression result = new LiteEqualsExpression();
			// The bare instance is filled by the inherited CloneDataFrom, since this class adds no
			// fields of its own.
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.EqualsExpression; }
		}

		#region LiteExpression Members

		public override int ImageIndex { get { return 18; } }

		#endregion
	}
}
