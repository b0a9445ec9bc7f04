using System;

namespace DevExpress.SolriNex.StructuralParser
{
    [Serializable]
    abstract class LiteStatement : LiteSolidElement, IStatement
    {
        public override LanguageElementType ElementType { get { return LanguageElementType.Statement; } }

        /// <summary>
        /// Kept in bit 1 of the shared flags field gn (LiteSolidElement) rather than in a field of its own.
        /// </summary>
        public bool HasDelimitedBlock
        {
            get { return LiteElementHelper.BitIsSet(gn, 1); }
            set { LiteElementHelper.ChangeBit(ref gn, 1, value); }
        }
    }
}
