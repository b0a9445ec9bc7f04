/*
 * Models a character-reference node in the lightweight XML tree. It holds no data beyond what the
 * base node has, so cloning builds a blank instance and lets the base class copy the shared state.
 */
using System;
using System.ComponentModel;

namespace DevExpress.SolriNex.StructuralParser
{
    [Serializable]
    class LiteCharReference : LiteBaseXmlNode, IXmlCharReference
    {
        public LiteCharReference() : base() { }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            // Clone first constructs an empty node and then fills it through CloneDataFrom, so the
            // base fields are copied before any type-specific ones.
            LiteCharReference newElement = new LiteCharReference();
            newElement.CloneDataFrom(this, options);
            return newElement;
        }

        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
        {
            if (source == null)
                return;
            base.CloneDataFrom(source, options);

            if (!(source is LiteCharReference))
                return;
        }

		/// <summary>
		/// Tells generic tree code which node kind this is without a type test.
		/// </summary>
		public override XmlNodeType XmlNodeType
		{
			get { return XmlNodeType.CharReference; }
		}
	}
}
