/*
 * Models a catch clause in a lightweight syntax tree: an optional exception variable plus a list
 * of child elements that is created only when needed. Visiting, child enumeration and cloning all
 * take the exception variable first, then the children in list order. Clone builds an empty
 * instance through the protected constructor and fills it with CloneDataFrom, which parents the
 * copied variable and children to the new node.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace DevExpress.SolriNex.StructuralParser
{
    [Serializable]
    class LiteCatchStatement : LiteConditionalStatement,
        ICatchStatement
    {
        /// <summary>
        /// Set only through SetExceptionVariable, so its parent link points at this node.
        /// </summary>
        private LiteElement _ExceptionVariable;
        /// <summary>
        /// Stays null until the first AddChild; readers go through CodeChildren, which substitutes
        /// a shared empty collection.
        /// </summary>
        private IElementCollection _ChildrenList;

        protected LiteCatchStatement()
        {
        }

        public LiteCatchStatement(LiteElement exceptionVariable)
        {
            SetExceptionVariable(exceptionVariable);
        }

        /// <summary>
        /// Visits the variable before the children, in the same order GetAllChildren yields them.
        /// </summary>
        protected override void Accept(IElementVisitor visitor)
        {
            if (_ExceptionVariable != null)
                visitor.Visit(_ExceptionVariable);
            if (_ChildrenList != null)
                LiteModelUtils.VisitNodeList(_ChildrenList, visitor);
        }

        protected override IEnumerable<IElement> GetAllChildren()
        {
            if (_ExceptionVariable != null)
                yield return _ExceptionVariable;
            if (_ChildrenList != null)
            {
                foreach (IElement element in _ChildrenList)
                    yield return element;
            }
        }

        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
        {
            if (source == null)
                return;
            base.CloneDataFrom(source, options);
            // A source of another type still has its base data copied, but no variable or
            // children.
            if (source is LiteCatchStatement == false)
                return;
            LiteCatchStatement clone = (LiteCatchStatement)source;
            if (clone._ExceptionVariable != null)
                SetExceptionVariable(clone._ExceptionVariable.Clone(options));
            if (clone._ChildrenList != null)
            {
                _ChildrenList = clone._ChildrenList.DeepClone(options);
                // The deep-cloned children must be parented to this node, not to the source.
                SetParent(_ChildrenList);
            }
        }

        public override void AddChild(LiteElement element)
        {
            if (element == null)
                return;
            // Goes through ChildrenList so the collection is created on the first add.
            LiteElementHelper.AddElement(this, ChildrenList, element);
        }

        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
        {
            // This is a reference comparison, so when no variable is set a null oldElement matches
            // and newElement becomes the variable.
            if (_ExceptionVariable == oldElement)
            {
                SetExceptionVariable(newElement);
                return;
            }
            if( LiteElementHelper.Contains(_ChildrenList, oldElement))
                LiteElementHelper.Replace(_ChildrenList, oldElement,newElement);
        }

        public void SetExceptionVariable(LiteElement variable)
        {
            _ExceptionVariable = variable;
            if (_ExceptionVariable != null)
                _ExceptionVariable.SetParent(this);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            // The protected constructor leaves the variable unset so CloneDataFrom can supply it.
            LiteCatchStatement result = new LiteCatchStatement();
            result.CloneDataFrom(this, options);
            return result;
        }


        private IElementCollection ChildrenList
        {
            get
            {
                if (_ChildrenList == null)
                    _ChildrenList = new IElementCollection();
                return _ChildrenList;
            }
        }

        public IElement ExceptionVariable
        {
            get
            {
                return _ExceptionVariable;
            }
        }

        public override IElementCollection CodeChildren
        {
            // Never returns null, and reading does not allocate a list.
            get { return _ChildrenList == null ? EmptyLiteElements.EmptyIElementCollection : _ChildrenList; }
        }

        public override LanguageElementType ElementType
        {
            get
            {
                return LanguageElementType.Catch;
            }
        }

        public override int ImageIndex
        {
            get
            {
                return 23;
            }
        }
    }
}
