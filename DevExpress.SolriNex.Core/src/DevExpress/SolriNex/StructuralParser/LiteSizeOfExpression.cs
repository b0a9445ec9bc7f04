/*
 * A sizeof expression whose single child is the operand expression stored in _TypeReference. Every
 * write goes through SetTypeReference, which stores the value and reparents it to this node. The
 * constructor, CloneDataFrom and ReplaceChild all use it. Visiting and child enumeration report
 * that one operand when present.
 */
using System;
using System.Collections.Generic;
namespace DevExpress.SolriNex.StructuralParser
{
    [Serializable]
    internal class LiteSizeOfExpression : LiteExpression, ISizeOfExpression
    {
        /// <summary>
        /// The operand; may be null, and every reader checks for that.
        /// </summary>
        private LiteExpression _TypeReference;

        protected LiteSizeOfExpression()
            : base()
        {
        }
        public LiteSizeOfExpression(LiteExpression typeReference)
            : base()
        {
            SetTypeReference(typeReference);
        }

        protected override void Accept(IElementVisitor visitor)
        {
            // Visits only the operand; no base children are visited.
            if (_TypeReference != null)
                visitor.Visit(_TypeReference);
        }
        protected override IEnumerable<IElement> GetAllChildren()
        {
            if (_TypeReference != null)
                yield return _TypeReference;
        }

        /// <summary>
        /// Null is accepted and clears the operand without touching any parent link.
        /// </summary>
        protected void SetTypeReference(LiteExpression typeReference)
        {
            _TypeReference = typeReference;
            if (_TypeReference == null)
                return;
            _TypeReference.SetParent(this);
        }

        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
        {
            if (source == null)
                return;
            base.CloneDataFrom(source, options);
            if (!(source is LiteSizeOfExpression))
                return;
            LiteSizeOfExpression liteSource = (LiteSizeOfExpression)source;
            // The operand is copied with Clone and reparented through SetTypeReference; a null
            // operand on the source leaves this node's operand as is.
            if (liteSource._TypeReference != null)
                SetTypeReference(liteSource._TypeReference.Clone(options) as LiteExpression);
        }
        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
        {
            // Only the current operand can be replaced, and other elements are ignored. A
            // replacement that is not a LiteExpression becomes null and clears the operand.
            if (_TypeReference == oldElement)
                SetTypeReference(newElement as LiteExpression);
        }
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            LiteSizeOfExpression result = new LiteSizeOfExpression();
            result.CloneDataFrom(this, options);
            return result;
        }

        public override IElement Resolve(ISourceTreeResolver resolver)
        {
            if (resolver == null)
                return null;
            return resolver.Resolve(this);
        }
        public override LanguageElementType ElementType { get { return LanguageElementType.SizeOfExpression; } }
        public override int ImageIndex { get { return 18; } }
        /// <summary>
        /// Read-only view of the operand; it changes only through SetTypeReference.
        /// </summary>
        public IExpression TypeReference { get { return _TypeReference; } }
    }
}
