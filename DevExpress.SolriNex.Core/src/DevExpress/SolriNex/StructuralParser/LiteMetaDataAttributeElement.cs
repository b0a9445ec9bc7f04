/*
 * Models an attribute node in the lite metadata tree: a name plus an optional qualifier
 * expression, which is this element's only child. SetQualifier is the one place that stores the
 * qualifier and makes this element its parent. The constructors, cloning, replacing, reading and
 * the Qualifier setter all go through it. Visiting, child enumeration and serialization each deal
 * only with the qualifier, while the name is kept in its own field.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

namespace DevExpress.SolriNex.StructuralParser
{
    [Serializable]
    class LiteMetaDataAttributeElement : LiteMetaDataElement, IAttributeElement, IElement, IWithSource
    {
        #region Fields...
        string _Name;
        LiteMetaDataExpression _Qualifier;
        #endregion
        /// <summary>
        /// Every assignment of the qualifier passes through here, so a stored qualifier always has
        /// this element as its parent. A null clears it without error.
        /// </summary>
        protected void SetQualifier(LiteMetaDataExpression qualifier)
        {
            _Qualifier = qualifier;
            if (_Qualifier != null)
                _Qualifier.SetParent(this);
        }

        protected override void Accept(IElementVisitor visitor)
        {
            if (_Qualifier != null)
                visitor.Visit(_Qualifier);
        }

        protected override IEnumerable<IElement> GetAllChildren()
        {
            if (_Qualifier != null)
                yield return _Qualifier;
        }

        /// <summary>
        /// A null source leaves this element untouched, and a source of another type copies only
        /// the base data. The qualifier is cloned rather than shared, so the copy gets its own
        /// subtree with its own parent.
        /// </summary>
        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
        {
            if (source == null)
                return;
            base.CloneDataFrom(source, options);
            if (!(source is LiteMetaDataAttributeElement))
                return;
            LiteMetaDataAttributeElement original = (LiteMetaDataAttributeElement)source;
            _Name = original.Name;
            if (original._Qualifier != null)
                SetQualifier(original._Qualifier.Clone(options) as LiteMetaDataExpression);
        }
        /// <summary>
        /// Only the qualifier can be replaced, and any other oldElement is ignored. A replacement
        /// that is not a LiteMetaDataExpression stores null.
        /// </summary>
        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
        {
            if (ReferenceEquals(_Qualifier, oldElement))
                SetQualifier(newElement as LiteMetaDataExpression);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            LiteMetaDataAttributeElement clone = new LiteMetaDataAttributeElement();
            clone.CloneDataFrom(this, options);
            return clone;
        }

        public LiteMetaDataAttributeElement()
            : base()
        {
        }
        public LiteMetaDataAttributeElement(string name)
        {
            _Name = name;
        }
        public LiteMetaDataAttributeElement(string name, LiteMetaDataExpression qualifier)
        {
            _Name = name;
            SetQualifier(qualifier);
        }
        /// <summary>
        /// ReadData reads in this same order: base data first, then the qualifier.
        /// </summary>
        public override void WriteData(BinaryWriter writer)
        {
            base.WriteData(writer);
            LiteMetaDataElement.Write(writer, (LiteMetaDataElement)_Qualifier);
        }
        public override void ReadData(BinaryReader reader)
        {
            base.ReadData(reader);
            this.Qualifier = (LiteMetaDataExpression)LiteMetaDataElement.Read(reader);
        }

        public override string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }
        /// <summary>
        /// Always returns the shared empty collection, so this element never reports arguments.
        /// </summary>
        public IExpressionCollection Arguments
        {
            get { return EmptyLiteElements.EmptyIExpressionCollection; }
        }
        /// <summary>
        /// The setter's cast turns any IExpression that is not a LiteMetaDataExpression into null.
        /// </summary>
        public IExpression Qualifier
        {
            get { return _Qualifier; }
            set { SetQualifier(value as LiteMetaDataExpression); }
        }
        public override LanguageElementType ElementType
        {
            get
            {
                return LanguageElementType.Attribute;
            }
        }
        public override int ImageIndex
        {
            get
            {
                return 71;
            }
        }
        /// <summary>
        /// Callers that read IWithSource.Source get the qualifier.
        /// </summary>
        IExpression IWithSource.Source
        {
            get
            {
                return Qualifier;
            }
        }
    }
}
