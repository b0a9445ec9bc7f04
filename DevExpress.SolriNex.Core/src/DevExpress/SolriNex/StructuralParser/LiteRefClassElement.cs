//-------------------------------------------------------------
// Class: LiteRefClassElement
//   Represents a 'Ref Class' element.
//-------------------------------------------------------------
using System;

namespace DevExpress.SolriNex.StructuralParser
{
    /// <summary>
    /// Class element that reports LanguageElementType.ManagedClass. Storage, children and cloned
    /// data all come from LiteClassElement.
    /// </summary>
    [Serializable]
    class LiteRefClassElement : LiteClassElement, DevExpress.SolriNex.StructuralParser.IRefClassElement
    {
        public LiteRefClassElement() : base()
        {
        }

        /// <summary>
        /// The name is passed unchanged to the base constructor.
        /// </summary>
        public LiteRefClassElement(string name)
            : base(name)
        {
        }

        // Necessary for proper cloning
        public override LiteElement Clone(ElementCloneOptions options)
        {
            // Building a LiteRefClassElement keeps the copy's ElementType as ManagedClass. The
            // inherited CloneDataFrom copies the data.
            LiteRefClassElement clone = new LiteRefClassElement();
            clone.CloneDataFrom(this, options);
            return clone;
        }

        public override LanguageElementType ElementType { get { return LanguageElementType.ManagedClass; } }
    }
}
