/*
 * Models a template parameter that carries its own list of nested parameters on top of the
 * inherited name and default value. The list is created only when the first parameter is added;
 * until then, visiting, child enumeration and cloning skip it, and Parameters returns a shared
 * empty collection. Accept, GetAllChildren and CloneDataFrom each run the inherited behavior
 * before handling the nested list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace DevExpress.SolriNex.StructuralParser {
    [Serializable]
    class LiteNestedTemplateParameterElement : LiteTemplateParameterElement, INestedTemplateParameter {
        private IElementCollection _ParametersList;
        protected LiteNestedTemplateParameterElement() { }

        public LiteNestedTemplateParameterElement(string name, LiteExpression defaultValue) : base(name, defaultValue) { }

        /// <summary>
        /// Visits the inherited parts first and then each nested parameter, so visitors see
        /// elements in the same order that GetAllChildren yields them.
        /// </summary>
        protected override void Accept(IElementVisitor visitor) {
            base.Accept(visitor);
            if(_ParametersList != null)
                LiteModelUtils.VisitNodeList(_ParametersList, visitor);
        }

        /// <summary>
        /// Makes the base enumeration call outside the iterator below, so that iterator can reach
        /// the inherited children without a base access inside its own body.
        /// </summary>
        private IEnumerable<IElement> GetBaseAllChildren() {
            return base.GetAllChildren();
        }

        protected override IEnumerable<IElement> GetAllChildren() {
            foreach(IElement item in GetBaseAllChildren())
                yield return item;
            if(_ParametersList != null) {
                foreach(IElement item in _ParametersList)
                    yield return item;
            }
        }

        /// <summary>
        /// A null source copies nothing, and a source of another type supplies only base data. The
        /// nested list is deep-cloned with the same options and reparented to this element, so the
        /// clone and the source share no parameter elements. When the source has no list, this
        /// element's list is left as it was.
        /// </summary>
        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
            if(source == null)
                return;
            base.CloneDataFrom(source, options);
            if(!(source is LiteNestedTemplateParameterElement))
                return;
            LiteNestedTemplateParameterElement sourceTyped = (LiteNestedTemplateParameterElement)source;
            if(sourceTyped._ParametersList != null) {
                _ParametersList = sourceTyped._ParametersList.DeepClone(options);
                SetParent(_ParametersList);
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options) {
            // The protected parameterless constructor gives an empty shell, and its name, default
            // value and parameters all come from CloneDataFrom.
            var result = new LiteNestedTemplateParameterElement();
            result.CloneDataFrom(this, options);
            return result;
        }

        /// <summary>
        /// Adds a new parameter to the nested template parameter.
        /// </summary>
        public void AddParameter(LiteElement parameter) {
            // A null parameter is ignored; going through ParametersList creates the list on the
            // first add.
            if(parameter == null)
                return;
            LiteElementHelper.AddElement(this, ParametersList, parameter);
        }

        /// <summary>
        /// Removes a parameter of the nested template parameter.
        /// </summary>
        public void RemoveParameter(LiteElement parameter) {
            LiteElementHelper.RemoveElement(_ParametersList, parameter);
        }

        /// <summary>
        /// This lazily creating accessor serves adding only; readers use Parameters, which never
        /// allocates.
        /// </summary>
        private IElementCollection ParametersList {
            get {
                if(_ParametersList == null)
                    _ParametersList = new IElementCollection();
                return _ParametersList;
            }
        }

        public override LanguageElementType ElementType {
            get {
                return LanguageElementType.NestedTemplateParameter;
            }
        }

        /// <summary>
        /// Returns the shared empty collection while no parameter has been added, so callers never
        /// get null and reading creates no list.
        /// </summary>
        public IElementCollection Parameters {
            get {
                if(_ParametersList == null)
                    return EmptyLiteElements.EmptyIElementCollection;
                return _ParametersList;
            }
        }
    }
}
