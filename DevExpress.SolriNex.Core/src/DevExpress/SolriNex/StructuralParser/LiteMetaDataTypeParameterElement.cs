/*
 * A metadata-backed type parameter that stores a name and an optional activated type, and has no
 * children and no constraints. The activated type can be set through the ActivatedType property or
 * through ITypeParameterModifier, and both routes end in SetActivatedType. Cloning copies the name
 * but not the activated type. WriteData and ReadData add nothing beyond the base data.
 */
namespace DevExpress.SolriNex.StructuralParser
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.ComponentModel;

    [Serializable]
    class LiteMetaDataTypeParameterElement : LiteMetaDataElement, ITypeParameter, ITypeParameterModifier
    {
        private string _Name;
        /// <summary>
        /// Stays null until a type is set; IsActivated is only a null test on this field.
        /// </summary>
        private ITypeReferenceExpression _ActivatedType;

        public LiteMetaDataTypeParameterElement() { }
        public LiteMetaDataTypeParameterElement(string name)
        {
            this._Name = name;
        }

        protected override void Accept(IElementVisitor visitor)
        {
        }

        /// <summary>
        /// Returns null rather than an empty sequence, so callers of GetAllChildren must check for
        /// null here.
        /// </summary>
        protected override IEnumerable<IElement> GetAllChildren()
        {
            return null;
        }

        /// <summary>
        /// This is the one place the field is written; the property setter and the explicit
        /// interface method both route through it.
        /// </summary>
        protected void SetActivatedType(ITypeReferenceExpression type)
        {
            _ActivatedType = type;
        }

        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
        {
            if (source == null)
                return;
            base.CloneDataFrom(source, options);
            if (!(source is LiteMetaDataTypeParameterElement))
                return;
            LiteMetaDataTypeParameterElement clone = (LiteMetaDataTypeParameterElement)source;
            // The activated type is not copied, so a clone reports IsActivated as false even when
            // the source is activated.
            _Name = clone._Name;
        }

        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
        {
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            LiteMetaDataTypeParameterElement clone = new LiteMetaDataTypeParameterElement();
            clone.CloneDataFrom(this, options);
            return clone;
        }

        public void AddConstraint(LiteTypeParameterConstraintElement constraint)
        {
        }

        public void RemoveConstraint(LiteTypeParameterConstraintElement constraint)
        {
        }

        public override void WriteData(BinaryWriter writer)
        {
            base.WriteData(writer);
        }

        public override void ReadData(BinaryReader reader)
        {
            base.ReadData(reader);
        }

        public override string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        /// <summary>
        /// Always returns the shared empty collection; this element keeps no constraints.
        /// </summary>
        public ITypeParameterConstraintCollection Constraints
        {
            get
            {
                return EmptyLiteElements.EmptyITypeParameterConstraintCollection;
            }
        }

        public bool IsActivated
        {
            get { return _ActivatedType != null; }
        }

        public virtual ITypeReferenceExpression ActivatedType
        {
            get { return _ActivatedType; }
            // Keeps the value only when it is a LiteTypeReferenceExpression. Any other
            // ITypeReferenceExpression becomes null through the as cast, which clears the
            // activation.
            set
            {
                SetActivatedType(value as LiteTypeReferenceExpression);
            }
        }

        public override LanguageElementType ElementType
        {
            get { return LanguageElementType.TypeParameter; }
        }

        public override int ImageIndex
        {
            get { return 129; }
        }

        /// <summary>
        /// Unlike the property setter, this path stores any ITypeReferenceExpression without the
        /// LiteTypeReferenceExpression filter.
        /// </summary>
        void ITypeParameterModifier.SetActivatedType(ITypeReferenceExpression type)
        {
            SetActivatedType(type);
        }
    }
}
