/*
 * A reference to the current instance, modelled as a leaf expression with no children. Visiting,
 * child enumeration and ReplaceChild all do nothing. Clone copies only base data, and Resolve
 * hands the node to the resolver.
 */
using System;
using System.Collections.Generic;
namespace DevExpress.SolriNex.StructuralParser
{
    [Serializable]
    internal class LiteThisReferenceExpression : LiteExpression, IThisReferenceExpression
    {
        public LiteThisReferenceExpression()
            : base()
        {
        }

        /// <summary>
        /// Nothing to visit because the node holds no children.
        /// </summary>
        protected override void Accept(IElementVisitor visitor)
        {
        }
        /// <summary>
        /// Yields nothing, so callers see an empty sequence.
        /// </summary>
        protected override IEnumerable<IElement> GetAllChildren()
        {
            yield break;
        }

        /// <summary>
        /// There is no state of its own to copy; only the base data is copied.
        /// </summary>
        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
        {
            if (source == null)
                return;
            // The type check comes before the base copy, so a source of another type copies
            // nothing at all, not even base data.
            if (!(source is LiteThisReferenceExpression))
                return;
            base.CloneDataFrom(source, options);
        }
        /// <summary>
        /// No children exist, so there is nothing to replace.
        /// </summary>
        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
        {
        }
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            LiteThisReferenceExpression result = new LiteThisReferenceExpression();
            result.CloneDataFrom(this, options);
            return result;
        }

        /// <summary>
        /// A null resolver gives null; otherwise resolution is left to the resolver.
        /// </summary>
        public override IElement Resolve(ISourceTreeResolver resolver)
        {
            if (resolver == null)
                return null;
            return resolver.Resolve(this);
        }
        public override LanguageElementType ElementType { get { return LanguageElementType.ThisReferenceExpression; } }
        public override int ImageIndex { get { return 99; } }
    }
}
