/*
 * Represents a character-data node in the lightweight XML tree. It adds no fields, so Clone and
 * CloneDataFrom only carry the base node's data across to a fresh instance.
 */
using System;
using System.ComponentModel;

namespace DevExpress.SolriNex.StructuralParser
{
    [Serializable]
    class LiteXmlCharacterData : LiteBaseXmlNode, IXmlCharacterData
    {
        public LiteXmlCharacterData() : base() { }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            LiteXmlCharacterData newElement = new LiteXmlCharacterData();
            newElement.CloneDataFrom(this, options);
            return newElement;
        }

        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
        {
            if (source == null)
                return;
            base.CloneDataFrom(source, options);

            if (!(source is LiteXmlCharacterData))
                return;
        }

		/// <summary>
		/// The node kind reported here is what distinguishes this class from the other field-less
		/// nodes.
		/// </summary>
		public override XmlNodeType XmlNodeType
		{
			get { return XmlNodeType.CharacterData; }
		}
	}
}
