/*
 * Adds a parameter list to the metadata property element, so it describes an indexed property. The
 * private ParametersList getter creates the list lazily when parameters are added. Until then, the
 * public Parameters getter returns a shared empty collection instead of allocating one. Traversal,
 * cloning, replacement and serialization all handle the base property data first and the
 * parameters after it, and ReadData mirrors WriteData in that order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

namespace DevExpress.SolriNex.StructuralParser
{
    [Serializable]
    class LiteMetaDataIndexerPropertyElement : LiteMetaDataPropertyElement
    {
        /// <summary>
        /// Stays null until a parameter is added, a collection is set, data is cloned from a source
        /// that has parameters, or ReadData runs.
        /// </summary>
        LiteParameterElementCollection _ParametersList;
        public LiteMetaDataIndexerPropertyElement()
            : base()
        {
        }
        public LiteMetaDataIndexerPropertyElement(string name, LiteMetaDataTypeReferenceExpression type)
            : base(name, type)
        {
        }
        private LiteParameterElementCollection ParametersList
        {
            get
            {
                if (_ParametersList == null)
                {
                    _ParametersList = new LiteParameterElementCollection();
                }
                return _ParametersList;
            }
        }

        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
        {
            if (source == null)
                return;
            base.CloneDataFrom(source, options);
            if (!(source is LiteMetaDataIndexerPropertyElement))
                return;
            LiteMetaDataIndexerPropertyElement original = (LiteMetaDataIndexerPropertyElement)source;
            if (original._ParametersList != null)
            {
                // The parameter list is deep-cloned and passed to SetParent, so the clone does not
                // share parameter elements with the original.
                _ParametersList = original._ParametersList.DeepClone(options) as LiteParameterElementCollection;
                SetParent(_ParametersList);
            }
        }
        protected override void Accept(IElementVisitor visitor)
        {
            base.Accept(visitor);
            if (_ParametersList != null)
                LiteModelUtils.VisitNodeList(_ParametersList, visitor);
        }

        IEnumerable<IElement> GetBaseAllChildren()
        {
            foreach (IElement child in base.GetAllChildren())
                yield return child;
        }
        /// <summary>
        /// Yields the base children first, then each parameter in list order.
        /// </summary>
        protected override IEnumerable<IElement> GetAllChildren()
        {
            foreach (IElement child in GetBaseAllChildren())
                yield return child;
            if (_ParametersList != null)
                foreach (IElement child in _ParametersList)
                    yield return child;
        }

        public void AddParameter(LiteMetaDataParameterElement parameter)
        {
            if (parameter == null)
                return;
            // Going through ParametersList creates the list on first use.
            LiteElementHelper.AddElement(this, ParametersList, parameter);
        }
        public void AddParameters(LiteParameterElementCollection parameters)
        {
            if (parameters == null)
                return;
            LiteElementHelper.AddElements(this, ParametersList, parameters);
        }
        /// <summary>
        /// Clears the current parameters and then adds the new ones. A null argument leaves an
        /// allocated but empty list.
        /// </summary>
        public void SetParameters(LiteParameterElementCollection parameters)
        {
            ParametersList.Clear();
            AddParameters(parameters);
        }
        public void RemoveParameter(LiteMetaDataParameterElement parameter)
        {
            LiteElementHelper.RemoveElement(_ParametersList, parameter);
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            LiteMetaDataIndexerPropertyElement clone = new LiteMetaDataIndexerPropertyElement();
            clone.CloneDataFrom(this, options);
            return clone;
        }
        /// <summary>
        /// A parameter is replaced in place, and any other element is passed on to the base
        /// property element.
        /// </summary>
        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
        {
            if (LiteElementHelper.Contains(_ParametersList, oldElement))
                LiteElementHelper.Replace(_ParametersList, oldElement, newElement);
            else
                base.ReplaceChild(oldElement, newElement);
        }
        public override void WriteData(BinaryWriter writer)
        {
            base.WriteData(writer);
            Write(writer, _ParametersList);
        }
        public override void ReadData(BinaryReader reader)
        {
            base.ReadData(reader);
            // Always allocates a fresh list, so after reading, Parameters returns this list even
            // when it holds no entries.
            _ParametersList = new LiteParameterElementCollection();
            ReadElements(_ParametersList, reader);
        }

        public override bool IsIndexed
        {
            get
            {
                return true;
            }
        }
        /// <summary>
        /// Reading never allocates. The setter's cast turns any collection that is not a
        /// LiteParameterElementCollection into null, which only clears the parameters.
        /// </summary>
        public override IParameterElementCollection Parameters
        {
            get
            {
                if (_ParametersList == null)
                    return EmptyLiteElements.EmptyIParameterElementCollection;
                return _ParametersList;
            }
            set { SetParameters(value as LiteParameterElementCollection); }
        }
    }
}
