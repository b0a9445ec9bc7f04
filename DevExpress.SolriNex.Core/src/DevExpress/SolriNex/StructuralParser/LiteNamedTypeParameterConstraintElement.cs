//-------------------------------------------------------------
// Class: LiteNamedTypeParameterConstraintElement
//   Represents a 'Named Constraint' element.
//-------------------------------------------------------------
using System;
using System.Collections.Generic;
using System.ComponentModel;
using DevExpress.SolriNex.Core;

namespace DevExpress.SolriNex.StructuralParser
{
    /// <summary>
    /// Constraint that names a type. It owns one optional LiteTypeReferenceExpression, and
    /// visiting, child enumeration, replacement and cloning all work on that single child.
    /// </summary>
    [Serializable]
    class LiteNamedTypeParameterConstraintElement : LiteTypeParameterConstraintElement, INamedTypeParameterConstraint
    {
        /// <summary>
        /// Assigned only through SetTypeReference, which keeps the child's parent set to this
        /// constraint.
        /// </summary>
        private LiteTypeReferenceExpression _TypeReference;
        /// <summary>
        /// Protected empty constructor. Clone uses it, and CloneDataFrom fills in the reference
        /// afterwards.
        /// </summary>
        protected LiteNamedTypeParameterConstraintElement():base()
        {
        }

        public LiteNamedTypeParameterConstraintElement(LiteTypeReferenceExpression typeReference)
            : base()
        {
            SetTypeReference(typeReference);
        }
        
        /// <summary>
        /// The visitor is called only for the type reference, and not at all when no reference is
        /// set.
        /// </summary>
        protected override void Accept(IElementVisitor visitor)
        {
            if (_TypeReference != null)
            {
                visitor.Visit(_TypeReference);
            }
        }

        /// <summary>
        /// Yields exactly zero or one child, depending on whether a reference is set.
        /// </summary>
        protected override IEnumerable<IElement> GetAllChildren()
        {
            if (_TypeReference != null)
            {
                yield return _TypeReference;
            }
        }

        /// <summary>
        /// Base data is copied first. The reference is cloned only when the source is the same kind
        /// and has one, so a source without a reference leaves the clone's field null.
        /// </summary>
        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
        {
            if (source == null)
            {
                return;
            }
            base.CloneDataFrom(source, options);
            if (!(source is LiteNamedTypeParameterConstraintElement))
            {
                return;
            }
            LiteNamedTypeParameterConstraintElement sourceLiteType = (LiteNamedTypeParameterConstraintElement)source;
            if (sourceLiteType._TypeReference != null)
            {
                // When the cloned reference is not a LiteTypeReferenceExpression, as gives null
                // and the clone ends up with no reference.
                SetTypeReference(sourceLiteType._TypeReference.Clone(options) as LiteTypeReferenceExpression);
            }
        }

        /// <summary>
        /// Protected, so outside callers change the reference only through the constructor or
        /// ReplaceChild. Passing null clears the field without calling SetParent.
        /// </summary>
        protected void SetTypeReference(LiteTypeReferenceExpression expression)
        {
            _TypeReference = expression;
            if (_TypeReference != null)
            {
                _TypeReference.SetParent(this);
            }
        }

        /// <summary>
        /// Compares oldElement with == against the current reference and does nothing on a
        /// mismatch. On a match, a newElement that is not a LiteTypeReferenceExpression becomes
        /// null through as, which clears the reference.
        /// </summary>
        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
        {
            if (_TypeReference == oldElement)
            {
                SetTypeReference(newElement as LiteTypeReferenceExpression);
            }
        }

        // Necessary for proper cloning
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            LiteNamedTypeParameterConstraintElement clone = new LiteNamedTypeParameterConstraintElement();
            clone.CloneDataFrom(this, options);
            return clone;
        }

        public override LanguageElementType ElementType { get { return LanguageElementType.NamedTypeParameterConstraint; } }
        public override int ImageIndex { get { return 58; } }
        /// <summary>
        /// Exposes the child as the interface type, or null when no reference is set.
        /// </summary>
        public ITypeReferenceExpression TypeReference{ get { return _TypeReference; } }
    }
}
