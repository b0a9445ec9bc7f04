/*
 * Lambda node that reuses all anonymous-method state and behaviour, differing only in the element
 * kind it reports.
 */
using System;
using System.ComponentModel;

namespace DevExpress.SolriNex.StructuralParser
{
	[Serializable]
	class LiteLambdaExpression : LiteAnonymousMethodExpression, ILambdaExpression
	{
		public LiteLambdaExpression()
		{ }

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteLambdaExpression result = new LiteLambdaExpression();
			// The inherited CloneDataFrom fills the new instance, because this class declares no
			// fields.
			result.CloneDataFrom(this, options);
			return result;
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.LambdaExpression; } }
	}
}
