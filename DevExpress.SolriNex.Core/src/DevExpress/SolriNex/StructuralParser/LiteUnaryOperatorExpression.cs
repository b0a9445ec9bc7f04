/*
 * Represents a unary operation on one operand, with an operator kind and a flag telling whether
 * the operator comes after the operand. The operand is the node's only child and is what visitors
 * and GetAllChildren see. The constructor, cloning and child replacement all attach it through
 * SetUnaryExpression, which keeps it parented. The logical inversion subclass fixes the operator
 * kind and resolves through its own interface.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace DevExpress.SolriNex.StructuralParser
{
  [Serializable]
  internal class LiteUnaryOperatorExpression : LiteOperatorExpression, IUnaryOperatorExpression
  {
    /// <summary>
    /// Can be changed after construction through the UnaryOperator setter.
    /// </summary>
    UnaryOperatorType _Operator;
    bool _IsPostOperator;
    LiteExpression _Expression;

    protected LiteUnaryOperatorExpression() { }  //restrict creation 
    public LiteUnaryOperatorExpression(LiteExpression unaryExpression, bool isPostOperator, UnaryOperatorType typeOperator)
    {
      _IsPostOperator = isPostOperator;
      _Operator = typeOperator;
      // A null operand is accepted and leaves the node without children.
      SetUnaryExpression(unaryExpression);
    }  // used only internally
    protected override void Accept(IElementVisitor visitor)
    {
      if (_Expression != null)
        visitor.Visit(_Expression);
    }
    protected override IEnumerable<IElement> GetAllChildren()
    {
      if (_Expression != null)
        yield return _Expression;
    }
    protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
    {
      if (source == null)
        return;
      base.CloneDataFrom(source, options);
      if (!(source is LiteUnaryOperatorExpression))
        return;
      LiteUnaryOperatorExpression operatorExpression = (LiteUnaryOperatorExpression)source;
      // The flags are copied directly; the operand is copied through its own Clone, and a copy
      // that is not a LiteExpression leaves the operand null.
      _IsPostOperator = operatorExpression._IsPostOperator;
      _Operator = operatorExpression._Operator;
      if (operatorExpression._Expression != null)
        SetUnaryExpression(operatorExpression._Expression.Clone(options) as LiteExpression);
    }
    public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
    {
      // Only the operand can be replaced; a replacement that is not a LiteExpression clears it.
      if (_Expression == oldElement)
        SetUnaryExpression(newElement as LiteExpression);
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public override LiteElement Clone(ElementCloneOptions options)
    {
      LiteUnaryOperatorExpression clonedElement = new LiteUnaryOperatorExpression();
      clonedElement.CloneDataFrom(this, options);
      return clonedElement;
    }
    public override IElement Resolve(ISourceTreeResolver resolver)
    {
      if (resolver == null)
        return null;
      // The interface cast picks the resolver overload for unary operators;
      // LiteLogicalInversionExpression overrides this to pick its own.
      return resolver.Resolve((IUnaryOperatorExpression)this);
    }
    protected void SetUnaryExpression(LiteExpression unaryExpression)
    {
      _Expression = unaryExpression;
      if (_Expression == null)
        return;
      _Expression.SetParent(this);
    }
    public override LanguageElementType ElementType
    {
      get { return LanguageElementType.UnaryOperatorExpression; }
    }
    public override int ImageIndex
    {
      get { return 100; }
    }
    #region IUnaryOperatorExpression
    public IExpression Expression
    {
      get { return _Expression; }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Obsolete("Use Expression instead")]
    public IExpression UnaryExpression
    {
      // Forwards to Expression and returns the same operand.
      get { return Expression; }
    }
    public bool IsPostOperator
    {
      get { return _IsPostOperator; }
    }
    public UnaryOperatorType UnaryOperator
    {
      get { return _Operator; }
      set { _Operator = value; }
    }
    #endregion
  }
  /// <summary>
  /// Fixes the operator kind to LogicalInversion. For example, new
  /// LiteLogicalInversionExpression(x) yields UnaryOperator LogicalInversion, IsPostOperator false,
  /// and x parented to the new node.
  /// </summary>
  [Serializable]
  internal class LiteLogicalInversionExpression : LiteUnaryOperatorExpression, ILogicalInversionExpression
  {
    protected LiteLogicalInversionExpression() { }  //restrict creation 
    public LiteLogicalInversionExpression(LiteExpression unaryExpression) : base(unaryExpression, false, UnaryOperatorType.LogicalInversion) { }  // used only internally
    /// <summary>
    /// Lets callers mark the inversion as a post operator; the kind stays LogicalInversion.
    /// </summary>
    public LiteLogicalInversionExpression(LiteExpression unaryExpression, bool isPost) : base(unaryExpression, isPost, UnaryOperatorType.LogicalInversion) { }  // used only internally
    [EditorBrowsable(EditorBrowsableState.Never)]
    public override LiteElement Clone(ElementCloneOptions options)
    {
      LiteLogicalInversionExpression clonedElement = new LiteLogicalInversionExpression();
      clonedElement.CloneDataFrom(this, options);
      return clonedElement;
    }
    public override IElement Resolve(ISourceTreeResolver resolver)
    {
      if (resolver == null)
        return null;
      // Resolved through the inversion interface rather than the general unary overload.
      return resolver.Resolve(this as ILogicalInversionExpression);
    }
    public override LanguageElementType ElementType
    {
      get { return LanguageElementType.LogicalInversion; }
    }
  }
}
