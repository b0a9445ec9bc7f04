/*
 * A metadata-backed struct element that reports its kind as Struct and takes all its data, cloning
 * and serialization from LiteMetaDataTypeElement.
 */
namespace DevExpress.SolriNex.StructuralParser
{
    using System;
    using System.IO;
    using System.ComponentModel;

    [Serializable]
    class LiteMetaDataStructElement : LiteMetaDataTypeElement, IStructElement
    {
        public LiteMetaDataStructElement() { }
        public LiteMetaDataStructElement(string name) : base(name) { }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            // Cloning creates an empty instance of this exact class and lets the inherited
            // CloneDataFrom copy the base fields into it.
            LiteMetaDataStructElement clone = new LiteMetaDataStructElement();
            clone.CloneDataFrom(this, options);
            return clone;
        }

        /// <summary>
        /// WriteData and ReadData only delegate, so the stream holds exactly the base type's data
        /// and the two stay in step.
        /// </summary>
        public override void WriteData(BinaryWriter writer)
        {
            base.WriteData(writer);
        }

        public override void ReadData(BinaryReader reader)
        {
            base.ReadData(reader);
        }

        public override LanguageElementType ElementType
        {
            get { return LanguageElementType.Struct; }
        }

        public override int ImageIndex
        {
            get { return 49; }
        }
    }
}
