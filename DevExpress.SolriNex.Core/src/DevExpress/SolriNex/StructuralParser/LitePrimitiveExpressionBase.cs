/*
 * Provides a leaf base for literal expressions: there are no children, so visiting, child
 * enumeration and ReplaceChild do nothing. Subclasses supply Value and PrimitiveType, from which
 * the literal-kind checks are derived.
 */
using System;
using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser
{
	[Serializable()]
	abstract class LitePrimitiveExpressionBase : LiteExpression, IPrimitiveExpression
	{
		protected override void Accept(IElementVisitor visitor)
		{
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			yield break;
		}

		#region Public methods
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
		}
		/// <summary>
		/// A null resolver gives null; otherwise resolution is handed to the resolver with this
		/// node.
		/// </summary>
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			if (resolver == null)
				return null;
			return resolver.Resolve(this);
		}
		#endregion
		public override LanguageElementType ElementType { get { return LanguageElementType.PrimitiveExpression; } }
		public override int ImageIndex { get { return 97; } }
		#region IPrimitiveExpression Members
		public bool IsBooleanLiteral { get { return (PrimitiveType == PrimitiveType.Boolean); } }
		public bool IsStringLiteral { get { return (PrimitiveType == PrimitiveType.String); } }
		public bool IsCharLiteral { get { return (PrimitiveType == PrimitiveType.Char); } }
		/// <summary>
		/// A null literal is identified by the Void primitive type, not by a null Value.
		/// </summary>
		public bool IsNullLiteral { get { return (PrimitiveType == PrimitiveType.Void); } }
		public abstract object Value { get; set; }
		public abstract PrimitiveType PrimitiveType { get; }
		#endregion
	}
}
