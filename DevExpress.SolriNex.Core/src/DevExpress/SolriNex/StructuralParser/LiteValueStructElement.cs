//-------------------------------------------------------------
// Class: LiteValueStructElement
//   Represents a 'Value Struct' element.
//-------------------------------------------------------------
using System;

namespace DevExpress.SolriNex.StructuralParser
{
    /// <summary>
    /// Struct element that reports LanguageElementType.ValueStruct. Storage, image index and copied
    /// data all come from LiteStructElement.
    /// </summary>
    [Serializable]
    class LiteValueStructElement : LiteStructElement, IValueStructElement
    {
        public LiteValueStructElement() : base()
        {
        }

        /// <summary>
        /// The name is passed unchanged to LiteStructElement.
        /// </summary>
        public LiteValueStructElement(string name)
            : base(name)
        {
        }

        // Necessary for proper cloning
        public override LiteElement Clone(ElementCloneOptions options)
        {
            // Creating a LiteValueStructElement keeps the copy's ElementType as ValueStruct. The
            // inherited CloneDataFrom copies the data.
            LiteValueStructElement clone = new LiteValueStructElement();
            clone.CloneDataFrom(this, options);
            return clone;
        }

        public override LanguageElementType ElementType { get { return LanguageElementType.ValueStruct; } }
    }
}
