/*
 * Represents a delegate in the metadata model, adding a type reference and a parameter list to the
 * type-level state of LiteMetaDataTypeElement. The parameter collection is created lazily for
 * additions, while the public Parameters getter returns a shared empty collection instead of
 * allocating. Visiting, child enumeration and cloning handle base state first, then the type, then
 * the parameters. WriteData and ReadData follow that same order, and they must stay in step for a
 * stream to read back correctly.
 */
namespace DevExpress.SolriNex.StructuralParser
{
    using System;
    using System.IO;
    using System.Collections.Generic;

    [Serializable]
    internal class LiteMetaDataDelegateElement : LiteMetaDataTypeElement, IDelegateElement
    {
        /// <summary>
        /// May be null; visiting, child enumeration and serialization all skip or pass it through
        /// as null.
        /// </summary>
        private ITypeReferenceExpression _Type;
        /// <summary>
        /// Null until a parameter is added, a clone copies one, or ReadData runs.
        /// </summary>
        private LiteParameterElementCollection _ParametersList;

        public LiteMetaDataDelegateElement() { }

        public LiteMetaDataDelegateElement(string name, ITypeReferenceExpression type)
            : base(name) 
        {
            this.SetType(type);
        }

        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
        {
            // Identity comparison; a replacement that is not an ITypeReferenceExpression becomes
            // null through the as cast, which clears the type.
            if(_Type == oldElement)
            {
                SetType(newElement as ITypeReferenceExpression);
            }
            else if (LiteElementHelper.Contains(_ParametersList, oldElement))
            {
                LiteElementHelper.Replace(_ParametersList, oldElement, newElement);
            }
            else
            {
                // Children not owned here (ancestors, members, type parameters) are handled by the
                // type-level replacement.
                base.ReplaceChild(oldElement, newElement);
            }
        }

        protected override void Accept(IElementVisitor visitor)
        {
            base.Accept(visitor);

            if (_Type != null)
                visitor.Visit(_Type);
            if(_ParametersList != null)
                LiteModelUtils.VisitNodeList(_ParametersList, visitor);
        }
        
        /// <summary>
        /// Lets the iterator below reach the base enumeration without using base inside the
        /// iterator body.
        /// </summary>
        IEnumerable<IElement> GetBaseAllChildren()
        {
            return base.GetAllChildren();
        }

        /// <summary>
        /// Yields lazily, with base children first, then the type, then each parameter, in the same
        /// order as Accept.
        /// </summary>
        protected override IEnumerable<IElement> GetAllChildren()
        {
            foreach (IElement el in GetBaseAllChildren())
            {
                yield return el;
            }

            if (_Type != null)
                yield return _Type;

            if (_ParametersList != null)
                foreach (IElement el in _ParametersList)
                    yield return el;
        }

        protected void SetType(ITypeReferenceExpression type)
        {
            _Type = type;
            // Only a type that implements IElementModifier is re-parented; null or other
            // implementations are stored unchanged.
            IElementModifier modifier = _Type as IElementModifier;
            if (modifier != null)
                modifier.SetParent(this);
        }
        
        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
        {
            if (source == null)
                return;
            
            base.CloneDataFrom(source, options);

            // Base data is copied for any source, but delegate-specific fields are copied only
            // from another delegate and otherwise keep their defaults.
            if (!(source is LiteMetaDataDelegateElement)) return;

            LiteMetaDataDelegateElement lmde = (LiteMetaDataDelegateElement)source;            

            // The type goes through Clone(options) and then SetType, so the result is parented to
            // this element.
            if (lmde._Type != null)
                this.SetType(((IElement)lmde._Type).Clone(options) as ITypeReferenceExpression);

            if (lmde._ParametersList != null)
            {
                _ParametersList = lmde._ParametersList.DeepClone(options) as LiteParameterElementCollection;
                SetParent(_ParametersList);
            }
        }

        #region IDelegateElement Members

        /// <summary>
        /// Lazily creates the backing list so the add and set methods always have a target.
        /// </summary>
        private LiteParameterElementCollection ParametersList
        {
            get
            {
                if (_ParametersList == null)
                    _ParametersList = new LiteParameterElementCollection();
                return _ParametersList;
            }
        }

        public void AddParameter(LiteMetaDataParameterElement parameter)
        {
            if (parameter == null)
                return;

            // A null parameter is ignored before the collection is created, so ignored input never
            // allocates one.
            LiteElementHelper.AddElement(this, ParametersList, parameter);
        }

        public void AddParameters(LiteParameterElementCollection parameters)
        {
            if (parameters == null)
                return;

            LiteElementHelper.AddElements(this, ParametersList, parameters);
        }

        public void SetParameters(LiteParameterElementCollection parameters)
        {
            // Clearing goes through the lazy property, so the collection exists afterwards; a null
            // argument leaves an empty parameter list.
            ParametersList.Clear();
            AddParameters(parameters);
        }

        public void RemoveParameter(LiteMetaDataParameterElement parameter)
        {
            // Works on the field directly, so removal never creates the collection; the helper
            // receives null if no parameter was ever added.
            LiteElementHelper.RemoveElement(_ParametersList, parameter);
        }
        #endregion

        #region IHasType Members

        public ITypeReferenceExpression Type
        {
            get
            {
                return _Type;
            }
            set
            {
                this.SetType(value);
            }
        }

        #endregion

        #region IWithParameters Members

        public IParameterElementCollection Parameters
        {
            get
            {
                // Returns the shared empty collection rather than creating one, so reading
                // parameters does not allocate.
                if(_ParametersList == null)
                    return EmptyLiteElements.EmptyIParameterElementCollection;
                return _ParametersList; 
            }
            // The as cast turns a collection of any other type into null, which only clears the
            // parameters.
            set{ this.SetParameters(value as LiteParameterElementCollection); }
        }

        #endregion

        #region IDelegateElement Members

        public IElementCollection DelegateMethods
        {
          
            get { return IElementCollection.Empty; }
        }

        #endregion


        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            LiteMetaDataDelegateElement clone = new LiteMetaDataDelegateElement();
            clone.CloneDataFrom(this, options);
            return clone;
        }

        public override LanguageElementType ElementType
        {
            get { return LanguageElementType.Delegate; }
        }

        public override int ImageIndex
        {
            get{ return 11; }
        }        

        #region Io support

        public override void WriteData(BinaryWriter writer)
        {
            base.WriteData(writer);

            // Written after base data: type first, then parameters. ReadData reads them back in
            // that order.
            LiteMetaDataElement.Write(writer, (LiteMetaDataElement)_Type);
            Write(writer, _ParametersList);
        }

        public override void ReadData(BinaryReader reader)
        {
            base.ReadData(reader);

            // Assigned through the Type setter so that SetType parents the element that was read.
            this.Type = (ITypeReferenceExpression)LiteMetaDataElement.Read(reader);
            // A fresh collection is always created here, so a deserialized delegate holds a
            // non-null list even when it has no parameters.
            _ParametersList = new LiteParameterElementCollection();
            this.ReadElements(_ParametersList, reader);
        }
        #endregion
    }
}
