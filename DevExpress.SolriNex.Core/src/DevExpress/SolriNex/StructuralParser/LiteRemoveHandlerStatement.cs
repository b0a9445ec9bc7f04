/*
 * Adds no state to the inherited handler statement, whose two expressions stay with the base
 * class; it only overrides the element type, the image index and a Clone that keeps this concrete
 * type.
 */
using System;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.StructuralParser
{
	[Serializable]
	internal class LiteRemoveHandlerStatement : LiteHandlerStatement, IRemoveHandlerStatement, IHandlerStatement, IStatement, IElement
	{
		protected LiteRemoveHandlerStatement()
		{ 
		}

		public LiteRemoveHandlerStatement(LiteExpression expression, LiteExpression addressOfExpression) : base(expression, addressOfExpression)
		{
		}	
	
		/// <summary>
		/// Builds an empty instance and lets the inherited CloneDataFrom copy the state.
		/// </summary>
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteRemoveHandlerStatement clone = new LiteRemoveHandlerStatement();
			clone.CloneDataFrom(this, options);
			return clone;
		}

		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.RemoveHandler; }
		}

		public override int ImageIndex
		{
			get { return 58; }
		}
	}
}
