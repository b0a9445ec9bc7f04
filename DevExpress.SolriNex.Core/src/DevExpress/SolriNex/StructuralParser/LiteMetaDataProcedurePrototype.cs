/*
 * A procedure element that identifies itself as a method prototype. It implements
 * IMethodPrototypeElement and reports LanguageElementType.MethodPrototype, while storage and
 * cloning stay those of LiteMetaDataProcedureElement.
 */
using System;
using System.ComponentModel;
using System.IO;

namespace DevExpress.SolriNex.StructuralParser
{
    [Serializable]
    class LiteMetaDataProcedurePrototype : LiteMetaDataProcedureElement, IMethodPrototypeElement
    {
        public LiteMetaDataProcedurePrototype()
            : base()
        {
        }
        public LiteMetaDataProcedurePrototype(string name)
            : base(name)
        {
        }

        /// <summary>
        /// The clone is created as this type so that it keeps the prototype element type.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            LiteMetaDataProcedurePrototype clone = new LiteMetaDataProcedurePrototype();
            clone.CloneDataFrom(this, options);
            return clone;
        }

        public override void WriteData(BinaryWriter writer)
        {
            base.WriteData(writer);
        }
        public override void ReadData(BinaryReader reader)
        {
            base.ReadData(reader);
        }
        /// <summary>
        /// This override is the only thing that sets a prototype apart from a plain procedure in
        /// stored or reported data.
        /// </summary>
        public override LanguageElementType ElementType
        {
            get
            {
                return LanguageElementType.MethodPrototype;
            }
        }
    }
}
