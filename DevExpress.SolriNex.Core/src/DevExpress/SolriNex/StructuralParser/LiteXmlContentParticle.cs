/*
 * Defines the content-particle nodes of a DTD-style element model. The named particle owns one
 * name child, and that child is threaded through every tree operation. Accept visits the base
 * children and then the name. GetAllChildren yields them in the same order. Clone deep-copies the
 * name, and ReplaceChild can swap it. Every assignment of the name goes through SetParticleName so
 * that the child's parent link points back at this node.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;

namespace DevExpress.SolriNex.StructuralParser
{
    [Serializable]
    abstract class LiteXmlContentParticle : LiteBaseXmlNode, IXmlContentParticle
    {
        protected LiteXmlContentParticle() : base() { }
    }

    [Serializable]
    class LiteXmlNamedContentParticle : LiteBaseXmlNode, IXmlNamedContentParticle
    {
        /// <summary>
        /// The single owned child. It may be null, and every traversal checks for that before using
        /// it.
        /// </summary>
        LiteXmlName mParticleName;
        public LiteXmlNamedContentParticle() : base() { }

        protected override void Accept(IElementVisitor visitor)
        {
            base.Accept (visitor);
            if (mParticleName != null)
                visitor.Visit(mParticleName);
        }

        /// <summary>
        /// Wraps the base enumeration so the iterator below reaches the base implementation through
        /// an ordinary method call rather than a base call inside the iterator body.
        /// </summary>
        IEnumerable<IElement> GetBaseAllChildren()
        {
            return base.GetAllChildren();
        }
        protected override IEnumerable<IElement> GetAllChildren()
        {
            foreach (IElement item in GetBaseAllChildren())
                yield return item;
            if (mParticleName != null)
                yield return mParticleName;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            LiteXmlNamedContentParticle newElement = new LiteXmlNamedContentParticle();
            newElement.CloneDataFrom(this, options);
            return newElement;
        }
        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
        {
            if (source == null)
                return;
            base.CloneDataFrom(source, options);

            if (!(source is LiteXmlNamedContentParticle))
                return;
            // The name is cloned with the same options and set through SetParticleName. The copy
            // therefore gets its own name node whose parent is the new particle, not the source.
            LiteXmlNamedContentParticle real = (LiteXmlNamedContentParticle)source;
            if (real != null)
                SetParticleName(real.mParticleName == null ? null : (LiteXmlName)real.mParticleName.Clone(options));
        }

        /// <summary>
        /// Matches by reference, not by value. If newElement is not a LiteXmlName, the as-cast
        /// yields null and the name is cleared instead of being replaced.
        /// </summary>
        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
        {
            if (mParticleName == oldElement)
            {
                SetParticleName(newElement as LiteXmlName);
                return;
            }
            base.ReplaceChild(oldElement, newElement);
        }

        /// <summary>
        /// The only setter for the name. Keeping the parent assignment here keeps the field and the
        /// child's parent link consistent.
        /// </summary>
        protected void SetParticleName(LiteXmlName name) 
        {
            mParticleName = name;
            if(mParticleName != null)
                mParticleName.SetParent(this);
        }

        public IXmlName ParticleName
        {
            get { return mParticleName; }
        }

		public override XmlNodeType XmlNodeType
		{
			get { return XmlNodeType.NamedCP; }
		}
	}
}
