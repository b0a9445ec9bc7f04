/*
 * A method element for procedures that adds no data of its own, so serialization and cloning reuse
 * LiteMetaDataMethodElement.
 */
using System;
using System.ComponentModel;
using System.IO;

namespace DevExpress.SolriNex.StructuralParser
{
    [Serializable]
    class LiteMetaDataProcedureElement : LiteMetaDataMethodElement
    {
        public LiteMetaDataProcedureElement()
            : base()
        {
        }
        public LiteMetaDataProcedureElement(string name)
            : base(name)
        {
        }

        /// <summary>
        /// Nothing extra is written or read, so the stored form matches the base method's.
        /// </summary>
        public override void WriteData(BinaryWriter writer)
        {
            base.WriteData(writer);
        }
        public override void ReadData(BinaryReader reader)
        {
            base.ReadData(reader);
        }

        /// <summary>
        /// Building this concrete type keeps the clone a procedure, while CloneDataFrom copies the
        /// inherited data.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            LiteMetaDataProcedureElement clone = new LiteMetaDataProcedureElement();
            clone.CloneDataFrom(this, options);
            return clone;
        }
    }
}
