/*
 * Represents a type-test node as a binary operation, with the tested expression on the left and
 * the type reference on the right. Resolve passes the node as ITypeCheckExpression; the Is
 * subclass inherits this, while the IsNot subclass overrides it.
 */
using System;
using System.ComponentModel;

namespace DevExpress.SolriNex.StructuralParser
{
  [Serializable]
  internal class LiteTypeCheckExpression : LiteBinaryOperatorExpression, ITypeCheckExpression
  {
    protected LiteTypeCheckExpression() { }  //restrict creation 
    public LiteTypeCheckExpression(LiteExpression expression, LiteExpression typeReference) : base(expression, typeReference) { } //internal creation

    [EditorBrowsable(EditorBrowsableState.Never)]
    public override LiteElement Clone(ElementCloneOptions options)
    {
      LiteTypeCheckExpression clonedTypeOf = new LiteTypeCheckExpression();
      clonedTypeOf.CloneDataFrom(this, options);
      return clonedTypeOf;
    }
    public override IElement Resolve(ISourceTreeResolver resolver)
    {
      if (resolver == null)
        return null;
      return resolver.Resolve(this as ITypeCheckExpression);
    }
    public override LanguageElementType ElementType { get { return LanguageElementType.TypeCheck; } }
  }
}
