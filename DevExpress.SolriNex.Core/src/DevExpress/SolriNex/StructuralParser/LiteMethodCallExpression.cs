/*
 * Models a method call as an expression node: a source expression for the call target plus a
 * lazily created argument list. Name and the generic information are not stored. They are computed
 * on each read from the source, and type arguments come through only when the source is a
 * LiteGenericExpression. Resolution is handed to an external resolver. Cloning, replacement and
 * construction all set the source through SetSource so that its parent is this node.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
namespace DevExpress.SolriNex.StructuralParser {
  [Serializable]
  class LiteMethodCallExpression : LiteExpression,IMethodCallExpression, IGenericExpression, IWithSource{
    /// <summary>
    /// The call target; Name, TypeArguments and IsGeneric are all derived from it.
    /// </summary>
    LiteExpression _Source;
    /// <summary>
    /// Null until AddArgument runs; Arguments returns a shared empty collection meanwhile.
    /// </summary>
    LiteExpressionCollection _ArgumentsList;
    protected LiteMethodCallExpression() : base() {
    }
    public LiteMethodCallExpression(LiteExpression source) : base() {
      SetSource(source);
    }
    protected override void Accept(IElementVisitor visitor) {
      if (_Source != null) {
        visitor.Visit(_Source);
      }
      if (_ArgumentsList != null) {
        LiteModelUtils.VisitNodeList(_ArgumentsList, visitor);
      }
    }
    protected override IEnumerable<IElement> GetAllChildren() {
      if (_Source != null) {
        yield return _Source;
      }
      if (_ArgumentsList != null) {
        foreach (IElement item in _ArgumentsList) {
          yield return item;
        }
      }
      yield break;
    }
    /// <summary>
    /// Single path for assigning the source, used by the public constructor, CloneDataFrom and
    /// ReplaceChild; null is stored without any parent update.
    /// </summary>
    protected void SetSource(LiteExpression source) {
      _Source = source;
      if (_Source == null)
        return;
      _Source.SetParent(this);
    }
    protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
      if (source == null) {
        return;
      }
      base.CloneDataFrom(source, options);
      if ((source as LiteMethodCallExpression) == null) {
        return;
      }
      LiteMethodCallExpression cloneSource = (LiteMethodCallExpression)source;
      if (cloneSource._Source != null) {
        SetSource(cloneSource._Source.Clone(options) as LiteExpression);
      }
      if (cloneSource._ArgumentsList != null) {
        _ArgumentsList = cloneSource._ArgumentsList.DeepClone(options) as LiteExpressionCollection;
        SetParent(_ArgumentsList);
      }
    }
    /// <summary>
    /// Returns null when no resolver is given. The cast selects the resolver's
    /// IMethodCallExpression overload.
    /// </summary>
    public override IElement Resolve(ISourceTreeResolver resolver) {
      return resolver == null ? null : resolver.Resolve((IMethodCallExpression)this);
    }
    public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
      // A replacement that is not a LiteExpression becomes null and clears the source.
      if (_Source == oldElement) {
        SetSource(newElement as LiteExpression);
        return;
      }
      if (LiteElementHelper.Contains(_ArgumentsList, oldElement)) {
        LiteElementHelper.Replace(_ArgumentsList, oldElement, newElement);
      }
    }
    /// <summary>
    /// Null arguments are ignored; the ArgumentsList property creates the list on the first real
    /// argument.
    /// </summary>
    public void AddArgument(LiteExpression argument) {
      if (argument == null) {
        return;
      }
      LiteElementHelper.AddElement(this, ArgumentsList, argument);
    }
    /// <summary>
    /// Uses the field, so removing from a call without arguments creates no list.
    /// </summary>
    public void RemoveArgument(LiteExpression argument) {
      LiteElementHelper.RemoveElement(_ArgumentsList, argument);
    }
    [ EditorBrowsable(EditorBrowsableState.Never) ]
    public override LiteElement Clone(ElementCloneOptions options) {
      LiteMethodCallExpression result = new LiteMethodCallExpression();
      result.CloneDataFrom(this, options);
      return result;
    }
    LiteExpressionCollection ArgumentsList {
      get {
        if (_ArgumentsList == null) {
          _ArgumentsList = new LiteExpressionCollection();
        }
        return _ArgumentsList;
      }
    }
    public override DevExpress.SolriNex.StructuralParser.LanguageElementType ElementType {
      get {
        return LanguageElementType.MethodCallExpression;
      }
    }
    public override int ImageIndex {
      get {
        return 93;
      }
    }
    public IExpression Source {
      get {
        return _Source;
      }
    }
    /// <summary>
    /// Computed from Source on each read, for example the empty string when there is no source; the
    /// setter discards its value.
    /// </summary>
    public override string Name {
      get {
        return Source != null ? Source.Name : string.Empty;
      }
      set {
      }
    }
    public bool IsGeneric {
      get {
        // True only when the source is a LiteGenericExpression with at least one type argument.
        return TypeArguments != null && TypeArguments.Count > 0;
      }
    }
    public ITypeReferenceExpressionCollection TypeArguments {
      get {
        // A null source or any other source type yields the shared empty collection, which makes
        // IsGeneric false.
        return (Source != null && Source is LiteGenericExpression) ? ((LiteGenericExpression)Source).TypeArguments : EmptyLiteElements.EmptyITypeReferenceExpressionCollection;
      }
    }
    public int TypeArity {
      get {
        return 0;
      }
    }
    public IExpressionCollection Arguments {
      get {
        // Returns the shared empty collection when no argument was ever added, so reading does not
        // allocate.
        return _ArgumentsList == null ? EmptyLiteElements.EmptyIExpressionCollection : _ArgumentsList;
      }
    }
  }
}
