//-------------------------------------------------------------
// Class: LiteActivatedTypeParameterElement
//   Represents a 'Activated type' element.
//-------------------------------------------------------------
using System;
using System.ComponentModel;
using DevExpress.SolriNex.Core;

namespace DevExpress.SolriNex.StructuralParser
{
    /// <summary>
    /// Type parameter element that owns one optional LiteTypeReferenceExpression child. The child
    /// is set through SetActivatedType and exposed read-only through the overridden ActivatedType
    /// property as ITypeReferenceExpression.
    /// </summary>
    [Serializable]
    class LiteActivatedTypeParameterElement : LiteTypeParameterElement
    {
        /// <summary>
        /// This is null until a type is supplied. Every assignment goes through SetActivatedType,
        /// so the child's parent always points back to this element.
        /// </summary>
        private LiteTypeReferenceExpression _ActivatedType;
        /// <summary>
        /// Protected empty constructor that Clone uses to make a blank instance, which
        /// CloneDataFrom then fills.
        /// </summary>
        protected LiteActivatedTypeParameterElement() : base()
        {
        }

        public LiteActivatedTypeParameterElement(string name, LiteTypeReferenceExpression type)
            : base(name)
        {
            SetActivatedType(type);
        }

        /// <summary>
        /// Inherited data is copied by the base first. The activated type is cloned only when the
        /// source is the same element kind and actually has one; otherwise the fresh clone keeps a
        /// null field.
        /// </summary>
        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
        {
            if (source == null)
            {
                return;
            }
            base.CloneDataFrom(source, options);
            if (!(source is LiteActivatedTypeParameterElement))
            {
                return;
            }
            LiteActivatedTypeParameterElement sourceLinkedTypeParameter = (LiteActivatedTypeParameterElement)source;
            if (sourceLinkedTypeParameter._ActivatedType != null)
            {
                // If the cloned value is not a LiteTypeReferenceExpression, as yields null and
                // SetActivatedType leaves the field cleared.
                SetActivatedType(sourceLinkedTypeParameter._ActivatedType.Clone(options) as LiteTypeReferenceExpression);
            }
        }

        /// <summary>
        /// Stores the new child and reparents it to this element. Passing null clears the field and
        /// skips SetParent. The previous child is not touched here.
        /// </summary>
        public void SetActivatedType(LiteTypeReferenceExpression type)
        {
            _ActivatedType = type;
            if(_ActivatedType != null)
            {
                _ActivatedType.SetParent(this);
            }
        }

        // Necessary for proper cloning
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            // The parameterless constructor gives a copy with no activated type before
            // CloneDataFrom runs.
            LiteActivatedTypeParameterElement clone = new LiteActivatedTypeParameterElement();
            clone.CloneDataFrom(this, options);
            return clone;
        }

        public override ITypeReferenceExpression ActivatedType{ get { return _ActivatedType; } }
    }
}
