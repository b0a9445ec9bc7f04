//-------------------------------------------------------------
// Class: LiteInterfaceStructElement
//   Represents a 'Struct' member element.
//-------------------------------------------------------------
using System;
using System.ComponentModel;

namespace DevExpress.SolriNex.StructuralParser
{
    /// <summary>
    /// Interface-derived element whose only behaviour of its own is reporting
    /// LanguageElementType.InterfaceStruct. All stored data and child handling come from
    /// LiteInterfaceElement.
    /// </summary>
    [Serializable]
    class LiteInterfaceStructElement : LiteInterfaceElement, DevExpress.SolriNex.StructuralParser.IInterfaceStructElement
    {
        public LiteInterfaceStructElement() : base()
        {
        }

        /// <summary>
        /// The name is passed unchanged to the base constructor.
        /// </summary>
        public LiteInterfaceStructElement(string name)
            : base(name)
        {
        }

        // Necessary for proper cloning
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            // Overriding Clone makes the copy a LiteInterfaceStructElement, so it still reports
            // InterfaceStruct. Copying the data is left to the inherited CloneDataFrom.
            LiteInterfaceStructElement clone = new LiteInterfaceStructElement();
            clone.CloneDataFrom(this, options);
            return clone;
        }
        public override LanguageElementType ElementType { get { return LanguageElementType.InterfaceStruct; } }
    }
}
