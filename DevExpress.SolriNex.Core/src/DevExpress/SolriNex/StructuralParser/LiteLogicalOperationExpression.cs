/*
 * Represents a binary logical operation whose operator is stored only as the base class's binary
 * operator type. The constructor converts the given LogicalOperator with
 * LogicalOperation.GetBinaryOperatorType, and LogicalOperator converts it back on every read. Only
 * one value is stored, so the two views cannot drift apart and cloning has no extra field to copy.
 */
using System;
using System.ComponentModel;

namespace DevExpress.SolriNex.StructuralParser
{
  [Serializable]
  internal class LiteLogicalOperationExpression : LiteBinaryOperatorExpression, ILogicalOperationExpression
  {
    protected LiteLogicalOperationExpression() { }  //restrict creation 
    public LiteLogicalOperationExpression(LiteExpression leftSide, LogicalOperator op, LiteExpression rightSide) : base(leftSide, rightSide)
    {
      BinaryOperator = LogicalOperation.GetBinaryOperatorType(op);
    } // used only internally

    protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
    {
      if (source == null)
        return;
      base.CloneDataFrom(source, options);
      if (!(source is LiteLogicalOperationExpression))
        return;
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public override LiteElement Clone(ElementCloneOptions options)
    {
      LiteLogicalOperationExpression clonedElement = new LiteLogicalOperationExpression();
      clonedElement.CloneDataFrom(this, options);
      return clonedElement;
    }
    public override IElement Resolve(ISourceTreeResolver resolver)
    {
      if (resolver == null)
        return null;
      return resolver.Resolve(this as ILogicalOperationExpression);
    }
    public override LanguageElementType ElementType
    {
      get { return LanguageElementType.LogicalOperation; }
    }
    public LogicalOperator LogicalOperator
    {
      get
      {
        // Derived on every read from the stored binary operator, so assigning BinaryOperator on
        // the base also changes this value.
        return LogicalOperation.GetLogicalOperatorType(base.BinaryOperator);
      }
    }
  }
}
