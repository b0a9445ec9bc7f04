//-------------------------------------------------------------
// Class: LiteModuleElement
//   Represents a 'Module' element.
//-------------------------------------------------------------
using System;
using System.ComponentModel;

namespace DevExpress.SolriNex.StructuralParser
{
    /// <summary>
    /// Type element for modules. It adds no fields and differs from LiteTypeElement only in the
    /// element type and image index it reports.
    /// </summary>
    [Serializable]
    class LiteModuleElement : LiteTypeElement, DevExpress.SolriNex.StructuralParser.IModuleElement
    {
        /// <summary>
        /// Protected, so outside code must supply a name. Clone uses this constructor for the blank
        /// copy.
        /// </summary>
        protected LiteModuleElement() : base()
        {
        }

        public LiteModuleElement(string name)
            : base(name)
        {
        }

        // Necessary for proper cloning
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            // The new instance receives its data from the inherited CloneDataFrom, so the copy
            // keeps the Module element type.
            LiteModuleElement clone = new LiteModuleElement();
            clone.CloneDataFrom(this, options);
            return clone;
        }

        public override LanguageElementType ElementType { get { return LanguageElementType.Module; } }
        public override int ImageIndex { get { return 5; } }
    }
}
