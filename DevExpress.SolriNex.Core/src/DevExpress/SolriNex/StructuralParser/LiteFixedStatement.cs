/*
 * Models a C# fixed statement as a tree node that holds two lists: variable-declaration
 * initializers and body children. Both lists start out null. They are created only when an element
 * is added through the private ChildrenList or InitializersList properties. The public
 * Initializers and CodeChildren getters return shared empty collections instead, so reading never
 * allocates. Visiting and child enumeration both walk initializers before children. Clone builds a
 * blank instance and lets CloneDataFrom deep-copy whichever lists exist.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
namespace DevExpress.SolriNex.StructuralParser {
  [Serializable]
  class LiteFixedStatement : LiteStatement, IFixedStatement{
    /// <summary>
    /// Stays null until AddInitializer runs; reads through Initializers do not create it.
    /// </summary>
    LiteVariableDeclarationStatementCollection _InitializersList;
    IElementCollection _ChildrenList;
    public LiteFixedStatement() : base() {
    }
    /// <summary>
    /// Follows the same order as GetAllChildren, initializers first and then body children, and
    /// skips any list that was never created.
    /// </summary>
    protected override void Accept(IElementVisitor visitor) {
      if (_InitializersList != null) {
        LiteModelUtils.VisitNodeList(_InitializersList, visitor);
      }
      if (_ChildrenList != null) {
        LiteModelUtils.VisitNodeList(_ChildrenList, visitor);
      }
    }
    /// <summary>
    /// Lazy iterator: a statement with one initializer and two children yields three elements, with
    /// the initializer first; a statement with neither list yields nothing.
    /// </summary>
    protected override IEnumerable<IElement> GetAllChildren() {
      if (_InitializersList != null) {
        foreach (IElement item in _InitializersList) {
          yield return item;
        }
      }
      if (_ChildrenList != null) {
        foreach (IElement item in _ChildrenList) {
          yield return item;
        }
      }
      yield break;
    }
    /// <summary>
    /// Base data is copied before the type check, so a source that is not a LiteFixedStatement
    /// contributes only its base data.
    /// </summary>
    protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
      if (source == null) {
        return;
      }
      base.CloneDataFrom(source, options);
      if ((source as LiteFixedStatement) == null) {
        return;
      }
      LiteFixedStatement cloneSource = (LiteFixedStatement)source;
      if (cloneSource._InitializersList != null) {
        // The as cast leaves the field null if DeepClone returns some other collection type.
        _InitializersList = cloneSource._InitializersList.DeepClone(options) as LiteVariableDeclarationStatementCollection;
        SetParent(_InitializersList);
      }
      if (cloneSource._ChildrenList != null) {
        _ChildrenList = cloneSource._ChildrenList.DeepClone(options);
        SetParent(_ChildrenList);
      }
    }
    /// <summary>
    /// Null is ignored, so _ChildrenList stays null until a real child arrives through the creating
    /// ChildrenList property.
    /// </summary>
    public override void AddChild(LiteElement element) {
      if (element == null) {
        return;
      }
      LiteElementHelper.AddElement(this, ChildrenList, element);
    }
    /// <summary>
    /// Initializers are searched first and only the first list that contains oldElement is changed;
    /// an element found in neither list leaves the node unchanged.
    /// </summary>
    public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
      if (LiteElementHelper.Contains(_InitializersList, oldElement)) {
        LiteElementHelper.Replace(_InitializersList, oldElement, newElement);
        return;
      }
      if (LiteElementHelper.Contains(_ChildrenList, oldElement)) {
        LiteElementHelper.Replace(_ChildrenList, oldElement, newElement);
      }
    }
    public void AddInitializer(LiteVariableDeclarationStatement initializer) {
      if (initializer == null) {
        return;
      }
      LiteElementHelper.AddElement(this, InitializersList, initializer);
    }
    /// <summary>
    /// Reads the field instead of the property, so removing from a statement that has no
    /// initializers creates no list.
    /// </summary>
    public void RemoveInitializer(LiteVariableDeclarationStatement initializer) {
      LiteElementHelper.RemoveElement(_InitializersList, initializer);
    }
    [ EditorBrowsable(EditorBrowsableState.Never) ]
    public override LiteElement Clone(ElementCloneOptions options) {
      LiteFixedStatement result = new LiteFixedStatement();
      result.CloneDataFrom(this, options);
      return result;
    }
    /// <summary>
    /// Creating accessor used by the add paths only; CodeChildren reads the field so that it never
    /// allocates.
    /// </summary>
    IElementCollection ChildrenList {
      get {
        if (_ChildrenList == null) {
          _ChildrenList = new IElementCollection();
        }
        return _ChildrenList;
      }
    }
    LiteVariableDeclarationStatementCollection InitializersList {
      get {
        if (_InitializersList == null) {
          _InitializersList = new LiteVariableDeclarationStatementCollection();
        }
        return _InitializersList;
      }
    }
    public override IElementCollection CodeChildren {
      get {
        return _ChildrenList == null ? EmptyLiteElements.EmptyIElementCollection : _ChildrenList;
      }
    }
    public IVariableDeclarationStatementCollection Initializers {
      get {
        return _InitializersList == null ? EmptyLiteElements.EmptyIVariableDeclarationStatementCollection : _InitializersList;
      }
    }
    public override DevExpress.SolriNex.StructuralParser.LanguageElementType ElementType {
      get {
        return LanguageElementType.Fixed;
      }
    }
    public override int ImageIndex {
      get {
        return 65;
      }
    }
  }
}
