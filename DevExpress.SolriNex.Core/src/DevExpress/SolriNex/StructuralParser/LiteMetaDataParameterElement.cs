/*
 * Models a parameter in the lite metadata tree: a name, a type reference, a direction and an
 * optional list of attributes. The type and the attributes are the child elements. Visiting and
 * GetAllChildren go through the attributes first and then the type, and ReplaceChild,
 * CloneDataFrom and ReadData rebuild the same pieces. The type is always stored through SetType so
 * it gets this element as its parent where it can take one. Most of the parameter and IExpression
 * flags are fixed constants; only IsParamArray depends on stored data.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

namespace DevExpress.SolriNex.StructuralParser
{
    [Serializable]
    class LiteMetaDataParameterElement : LiteMetaDataElement, IParameterElement, IHasType,
                                         IParameterModifier, IElementModifier, ILocalDeclaration, IBaseVariable, IElement, IHasAttributes
    {
        #region Fields...
        string _Name;
        /// <summary>
        /// Any ITypeReferenceExpression is accepted here, but WriteData casts the stored value to
        /// LiteMetaDataElement.
        /// </summary>
        ITypeReferenceExpression _Type;
        ArgumentDirection _Direction;

        /// <summary>
        /// Null until attributes are added, set, cloned in or read. The public Attributes getter
        /// hides the null behind an empty collection.
        /// </summary>
        LiteAttributeElementCollection _AttributeList;
        #endregion
        public LiteMetaDataParameterElement()
            : base()
        {
        }
        public LiteMetaDataParameterElement(string name, ITypeReferenceExpression type)
            : base()
        {
            _Name = name;
            SetType(type);
        }

        protected override void Accept(IElementVisitor visitor)
        {
            if (_AttributeList != null)
                LiteModelUtils.VisitNodeList(_AttributeList, visitor);
            if (_Type != null)
                visitor.Visit(_Type);
        }

        protected override IEnumerable<IElement> GetAllChildren()
        {
            if (_AttributeList != null)
            {
                foreach (LiteMetaDataAttributeElement attr in _AttributeList)
                    yield return attr;
            }
            if (_Type != null)
                yield return _Type;
        }

        /// <summary>
        /// Only a type that implements IElementModifier gets this element as its parent; other
        /// implementations are stored as they are.
        /// </summary>
        protected void SetType(ITypeReferenceExpression type)
        {
            _Type = type;
            if (_Type is IElementModifier parentAwareElement)
                parentAwareElement.SetParent(this);
        }

        /// <summary>
        /// A null source changes nothing, and a source of another type copies only the base data.
        /// Attributes and type are cloned rather than shared, while the name and direction are
        /// copied as plain values.
        /// </summary>
        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
        {
            if (source == null)
                return;
            base.CloneDataFrom(source, options);
            if (!(source is LiteMetaDataParameterElement))
                return;
            LiteMetaDataParameterElement original = (LiteMetaDataParameterElement)source;
            _Name = original._Name;
            if (original._AttributeList != null)
            {
                _AttributeList = original._AttributeList.DeepClone(options) as LiteAttributeElementCollection;
                SetParent(_AttributeList);
            }
            if (original._Type != null)
                SetType(original._Type.Clone(options) as ITypeReferenceExpression);
            _Direction = original._Direction;
        }

        #region Attributes
        /// <summary>
        /// Allocates on first use, so only adding or setting attributes creates the list.
        /// </summary>
        private LiteAttributeElementCollection AttributeList
        {
            get
            {
                if (_AttributeList == null)
                    _AttributeList = new LiteAttributeElementCollection();
                return _AttributeList;
            }
        }
        public void AddAttribute(LiteMetaDataAttributeElement attr)
        {
            if (attr == null)
                return;
            LiteElementHelper.AddElement(this, AttributeList, attr);
        }
        public void AddAttributes(LiteAttributeElementCollection attributes)
        {
            if (attributes == null)
                return;
            LiteElementHelper.AddElements(this, AttributeList, attributes);
        }
        /// <summary>
        /// Clears the existing attributes before adding. A null argument leaves the list allocated
        /// and empty.
        /// </summary>
        public void SetAttributes(LiteAttributeElementCollection attributes)
        {
            AttributeList.Clear();
            AddAttributes(attributes);
        }
        #endregion

        /// <summary>
        /// The type is checked first, then the attribute list, and an element matching neither is
        /// ignored. A replacement type that is not an ITypeReferenceExpression stores null.
        /// </summary>
        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
        {
            if (ReferenceEquals(_Type, oldElement))
                SetType(newElement as ITypeReferenceExpression);
            else if (LiteElementHelper.Contains(_AttributeList, oldElement))
                LiteElementHelper.Replace(_AttributeList, oldElement, newElement);
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            LiteMetaDataParameterElement clone = new LiteMetaDataParameterElement();
            clone.CloneDataFrom(this, options);
            return clone;
        }
        /// <summary>
        /// The write order is base data, type, direction as a 32-bit integer, then attributes, and
        /// ReadData reads them back in that order. Changing only one side breaks the round trip.
        /// </summary>
        public override void WriteData(BinaryWriter writer)
        {
            base.WriteData(writer);
            LiteMetaDataElement.Write(writer, (LiteMetaDataElement)_Type);
            writer.Write((int)_Direction);
            Write(writer, _AttributeList);
        }
        public override void ReadData(BinaryReader reader)
        {
            base.ReadData(reader);
            this.Type = (ITypeReferenceExpression)LiteMetaDataElement.Read(reader);
            _Direction = (ArgumentDirection)reader.ReadInt32();
            // A new list is always allocated, so after reading, Attributes returns it even when it
            // is empty.
            _AttributeList = new LiteAttributeElementCollection();
            ReadElements(_AttributeList, reader);
        }

        public override string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }
        public ITypeReferenceExpression Type
        {
            get { return _Type; }
            set { SetType(value); }
        }
        public ArgumentDirection Direction
        {
            get { return _Direction; }
            set { _Direction = value; }
        }
        public virtual bool IsOptional
        {
            get { return false; }
        }
        /// <summary>
        /// The only flag computed from state: a Direction of ParamArray makes it true, and any
        /// other direction makes it false.
        /// </summary>
        public bool IsParamArray
        {
            get { return Direction == ArgumentDirection.ParamArray; }
        }
        public bool IsImplicit
        {
            get { return false; }
        }
        public bool IsReturnedValue
        {
            get { return false; }
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool IsAspxTag
        {
            get { return false; }
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool IsRunAtServer
        {
            get { return false; }
        }
        public override LanguageElementType ElementType
        {
            get
            {
                return LanguageElementType.Parameter;
            }
        }
        public override int ImageIndex
        {
            get
            {
                return 66;
            }
        }
        #region IExpression related...

        /// <summary>
        /// These values are fixed. A parameter always reports itself as a local and a parameter,
        /// never as a field or type definition, and has no name qualifier.
        /// </summary>
        public bool IsLocal
        {
            get { return true; }
        }
        public bool IsField
        {
            get { return false; }
        }
        public bool IsParameter
        {
            get { return true; }
        }
        public bool IsTypeDef
        {
            get { return false; }
        }
        public IExpression NameQualifier
        {
            get { return null; }
        }
        #endregion

        #region IAttributeOwner...
        /// <summary>
        /// The setter's cast turns a collection that is not a LiteAttributeElementCollection into
        /// null, which only clears the attributes.
        /// </summary>
        public IAttributeElementCollection Attributes
        {
            get
            {
                if (_AttributeList == null)
                    return EmptyLiteElements.EmptyIAttributeElementCollection;
                return _AttributeList;
            }
            set { SetAttributes(value as LiteAttributeElementCollection); }
        }
        #endregion
        /// <summary>
        /// Routes the interface call through the protected SetType, so the new type gets its parent
        /// the same way.
        /// </summary>
        void IParameterModifier.SetType(ITypeReferenceExpression type)
        {
            SetType(type);
        }
    }
}
