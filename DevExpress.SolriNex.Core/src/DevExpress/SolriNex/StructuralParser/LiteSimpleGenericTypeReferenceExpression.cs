/*
 * A simple, unqualified type reference that also holds a list of generic type arguments. The list
 * is created lazily by the private TypeArgumentsList property on the first add. TypeArguments
 * returns the EmptyLiteElements placeholder until then. Unlike the qualified variant, Accept and
 * GetAllChildren here report only the type arguments and do not call the base implementations.
 * Clone makes a bare instance and CloneDataFrom copies base data followed by a deep copy of the
 * arguments.
 */
using System;
using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser
{
    [Serializable]
    internal class LiteSimpleGenericTypeReferenceExpression : LiteSimpleTypeReferenceExpression
    {
        /// <summary>
        /// Null until an argument is added or cloned in; each member either checks for null or
        /// creates it through TypeArgumentsList.
        /// </summary>
        private LiteTypeReferenceExpressionCollection _TypeArgumentsList;

        protected LiteSimpleGenericTypeReferenceExpression()
            : base()
        {
        }
        public LiteSimpleGenericTypeReferenceExpression(string name)
            : base(name)
        {
        }
        /// <summary>
        /// Visits only the type arguments; nothing from the base class is visited here.
        /// </summary>
        protected override void Accept(IElementVisitor visitor)
        {
            if (_TypeArgumentsList != null)
                LiteModelUtils.VisitNodeList(_TypeArgumentsList, visitor);
        }
        /// <summary>
        /// Yields only the type arguments, in list order; an empty result means no list exists yet.
        /// </summary>
        protected override IEnumerable<IElement> GetAllChildren()
        {
            if (_TypeArgumentsList != null)
                foreach (IElement child in _TypeArgumentsList)
                {
                    yield return child;
                }
        }
        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
        {
            if (source == null)
                return;
            // Base data is copied for any source, and the generic-specific part only when the
            // source is this type.
            base.CloneDataFrom(source, options);
            if (!(source is LiteSimpleGenericTypeReferenceExpression))
                return;
            LiteSimpleGenericTypeReferenceExpression genericSource = (LiteSimpleGenericTypeReferenceExpression)source;
            if (genericSource._TypeArgumentsList != null)
            {
                // Cloned deeply so the copy owns its argument nodes, then passed to SetParent.
                // When the source has no list, the existing list on this node stays.
                _TypeArgumentsList = genericSource._TypeArgumentsList.DeepClone(options) as LiteTypeReferenceExpressionCollection;
                SetParent(_TypeArgumentsList);
            }
            return;
        }
        /// <summary>
        /// An element found among the type arguments is replaced there; anything else goes to the
        /// base class.
        /// </summary>
        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
        {
            if (LiteElementHelper.Contains(_TypeArgumentsList, oldElement))
            {
                LiteElementHelper.Replace(_TypeArgumentsList, oldElement, newElement);
                return;
            }
            base.ReplaceChild(oldElement, newElement);
        }
        /// <summary>
        /// A non-Lite argument turns into null through the cast and is dropped by the null check
        /// below.
        /// </summary>
        public override void AddTypeArgument(ITypeReferenceExpression argument)
        {
            AddTypeArgument(argument as LiteTypeReferenceExpression);
        }
        public void AddTypeArgument(LiteTypeReferenceExpression argument)
        {
            if (argument == null)
                return;
            // Uses the lazy property so the first argument creates the list.
            LiteElementHelper.AddElement(this, TypeArgumentsList, argument);
        }
        public void RemoveTypeArgument(LiteTypeReferenceExpression argument)
        {
            // Works on the field as it is and never creates a list.
            LiteElementHelper.RemoveElement(_TypeArgumentsList, argument);
        }
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            LiteSimpleGenericTypeReferenceExpression result = new LiteSimpleGenericTypeReferenceExpression();
            result.CloneDataFrom(this, options);
            return result;
        }

        private LiteTypeReferenceExpressionCollection TypeArgumentsList
        {
            get
            {
                if (_TypeArgumentsList == null)
                    _TypeArgumentsList = new LiteTypeReferenceExpressionCollection();
                return _TypeArgumentsList;
            }
        }
        /// <summary>
        /// Never null; the placeholder stands in when no list exists.
        /// </summary>
        public override ITypeReferenceExpressionCollection TypeArguments
        {
            get
            {
                return _TypeArgumentsList != null ? _TypeArgumentsList : EmptyLiteElements.EmptyITypeReferenceExpressionCollection;
            }
        }
    }
}
