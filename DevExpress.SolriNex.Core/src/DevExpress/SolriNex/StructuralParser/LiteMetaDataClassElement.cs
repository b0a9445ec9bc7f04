/*
 * Represents a class in the lightweight metadata model. It adds no state of its own, so ancestry,
 * members, type parameters, cloning and serialization all come from LiteMetaDataTypeElement; only
 * the element kind and the image index are fixed here.
 */
namespace DevExpress.SolriNex.StructuralParser
{
    using System;
    using System.IO;
    using DevExpress.SolriNex.StructuralParser;

    [Serializable]
    internal class LiteMetaDataClassElement : LiteMetaDataTypeElement, IClassElement
    {
        public LiteMetaDataClassElement() { }

        public LiteMetaDataClassElement(string name)
            : base(name) { }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            // Cloning starts from an empty instance and copies through the inherited
            // CloneDataFrom, so ancestors, members and type parameters reach the copy by the
            // type-level logic.
            LiteMetaDataClassElement clone = new LiteMetaDataClassElement();
            clone.CloneDataFrom(this, options);
            return clone;
        }

        public override LanguageElementType ElementType
        {
            get { return LanguageElementType.Class; }
        }

        public override int ImageIndex
        {
            get { return 5; }
        }

        #region Io support

        /// <summary>
        /// Only base data is written; ReadData reads only base data as well, so the stream stays
        /// aligned for classes.
        /// </summary>
        public override void WriteData(BinaryWriter writer)
        {
            base.WriteData(writer);
        }

        public override void ReadData(BinaryReader reader)
        {
            base.ReadData(reader);
        }
        #endregion
    }
}
