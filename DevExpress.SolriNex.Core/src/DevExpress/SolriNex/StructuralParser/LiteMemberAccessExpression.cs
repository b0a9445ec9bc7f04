/*
 * Represents a member access node that holds no child elements. Visiting, child enumeration and
 * child replacement all do nothing, and a clone carries only the base data.
 */
using System.Collections.Generic;
using System;
using System.ComponentModel;

namespace DevExpress.SolriNex.StructuralParser
{
  [Serializable]
  internal class LiteMemberAccessExpression : LiteExpression, IMemberAccessExpression
  {
    public LiteMemberAccessExpression() { }
    protected override void Accept(IElementVisitor visitor) { }
    protected override IEnumerable<IElement> GetAllChildren() { yield break; }

    protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
    {
      if (source == null)
        return;
      base.CloneDataFrom(source, options);
      if (source is LiteMemberAccessExpression)
      { }
    }
    public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) { }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public override LiteElement Clone(ElementCloneOptions options)
    {
      LiteMemberAccessExpression clonedElement = new LiteMemberAccessExpression();
      clonedElement.CloneDataFrom(this, options);
      return clonedElement;
    }
    public override IElement Resolve(ISourceTreeResolver resolver)
    {
      if (resolver == null)
        return null;
      // The interface cast selects the member access overload of the resolver; a null resolver
      // gives null.
      return resolver.Resolve(this as IMemberAccessExpression);
    }
    public IWithStatement ParentWith
    {
      // Asks GetParent for the element of kind With; the as-cast yields null when that result is
      // not an IWithStatement.
      get { return GetParent(LanguageElementType.With) as IWithStatement; }
    }
    public override LanguageElementType ElementType
    {
      get { return LanguageElementType.MemberAccessExpression; }
    }
    public override int ImageIndex
    {
      get { return 58; }
    }
  }
}
