/*
 * Represents the negated type test, built from a tested expression and a type reference like its
 * base type-check node.
 */
using System;
using System.ComponentModel;

namespace DevExpress.SolriNex.StructuralParser
{
  [Serializable]
  internal class LiteIsNotExpression : LiteTypeCheckExpression, IIsNotExpression
  {
    protected LiteIsNotExpression() { }  //restrict creation 
    public LiteIsNotExpression(LiteExpression expression, LiteExpression typeReference) : base(expression, typeReference) { } //internal creation

    [EditorBrowsable(EditorBrowsableState.Never)]
    public override LiteElement Clone(ElementCloneOptions options)
    {
      // Clone is overridden so the copy is an IsNot node rather than the base type-check node.
      LiteIsNotExpression clonedElement = new LiteIsNotExpression();
      clonedElement.CloneDataFrom(this, options);
      return clonedElement;
    }
    public override IElement Resolve(ISourceTreeResolver resolver)
    {
      if (resolver == null)
        return null;
      // Overrides the base so the resolver receives the IsNot interface and chooses its own
      // overload.
      return resolver.Resolve(this as IIsNotExpression);
    }
    public override LanguageElementType ElementType { get { return LanguageElementType.IsNot; } }
  }
}
