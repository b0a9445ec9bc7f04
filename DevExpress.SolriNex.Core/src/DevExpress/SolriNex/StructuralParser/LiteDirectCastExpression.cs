/*
 * Represents a direct cast node: a type-cast expression that reuses its base's handling of the
 * type reference and the target. It only changes how it copies itself and which element kind it
 * reports.
 */
using System;
using System.ComponentModel;
namespace DevExpress.SolriNex.StructuralParser
{
    [Serializable]
    internal class LiteDirectCastExpression : LiteTypeCastExpression, IDirectCastExpression
    {
        protected LiteDirectCastExpression() { }  // restrict creation
        public LiteDirectCastExpression(LiteTypeReferenceExpression type, LiteExpression target) : base(type, target) { }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            // Built empty and then filled by CloneDataFrom, so the copy keeps this runtime type.
            LiteDirectCastExpression clonedElement = new LiteDirectCastExpression();
            clonedElement.CloneDataFrom(this, options);
            return clonedElement;
        }
        public override LanguageElementType ElementType
        {
            get { return LanguageElementType.DirectCastExpression; }
        }
    }
}
