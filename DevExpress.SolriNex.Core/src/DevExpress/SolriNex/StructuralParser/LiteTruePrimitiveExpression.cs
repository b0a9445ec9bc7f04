/*
 * Node for the true literal: Value is the constant true with Boolean primitive type, assignments
 * are ignored, and cloning copies base data into a new instance.
 */
using System;

namespace DevExpress.SolriNex.StructuralParser
{
    [Serializable]
    internal class LiteTruePrimitiveExpression : LitePrimitiveExpressionBase
    {
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            LiteTruePrimitiveExpression result = new LiteTruePrimitiveExpression();
            result.CloneDataFrom(this, options);
            return result;
        }
        public override object Value
        {
            get { return true; }
            // Writes are discarded, so Value keeps returning true.
            set { /* Do Nothing */ }
        }

        public override PrimitiveType PrimitiveType { get { return PrimitiveType.Boolean; } }
    }
}
