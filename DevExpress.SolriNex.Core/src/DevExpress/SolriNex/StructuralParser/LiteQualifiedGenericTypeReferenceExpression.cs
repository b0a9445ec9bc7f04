/*
 * A qualified type reference that also carries a list of generic type arguments. The list field
 * stays null until the first argument is added, because only the private TypeArgumentsList
 * property creates it. Until then, the public TypeArguments property hands out the
 * EmptyLiteElements placeholder instead. Visiting, child enumeration, replacement and cloning all
 * check for a null list and skip it. Clone builds a bare instance through the protected
 * constructor, and CloneDataFrom then copies the base data before deep-cloning the arguments.
 */
using System;
using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser
{
    [Serializable]
    internal class LiteQualifiedGenericTypeReferenceExpression : LiteQualifiedTypeReferenceExpression
    {
        /// <summary>
        /// Null means no type arguments. It becomes non-null only through TypeArgumentsList or
        /// through cloning a source that has arguments.
        /// </summary>
        private LiteTypeReferenceExpressionCollection _TypeArgumentsList;

        protected LiteQualifiedGenericTypeReferenceExpression()
            : base()
        {
        }
        public LiteQualifiedGenericTypeReferenceExpression(string name, LiteTypeReferenceExpression baseType)
            : base(name, baseType)
        {
        }

        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
        {
            if (source == null)
                return;
            base.CloneDataFrom(source, options);
            // A source of another type still has its base data copied above, but its argument list
            // is left untouched.
            if (!(source is LiteQualifiedGenericTypeReferenceExpression))
                return;
            LiteQualifiedGenericTypeReferenceExpression genericSource = (LiteQualifiedGenericTypeReferenceExpression)source;
            if (genericSource._TypeArgumentsList != null)
            {
                // The deep clone gives the copy its own argument nodes rather than the source's,
                // and SetParent is then called with the cloned list. If the source has no list,
                // this node's current list is kept.
                _TypeArgumentsList = genericSource._TypeArgumentsList.DeepClone(options) as LiteTypeReferenceExpressionCollection;
                SetParent(_TypeArgumentsList);
            }
            return;
        }

        /// <summary>
        /// The base part is visited first and the type arguments after it, so arguments come last
        /// in visiting order.
        /// </summary>
        protected override void Accept(IElementVisitor visitor)
        {
            base.Accept(visitor);
            if (_TypeArgumentsList != null)
                LiteModelUtils.VisitNodeList(_TypeArgumentsList, visitor);
        }
        /// <summary>
        /// Wraps base.GetAllChildren in an ordinary method so the iterator below does not call
        /// through the base keyword inside its own body.
        /// </summary>
        private IEnumerable<IElement> GetBaseAllChildren()
        {
            return base.GetAllChildren();
        }
        /// <summary>
        /// Yields the base children first, then each type argument in list order.
        /// </summary>
        protected override IEnumerable<IElement> GetAllChildren()
        {
            foreach (IElement baseAllChild in GetBaseAllChildren())
            {
                yield return baseAllChild;
            }
            if (_TypeArgumentsList != null)
                foreach (IElement child in _TypeArgumentsList)
                {
                    yield return child;
                }
        }

        /// <summary>
        /// Type arguments are searched first; an element not found among them is passed on to the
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
        /// A non-Lite argument becomes null after the cast and is then silently ignored by the
        /// overload below.
        /// </summary>
        public override void AddTypeArgument(ITypeReferenceExpression argument)
        {
            AddTypeArgument(argument as LiteTypeReferenceExpression);
        }
        /// <summary>
        /// Goes through TypeArgumentsList rather than the field, so the first call creates the
        /// list.
        /// </summary>
        public void AddTypeArgument(LiteTypeReferenceExpression argument)
        {
            if (argument == null)
                return;
            LiteElementHelper.AddElement(this, TypeArgumentsList, argument);
        }
        /// <summary>
        /// Uses the field directly, so removal never creates a list.
        /// </summary>
        public void RemoveTypeArgument(LiteTypeReferenceExpression argument)
        {
            LiteElementHelper.RemoveElement(_TypeArgumentsList, argument);
        }
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            LiteQualifiedGenericTypeReferenceExpression result = new LiteQualifiedGenericTypeReferenceExpression();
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
        /// Never returns null; callers get the placeholder when no argument was ever added.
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
