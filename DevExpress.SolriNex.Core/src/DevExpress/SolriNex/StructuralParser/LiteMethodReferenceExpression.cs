/*
 * Represents a named reference to a method, optionally qualified by a source expression that is
 * parented to this node. The source is treated as the first child: Accept visits it before the
 * base element's children, and GetAllChildren yields it before the base children. Cloning copies
 * the base data first, then the name and a clone of the source. Only the source can be replaced as
 * a child.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
namespace DevExpress.SolriNex.StructuralParser
{
    [Serializable]
    internal class LiteMethodReferenceExpression : LiteReferenceExpression, IMethodReferenceExpression
    {
        protected string _Name;
        LiteExpression _Source;
        protected LiteMethodReferenceExpression() { }  //restrict creation 
        /// <summary>
        /// The name is stored before the source is attached; a null source is allowed.
        /// </summary>
        public LiteMethodReferenceExpression(LiteExpression source, string name) { _Name = name; SetSource(source); }  //internal creation
        protected void SetSource(LiteExpression source)
        {
            _Source = source;
            if (_Source == null)
                return;
            // Keeps the parent link in step whenever the source field changes.
            _Source.SetParent(this);
        }
        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
        {
            if (source == null)
                return;
            base.CloneDataFrom(source, options);
            if (!(source is LiteMethodReferenceExpression))
                return;
            LiteMethodReferenceExpression memberRef = (LiteMethodReferenceExpression)source;
            _Name = memberRef._Name;
            if (memberRef._Source != null)
                SetSource(memberRef._Source.Clone(options) as LiteExpression);
        }
        protected override void Accept(IElementVisitor visitor)
        {
            if (_Source != null)
                visitor.Visit(_Source);
            base.Accept(visitor);
        }
        #region Workaround: base iterator call cannot be made from within an iterator block
        /// <summary>
        /// A plain method makes the base call outside the generated iterator, and GetAllChildren
        /// enumerates its result.
        /// </summary>
        IEnumerable<IElement> GetBaseAllChildren()
        {
            return base.GetAllChildren();
        }
        #endregion
        protected override IEnumerable<IElement> GetAllChildren()
        {
            if (_Source != null)
                yield return _Source;
            foreach (IElement baseChild in GetBaseAllChildren())
                yield return baseChild;
        }
        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
        {
            // A replacement that is not a LiteExpression clears the source; any other oldElement
            // is ignored.
            if (oldElement == _Source)
                SetSource(newElement as LiteExpression);
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            LiteMethodReferenceExpression clonedElement = new LiteMethodReferenceExpression();
            clonedElement.CloneDataFrom(this, options);
            return clonedElement;
        }
        public override IElement Resolve(ISourceTreeResolver resolver)
        {
            if (resolver == null)
                return null;
            return resolver.Resolve(this as IMethodReferenceExpression);
        }
        public override LanguageElementType ElementType
        {
            get { return LanguageElementType.MethodReferenceExpression; }
        }
        public override int ImageIndex
        {
            get { return 95; }
        }
        #region IMethodReferenceExpression
        public override string Name
        {
            get { return _Name; }
            // Changing the name touches only this field; the source and its parent link stay as
            // they are.
            set { _Name = value; }
        }
        public override IExpression Source
        {
            get { return _Source; }
        }
        #endregion
    }
}
