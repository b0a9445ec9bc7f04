/*
 * Models a lock statement as a tree node that holds one locked expression and a lazily created
 * list of body children. The expression is always assigned through SetExpression, which makes this
 * node its parent; the constructor, cloning and replacement all take that path. Traversal and
 * visiting handle the expression first and then the children. Clone uses the protected constructor
 * and fills the new node through CloneDataFrom.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
namespace DevExpress.SolriNex.StructuralParser {
  [Serializable]
  class LiteLockStatement : LiteStatement, ILockStatement{
    /// <summary>
    /// Can be null: the protected constructor leaves it unset and SetExpression accepts null.
    /// </summary>
    LiteExpression _Expression;
    IElementCollection _ChildrenList;
    /// <summary>
    /// Used by Clone, which fills every field afterwards through CloneDataFrom.
    /// </summary>
    protected LiteLockStatement() : base() {
    }
    public LiteLockStatement(LiteExpression expression) : base() {
      SetExpression(expression);
    }
    protected override void Accept(IElementVisitor visitor) {
      if (_Expression != null) {
        visitor.Visit(_Expression);
      }
      if (_ChildrenList != null) {
        LiteModelUtils.VisitNodeList(_ChildrenList, visitor);
      }
    }
    protected override IEnumerable<IElement> GetAllChildren() {
      if (_Expression != null) {
        yield return _Expression;
      }
      if (_ChildrenList != null) {
        foreach (IElement item in _ChildrenList) {
          yield return item;
        }
      }
      yield break;
    }
    protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
      if (source == null) {
        return;
      }
      base.CloneDataFrom(source, options);
      if ((source as LiteLockStatement) == null) {
        return;
      }
      LiteLockStatement cloneSource = (LiteLockStatement)source;
      if (cloneSource._Expression != null) {
        // Going through SetExpression makes this clone the parent of the cloned expression, not
        // the source node.
        SetExpression(cloneSource._Expression.Clone(options) as LiteExpression);
      }
      // The child list is deep-cloned only when the source has one, so a source without children
      // leaves the clone's list null.
      if (cloneSource._ChildrenList != null) {
        _ChildrenList = cloneSource._ChildrenList.DeepClone(options);
        SetParent(_ChildrenList);
      }
    }
    public override void AddChild(LiteElement element) {
      if (element == null) {
        return;
      }
      LiteElementHelper.AddElement(this, ChildrenList, element);
    }
    public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
      // Reference comparison. A newElement that is not a LiteExpression becomes null through the
      // as cast and clears the expression. When both oldElement and _Expression are null, this
      // branch also runs.
      if (_Expression == oldElement) {
        SetExpression(newElement as LiteExpression);
        return;
      }
      if (LiteElementHelper.Contains(_ChildrenList, oldElement)) {
        LiteElementHelper.Replace(_ChildrenList, oldElement, newElement);
      }
    }
    /// <summary>
    /// Passing null clears the field and does not touch the parent of the previous expression.
    /// </summary>
    public void SetExpression(LiteExpression expression) {
      _Expression = expression;
      if (_Expression != null) {
        _Expression.SetParent(this);
      }
    }
    [ EditorBrowsable(EditorBrowsableState.Never) ]
    public override LiteElement Clone(ElementCloneOptions options) {
      LiteLockStatement result = new LiteLockStatement();
      result.CloneDataFrom(this, options);
      return result;
    }
    IElementCollection ChildrenList {
      get {
        if (_ChildrenList == null) {
          _ChildrenList = new IElementCollection();
        }
        return _ChildrenList;
      }
    }
    /// <summary>
    /// Returns the shared empty collection when no child was ever added, so reading does not
    /// allocate.
    /// </summary>
    public override IElementCollection CodeChildren {
      get {
        return _ChildrenList == null ? EmptyLiteElements.EmptyIElementCollection : _ChildrenList;
      }
    }
    public IExpression Expression {
      get {
        return _Expression;
      }
    }
    public override DevExpress.SolriNex.StructuralParser.LanguageElementType ElementType {
      get {
        return LanguageElementType.Lock;
      }
    }
    public override int ImageIndex {
      get {
        return 29;
      }
    }
  }
}
