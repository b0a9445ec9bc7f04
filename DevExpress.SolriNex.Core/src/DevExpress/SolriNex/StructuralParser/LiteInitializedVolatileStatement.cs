/*
 * Marks the inherited initialized variable declaration as volatile without adding state, so its
 * name, type and initializer are kept entirely by the base class.
 */
using System;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.StructuralParser
{
	[Serializable]
	internal class LiteInitializedVolatileStatement: LiteInitializedVariableStatement
	{
		protected LiteInitializedVolatileStatement()
		{ 
		}
			
		public LiteInitializedVolatileStatement(string name, LiteTypeReferenceExpression type, LiteExpression expr) : base(name, type, expr)
		{
		}

		/// <summary>
		/// Overridden so a copy is this concrete type; the inherited CloneDataFrom fills it.
		/// </summary>
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteInitializedVolatileStatement clone = new LiteInitializedVolatileStatement();
			clone.CloneDataFrom(this, options);
			return clone;
		}

		public override LanguageElementType ElementType
		{ 
			get { return LanguageElementType.InitializedVolatile; } 
		}
		
		public override bool IsVolatile
		{ 
			get { return true; } 
		}
	}
}
