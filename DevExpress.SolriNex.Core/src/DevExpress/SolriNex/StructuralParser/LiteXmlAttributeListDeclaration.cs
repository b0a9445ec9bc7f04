/*
 * Represents an XML attribute-list declaration node that owns a lazily created collection of
 * attribute declarations. Cloning, visiting, child enumeration and child replacement each handle
 * that collection after, or before, the base node's own handling. Methods that write to it go
 * through a private accessor that creates the collection on first use. The public read property
 * returns a shared empty collection instead of creating one.
 */
namespace DevExpress.SolriNex.StructuralParser {
  using System;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Diagnostics.CodeAnalysis;
  using DevExpress.DocumentModel;

  [Serializable]
  class LiteXmlAttributeListDeclaration : LiteBaseXmlNode, IXmlAttributeListDeclaration {   
    /// <summary>
    /// Stays null until declarations are added or copied in, so every reader checks for null first.
    /// </summary>
    LiteXmlAttributeDeclarationCollection _AttributesDecl;
    #region ctor
    /// <summary>
    /// Used by Clone, which then fills the new instance through CloneDataFrom.
    /// </summary>
    internal LiteXmlAttributeListDeclaration() { }
    public LiteXmlAttributeListDeclaration(LiteXmlAttributeDeclarationCollection coll){
      _AttributesDecl = coll;
    }
    #endregion  

    #region Clone
    [EditorBrowsable(EditorBrowsableState.Never)]
    public override LiteElement Clone(ElementCloneOptions options) {
      LiteXmlAttributeListDeclaration result = new LiteXmlAttributeListDeclaration();
      result.CloneDataFrom(this, options);
      return result;
    }
    protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
      if (source == null) 
        return;
      base.CloneDataFrom(source, options);
      // Base data is copied from any source, but the attribute collection is copied only when the
      // source is of this type.
      if(!(source is LiteXmlAttributeListDeclaration))
        return;
      LiteXmlAttributeListDeclaration src = (LiteXmlAttributeListDeclaration)source;
      if (src._AttributesDecl != null) {
        _AttributesDecl = src._AttributesDecl.DeepClone(options) as LiteXmlAttributeDeclarationCollection;
        // Makes this node the parent of the copied collection.
        SetParent(_AttributesDecl);
      }
    }
    #endregion
    #region Accept
    protected override void Accept(IElementVisitor visitor) {
      base.Accept(visitor);
      if(_AttributesDecl != null)
        LiteModelUtils.VisitNodeList(_AttributesDecl, visitor);
    }
    #endregion
    #region GetAllChildren
    /// <summary>
    /// Lets the iterator below enumerate the base node's children before this node's own.
    /// </summary>
    IEnumerable<IElement> GetBaseAllChildren() {
      return base.GetAllChildren();
    }
    protected override IEnumerable<IElement> GetAllChildren() {
      foreach(IElement child in GetBaseAllChildren())
        yield return child;

      if(_AttributesDecl != null)
        foreach(IElement child in _AttributesDecl)
          yield return child;
    }
    #endregion
    #region ReplaceChild
    public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
      // Elements held in the attribute collection are replaced there, and only others are passed
      // to the base.
      if(_AttributesDecl != null && LiteElementHelper.Contains(_AttributesDecl, oldElement)) {
        LiteElementHelper.Replace(_AttributesDecl, oldElement, newElement);
        return;
      }
      base.ReplaceChild(oldElement, newElement);
    }
    #endregion
    public void SetAttributesDecl(LiteElementCollection coll) {
      // Clearing through AttributesDeclList creates the collection if it is missing, so a null
      // coll still leaves an empty, non-null list.
      AttributesDeclList.Clear();
      AddAttributesDecl(coll);
    }
    public void AddAttributesDecl(LiteElementCollection coll) {
      if(coll == null)
        return;
      LiteElementHelper.AddElements(this, AttributesDeclList, coll);
    }
    public void AddAttributeDecl(LiteXmlAttributeDeclaration element) {
      if (element == null)
        return;
      LiteElementHelper.AddElement(this, AttributesDeclList, element);
    }

    #region Helper Properties
    LiteXmlAttributeDeclarationCollection AttributesDeclList {
      get { 
        if(_AttributesDecl == null)
          _AttributesDecl = new LiteXmlAttributeDeclarationCollection();
        return _AttributesDecl;
      }
    }
    #endregion

    #region IXmlAttributeListDeclaration Members
    /// <summary>
    /// Never allocates: with no collection it returns the shared empty collection.
    /// </summary>
    public IXmlAttributeDeclarationCollection AttributesDecl {
      get { 
        if (_AttributesDecl == null)
          return EmptyLiteElements.EmptyIXmlAttributeDeclarationCollection;
        return _AttributesDecl; 
      }
    }
    #endregion

    #region IXmlNode Members
    public override DevExpress.SolriNex.StructuralParser.XmlNodeType XmlNodeType {
      get {
        return DevExpress.SolriNex.StructuralParser.XmlNodeType.AttributeListDecl;
      }
    }
    #endregion
  }
}
