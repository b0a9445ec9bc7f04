/*
 * Holds the data shared by metadata elements that describe type members: a name, a visibility, a
 * set of modifier flags and an optional list of attribute elements. Each modifier property such as
 * IsStatic or IsSealed reads or writes bits of a single AccessSpecifiersFlags field through
 * SpecifierIsSet and SetSpecifierValue. The attribute list is created lazily. It is the only child
 * content this class visits, enumerates, replaces, clones or serializes. Several interface members
 * return fixed values whatever the element holds: no delimited block, no name qualifier, and empty
 * Implements and CodeChildren.
 */
using System;
using System.Collections.Generic;
namespace DevExpress.SolriNex.StructuralParser {
  [Serializable()]
  internal abstract class LiteMetaDataMemberElement : LiteMetaDataElement, IMemberElement {
    string _Name;
    MemberVisibility _Visibility;
    AccessSpecifiersFlags _Specifiers;
    LiteAttributeElementCollection _AttributeList;

    /// <summary>
    /// A new member starts as Private, with no modifier flags and no attribute list.
    /// </summary>
    public LiteMetaDataMemberElement() {
      _Visibility = MemberVisibility.Private;
      _Specifiers = AccessSpecifiersFlags.None;
    }
    public LiteMetaDataMemberElement(string name) : this() {
      _Name = name;
    }

    /// <summary>
    /// True only when every bit of flag is set, so a flag made of several bits is not reported on a
    /// partial match.
    /// </summary>
    protected bool SpecifierIsSet(AccessSpecifiersFlags flag) {
      return ((_Specifiers & flag) == flag);
    }
    /// <summary>
    /// Sets or clears only the bits of flag and leaves the others alone. Example: with Static and
    /// Sealed set, SetSpecifierValue(Static, false) leaves just Sealed.
    /// </summary>
    protected void SetSpecifierValue(AccessSpecifiersFlags flag, bool value) {
      _Specifiers = value ? (_Specifiers | flag) : (_Specifiers & ~flag);
    }

    /// <summary>
    /// Base data is copied first. Member data is copied only when the source is itself a member
    /// element. The attribute list is deep cloned and re-parented to this element. A source without
    /// attributes leaves this element's current list untouched.
    /// </summary>
    protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
      if (source == null) return;
      base.CloneDataFrom(source, options);
      if (!(source is LiteMetaDataMemberElement)) return;
      LiteMetaDataMemberElement member = (LiteMetaDataMemberElement)source;
      _Name = member._Name;
      _Visibility = member._Visibility;
      _Specifiers = member._Specifiers;
      if (member._AttributeList != null) {
        _AttributeList = member._AttributeList.DeepClone(options) as LiteAttributeElementCollection;
        SetParent(_AttributeList);
      }
    }
    /// <summary>
    /// Visits only the attribute elements; a list that was never created is skipped.
    /// </summary>
    protected override void Accept(IElementVisitor visitor) {
      if (_AttributeList != null) LiteModelUtils.VisitNodeList(_AttributeList, visitor);
    }
    protected override IEnumerable<IElement> GetAllChildren() {
      if (_AttributeList != null) foreach (IElement element in _AttributeList) yield return element;
    }

		public override void AddChild(LiteElement element) {
		}

    public void AddAttribute(LiteMetaDataAttributeElement attr) {
      if (attr == null) return;
      LiteElementHelper.AddElement(this, AttributeList, attr);
    }

    public void AddAttributes(LiteAttributeElementCollection attributes) {
      if (attributes == null) return;
      LiteElementHelper.AddElements(this, AttributeList, attributes);
    }

    /// <summary>
    /// Clearing goes through AttributeList, so the list is created if needed. A null argument
    /// therefore leaves an empty list rather than no list.
    /// </summary>
    public void SetAttributes(LiteAttributeElementCollection attributes) {
      AttributeList.Clear();
      AddAttributes(attributes);
    }

    /// <summary>
    /// Only attribute children can be replaced; an element not found in the list is ignored.
    /// </summary>
    public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
      if (LiteElementHelper.Contains(_AttributeList, oldElement)) LiteElementHelper.Replace(_AttributeList, oldElement, newElement);
    }

    /// <summary>
    /// Creates the list on first use so that adding attributes always has a target.
    /// </summary>
    LiteAttributeElementCollection AttributeList {
      get { 
        if (_AttributeList == null) _AttributeList = new LiteAttributeElementCollection(); 
        return _AttributeList; 
      }
    }

    /// <summary>
    /// Each overload passes to SourceModelUtils.GetOverrideCode, with callBase defaulting to false
    /// and the surrounding code to empty strings.
    /// </summary>
    public string GetOverrideCode() {
      return SourceModelUtils.GetOverrideCode(this, false, string.Empty, string.Empty);
    }
    public string GetOverrideCode(bool callBase) {
      return SourceModelUtils.GetOverrideCode(this, callBase, string.Empty, string.Empty);
    }
    public string GetOverrideCode(bool callBase, string codeBefore, string codeAfter) {
      return SourceModelUtils.GetOverrideCode(this, callBase, codeBefore, codeAfter);
    }
    /// <summary>
    /// ReadData reads these back in the same order: base data, visibility as Int32, specifiers as
    /// Int32, then the attribute elements.
    /// </summary>
    public override void WriteData(System.IO.BinaryWriter writer) {
      base.WriteData(writer);
      writer.Write((int)_Visibility);
      writer.Write((int)_Specifiers);
      Write(writer, _AttributeList);
    }
    /// <summary>
    /// Always replaces the attribute list with a new one. After reading, Attributes returns this
    /// element's own collection even when it is empty.
    /// </summary>
    public override void ReadData(System.IO.BinaryReader reader) {
      base.ReadData(reader);
      _Visibility = (MemberVisibility)reader.ReadInt32();
      _Specifiers = (AccessSpecifiersFlags)reader.ReadInt32();
      _AttributeList = new LiteAttributeElementCollection();
      ReadElements(_AttributeList, reader);
    }
    public override string Name {
      get { return _Name; }
      set { _Name = value; }
    }
    /// <summary>
    /// Returns a shared empty collection when no list exists, without allocating one. The setter
    /// accepts only a LiteAttributeElementCollection; null or any other value leaves the attributes
    /// empty.
    /// </summary>
    public IAttributeElementCollection Attributes {
      get {
        return _AttributeList == null ? EmptyLiteElements.EmptyIAttributeElementCollection : _AttributeList;
      }
      set { SetAttributes(value as LiteAttributeElementCollection); }
    }

    public string Signature {
      get { return SignatureBuilder.GetSignature(this); }
    }
    public MemberVisibility Visibility {
      get { return _Visibility; }
      set { _Visibility = value; }
    }
    public bool IsDefaultVisibility {
      get { return false; }
    }
    public bool IsAbstract {
      get { return SpecifierIsSet(AccessSpecifiersFlags.Abstract); }
      set { SetSpecifierValue(AccessSpecifiersFlags.Abstract, value); }
    }
    public bool IsVirtual {
      get { return SpecifierIsSet(AccessSpecifiersFlags.Virtual); }
      set { SetSpecifierValue(AccessSpecifiersFlags.Virtual, value); }
    }
    public bool IsOverride {
      get { return SpecifierIsSet(AccessSpecifiersFlags.Override); }
      set { SetSpecifierValue(AccessSpecifiersFlags.Override, value); }
    }
    public bool IsNew {
      get { return SpecifierIsSet(AccessSpecifiersFlags.New); }
      set { SetSpecifierValue(AccessSpecifiersFlags.New, value); }
    }
    public virtual bool IsVolatile {
      get { return SpecifierIsSet(AccessSpecifiersFlags.Volatile); }
      set { SetSpecifierValue(AccessSpecifiersFlags.Volatile, value); }
    }
    public virtual bool IsConst {
      get { return SpecifierIsSet(AccessSpecifiersFlags.Const); }
      set { SetSpecifierValue(AccessSpecifiersFlags.Const, value); }
    }
    public bool IsConstVolatile {
      get { return SpecifierIsSet(AccessSpecifiersFlags.ConstVolatile); }
      set { SetSpecifierValue(AccessSpecifiersFlags.ConstVolatile, value); }
    }
    public bool IsPartial {
      get { return SpecifierIsSet(AccessSpecifiersFlags.Partial); }
      set { SetSpecifierValue(AccessSpecifiersFlags.Partial, value); }
    }
    public bool IsStatic {
      get { return SpecifierIsSet(AccessSpecifiersFlags.Static); }
      set { SetSpecifierValue(AccessSpecifiersFlags.Static, value); }
    }
    public bool IsSealed {
      get { return SpecifierIsSet(AccessSpecifiersFlags.Sealed); }
      set { SetSpecifierValue(AccessSpecifiersFlags.Sealed, value); }
    }
    public bool IsExtern {
      get { return SpecifierIsSet(AccessSpecifiersFlags.Extern); }
      set { SetSpecifierValue(AccessSpecifiersFlags.Extern, value); }
    }
    public virtual bool IsExplicitInterfaceMember { get { return false; } set { } }

    public IExpressionCollection Implements {
      get { return EmptyLiteElements.EmptyIExpressionCollection; }
    }
    public override IElementCollection CodeChildren {
      get { return EmptyLiteElements.EmptyIElementCollection; }
    }
    public bool HasDelimitedBlock {
      get { return false; }
    }
    public IExpression NameQualifier {
      get { return null; }
    }
  }
}
