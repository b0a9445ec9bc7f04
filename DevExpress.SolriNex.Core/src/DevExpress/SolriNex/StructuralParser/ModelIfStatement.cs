/*
 * Defines tree nodes for else, if, else-if and case-clause statements. Each node keeps its parts
 * in private fields and walks them in a fixed order, both for visitors and for child enumeration.
 * When a node stores a part, it sets that part's parent to itself. Cloning goes through Clone,
 * which creates an empty node of the same class and calls CloneDataFrom: base data is copied
 * first, then the node's own parts are cloned and given this node as parent. An if node has no
 * else field; it finds its else branch by looking at its next sibling, so if, else-if and else
 * nodes sit side by side in their parent's list.
 */
namespace DevExpress.SolriNex.StructuralParser {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;

    #region LiteElseStatement
    [Serializable]
    internal class LiteElseStatement : LiteConditionalStatement, IElseStatement {
        /// <summary>
        /// The body statements. This stays null until the first AddChild, so an empty block
        /// allocates no list; every reader treats null as an empty body.
        /// </summary>
        IElementCollection _ChildrenList;
        public LiteElseStatement() : base() { }
        /// <summary>
        /// An else has no condition, so only the body statements are visited, in list order.
        /// </summary>
        protected override void Accept(IElementVisitor visitor) {
            if(_ChildrenList != null)
                LiteModelUtils.VisitNodeList(_ChildrenList, visitor);
        }
        protected override IEnumerable<IElement> GetAllChildren() {
            if (_ChildrenList != null)
                foreach (IElement element in _ChildrenList)
                    yield return element;
        }

        /// <summary>
        /// Base data is copied for any non-null source, and the type check comes after that. A
        /// source of another type therefore gives a node with base data and no body.
        /// </summary>
        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
            if(source == null)
                return;
            base.CloneDataFrom(source, options);
            if(!(source is LiteElseStatement))
                return;
            LiteElseStatement castSource = (LiteElseStatement)source;
            if(castSource._ChildrenList != null) {
                _ChildrenList = castSource._ChildrenList.DeepClone(options);
                SetParent(_ChildrenList);
            }
        }
        /// <summary>
        /// Null elements are ignored. Going through ChildrenList rather than the field creates the
        /// list on the first add.
        /// </summary>
        public override void AddChild(LiteElement element) {
            if(element == null)
                return;
            LiteElementHelper.AddElement(this, ChildrenList, element);
        }
        /// <summary>
        /// Nothing happens when oldElement is not in the body, including when no body list was ever
        /// created.
        /// </summary>
        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
            if (LiteElementHelper.Contains(_ChildrenList, oldElement))
                LiteElementHelper.Replace(_ChildrenList, oldElement, newElement);
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options) {
            LiteElseStatement result = new LiteElseStatement();
            result.CloneDataFrom(this, options);
            return result;
        }
        /// <summary>
        /// Creates the list on demand. Only AddChild uses it, so reads never allocate.
        /// </summary>
        IElementCollection ChildrenList {
            get {
                if(_ChildrenList == null)
                    _ChildrenList = new IElementCollection();
                return _ChildrenList;
            }
        }
        /// <summary>
        /// Returns a shared empty collection instead of null, so callers can enumerate without a
        /// null check and without forcing an allocation.
        /// </summary>
        public override IElementCollection CodeChildren {
            get {
                if(_ChildrenList == null)
                    return EmptyLiteElements.EmptyIElementCollection;
                return _ChildrenList;
            }
        }
        public override LanguageElementType ElementType { get { return LanguageElementType.Else; } }
        public override int ImageIndex { get { return 14; } }
    }
    #endregion
    #region LiteIfStatement
    [Serializable]
    internal class LiteIfStatement : LiteConditionalStatement, IIfStatement {
        /// <summary>
        /// Null when the node is built by the protected constructor, until CloneDataFrom or
        /// SetCondition fills it.
        /// </summary>
        LiteExpression _Condition;
        IElementCollection _ChildrenList;
        /// <summary>
        /// Lets Clone create a node with no condition before CloneDataFrom copies one in.
        /// </summary>
        protected LiteIfStatement() : base() { }
        public LiteIfStatement(LiteExpression condition)
            : this() {
            SetCondition(condition);
        }

        /// <summary>
        /// The condition is visited before the body statements; GetAllChildren yields them in the
        /// same order.
        /// </summary>
        protected override void Accept(IElementVisitor visitor) {
            if(_Condition != null)
                visitor.Visit(_Condition);
            if(_ChildrenList != null)
                LiteModelUtils.VisitNodeList(_ChildrenList, visitor);
        }
        protected override IEnumerable<IElement> GetAllChildren() {
            if (_Condition != null)
                yield return _Condition;
            if (_ChildrenList != null) {
                foreach (IElement element in _ChildrenList)
                    yield return element;
            }
        }

        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
            if(source == null)
                return;
            base.CloneDataFrom(source, options);
            if(!(source is LiteIfStatement))
                return;
            LiteIfStatement castSource = (LiteIfStatement)source;
            // The cloned condition is cast with as, so a clone that is not a LiteExpression leaves
            // the condition null.
            if(castSource._Condition != null)
                SetCondition(castSource._Condition.Clone(options) as LiteExpression);
            if(castSource._ChildrenList != null) {
                _ChildrenList = castSource._ChildrenList.DeepClone(options);
                SetParent(_ChildrenList);
            }
        }
        public override void AddChild(LiteElement element) {
            if(element == null)
                return;
            LiteElementHelper.AddElement(this, ChildrenList, element);
        }
        /// <summary>
        /// The condition is checked first, so if oldElement is the condition the body is not
        /// searched. A replacement that is not a LiteExpression clears the condition, because of
        /// the as cast.
        /// </summary>
        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
            if(_Condition == oldElement)
                SetCondition(newElement as LiteExpression);
            else
                if(LiteElementHelper.Contains(_ChildrenList, oldElement))
                LiteElementHelper.Replace(_ChildrenList, oldElement, newElement);
        }
        /// <summary>
        /// Null clears the condition. A non-null condition gets this node as its parent, which
        /// keeps it consistent with nodes built through the constructor.
        /// </summary>
        public void SetCondition(LiteExpression condition) {
            _Condition = condition;
            if(_Condition != null)
                _Condition.SetParent(this);
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options) {
            LiteIfStatement result = new LiteIfStatement();
            result.CloneDataFrom(this, options);
            return result;
        }
        IElementCollection ChildrenList {
            get {
                if(_ChildrenList == null)
                    _ChildrenList = new IElementCollection();
                return _ChildrenList;
            }
        }
        public IExpression Condition {
            get { return _Condition; }
        }
        /// <summary>
        /// Only the immediately following sibling is checked, and it counts only if it is an else
        /// or an else-if; any other sibling, or none, gives null. Example: with siblings [if,
        /// else-if, else], the if returns the else-if, and the else-if, being an if subclass,
        /// returns the else.
        /// </summary>
        public IStatement ElseStatement { 
            get {
                IElement sibling = NextSibling;
                if (sibling is IElseStatement)
                    return (IElseStatement)sibling;
                if (sibling is IElseIfStatement)
                    return (IElseIfStatement)sibling;
                return null;
            }
        }
        public bool HasElseStatement { 
            get { return ElseStatement != null; }
        }
        public override IElementCollection CodeChildren {
            get {
                if(_ChildrenList == null)
                    return EmptyLiteElements.EmptyIElementCollection;
                return _ChildrenList;
            }
        }
        public override LanguageElementType ElementType { get { return LanguageElementType.If; } }
        public override int ImageIndex { get { return 25; } }
    }

    /// <summary>
    /// Inherits the condition, the body and the sibling-based else lookup from LiteIfStatement. It
    /// overrides Clone so a copy stays a LiteElseIfStatement instead of becoming a plain if.
    /// </summary>
    [Serializable]
    internal class LiteElseIfStatement : LiteIfStatement, IElseIfStatement {
        protected LiteElseIfStatement() : base() { }
        public LiteElseIfStatement(LiteExpression condition) : base(condition) { }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options) {
            LiteElseIfStatement result = new LiteElseIfStatement();
            result.CloneDataFrom(this, options);
            return result;
        }
        public override LanguageElementType ElementType { get { return LanguageElementType.ElseIf; } }
        public override int ImageIndex { get { return 25; } }
    }
    #endregion
    #region LiteCaseClauseStatement
    /// <summary>
    /// A case clause holds a start expression and an end expression, either of which may be null,
    /// and has no body statements. Children are visited and yielded in the order start, then end.
    /// </summary>
    [Serializable]
    internal class LiteCaseClauseStatement : LiteStatement, ICaseClauseStatement {
        LiteExpression _StartExpression, _EndExpression;
        protected LiteCaseClauseStatement() : base() { }
        public LiteCaseClauseStatement(LiteExpression startExpression, LiteExpression endExpression) : this() {
            SetStartExpression(startExpression);
            SetEndExpression(endExpression);
        }

        protected override void Accept(IElementVisitor visitor) {
            if(_StartExpression != null)
                visitor.Visit(_StartExpression);
            if(_EndExpression != null)
                visitor.Visit(_EndExpression);
        }
        protected override IEnumerable<IElement> GetAllChildren() {
            if (_StartExpression != null)
                yield return _StartExpression;
            if (_EndExpression != null)
                yield return _EndExpression;
        }

        /// <summary>
        /// As in the other nodes, base data is copied before the type check. Each expression is
        /// cloned only if present, so a missing end expression stays null in the copy.
        /// </summary>
        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
            if(source == null)
                return;
            base.CloneDataFrom(source, options);
            if(!(source is LiteCaseClauseStatement))
                return;
            LiteCaseClauseStatement castSource = (LiteCaseClauseStatement)source;
            if(castSource._StartExpression != null)
                SetStartExpression(castSource._StartExpression.Clone(options) as LiteExpression);
            if(castSource._EndExpression != null)
                SetEndExpression(castSource._EndExpression.Clone(options) as LiteExpression);
        }
        /// <summary>
        /// The start expression is matched first, so if both fields hold the same element only the
        /// start is replaced. An element matching neither field is ignored. A replacement that is
        /// not a LiteExpression sets the matched field to null.
        /// </summary>
        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
            if(_StartExpression == oldElement)
                SetStartExpression(newElement as LiteExpression);
            else
                if(_EndExpression == oldElement)
                SetEndExpression(newElement as LiteExpression);
        }
        /// <summary>
        /// Null clears the start expression; a non-null one gets this clause as its parent.
        /// </summary>
        public void SetStartExpression(LiteExpression expression) {
            _StartExpression = expression;
            if(_StartExpression != null)
                _StartExpression.SetParent(this);
        }
        public void SetEndExpression(LiteExpression expression) {
            _EndExpression = expression;
            if(_EndExpression != null)
                _EndExpression.SetParent(this);
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options) {
            LiteCaseClauseStatement result = new LiteCaseClauseStatement();
            result.CloneDataFrom(this, options);
            return result;
        }
        public IExpression StartExpression { get { return _StartExpression; } }
        public IExpression EndExpression { get { return _EndExpression; } }

        public override LanguageElementType ElementType { get { return LanguageElementType.CaseClause; } }
        public override int ImageIndex { get { return 58; } }
    }
    #endregion
}
