//-------------------------------------------------------------
// Class: LiteUnionElement
//   Represents a 'Union' element.
//-------------------------------------------------------------
using System;

namespace DevExpress.SolriNex.StructuralParser
{
    /// <summary>
    /// Class element that reports LanguageElementType.Union. Its data, children and copying come
    /// from LiteClassElement.
    /// </summary>
    [Serializable]
    class LiteUnionElement : LiteClassElement, DevExpress.SolriNex.StructuralParser.IUnionElement
    {
        public LiteUnionElement() : base()
        {
        }

        /// <summary>
        /// The name is handed unchanged to the base constructor.
        /// </summary>
        public LiteUnionElement(string name)
            : base(name)
        {
        }

        // Necessary for proper cloning
        public override LiteElement Clone(ElementCloneOptions options)
        {
            // Creating a LiteUnionElement keeps the copy's ElementType as Union. The inherited
            // CloneDataFrom copies the data.
            LiteUnionElement clone = new LiteUnionElement();
            clone.CloneDataFrom(this, options);
            return clone;
        }

        public override LanguageElementType ElementType { get { return LanguageElementType.Union; } }
    }
}
