/*
 * Represents an anonymous type as a class-kind type element with a fixed placeholder name. All
 * ancestor, member and type-parameter storage comes from LiteTypeElement, and cloning copies that
 * state through the inherited CloneDataFrom.
 */
using global::System;
using global::System.Collections.Generic;
using global::System.ComponentModel;

namespace DevExpress.SolriNex.StructuralParser
{
    [global::System.Serializable()]
    class LiteAnonymousTypeElement : LiteTypeElement, IAnonymousTypeElement
    {
        /// <summary>
        /// Every instance is given the same placeholder name.
        /// </summary>
        public LiteAnonymousTypeElement() : base("<$AnonymousTypeElement$>")
        {
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            LiteAnonymousTypeElement result = new LiteAnonymousTypeElement();
            result.CloneDataFrom(this, options);
            return result;
        }

        public override LanguageElementType ElementType
        {
            get { return LanguageElementType.Class; }
        }
        public override int ImageIndex
        {
            get { return (int)MetaDataImages.Class; }
        }
    }
}
