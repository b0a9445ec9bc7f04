/*
 * Represents a null-coalescing node whose left and right operands are handled by the binary
 * operator base. It adds its own element kind and a Clone that keeps this type, and it does not
 * override Resolve.
 */
using System;
using System.ComponentModel;

namespace DevExpress.SolriNex.StructuralParser
{
    [Serializable]
    internal class LiteNullCoalescingExpression : LiteBinaryOperatorExpression, INullCoalescingExpression
    {
        protected LiteNullCoalescingExpression() { }  //restrict creation 
        public LiteNullCoalescingExpression(LiteExpression leftSide, LiteExpression rightSide) : base(leftSide, rightSide) { } //internal creation

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            LiteNullCoalescingExpression clonedElement = new LiteNullCoalescingExpression();
            clonedElement.CloneDataFrom(this, options);
            return clonedElement;
        }

        public override LanguageElementType ElementType { get { return LanguageElementType.NullCoalescingExpression; } }
    }
}
