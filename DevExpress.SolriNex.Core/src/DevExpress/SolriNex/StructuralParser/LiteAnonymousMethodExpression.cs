/*
 * Represents an anonymous method expression node in a lightweight syntax tree that holds two
 * lists: parameters and body children. Mutating methods reach each list through a private getter
 * that creates it on first use. Read paths such as visiting, enumeration, CodeChildren and the
 * Parameters getter check the backing fields directly, so an untouched node allocates nothing and
 * reports shared empty collections. Cloning builds a blank instance and fills it through
 * CloneDataFrom. Parameters are always visited and enumerated before body children.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser {
    [Serializable]
    internal class LiteAnonymousMethodExpression : LiteExpression, IAnonymousMethodExpression, IExpression, IElement, IWithParameters {
        /// <summary>
        /// Stays null until a parameter is added or the parameters are set.
        /// </summary>
        private LiteParameterElementCollection _ParametersList;
        private IElementCollection _ChildrenList;
        public LiteAnonymousMethodExpression() {
        }
        /// <summary>
        /// Creates the list on first access; only mutating paths and the Parameters getter, after
        /// its own null check, go through here.
        /// </summary>
        private LiteParameterElementCollection ParametersList {
            get {
                if(_ParametersList == null)
                    _ParametersList = new LiteParameterElementCollection();
                return _ParametersList;
            }
        }
        /// <summary>
        /// The parameter list is searched first and the method returns after a replacement there,
        /// so the children list is searched only when the old element is not found among the
        /// parameters.
        /// </summary>
        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
            if(LiteElementHelper.Contains(_ParametersList, oldElement)) {
                LiteElementHelper.Replace(_ParametersList, oldElement, newElement);
                return;
            }
            if(LiteElementHelper.Contains(_ChildrenList, oldElement))
                LiteElementHelper.Replace(_ChildrenList, oldElement, newElement);
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options) {
            LiteAnonymousMethodExpression clone = new LiteAnonymousMethodExpression();
            // The new instance starts with no lists; CloneDataFrom copies base data and then
            // deep-copies whichever lists the source has.
            clone.CloneDataFrom(this, options);
            return clone;
        }
        protected override void Accept(IElementVisitor visitor) {
            // Lists that were never created are skipped, so the visitor sees parameters, then
            // children.
            if(_ParametersList != null)
                LiteModelUtils.VisitNodeList(_ParametersList, visitor);
            if(_ChildrenList != null)
                LiteModelUtils.VisitNodeList(_ChildrenList, visitor);
        }
        protected override IEnumerable<IElement> GetAllChildren() {
            if(_ParametersList != null)
                foreach(IElement item in _ParametersList)
                    yield return item;
            if(_ChildrenList != null)
                foreach(IElement item in _ChildrenList)
                    yield return item;
        }
        /// <summary>
        /// A null source copies nothing; a source of another element type gets only the base data
        /// copied.
        /// </summary>
        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
            if(source == null)
                return;
            base.CloneDataFrom(source, options);
            LiteAnonymousMethodExpression src = source as LiteAnonymousMethodExpression;
            if(src == null)
                return;
            if(src._ParametersList != null) {
                // The "as" cast yields null if DeepClone returns a collection of a different type.
                _ParametersList = src._ParametersList.DeepClone(options) as LiteParameterElementCollection;
                // Makes this clone the parent of the copied list, not the source node.
                SetParent(_ParametersList);
            }
            if(src._ChildrenList != null) {
                _ChildrenList = src._ChildrenList.DeepClone(options);
                SetParent(_ChildrenList);
            }
        }
        /// <summary>
        /// Null is ignored; the first accepted element creates the children list.
        /// </summary>
        public override void AddChild(LiteElement element) {
            if(element == null)
                return;
            LiteElementHelper.AddElement(this, ChildrenList, element);
        }
        public void AddParameter(LiteParameterElement parameter) {
            if(parameter == null)
                return;
            LiteElementHelper.AddElement(this, ParametersList, parameter);
        }
        public void AddParameters(LiteParameterElementCollection parameters) {
            if(parameters == null)
                return;
            LiteElementHelper.AddElements(this, ParametersList, parameters);
        }
        /// <summary>
        /// Clears before adding, so a null argument leaves an empty, but now allocated, parameter
        /// list.
        /// </summary>
        public void SetParameters(LiteParameterElementCollection parameters) {
            ParametersList.Clear();
            AddParameters(parameters);
        }
        public void RemoveParameter(LiteParameterElement parameter) {
            LiteElementHelper.RemoveElement(_ParametersList, parameter);
        }
        private IElementCollection ChildrenList {
            get {
                if(_ChildrenList == null)
                    _ChildrenList = new IElementCollection();
                return _ChildrenList;
            }
        }
        public override IElementCollection CodeChildren {
            get {
                return _ChildrenList == null ? EmptyLiteElements.EmptyIElementCollection : _ChildrenList;
            }
        }
        public IParameterElementCollection Parameters {
            get { return _ParametersList == null ? (IParameterElementCollection)EmptyLiteElements.EmptyIParameterElementCollection : (IParameterElementCollection)ParametersList; }
            // A value that is not a LiteParameterElementCollection becomes null through the cast,
            // which clears the parameters.
            set { SetParameters(value as LiteParameterElementCollection); }
        }
        public override LanguageElementType ElementType { get { return LanguageElementType.AnonymousMethodExpression; } }
        public override int ImageIndex { get { return 58; } }
        /// <summary>
        /// A null resolver yields null; otherwise the cast picks the resolver's anonymous-method
        /// overload.
        /// </summary>
        public override IElement Resolve(ISourceTreeResolver resolver) {
            if(resolver == null)
                return null;
            return resolver.Resolve((IAnonymousMethodExpression)this);
        }
    }
}
