/*
 * Defines the content-specification nodes that describe what an element declaration may contain:
 * any content, a children model, empty, or mixed. Only the children form owns a child, a single
 * content particle. That particle takes part in visiting, child enumeration, cloning and
 * replacement, much as the named particle does. The other three forms carry no data of their own
 * and only report their node kind.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace DevExpress.SolriNex.StructuralParser {
    [Serializable]
    abstract class LiteXmlBaseContentSpec : LiteBaseXmlNode, IXmlBaseContentSpec {
        protected LiteXmlBaseContentSpec() : base() { }
    }

    [Serializable]
    class LiteXmlAnyContentSpec : LiteXmlBaseContentSpec, IXmlAnyContentSpec {
        public LiteXmlAnyContentSpec() : base() { }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options) {
            LiteXmlAnyContentSpec newElement = new LiteXmlAnyContentSpec();
            newElement.CloneDataFrom(this, options);
            return newElement;
        }

        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
            if (source == null)
                return;
            base.CloneDataFrom(source, options);

            if (!(source is LiteXmlAnyContentSpec))
                return;
        }

        /// <summary>
        /// Empty and not forwarding to the base, so visiting an any-content spec produces no
        /// callbacks.
        /// </summary>
        protected override void Accept(IElementVisitor visitor) {
        }

        public override XmlNodeType XmlNodeType {
            get { return XmlNodeType.AnyContentSpec; }
        }
    }

    [Serializable]
    class LiteXmlChildrenContentSpec : LiteXmlBaseContentSpec, IXmlChildrenContentSpec {
        /// <summary>
        /// The one owned particle. It may be null, for example after the internal constructor or
        /// after a Source set with a value of the wrong type.
        /// </summary>
        LiteXmlContentParticle mSource;
		internal LiteXmlChildrenContentSpec() : base()
		{
		}
		
		/// <summary>
		/// Stores the particle directly rather than through SetSource, so the particle's parent
		/// link is not touched here. The Source setter and cloning do go through SetSource.
		/// </summary>
		public LiteXmlChildrenContentSpec(LiteXmlContentParticle source) : base()
		{
			mSource = source;
		}

		protected override void Accept(IElementVisitor visitor) {
			base.Accept(visitor);
			if (mSource != null)
				visitor.Visit(mSource);
		}

		private IEnumerable<IElement> GetBaseAllChildren() {
			return base.GetAllChildren();
		}

		/// <summary>
		/// Yields the base children first, then the particle, which matches the order Accept visits
		/// them.
		/// </summary>
		protected override IEnumerable<IElement> GetAllChildren() {
			foreach (IElement item in GetBaseAllChildren())
				yield return item;
			if (mSource != null)
				yield return mSource;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteXmlChildrenContentSpec newElement = new LiteXmlChildrenContentSpec();
			newElement.CloneDataFrom(this, options);
			return newElement;
		}

		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
		    if (source == null)
		        return;
		    base.CloneDataFrom(source, options);

		    if (!(source is LiteXmlChildrenContentSpec))
                return;
		    // A null source particle leaves the copy's particle null, because SetSource is only
		    // called when there is something to clone.
		    LiteXmlChildrenContentSpec lSource = (LiteXmlChildrenContentSpec)source;
		    if (lSource.mSource != null)
		        SetSource(lSource.mSource.Clone(options) as LiteXmlContentParticle);
		}

		protected void SetSource(LiteXmlContentParticle source) 
		{
			mSource = source;
			if (mSource != null)
				mSource.SetParent(this);
		}

		public IXmlContentParticle Source 
		{
			get {return mSource;}
			// Any value that is not a LiteXmlContentParticle casts to null and clears the
			// particle.
			set {SetSource(value as LiteXmlContentParticle);}
		}

		/// <summary>
		/// Only the exact particle instance is swapped here. Any other element is passed on to the
		/// base class.
		/// </summary>
		public override void ReplaceChild (LiteElement oldElement, LiteElement newElement)
		{
			if (mSource == oldElement)
			{
			    SetSource(newElement as LiteXmlContentParticle);
			    return;
			}
			base.ReplaceChild (oldElement, newElement);
		}

		public override XmlNodeType XmlNodeType
		{
			get { return XmlNodeType.ChildrenContentSpec; }
		}
	}

    [Serializable]
    class LiteXmlEmptyContentSpec : LiteXmlBaseContentSpec, IXmlEmptyContentSpec {
        public LiteXmlEmptyContentSpec() : base() { }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options) {
            LiteXmlEmptyContentSpec newElement = new LiteXmlEmptyContentSpec();
            newElement.CloneDataFrom(this, options);
            return newElement;
        }

        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
            if (source == null)
                return;
            base.CloneDataFrom(source, options);

            if (!(source is LiteXmlEmptyContentSpec))
                return;
        }

        /// <summary>
        /// No visitor callbacks for an empty spec.
        /// </summary>
        protected override void Accept(IElementVisitor visitor) {
        }

		public override XmlNodeType XmlNodeType
		{
			get { return XmlNodeType.EmptyContentSpec; }
		}
	}

    /// <summary>
    /// Unlike the any and empty forms, this class keeps the inherited Accept and ReplaceChild
    /// behaviour.
    /// </summary>
    [Serializable]
    class LiteXmlMixedContentSpec : LiteXmlBaseContentSpec, IXmlMixedContentSpec {
        public LiteXmlMixedContentSpec() : base() { }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options) {
            LiteXmlMixedContentSpec newElement = new LiteXmlMixedContentSpec();
            newElement.CloneDataFrom(this, options);
            return newElement;
        }

        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
            if (source == null)
                return;
            base.CloneDataFrom(source, options);

            if (!(source is LiteXmlMixedContentSpec))
                return;
        }
	
		
		public override XmlNodeType XmlNodeType
		{
			get { return XmlNodeType.MixedContentSpec; }
		}
    }
}
