/*
 * Runs an interactive editor refactoring that reorders the attributes of the markup tag under the
 * caret and then gives sibling tags with the same attributes the same new order. Availability is
 * checked first; applying it calls InitializeVariables and then ActivateRefactoring, which starts
 * a selector on the active attribute. Each selector event moves the attribute, optionally with an
 * animation, through MoveParameter, which records the edit in a parent undo unit. Committing
 * builds one text replacement per matching sibling and keeps the edits, while cancelling or a
 * failure rewinds to the saved undo position. The session state (_Refactoring, _Persistence,
 * _InitialAttributes, _OldAttributesOrder) lives in fields and is reset by StopRefactoring.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Collections.Generic;

using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.Refactor.Diagnostics;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Interop.OLE.Helpers;
using DevExpress.ZenmeRix.TextBuffers;

namespace Refactor_ReorderAttributes
{
  public class ReorderAttributesPlugIn : StandardPlugIn
  {
    #region Fields

    IContainer components;
    /// <summary>
    /// Set true when a solution finishes parsing and false after it closes; CheckAvailability
    /// offers nothing while it is false.
    /// </summary>
    bool _SolutionIsParsed;
    /// <summary>
    /// Created anew for each session in InitializeVariables; it holds the undo position, caret,
    /// screen and word-wrap state that StopRefactoring restores.
    /// </summary>
    Persistence _Persistence;
    /// <summary>
    /// Set true at the start of every session; when false, ForceSelectorMotion moves the selector
    /// one step directly instead of going through the animation.
    /// </summary>
    bool _UseAnimation;
    AttributeReorderAnimation _ReorderAnimation;
    AttributeReorderRefactoring _Refactoring;
    /// <summary>
    /// Filled by InitializeCodeReplacer with one change per matching sibling tag and handed to
    /// chrReplaceAttributes when it prepares to start.
    /// </summary>
    CodeReplacer _CodeReplacer = new CodeReplacer();
    /// <summary>
    /// Maps each matching sibling element to the concatenated generated text of its own id and
    /// skinid attributes.
    /// </summary>
    Dictionary<HtmlElement, string> _SiblingTags;
    /// <summary>
    /// Attributes of the active tag, taken when the session starts; siblings must match this
    /// pattern to receive the new order.
    /// </summary>
    HtmlAttributeCollection _InitialAttributes;
    /// <summary>
    /// Generated attribute text of the active tag at session start; if the text at commit is
    /// identical, no sibling is changed.
    /// </summary>
    string _OldAttributesOrder;
    DevExpress.Refactor.Core.RefactoringProvider rpReorderAttributes;
    DevExpress.SolriNex.PlugInCore.ReorderSelector roSelector;
    DevExpress.SolriNex.Core.ShortcutsHint keyHntReordering;
    DevExpress.Refactor.Core.InteractiveChangeRepresentor chrReplaceAttributes;
    #endregion
    #region Constructors
    public ReorderAttributesPlugIn()
    {
      // This call is required by the Component Designer.
      InitializeComponent();

      // Must run after InitializeComponent, because it overwrites the placeholder texts that the
      // designer code assigns to rpReorderAttributes.
      LoadUserInterfaceText();
    }
    public override void InitializePlugIn()
    {
      base.InitializePlugIn();
      // Paired with the unsubscription in FinalizePlugIn, so the handler does not outlive the
      // plug-in.
      EventNexus.SolutionParsed += ehSolutionParsed;
    }
    public override void FinalizePlugIn()
    {
      EventNexus.SolutionParsed -= ehSolutionParsed;
      base.FinalizePlugIn();
    }
    #endregion


    #region Overrides
    /// <summary>
    /// Clean up any resources being used.
    /// </summary> 
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
        components.Dispose();

      base.Dispose(disposing);
    }

    #endregion
    #region Component Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    void InitializeComponent()
    {
      components = new Container();
      ShortcutsHintRow li_0 = new ShortcutsHintRow();
      ShortcutsHintRow li_1 = new ShortcutsHintRow();
      ShortcutsHintRow li_2 = new ShortcutsHintRow();
      ShortcutsHintRow li_3 = new ShortcutsHintRow();
      ShortcutsHintRow li_4 = new ShortcutsHintRow();
      ShortcutsHintRow li_5 = new ShortcutsHintRow();
      this.rpReorderAttributes = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
      this.roSelector = new DevExpress.SolriNex.PlugInCore.ReorderSelector(this.components);
      this.keyHntReordering = new DevExpress.SolriNex.Core.ShortcutsHint(this.components);
      this.chrReplaceAttributes = new DevExpress.Refactor.Core.InteractiveChangeRepresentor();
      ((ISupportInitialize)(this.rpReorderAttributes)).BeginInit();
      ((ISupportInitialize)(this.roSelector)).BeginInit();
      ((ISupportInitialize)(this.chrReplaceAttributes)).BeginInit();
      ((ISupportInitialize)(this)).BeginInit();
      // 
      // rpReorderAttributes
      // 
      this.rpReorderAttributes.ActionHintText = @"$ReorderAttributes";
      this.rpReorderAttributes.AutoActivate = true;
      this.rpReorderAttributes.AutoUndo = false;
      this.rpReorderAttributes.Description = @"$Rearranges the order of attributes for the active tag.";
      this.rpReorderAttributes.ProviderName = @"$ReorderAttributes";
      this.rpReorderAttributes.Register = true;
      this.rpReorderAttributes.LanguageSupported += new DevExpress.SolriNex.Core.LanguageSupportedEventHandler(this.rpReorderAttributes_LanguageSupported);
      this.rpReorderAttributes.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpReorderAttributes_Apply);
      this.rpReorderAttributes.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpReorderAttributes_CheckAvailability);
      // 
      // roSelector
      // 
      this.roSelector.IsModalMode = false;
      this.roSelector.SelectorArrowType = DevExpress.SolriNex.PlugInCore.SelectorArrowType.DottedLine;
      this.roSelector.SelectorPosition = DevExpress.SolriNex.PlugInCore.SelectorPosition.Top;
      this.roSelector.ShowArrows = true;
      this.roSelector.BeforeMove += new DevExpress.SolriNex.PlugInCore.SelectorMovedEventHandler(this.roSelector_BeforeMove);
      this.roSelector.SelectorChanged += new DevExpress.SolriNex.PlugInCore.SelectorMovedEventHandler(this.roSelector_SelectorChanged);
      this.roSelector.SelectorMoved += new DevExpress.SolriNex.PlugInCore.SelectorMovedEventHandler(this.roSelector_SelectorMoved);
      this.roSelector.Canceled += new System.EventHandler(this.roSelector_Canceled);
      this.roSelector.Commited += new System.EventHandler(this.roSelector_Commited);
      this.roSelector.AfterMove += new System.EventHandler(this.roSelector_AfterMove);
      // 
      // keyHntReordering
      // 
      this.keyHntReordering.AnimationSpeed = DevExpress.SolriNex.Core.AnimationSpeed.SuperSlow;
      this.keyHntReordering.Behavior = "Behavior";
      this.keyHntReordering.FeatureDetail = null;
      this.keyHntReordering.Key = "Key";
      li_0.ActionName = "Refactor Target Move Left";
      li_0.Behavior = "Move the parameter <b>left</b>.";
      li_0.Icon = DevExpress.SolriNex.Core.BehaviorIcon.None;
      li_0.RowName = "";
      li_0.RowStyle = DevExpress.SolriNex.Core.RowStyle.Normal;
      li_1.ActionName = "Refactor Target Move Right";
      li_1.Behavior = "Move the parameter <b>right</b>.";
      li_1.Icon = DevExpress.SolriNex.Core.BehaviorIcon.None;
      li_1.RowName = "";
      li_1.RowStyle = DevExpress.SolriNex.Core.RowStyle.AlternateColor;
      li_2.ActionName = "Refactor Focus Next";
      li_2.Behavior = "Select the <b>next</b> parameter.";
      li_2.Icon = DevExpress.SolriNex.Core.BehaviorIcon.None;
      li_2.RowName = "";
      li_2.RowStyle = DevExpress.SolriNex.Core.RowStyle.Normal;
      li_3.ActionName = "Refactor Focus Previous";
      li_3.Behavior = "Select the <b>previous</b> parameter.";
      li_3.Icon = DevExpress.SolriNex.Core.BehaviorIcon.None;
      li_3.RowName = "";
      li_3.RowStyle = DevExpress.SolriNex.Core.RowStyle.AlternateColor;
      li_4.ActionName = "Refactor Accept";
      li_4.Behavior = "<b>Commit</b> changes.";
      li_4.Icon = DevExpress.SolriNex.Core.BehaviorIcon.Accept;
      li_4.RowName = "";
      li_4.RowStyle = DevExpress.SolriNex.Core.RowStyle.Normal;
      li_5.ActionName = "Refactor Cancel";
      li_5.Behavior = "<b>Cancel</b> changes.";
      li_5.Icon = DevExpress.SolriNex.Core.BehaviorIcon.Cancel;
      li_5.RowName = "";
      li_5.RowStyle = DevExpress.SolriNex.Core.RowStyle.Highlight;
      this.keyHntReordering.Shortcuts.Add(li_0);
      this.keyHntReordering.Shortcuts.Add(li_1);
      this.keyHntReordering.Shortcuts.Add(li_2);
      this.keyHntReordering.Shortcuts.Add(li_3);
      this.keyHntReordering.Shortcuts.Add(li_4);
      this.keyHntReordering.Shortcuts.Add(li_5);
      this.keyHntReordering.Title = "Reorder Attributes";
      this.keyHntReordering.UserGuidePage = null;
      // 
      // chrReplaceAttributes
      // 
      this.chrReplaceAttributes.IsPaused = false;
      this.chrReplaceAttributes.LeaveMarkers = false;
      this.chrReplaceAttributes.PrepareForStart += new DevExpress.SolriNex.PlugInCore.ChangeRepresentorPrepareEventHandler(this.chrReplaceAttributes_PrepareForStart);
      // 
      // ReorderAttributesPlugIn
      // 
      this.AfterClosingSolution += new DevExpress.SolriNex.Core.DefaultHandler(this.ReorderAttributesPlugIn_AfterClosingSolution);
      ((ISupportInitialize)(this.rpReorderAttributes)).EndInit();
      ((ISupportInitialize)(this.roSelector)).EndInit();
      ((ISupportInitialize)(this.chrReplaceAttributes)).EndInit();
      ((ISupportInitialize)(this)).EndInit();
    }
    #endregion
    #region Properties
    /// <summary>
    /// Created lazily on first use and then reused by all later sessions; its AnimationStarted
    /// handler asks _Refactoring for the text spans to animate.
    /// </summary>
    private AttributeReorderAnimation ReorderAnimation
    {
      get
      {
        if (_ReorderAnimation == null)
        {
          _ReorderAnimation = new AttributeReorderAnimation(roSelector);
          _ReorderAnimation.AnimationStarted += new AnimationEventHandler(_ReoderAnimation_AnimationStarted);
        }

        return _ReorderAnimation;
      }
    }
    #endregion

    #region Methods
    #region   public void LoadUserInterfaceText()
    public void LoadUserInterfaceText() 
    {
      rpReorderAttributes.Description = DevExpress.Refactor.Core.UI.ReorderAttributes.Description;
      rpReorderAttributes.ProviderName = DevExpress.Refactor.Core.UI.ReorderAttributes.Name;
      rpReorderAttributes.ActionHintText = DevExpress.Refactor.Core.UI.ReorderAttributes.ActionHintText;
    }
    #endregion

    #region


    private void ActivateAttrReorderHint()
    {
      keyHntReordering.Show();
    }
    void ActivateRefProvider()
    {
      rpReorderAttributes.Activate();
    }
    /// <summary>
    /// PrepareForStart has to run before the refactoring is built, so that word wrapping is saved
    /// and turned off and the source is reparsed. If no refactoring can be built at the caret, the
    /// selector never starts. Undo, caret and screen state are saved before any move, so that
    /// StopRefactoring(true) can rewind every step. The hint is closed before it is shown, so only
    /// one copy is visible.
    /// </summary>
    private void ActivateRefactoring()
    {
      PrepareForStart();

      _Refactoring = AttributeReorderRefactoring.FromCaret();
      if (_Refactoring == null)
        return;

      _Persistence.SaveUndoPos();
      _Persistence.SaveCaretPos();
      _Persistence.SaveScreenState();

      HtmlElement active = RefactorUtils.GetActiveTag();

      ActivateRefProvider();
      try
      {
        roSelector.Start(SolriNex.TextViews.Active, _Refactoring.ActiveAttributeRange, _Refactoring.ActiveAttributePosition);
        CloseAttrReorderHint();
        ActivateAttrReorderHint();
      }
      catch (Exception ex)
      {
        Log.SendException("ParamReordering : ActivateRefactoring", ex);
      }
    }
    /// <summary>
    /// Closes the hints and reparses inside a multi-file compound action, so the parser sees the
    /// edits made by the moves. The finally block always runs: sibling replacements start only when
    /// InitializeCodeReplacer reports a changed order, and StopRefactoring(false) then keeps the
    /// edits instead of rewinding them.
    /// </summary>
    private void ApplyRefactoring()
    {
      CloseAllHints();

      ICompoundAction changeScope = SolriNex.TextBuffers.NewMultiFileCompoundAction("Apply ParamReorder refactoring");
      try
      {
        SolriNex.Source.ParseIfTextChanged();
      }
      catch (Exception ex)
      {
        Log.SendException("Param Reorder refactoring has failed!", ex);
      }
      finally
      {
        changeScope.Close();

        if (InitializeCodeReplacer())
          chrReplaceAttributes.Start();
        
        StopRefactoring(false);
      }
    }
    private void CloseAllHints()
    {
      CloseAttrReorderHint();
    }
    private void CloseAttrReorderHint()
    {
      SolriNex.Hints.HideShortcutsHint();
    }
    private void DeactivateRefProvider()
    {
      rpReorderAttributes.Deactivate();
    }
    /// <summary>
    /// Matches the names "id" and "skinid" regardless of case and returns the attribute's generated
    /// text, so that each sibling keeps its own identifier values.
    /// </summary>
    private bool IsIDAttribute(HtmlAttribute attribute, out string idString)
    {
      bool isId = attribute.Name.ToLower() == "id" || attribute.Name.ToLower() == "skinid";
      if(isId)
        idString = SolriNex.Language.GenerateElement(attribute);
      else
        idString = string.Empty;

      return isId;
    }
    /// <summary>
    /// An element qualifies when it has the same number of attributes as _InitialAttributes and, at
    /// every index, the same name and, except for id and skinid, the same value. A name mismatch
    /// adds nothing to count, so that element is rejected. Example: initial [id="a",
    /// runat="server"] against sibling [id="b", runat="server"] gives count 2, so the sibling is
    /// added with the generated text of id="b".
    /// </summary>
    private void ElementHasSameAttributes(Dictionary<HtmlElement, string> list, HtmlElement element)
    {
      if (list == null || element == null)
        return;
      
      if(element.Attributes.Count != _InitialAttributes.Count)
        return;

      int count = 0;
      string idString = string.Empty, newIdOrder = string.Empty;
      for(int i = 0; i <= _InitialAttributes.Count-1; i++)
      {
        if (_InitialAttributes[i].Name == element.Attributes[i].Name)
        {
          if (IsIDAttribute(element.Attributes[i], out idString))
          {
            newIdOrder += idString;
            count++;
          }
          else
          {
            if (_InitialAttributes[i].Value == element.Attributes[i].Value)
              count++;
          }
        }
      }

      if (count == _InitialAttributes.Count)
        list.Add(element, newIdOrder);
    }
    /// <summary>
    /// Looks only at the direct children of the active tag's parent, and skips child nodes that are
    /// not HTML elements; returns null when there is no active tag.
    /// </summary>
    private Dictionary<HtmlElement, string> FindTagsWithSameOrder(HtmlElement active)
    {
      if (active == null)
        return null;

      Dictionary<HtmlElement, string> siblings = new Dictionary<HtmlElement, string>();
      foreach (LanguageElement sibling in active.Parent.Nodes)
      {
        if (sibling is HtmlElement)
          ElementHasSameAttributes(siblings, (sibling as HtmlElement));
      }

      return siblings;
    }
    /// <summary>
    /// Turns word wrap off only if it is currently on; PrepareForStart saves the previous setting
    /// first, and StopRefactoring restores it.
    /// </summary>
    private void ForbidWordWrapping()
    {
      if (SolriNex.VSSettings.TextEditor.ActiveLanguage.WordWrap)
        SolriNex.Command.Execute("Edit.ToggleWordWrap");
    }
    /// <summary>
    /// BeforeMove calls this while an animation is running. Stopping the animation and moving two
    /// steps in the same direction covers both the interrupted step and the new key press. A press
    /// in the opposite direction only stops the animation.
    /// </summary>
    void ForceSelectorMotion(MoveDirection direction)
    {
      if (!_UseAnimation)
      {
        MoveSelector(direction, 1);
        return;
      }

      if (ReorderAnimation.IsActive)
      {
        ReorderAnimation.Stop();

        if (direction == ReorderAnimation.Direction)
          MoveSelector(direction, 2);
      }
    }
    /// <summary>
    /// The concatenated generated text of the active tag's attributes in their current order; it
    /// serves as the order fingerprint and as the replacement text.
    /// </summary>
    string GetAttributesString()
    {
      string attributes = string.Empty;
      foreach (HtmlAttribute attrib in RefactorUtils.GetActiveTag().Attributes)
        attributes += SolriNex.Language.GenerateElement(attrib);

      return attributes;
    }
    void GetSelectorParameters(out SourceRange range, out SelectorPosition position)
    {
      range = _Refactoring.ActiveAttributeRange;
      position = _Refactoring.ActiveAttributePosition;
    }
    /// <summary>
    /// Spans from the end of the tag name to the end of the last attribute. It needs at least one
    /// attribute, which siblings have because they match the initial count, and availability
    /// requires more than one.
    /// </summary>
    SourceRange GetTagAttributesRange(HtmlElement element)
    {
      return new SourceRange(element.NameRange.End, element.Attributes[element.Attributes.Count - 1].Range.End);
    }
    /// <summary>
    /// Puts the sibling's own id and skinid texts (value) into the active tag's new attribute text,
    /// so the sibling gets the new order but keeps its identifiers. Since "id=" also occurs inside
    /// "skinid=", a skinid found first causes a new search 7 characters later. Example: in
    /// skinid="s" id="a", "id=" is first found at index 4, inside skinid, and the second search
    /// finds it at 11.
    /// </summary>
    private string UpdateCurrentOrder(string newAttributesOrder, string value)
    {
      int startIndex;
      int stopIndex;
      
      int skinId = newAttributesOrder.ToLower().IndexOf("skinid=");
      int id = newAttributesOrder.ToLower().IndexOf("id=");
      if(skinId >= 0 && skinId < id)
        id = newAttributesOrder.ToLower().IndexOf("id=", skinId+7);

      string oldString;
      string newString;
      {
        // Swaps the skinid segment, from "skinid=" to its closing quote, and then removes it from
        // value, so the id search below cannot match inside it.
        if (value.ToLower().Contains("skinid"))
        {
          int newSkinId = value.ToLower().IndexOf("skinid="); 
          startIndex = newAttributesOrder.ToLower().IndexOf("\"", skinId) + 1;
          stopIndex = value.ToLower().IndexOf("\"", newSkinId) + 1;
          int indexClose = value.ToLower().IndexOf("\"", stopIndex);
          int skinIdLength = indexClose - newSkinId + 1;
          newString = value.Substring(newSkinId, skinIdLength);
          indexClose = newAttributesOrder.ToLower().IndexOf("\"", startIndex);
          skinIdLength = indexClose - skinId + 1;
          oldString = newAttributesOrder.Substring(skinId, skinIdLength);
          newAttributesOrder = newAttributesOrder.Replace(oldString, newString);
          value = value.Remove(newSkinId, newString.Length);
        }

        // Example: new text runat="server" id="a" with value id="b" gives oldString id="a" (index
        // 15 to the quote at 20, length 6) and newString id="b", so the result is runat="server"
        // id="b".
        if (value.ToLower().Contains("id"))
        {
          id = newAttributesOrder.ToLower().IndexOf("id=");
          if(skinId >= 0 && skinId < id)
            id = newAttributesOrder.ToLower().IndexOf("id=", skinId+7);
          int newId = value.ToLower().IndexOf("id=");
          startIndex = newAttributesOrder.ToLower().IndexOf("\"", id) + 1;
          stopIndex = value.ToLower().IndexOf("\"", newId) + 1;
          int indexClose = value.ToLower().IndexOf("\"", stopIndex);
          int idLength = indexClose - newId + 1 ;
          newString = value.Substring(newId, idLength);
          indexClose = newAttributesOrder.ToLower().IndexOf("\"", startIndex);
          idLength = indexClose - id + 1;
          oldString = newAttributesOrder.Substring(id, idLength);
          newAttributesOrder = newAttributesOrder.Replace(oldString, newString);
        }
      }

      return newAttributesOrder;
    }
    /// <summary>
    /// Clears the previous changes and returns false when the attribute text is unchanged, so that
    /// nothing starts. Otherwise it queues one text change per matching sibling over that sibling's
    /// attribute range.
    /// </summary>
    private bool InitializeCodeReplacer()
    {
      _CodeReplacer.ClearChangeElements();

      TextDocument textDocument = _Refactoring.TextDocument;
      string newAttributesOrder = GetAttributesString();

      if (newAttributesOrder == _OldAttributesOrder)
        return false;

      _SiblingTags = new Dictionary<HtmlElement, string>();
      _SiblingTags = FindTagsWithSameOrder(RefactorUtils.GetActiveTag());
      foreach (KeyValuePair<HtmlElement, string> pair in _SiblingTags)
      {
        DevExpress.SolriNex.Core.Replacement.DocChangeElement docChange = new DevExpress.SolriNex.Core.Replacement.DocChangeElement(textDocument);
        string attributes = UpdateCurrentOrder(newAttributesOrder, pair.Value);
        DevExpress.SolriNex.Core.Replacement.SetTextChange textChange = new DevExpress.SolriNex.Core.Replacement.SetTextChange(docChange, GetTagAttributesRange(pair.Key), attributes);
        docChange.AddChange(textChange);
        _CodeReplacer.AddChangeElement(docChange);
      }

      return true;
    }
    /// <summary>
    /// Must run before ActivateRefactoring, because PrepareForStart and the state saving there use
    /// _Persistence. It also captures the initial attributes and order before any move. The
    /// selector stays modal until StopSelector clears the flag.
    /// </summary>
    private void InitializeVariables()
    {
      roSelector.IsModalMode = true;
      _Persistence = new Persistence();
      _UseAnimation = true;
      _InitialAttributes = RefactorUtils.GetActiveTag().Attributes;
      _OldAttributesOrder = GetAttributesString();
    }
    /// <summary>
    /// The caret must be no later than the end of the last attribute; for a tag without attributes,
    /// it must be on the name's last line, at or before the end of the name.
    /// </summary>
    private bool IsValidCaretPosition(SourcePoint caret, HtmlElement active)
    {
      if (active == null)
        return false;
      HtmlAttributeCollection attributes = active.Attributes;
      int line = caret.Line;
      int column = caret.Offset;
      if (attributes.Count > 0)
        if (caret <= attributes[attributes.Count - 1].Range.End)
        { }
        else
          return false;
      else
        if (column <= active.NameRange.End.Offset &&
          line == active.NameRange.End.Line)
        { }
        else
          return false;

      return true;
    }
    /// <summary>
    /// The outputs default to Empty and None, so callers still receive defined values when there is
    /// no session or the move throws. The move and the code change share one parent undo unit, and
    /// the log level is raised and lowered in matching pairs. A failure ends the session and
    /// rewinds the code.
    /// </summary>
    private void MoveParameter(MoveDirection direction, int posCount, out SourceRange newRange, out SelectorPosition newSelectorPosition)
    {
      newRange = SourceRange.Empty;
      newSelectorPosition = SelectorPosition.None;

      if (_Refactoring == null)
        return;

      Log.IncreaseLevel("Param Reorder Refactoring");

      ParentUndoUnit unit = SolriNex.UndoStack.OpenParentUnit("Param Reordering");
      try
      {
        _Refactoring.MoveActiveAttribute(direction, posCount);
        _Refactoring.ChangeActiveMethodCode();
        GetSelectorParameters(out newRange, out newSelectorPosition);
      }
      catch (Exception excp)
      {
        StopRefactoring();
        Log.SendException("Param Reorder refactoring has failed!", excp);
      }
      finally
      {
        if (unit != null)
          SolriNex.UndoStack.CommitParentUnit(unit);

        Log.DecreaseLevel();
      }
    }
    /// <summary>
    /// A selector failure is logged and ends the session with the code restored.
    /// </summary>
    private void MoveSelector(MoveDirection direction, int stepCount)
    {
      try
      {
        roSelector.RefactorTargetMove(direction, stepCount);
      }
      catch (Exception ex)
      {
        Log.SendException("Param Reordering", ex);
        StopRefactoring();
      }
    }
    /// <summary>
    /// After a commit, reparses the source and puts the caret one column past the start of the tag.
    /// If that point is empty, it falls back to the first attribute and then to the tag start.
    /// </summary>
    private void PlaceCaretAtBraces()
    {
      SolriNex.Source.ParseIfTextChanged();

      HtmlElement active = RefactorUtils.GetActiveTag();

      if (active == null)
        return;

      SourcePoint point = active.Range.Start;

      if (!point.IsEmpty)
        point = point.OffsetPoint(0, 1);

      if (point.IsEmpty && active.Attributes.Count > 0)
        point = active.Attributes[0].Range.Start;

      if (point.IsEmpty)
        point = active.Range.Start;

      TextView activeView = SolriNex.TextViews.Active;
      if (activeView == null)
        return;

      activeView.Caret.MoveTo(point);
    }
    /// <summary>
    /// With no active tag, nothing is saved, and word wrapping stays as it is.
    /// </summary>
    private void PrepareForStart()
    {
      HtmlElement active = RefactorUtils.GetActiveTag();
      if (active == null)
        return;

      _Persistence.SaveWordWrapping();
      ForbidWordWrapping();

      TextDocument textDoc = SolriNex.Documents.ActiveTextDocument;
      TextView textView = SolriNex.Documents.ActiveTextView;
      SourcePoint point = textView.Caret.SourcePoint;

      SolriNex.Source.ParseIfTextChanged();

    }
    /// <summary>
    /// With finishExpectedResult set, the single move the animation was showing is carried out, so
    /// a commit made during an animation includes that step.
    /// </summary>
    void StopAnimation(bool finishExpectedResult)
    {
      if (ReorderAnimation == null)
        return;

      if (!ReorderAnimation.IsActive)
        return;

      ReorderAnimation.Stop();

      if (finishExpectedResult && roSelector != null)
      {
        SourceRange newRange;
        SelectorPosition newSelectorPosition;
        MoveParameter(ReorderAnimation.Direction, 1, out newRange, out newSelectorPosition);
      }
    }
    private void StopRefactoring()
    {
      StopRefactoring(true);
    }
    /// <summary>
    /// restoreCode true (cancel or failure) rewinds to the saved undo position and caret; false
    /// (commit) keeps the edits and moves the caret into the tag. The cleanup in finally runs even
    /// if stopping the selector or closing the hints throws, and word wrapping is restored in both
    /// cases.
    /// </summary>
    private void StopRefactoring(bool restoreCode)
    {
      try
      {
        StopSelector();
        CloseAllHints();
      }
      catch
      {
        Log.SendError("ParamReordering - trying to close not active MethodCallSelector");
      }
      finally
      {
        DeactivateRefProvider();
        if (restoreCode && _Persistence != null)
        {
          _Persistence.GoToUndoPos();
          _Persistence.RestoreCaretPos();
        }

        if (_Refactoring != null)
        {
          _Refactoring.ClearFields();
          _Refactoring = null;
        }

        if (_Persistence != null)
          _Persistence.RestoreWordWrapping();

        if (!restoreCode)
          PlaceCaretAtBraces();
      }
    }
    private void StopSelector()
    {
      roSelector.IsModalMode = false;

      if (roSelector.IsActive)
        roSelector.Stop();
    }


    #endregion

    #endregion
    #region EventHandlers

    #region rpReorderAttributes

    /// <summary>
    /// Starts at None and becomes Available only with an active tag, a parsed solution, no
    /// selection, at least two attributes and a caret inside the tag's attribute area.
    /// </summary>
    private void rpReorderAttributes_CheckAvailability(object sender, DevExpress.Refactor.Core.CheckAvailabilityEventArgs ea)
    {
      ea.Availability = DevExpress.SolriNex.Core.RefactoringAvailability.None;

      HtmlElement element = RefactorUtils.GetActiveTag();
      if (element == null)
        return;

      if (!_SolutionIsParsed)
        return;

      if (!SolriNex.Selection.Active.IsEmpty)
        return;

      if (element.Attributes.Count <= 1)
        return;

      if (!IsValidCaretPosition(ea.Caret, element))
        return;

      ea.Availability = DevExpress.SolriNex.Core.RefactoringAvailability.Available;
    }
    /// <summary>
    /// The order matters: the fields must be initialised before ActivateRefactoring uses them.
    /// </summary>
    private void rpReorderAttributes_Apply(object sender, DevExpress.Refactor.Core.ApplyRefactoringEventArgs ea)
    {
      InitializeVariables();
      ActivateRefactoring();
    }

    #endregion rpReorderAttributes
    #region roSelector

    /// <summary>
    /// Reformatting is forbidden around the move and restored in finally, even if the move throws.
    /// The new range and position are written back so the selector follows the moved attribute.
    /// </summary>
    private void roSelector_SelectorMoved(object sender, DevExpress.SolriNex.PlugInCore.SelectorMovedEventArgs ea)
    {
      SourceRange newRange = _Refactoring.ActiveAttributeRange;
      SelectorPosition newSelectorPosition = _Refactoring.ActiveAttributePosition;

      Persistence.ForbidReformatting();
      try
      {
        MoveParameter(ea.Direction, 1, out newRange, out newSelectorPosition);
        ea.NewRange = newRange;
        ea.SelectorPosition = newSelectorPosition;
      }
      finally
      {
        Persistence.RestoreReformatting();
      }
    }
    /// <summary>
    /// While an animation runs, a further press is handled by ForceSelectorMotion; if starting the
    /// animation throws, the attribute is moved one step directly.
    /// </summary>
    private void roSelector_BeforeMove(object sender, DevExpress.SolriNex.PlugInCore.SelectorMovedEventArgs ea)
    {
      if (ReorderAnimation.IsActive)
      {
        ForceSelectorMotion(ea.Direction);
        return;
      }

      try
      {
        ReorderAnimation.Animate(ea.Direction);
      }
      catch (Exception ex)
      {
        Log.SendException("Param Reorder animation", ex);
        MoveSelector(ea.Direction, 1);
      }
    }
    private void roSelector_AfterMove(object sender, System.EventArgs e)
    {
      TextView activeView = SolriNex.Documents.ActiveTextView;
      if (activeView != null && _Refactoring != null)
        activeView.EnsureSpanIsVisible(_Refactoring.ActiveAttributeRange);
    }
    /// <summary>
    /// The pending animated move is finished first, so ApplyRefactoring compares the full final
    /// order.
    /// </summary>
    private void roSelector_Commited(object sender, System.EventArgs e)
    {
      StopAnimation(true);
      ApplyRefactoring();
    }
    private void roSelector_Canceled(object sender, System.EventArgs e)
    {
      StopRefactoring();
    }
    /// <summary>
    /// Changes only which attribute is focused, without editing text; the finally block always
    /// reports the current range, so the selector stays in step even after an exception.
    /// </summary>
    private void roSelector_SelectorChanged(object sender, DevExpress.SolriNex.PlugInCore.SelectorMovedEventArgs ea)
    {
      try
      {
          _Refactoring.ChangeActiveMoveableAttribute(ea.Direction);

        TextView activeTextView = SolriNex.TextViews.Active;
        if (activeTextView != null)
          activeTextView.EnsureSpanIsVisible(_Refactoring.ActiveAttributeRange);
      }
      finally
      {
        ea.NewRange = _Refactoring.ActiveAttributeRange;
        ea.SelectorPosition = _Refactoring.ActiveAttributePosition;
      }
    }

    #endregion roSelector

    #region chrReplaceAttributes
    /// <summary>
    /// Hands the representor the changes that InitializeCodeReplacer collected.
    /// </summary>
    private void chrReplaceAttributes_PrepareForStart(object sender, out DevExpress.SolriNex.Core.Replacement.IDocChangeElementCollection docChanges)
    {
      docChanges = null;
      if (_CodeReplacer == null)
        return;

      docChanges = _CodeReplacer.ValidDocChangeElements;
    }
    #endregion

    #region AfterClosingSolution
    void ehSolutionParsed(object sender, EventArgs e)
    {
      _SolutionIsParsed = true;
    }
    private void ReorderAttributesPlugIn_AfterClosingSolution()
    {
      _SolutionIsParsed = false;
    }
    #endregion

    #region _ReoderAnimation
    /// <summary>
    /// Fills in the text view and the source and destination spans, with their separators, that
    /// _Refactoring computes for the direction of the move.
    /// </summary>
    void _ReoderAnimation_AnimationStarted(object sender, AnimationEventArgs ea)
    {
      AnimationDescription srcDescr;
      AnimationDescription destDescr;
      AnimationDescription srcComma;
      AnimationDescription destComma;
      _Refactoring.GetReplacementDescriptions(ea.MoveDirection, out srcDescr, out destDescr, out srcComma, out destComma);
      ea.TextView = _Refactoring.TextView;
      ea.SrcDescription = srcDescr;
      ea.DestDescription = destDescr;
      ea.SrcCommaDescription = srcComma;
      ea.DestCommaDescription = destComma;
    }

#endregion
    #region rpReorderAttributes_LanguageSupported
    /// <summary>
    /// The match is exact and case-sensitive on the listed language IDs.
    /// </summary>
    void rpReorderAttributes_LanguageSupported(LanguageSupportedEventArgs ea)
    {
      ea.Handled = ea.LanguageID == "HTML" ||
        ea.LanguageID == "HTML/XML" ||
        ea.LanguageID == "XML" ||
        ea.LanguageID == "CSS" ||
        ea.LanguageID == "XAML";
    }
    #endregion
    #endregion

  }
}
