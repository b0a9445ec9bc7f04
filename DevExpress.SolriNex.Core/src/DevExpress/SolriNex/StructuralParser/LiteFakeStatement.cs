/*
 * Models a statement that holds only an untyped list of child elements and adds no syntax of its
 * own, reporting itself as a generic statement with the control-flow image. Children enter through
 * AddChild into a list created on first use. Accept, GetAllChildren, ReplaceChild and
 * CloneDataFrom each treat a still-null list as having no children.
 */
using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser
{
    [global::System.Serializable()]
    class LiteFakeStatement : LiteStatement
    {
        private IElementCollection _ChildList;

        public LiteFakeStatement()
        {
        }

        /// <summary>
        /// Visits only the child list and does not call the base Accept; with no children added,
        /// nothing is visited.
        /// </summary>
        protected override void Accept(IElementVisitor visitor)
        {
            if (_ChildList != null)
                LiteModelUtils.VisitNodeList(_ChildList, visitor);
        }

        protected override IEnumerable<IElement> GetAllChildren()
        {
            if (_ChildList != null)
                foreach (IElement item in _ChildList) 
                    yield return item;
        }

        /// <summary>
        /// Base data is copied first; when the source is not a LiteFakeStatement, only that base
        /// data is taken. A child list present on the source is copied with DeepClone and then
        /// passed to SetParent.
        /// </summary>
        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
        {
            if (source == null)
                return;

            base.CloneDataFrom(source, options);

            LiteFakeStatement that = source as LiteFakeStatement;
            if (that == null)
                return;

            if (that._ChildList != null)
            {
                _ChildList = that._ChildList.DeepClone(options);
                SetParent(_ChildList);
            }
        }

        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
        {
	        if (LiteElementHelper.Contains(_ChildList, oldElement))
		        LiteElementHelper.Replace(_ChildList, oldElement, newElement);
        }

        /// <summary>
        /// Null is ignored and any other element kind is accepted; the ChildList getter creates the
        /// list if needed.
        /// </summary>
        public override void AddChild(LiteElement element)
        {
            if (element == null)
                return;

            LiteElementHelper.AddElement(this, ChildList, element);
        }

        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            LiteFakeStatement result = new LiteFakeStatement();
            result.CloneDataFrom(this, options);
            return result;
        }

        IElementCollection ChildList
        {
            get
            {
                if (_ChildList == null)
                    _ChildList = new IElementCollection();
                return _ChildList;
            }
        }
        public override LanguageElementType ElementType
        {
            get { return LanguageElementType.Statement; }
        }

        public override int ImageIndex
        {
            get { return (int)MetaDataImages.ControlFlowStatement; }
        }
    }
}
