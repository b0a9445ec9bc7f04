/*
 * A metadata-backed enumeration element that reports its kind as Enum and adds no data of its own.
 * Cloning, binary reading and binary writing all pass straight to LiteMetaDataTypeElement, so its
 * stream layout is the base type's.
 */
namespace DevExpress.SolriNex.StructuralParser
{
    using System;
    using System.IO;
    using System.ComponentModel;

    [Serializable]
    class LiteMetaDataEnumerationElement : LiteMetaDataTypeElement, IEnumerationElement
    {
        public LiteMetaDataEnumerationElement() { }
        public LiteMetaDataEnumerationElement(string name) : base(name) { }

        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
        {
            if (source == null)
                return;
            base.CloneDataFrom(source, options);
            // A source of another type still gets its base data copied; only the
            // enumeration-specific step is skipped, and that step copies nothing.
            if (!(source is LiteMetaDataEnumerationElement))
                return;
            LiteMetaDataEnumerationElement clone = (LiteMetaDataEnumerationElement)source;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            // Clone builds an empty instance of this exact class and fills it through
            // CloneDataFrom, so the copy keeps the enumeration runtime type.
            LiteMetaDataEnumerationElement clone = new LiteMetaDataEnumerationElement();
            clone.CloneDataFrom(this, options);
            return clone;
        }

        /// <summary>
        /// WriteData and ReadData must stay symmetric; both only delegate, so they read and write
        /// the same base fields in the same order.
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
            get { return LanguageElementType.Enum; }
        }

        public override int ImageIndex
        {
            get { return 16; }
        }

        /// <summary>
        /// Always an empty string; this element does not record the enumeration's underlying type.
        /// </summary>
        public string UnderlyingType
        {
            get { return string.Empty; }
        }
    }
}
