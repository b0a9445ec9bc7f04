//-------------------------------------------------------------
// Class: LiteStructElement
//   Represents a 'Struct' type element.
//-------------------------------------------------------------
using System;
using System.ComponentModel;

namespace DevExpress.SolriNex.StructuralParser
{
    /// <summary>
    /// Type element for structs. It adds no fields and overrides only Clone, the element type and
    /// the image index.
    /// </summary>
    [Serializable]
    class LiteStructElement : LiteTypeElement, DevExpress.SolriNex.StructuralParser.IStructElement
    {
        /// <summary>
        /// Protected, so outside code must supply a name. Clone and derived constructors still use
        /// it.
        /// </summary>
        protected LiteStructElement() : base()
        {
        }

        /// <summary>
        /// The name is passed unchanged to LiteTypeElement.
        /// </summary>
        public LiteStructElement(string name)
            : base(name)
        {
        }

        // Necessary for proper cloning
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            // A fresh LiteStructElement filled by the inherited CloneDataFrom, so the copy reports
            // Struct. Derived struct kinds override Clone to keep their own type.
            LiteStructElement clone = new LiteStructElement();
            clone.CloneDataFrom(this, options);
            return clone;
        }

        public override LanguageElementType ElementType { get { return LanguageElementType.Struct; } }
        public override int ImageIndex { get { return 49; } }
    }
}
