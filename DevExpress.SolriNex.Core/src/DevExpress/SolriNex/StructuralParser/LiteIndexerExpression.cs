/*
 * Models an indexer access as a tree node holding one source expression and an optional list of
 * argument expressions, all parented to the node. Setting the source, cloning and child
 * replacement all go through SetSource, so the parent link stays in step with the field. The
 * argument list is created only when the first argument is added. Visitors and GetAllChildren walk
 * the same order, source before arguments, and Resolve hands the node to the resolver typed as the
 * indexer interface.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
namespace DevExpress.SolriNex.StructuralParser
{
    [Serializable]
    internal class LiteIndexerExpression : LiteExpression, IIndexerExpression
    {
        LiteExpression _Source;
        /// <summary>
        /// Stays null until an argument is added through AddArgument or copied by CloneDataFrom;
        /// the Arguments property hides the null from callers.
        /// </summary>
        LiteExpressionCollection _ArgumentsList;
        protected LiteIndexerExpression() { }  //restrict creation 
        public LiteIndexerExpression(LiteExpression source) { SetSource(source); }  //internal creation
        protected override void Accept(IElementVisitor visitor)
        {
            if (_Source != null)
                visitor.Visit(_Source);
            if (_ArgumentsList != null)
                LiteModelUtils.VisitNodeList(_ArgumentsList, visitor);
        }
        protected override IEnumerable<IElement> GetAllChildren()
        {
            if (_Source != null)
                yield return _Source;
            if (_ArgumentsList != null)
                foreach (IElement item in _ArgumentsList)
                    yield return item;
        }
        /// <summary>
        /// Accepts null, which leaves the node without a source; otherwise this node becomes the
        /// source's parent.
        /// </summary>
        protected void SetSource(LiteExpression source)
        {
            _Source = source;
            if (_Source == null)
                return;
            _Source.SetParent(this);
        }
        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
        {
            if (source == null)
                return;
            base.CloneDataFrom(source, options);
            // A clone taken from a different element kind keeps only the base data.
            if (!(source is LiteIndexerExpression))
                return;
            LiteIndexerExpression indexer = (LiteIndexerExpression)source;
            // The source's own Clone override decides the copy's type; a copy that is not a
            // LiteExpression ends up as a null source.
            if (indexer._Source != null)
                SetSource(indexer._Source.Clone(options) as LiteExpression);
            if (indexer._ArgumentsList != null)
            {
                _ArgumentsList = indexer._ArgumentsList.DeepClone(options) as LiteExpressionCollection;
                SetParent(_ArgumentsList);
            }
        }
        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
        {
            if (_Source == oldElement)
            {
                SetSource(newElement as LiteExpression);
                return;
            }
            // Reached only when oldElement is not the source; if it is in neither place, nothing
            // changes.
            if (LiteElementHelper.Contains(_ArgumentsList, oldElement))
                LiteElementHelper.Replace(_ArgumentsList, oldElement, newElement);
        }
        public void AddArgument(LiteExpression argument)
        {
            // Null arguments are ignored, and the ArgumentsList property creates the collection on
            // the first add.
            if (argument == null)
                return;
            LiteElementHelper.AddElement(this, ArgumentsList, argument);
        }
        public void RemoveArgument(LiteExpression argument)
        {
            LiteElementHelper.RemoveElement(_ArgumentsList, argument);
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            LiteIndexerExpression clonedElement = new LiteIndexerExpression();
            clonedElement.CloneDataFrom(this, options);
            return clonedElement;
        }
        public override IElement Resolve(ISourceTreeResolver resolver)
        {
            if (resolver == null)
                return null;
            // The interface cast picks the resolver overload for indexers; a null resolver gives
            // null.
            return resolver.Resolve((IIndexerExpression)this);
        }
        #region Internal Properties
        LiteExpressionCollection ArgumentsList
        {
            get
            {
                if (_ArgumentsList == null)
                    _ArgumentsList = new LiteExpressionCollection();
                return _ArgumentsList;
            }
        }
        #endregion
        public override LanguageElementType ElementType
        {
            get { return LanguageElementType.IndexerExpression; }
        }
        public override int ImageIndex
        {
            get { return 101; }
        }
        #region IIndexerExpression
        public IExpressionCollection Arguments
        {
            get
            {
                // Returns a shared empty collection rather than null, and avoids allocating a
                // collection just to read it.
                if (_ArgumentsList == null)
                    return EmptyLiteElements.EmptyIExpressionCollection;
                return _ArgumentsList;
            }
        }
        public IExpression Source
        {
            get { return _Source; }
        }
        #endregion
    }
}
