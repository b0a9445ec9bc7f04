/*
 * Marks the inherited variable declaration as volatile by overriding only its element type,
 * IsVolatile and Clone.
 */
using System;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.StructuralParser
{
	[Serializable]
	internal class LiteVolatileStatement: LiteVariableDeclarationStatement
	{
		protected LiteVolatileStatement()
		{ 
		}
			
		public LiteVolatileStatement(string name, LiteTypeReferenceExpression type) : base(name, type)
		{
		}

		/// <summary>
		/// Overridden so a copy is this type rather than the base declaration; the inherited
		/// CloneDataFrom copies the data.
		/// </summary>
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteVolatileStatement clone = new LiteVolatileStatement();
			clone.CloneDataFrom(this, options);
			return clone;
		}

		public override LanguageElementType ElementType
		{ 
			get { return LanguageElementType.Volatile; } 
		}
		
		public override bool IsVolatile
		{ 
			get { return true; } 
		}
	}
}
