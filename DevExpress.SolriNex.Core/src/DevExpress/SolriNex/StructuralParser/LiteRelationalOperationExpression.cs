/*
 * A relational comparison built on the binary-operator node. It keeps no operator field of its
 * own. The constructor turns the RelationalOperator into the base BinaryOperator, and the
 * RelationalOperator property converts it back on each read. Cloning therefore copies only base
 * data.
 */
using System;
namespace DevExpress.SolriNex.StructuralParser
{
    [Serializable]
    internal class LiteRelationalOperationExpression : LiteBinaryOperatorExpression, IRelationalOperationExpression
    {
        protected LiteRelationalOperationExpression()
            : base()
        {
        }
        public LiteRelationalOperationExpression(LiteExpression leftSide, RelationalOperator op, LiteExpression rightSide)
            : base(leftSide, rightSide)
        {
            // Only the converted value is stored, so the RelationalOperator property depends on
            // this mapping round-tripping.
            BinaryOperator = RelationalOperation.GetBinaryOperatorType(op);
        }

        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
        {
            if (source == null)
                return;
            base.CloneDataFrom(source, options);
            // With no fields of its own, the type check simply ends the copy after the base data.
            if (!(source is LiteRelationalOperationExpression))
                return;
        }
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            LiteRelationalOperationExpression result = new LiteRelationalOperationExpression();
            result.CloneDataFrom(this, options);
            return result;
        }

        /// <summary>
        /// A null resolver yields null; otherwise the resolver's overload for this node type does
        /// the work.
        /// </summary>
        public override IElement Resolve(ISourceTreeResolver resolver)
        {
            if (resolver == null)
                return null;
            return resolver.Resolve(this);
        }

        public override LanguageElementType ElementType
        {
            get
            {
                return LanguageElementType.RelationalOperation;
            }
        }
        public RelationalOperator RelationalOperator
        {
            get
            {
                // Derived on each read from the stored BinaryOperator, so it follows any later
                // change to that base value.
                return RelationalOperation.GetRelationalOperatorType(this.BinaryOperator);
            }
        }
    }
}
