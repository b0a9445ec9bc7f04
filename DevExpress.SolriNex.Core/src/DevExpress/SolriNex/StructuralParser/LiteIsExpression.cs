/*
 * Represents an Is type test built from a tested expression and a type reference. It differs from
 * its base only in the element kind it reports and the type its Clone produces; it has no Resolve
 * of its own, so resolution uses the type-check overload.
 */
using System;
using System.ComponentModel;

namespace DevExpress.SolriNex.StructuralParser
{
  [Serializable]
  internal class LiteIsExpression : LiteTypeCheckExpression, IIsExpression
  {
    protected LiteIsExpression() { }  //restrict creation 
    public LiteIsExpression(LiteExpression expression, LiteExpression typeReference) : base(expression, typeReference) { } //internal creation

    [EditorBrowsable(EditorBrowsableState.Never)]
    public override LiteElement Clone(ElementCloneOptions options)
    {
      LiteIsExpression clonedIs = new LiteIsExpression();
      clonedIs.CloneDataFrom(this, options);
      return clonedIs;
    }
    public override LanguageElementType ElementType { get { return LanguageElementType.Is; } }
  }
}
