//-------------------------------------------------------------
// Class: LiteRefStructElement
//   Represents a 'Ref Struct' element.
//-------------------------------------------------------------
using System;

namespace DevExpress.SolriNex.StructuralParser
{
    /// <summary>
    /// Struct element that reports LanguageElementType.ManagedStruct. Everything else, including
    /// the image index and the copied data, comes from LiteStructElement.
    /// </summary>
    [Serializable]
    class LiteRefStructElement : LiteStructElement, DevExpress.SolriNex.StructuralParser.IRefStructElement
    {
        /// <summary>
        /// Reaches the protected LiteStructElement constructor. Being public here, it lets both
        /// callers and Clone create unnamed instances.
        /// </summary>
        public LiteRefStructElement() : base()
        {
        }

        public LiteRefStructElement(string name)
            : base(name)
        {
        }

        // Necessary for proper cloning
        public override LiteElement Clone(ElementCloneOptions options)
        {
            // Creating this subclass keeps the copy's ElementType as ManagedStruct, while the
            // inherited CloneDataFrom copies the data.
            LiteRefStructElement clone = new LiteRefStructElement();
            clone.CloneDataFrom(this, options);
            return clone;
        }

        public override LanguageElementType ElementType { get { return LanguageElementType.ManagedStruct; } }
    }
}
