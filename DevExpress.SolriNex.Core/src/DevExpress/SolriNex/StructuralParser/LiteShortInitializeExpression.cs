/*
 * Expression node holding a list of argument expressions. The list is created lazily and stays
 * null until AddArgument first goes through the private ArgumentsList getter. Until then, visiting
 * and child enumeration yield nothing, and Arguments hands out a shared empty collection instead.
 * Cloning builds a new instance, deep-copies the list and reparents the copy, while resolving
 * always gives null.
 */
using System;
using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser
{
    [Serializable]
    class LiteShortInitializeExpression : LiteExpression, IShortInitializeExpression
    {
        /// <summary>
        /// Null means there are no arguments; every reader checks for null instead of forcing the
        /// list into existence.
        /// </summary>
        LiteExpressionCollection _ArgumentsList;

        public LiteShortInitializeExpression()
        {
        }

        protected override void Accept(IElementVisitor visitor)
        {
            if (_ArgumentsList != null)
                LiteModelUtils.VisitNodeList(_ArgumentsList, visitor);
        }

        protected override IEnumerable<IElement> GetAllChildren()
        {
            if (_ArgumentsList != null)
                foreach (IElement node in _ArgumentsList)
                    yield return node;
        }

        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
        {
            // A null source returns before even the base data is copied.
            if (source == null)
                return;

            base.CloneDataFrom(source, options);
            // A source of another element type keeps only the base data copied above.
            if (!(source is LiteShortInitializeExpression))
                return;
            LiteShortInitializeExpression originalObject = (LiteShortInitializeExpression)source;
            if (originalObject._ArgumentsList != null)
            {
                _ArgumentsList = originalObject._ArgumentsList.DeepClone(options) as LiteExpressionCollection;
                // The deep copy's elements must name this clone as their parent, not the source
                // node.
                SetParent(_ArgumentsList);
            }
        }

        public override IElement Resolve(ISourceTreeResolver resolver)
        {
            return null;
        }

        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
        {
            // Replaces only when oldElement is one of the arguments; any other element is left
            // untouched.
            if (LiteElementHelper.Contains(_ArgumentsList, oldElement))
                LiteElementHelper.Replace(_ArgumentsList, oldElement, newElement);
        }

        public void AddArgument(LiteExpression argument)
        {
            if (argument == null)
                return;
            // Going through ArgumentsList rather than the field creates the list on the first add.
            LiteElementHelper.AddElement(this, ArgumentsList, argument);
        }

        public void RemoveArgument(LiteExpression argument)
        {
            LiteElementHelper.RemoveElement(_ArgumentsList, argument);
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            LiteShortInitializeExpression result = new LiteShortInitializeExpression();
            result.CloneDataFrom(this, options);
            return result;
        }

        private LiteExpressionCollection ArgumentsList
        {
            get
            {
                if (_ArgumentsList == null)
                    _ArgumentsList = new LiteExpressionCollection();
                return _ArgumentsList;
            }
        }

        public override LanguageElementType ElementType { get { return LanguageElementType.ShortInitializeExpression; } }

        public override int ImageIndex { get { return 18; } }

        public bool IsGeneric { get { return false; } }

        /// <summary>
        /// Falls back to the shared empty collection so callers never receive null.
        /// </summary>
        public IExpressionCollection Arguments { get { return _ArgumentsList == null ? EmptyLiteElements.EmptyIExpressionCollection : _ArgumentsList; } }
    }
}
