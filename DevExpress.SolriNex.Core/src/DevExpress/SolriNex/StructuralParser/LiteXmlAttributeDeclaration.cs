/*
 * Represents an attribute declaration in the lightweight XML tree as a leaf node. It carries no
 * fields of its own, ignores visitors and ignores child replacement; cloning goes through the base
 * data copy.
 */
using System;
using System.ComponentModel;

namespace DevExpress.SolriNex.StructuralParser
{
    [Serializable]
    class LiteXmlAttributeDeclaration : LiteBaseXmlNode, IXmlAttributeDeclaration
    {
        public LiteXmlAttributeDeclaration() : base() { }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            LiteXmlAttributeDeclaration newElement = new LiteXmlAttributeDeclaration();
            newElement.CloneDataFrom(this, options);
            return newElement;
        }

        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
        {
            if (source == null)
                return;
            base.CloneDataFrom(source, options);

            if (!(source is LiteXmlAttributeDeclaration))
                return;
        }

        /// <summary>
        /// Does nothing and does not call the base implementation, so a visitor passing through
        /// this node gets no callbacks from it or from anything the base would visit.
        /// </summary>
        protected override void Accept(IElementVisitor visitor)
        {
        }

        /// <summary>
        /// Ignores both arguments and does not forward to the base class, so replacement requests
        /// aimed at this node leave it unchanged.
        /// </summary>
        public override void ReplaceChild (LiteElement oldElement, LiteElement newElement)
		{
		}

		public override XmlNodeType XmlNodeType
		{
			get { return XmlNodeType.AttributeDecl; }
		}
	}
}
