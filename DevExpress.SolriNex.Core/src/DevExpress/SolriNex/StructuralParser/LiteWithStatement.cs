/*
 * Models a With statement as one expression plus an ordered list of child elements. The
 * constructor and SetExpression set the expression and call its SetParent with this statement, and
 * AddChild appends to a list created on first use. Visiting, enumeration and cloning all take the
 * expression first and the children after it. CodeChildren exposes the children without creating
 * the list.
 */
using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser
{
    [global::System.Serializable()]
    class LiteWithStatement : LiteStatement, IWithStatement
    {
        private LiteExpression _Expression;
        private IElementCollection _ChildrenList;

        /// <summary>
        /// Used by Clone, which fills the new instance through CloneDataFrom instead of passing an
        /// expression.
        /// </summary>
        protected LiteWithStatement()
        {
        }

        public LiteWithStatement(LiteExpression expression)
        {
            SetExpression(expression);
        }

        /// <summary>
        /// Visits the expression before the children and does not call the base Accept.
        /// </summary>
        protected override void Accept(IElementVisitor visitor)
        {
            if (_Expression != null)
                visitor.Visit(_Expression);

            if (_ChildrenList != null)
                LiteModelUtils.VisitNodeList(_ChildrenList, visitor);
        }

        protected override IEnumerable<IElement> GetAllChildren()
        {
            if (_Expression != null)
                yield return _Expression;

            if (_ChildrenList != null)
                foreach (IElement item in _ChildrenList)
                    yield return item;
        }

        /// <summary>
        /// When the source has no expression, this statement keeps whatever expression it already
        /// had. Clone always starts from an instance without one, so a clone of such a source has
        /// none.
        /// </summary>
        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
        {
            if (source == null)
                return;

            base.CloneDataFrom(source, options);

            LiteWithStatement that = source as LiteWithStatement;
            if (that == null)
                return;

            if (that._Expression != null)
                SetExpression(that._Expression.Clone(options) as LiteExpression);

            if (that._ChildrenList != null)
            {
                _ChildrenList = that._ChildrenList.DeepClone(options);
                SetParent(_ChildrenList);
            }

        }

        public override void AddChild(LiteElement element)
        {
            if (element == null)
                return;

            LiteElementHelper.AddElement(this, ChildrenList, element);
        }

        /// <summary>
        /// The expression is checked before the children. A replacement that is not a
        /// LiteExpression becomes null through the cast, which leaves the statement with no
        /// expression.
        /// </summary>
        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
        {
            if (_Expression == oldElement)
            {
                SetExpression(newElement as LiteExpression);
                return;
            }

            if (LiteElementHelper.Contains(_ChildrenList, oldElement))
                LiteElementHelper.Replace(_ChildrenList, oldElement, newElement);
        }

        /// <summary>
        /// Accepts null, which clears the expression; the previous expression's parent is not
        /// changed.
        /// </summary>
        public void SetExpression(LiteExpression expression)
        {
            _Expression = expression;
            if (_Expression != null)
                _Expression.SetParent(this);
        }

        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            LiteWithStatement result = new LiteWithStatement();
            result.CloneDataFrom(this, options);
            return result;
        }

        IElementCollection ChildrenList
        {
            get
            {
                if (_ChildrenList == null)
                    _ChildrenList = new IElementCollection();
                return _ChildrenList;
            }
        }

        /// <summary>
        /// Returns a shared empty collection while no child has been added, so reading never
        /// allocates the list.
        /// </summary>
        public override IElementCollection CodeChildren
        {
            get
            {
                if (_ChildrenList == null)
                    return EmptyLiteElements.EmptyIElementCollection;
                return _ChildrenList;
            }
        }

        public IExpression Expression
        {
            get { return _Expression; }
        }

        public override LanguageElementType ElementType
        {
            get { return LanguageElementType.With; }
        }

        public override int ImageIndex
        {
            get { return (int)MetaDataImages.WithStatement; }
        }
    }
}
