//-------------------------------------------------------------
// Class: LiteNewTypeParameterConstraintElement
//   Represents a 'New Constraint' element.
//-------------------------------------------------------------
using System;
using System.Collections.Generic;
using System.ComponentModel;
using DevExpress.SolriNex.Core;

namespace DevExpress.SolriNex.StructuralParser
{
    /// <summary>
    /// Constraint element that carries no child elements. Accept and ReplaceChild are empty,
    /// GetAllChildren yields nothing, and cloning reduces to the data copied by the base classes.
    /// </summary>
    [Serializable]
    class LiteNewTypeParameterConstraintElement : LiteTypeParameterConstraintElement, INewTypeParameterConstraint
    {
        /// <summary>
        /// Public parameterless constructor, shared by callers and by Clone.
        /// </summary>
        public LiteNewTypeParameterConstraintElement():base()
        {
        }
        
        protected override void Accept(IElementVisitor visitor)
        {
        }
        
        /// <summary>
        /// Returns an empty sequence rather than null, so callers can enumerate it without a check.
        /// </summary>
        protected override IEnumerable<IElement> GetAllChildren()
        {
            yield break;
        }
        
        /// <summary>
        /// Returns at once on a null source. Otherwise only the base copy does any work, because
        /// this class adds no fields of its own.
        /// </summary>
        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
        {
            if (source == null)
            {
                return;
            }
            base.CloneDataFrom(source, options);
            if (!(source is LiteNewTypeParameterConstraintElement))
            {
                return;
            }
        }

        /// <summary>
        /// With no children, the call has no effect: oldElement is not looked up and newElement is
        /// not attached.
        /// </summary>
        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
        {
        }

        // Necessary for proper cloning
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            // A new instance filled by CloneDataFrom is a complete copy, because all the state
            // lives in the base classes.
            LiteNewTypeParameterConstraintElement clone = new LiteNewTypeParameterConstraintElement();
            clone.CloneDataFrom(this, options);
            return clone;
        }

        public override LanguageElementType ElementType { get { return LanguageElementType.NewTypeParameterConstraint; } }
        public override int ImageIndex { get { return 58; } }
    }
}
