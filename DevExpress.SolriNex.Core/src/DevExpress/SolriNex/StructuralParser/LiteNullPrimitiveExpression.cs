/*
 * Node for the null literal: Value always reads null, assignments are ignored, and its primitive
 * type is reported as Void.
 */
using System;

namespace DevExpress.SolriNex.StructuralParser
{
    [Serializable]
    internal class LiteNullPrimitiveExpression : LitePrimitiveExpressionBase
    {
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            LiteNullPrimitiveExpression result = new LiteNullPrimitiveExpression();
            result.CloneDataFrom(this, options);
            return result;
        }
        public override object Value
        {
            get { return null; }
            // Writes are discarded, so neither cloning nor setting Value can change the literal.
            set { /* Do Nothing */ }
        }

        public override PrimitiveType PrimitiveType { get { return PrimitiveType.Void; } }
    }
}
