/*
 * A metadata parameter that reports itself as optional. It stores nothing beyond the base
 * parameter, so cloning, visiting, replacing and serialization all fall through to
 * LiteMetaDataParameterElement.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace DevExpress.SolriNex.StructuralParser
{
    [Serializable]
    class LiteMetaDataOptionalParameterElement : LiteMetaDataParameterElement
    {
        public LiteMetaDataOptionalParameterElement()
            : base()
        {
        }
        public LiteMetaDataOptionalParameterElement(string name, ITypeReferenceExpression type)
            : base(name, type)
        {
        }

        protected override void Accept(IElementVisitor visitor)
        {
            base.Accept(visitor);
        }

        protected override IEnumerable<IElement> GetAllChildren()
        {
            foreach (IElement child in base.GetAllChildren())
                yield return child;
        }

        /// <summary>
        /// Only the base data is copied, since this class adds no fields of its own.
        /// </summary>
        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
        {
            if (source == null)
                return;
            base.CloneDataFrom(source, options);
            if (!(source is LiteMetaDataOptionalParameterElement))
                return;
            LiteMetaDataOptionalParameterElement original = (LiteMetaDataOptionalParameterElement)source;
        }
        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
        {
            base.ReplaceChild(oldElement, newElement);
        }
        /// <summary>
        /// The clone is created as this concrete type because the optional flag comes from the
        /// type, not from stored data.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            LiteMetaDataOptionalParameterElement clone = new LiteMetaDataOptionalParameterElement();
            clone.CloneDataFrom(this, options);
            return clone;
        }
        public override LanguageElementType ElementType
        {
            get
            {
                return LanguageElementType.Parameter;
            }
        }
        /// <summary>
        /// Fixed by the type; the base parameter reports false.
        /// </summary>
        public override bool IsOptional
        {
            get { return true; }
        }
        /// <summary>
        /// Always null, because no default value expression is stored.
        /// </summary>
        public IExpression DefaultValue
        {
            get { return null; }
        }
    }
}
