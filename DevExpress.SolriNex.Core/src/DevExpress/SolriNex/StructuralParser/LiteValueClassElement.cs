//-------------------------------------------------------------
// Class: LiteValueClassElement
//   Represents a 'Value Class' element.
//-------------------------------------------------------------
using System;

namespace DevExpress.SolriNex.StructuralParser
{
    /// <summary>
    /// Class element that reports LanguageElementType.ValueClass. All storage and child handling
    /// come from LiteClassElement.
    /// </summary>
    [Serializable]
    class LiteValueClassElement : LiteClassElement, IValueClassElement
    {
        public LiteValueClassElement() : base()
        {
        }

        /// <summary>
        /// The name is passed unchanged to the base constructor.
        /// </summary>
        public LiteValueClassElement(string name)
            : base(name)
        {
        }

        // Necessary for proper cloning
        public override LiteElement Clone(ElementCloneOptions options)
        {
            // Building this subclass keeps the copy's ElementType as ValueClass, with the data
            // copied by the inherited CloneDataFrom.
            LiteValueClassElement clone = new LiteValueClassElement();
            clone.CloneDataFrom(this, options);
            return clone;
        }

        public override LanguageElementType ElementType { get { return LanguageElementType.ValueClass; } }
    }
}
