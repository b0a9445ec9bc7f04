/*
 * Toggles the EnableViewState attribute in HTML markup through two code providers: one acts on the
 * element at the caret, the other on every server control directly inside a form element. Each
 * provider's availability check looks at the caret and the element. Its Apply handler takes the
 * active node, or that node's HTML parent, and passes it to DoApply, which reads the current
 * value, deletes the old attribute and inserts the toggled one. For the single-element provider,
 * PreparePreview and HidePreview show the new attribute in a preview window and strike through the
 * old one. The fields _ConvPreview, _HandlingEditorForegroundPaint and _StrikeThroughRange carry
 * that state between those two calls and the paint handler.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.UserControls;
using DevExpress.Refactor.Core;

namespace Refactor_ToggleViewState {
  public class ToggleViewStatePlugIn : StandardPlugIn {
    private IContainer components;
    /// <summary>
    /// Created by PreparePreview and hidden and cleared by the HidePreview handler.
    /// </summary>
    private CodePreviewWindow _ConvPreview = null;
    /// <summary>
    /// Guards the EditorPaintForeground subscription, so the handler is attached at most once and
    /// detached only when it was attached.
    /// </summary>
    private bool _HandlingEditorForegroundPaint = false;
    private HtmlAttribute _ViewState;
    /// <summary>
    /// Range of the existing attribute; the paint handler strikes it through, and
    /// InvalidatePreviews repaints around it.
    /// </summary>
    private SourceRange _StrikeThroughRange;
    private CodeProvider rpToggleViewState;
    private CodeProvider rpToggleViewStateForAllControls;

    public override void InitializePlugIn() {
      base.InitializePlugIn();
    }

    public override void FinalizePlugIn() {
      base.FinalizePlugIn();
    }

    private void RemoveViewState(HtmlAttribute existViewState, TextDocument document) {
      document.DeleteText(existViewState.Range);
    }

    private string GetExistViewStateValue(HtmlAttribute existViewState) {
      return existViewState.Value;
    }

    /// <summary>
    /// Searches only DetailNodes, where the attributes live, and compares names case-insensitively.
    /// It returns the first match, or null when the element has no such attribute.
    /// </summary>
    private HtmlAttribute FindViewStateAttribute(LanguageElement active) {
      foreach (LanguageElement element in active.DetailNodes) {
        if (element is HtmlAttribute && element.Name.ToLower() == "enableviewstate")
          return element as HtmlAttribute;
      }
      return null;
    }

    /// <summary>
    /// Returns null for a null or empty value. Any value other than a case-insensitive "true"
    /// becomes "true", so "TRUE" gives "false" while "False" or "yes" give "true".
    /// </summary>
    private HtmlAttribute GetViewStateAttribute(string existState, LanguageElement active) {
      if (String.IsNullOrEmpty(existState))
        return null;
      // Toggle value
      existState = (existState.ToLower() == "true") ? "false" : "true";
      HtmlAttribute fulltagAttribute = new HtmlAttribute();
      fulltagAttribute.Name = "EnableViewState";
      fulltagAttribute.Value = SolriNex.StrUtil.AddQuotes(existState);
      return fulltagAttribute;
    }

    /// <summary>
    /// After DoApply deletes the old attribute, its start point marks where the replacement goes.
    /// With no old attribute, the new one follows the last attribute, or the tag name if there are
    /// none.
    /// </summary>
    private SourcePoint GetInsertionPoint(HtmlElement active, HtmlAttribute existState) {
      if (existState != null)
        return existState.Range.Start;
      if (active.Attributes.Count > 0)
        return active.Attributes[active.Attributes.Count - 1].Range.End;
      return active.NameRange.End;
    }

    private void ApplyViewState(HtmlAttribute viewState, HtmlAttribute existState, LanguageElement active, TextDocument document) {
      string raw = SolriNex.Language.GenerateElement(viewState);
      // TrimEnd stops trailing whitespace from the generated text landing inside the tag. The cast
      // assumes the callers pass an HtmlElement, which both Apply handlers do.
      document.InsertText(GetInsertionPoint(active as HtmlElement, existState), raw.TrimEnd());
    }

    private bool ActiveIsWebForm(LanguageElement active) {
      return ((active is HtmlElement) && (active.Name.ToLower() == "form"));
    }

    /// <summary>
    /// Returns false unless the element is a form. Only direct child nodes that are
    /// ServerControlElement are added to the caller's collection, so nested controls deeper in the
    /// tree are not collected.
    /// </summary>
    private bool FindAllControls(LanguageElement active, LanguageElementCollection collection) {
      if (active == null || collection == null || !ActiveIsWebForm(active))
        return false;
      foreach (LanguageElement element in active.Nodes) {
        if (element is ServerControlElement)
          collection.Add(element);
      }
      // If there are no controls, don't do anything
      if (collection.Count <= 0)
        return false;
      return true;
    }

    /// <summary>
    /// Shared by both Apply handlers. In all-controls mode the form itself is not toggled, only the
    /// controls found inside it.
    /// </summary>
    private void DoApply(LanguageElement active, TextDocument document, bool applyToAllControls) {
      // Bail out if bad params
      if (active == null || document == null)
        return;
      LanguageElementCollection elements = new LanguageElementCollection();
      // Find the elements
      if (applyToAllControls) {
        if (!FindAllControls(active, elements))
          return;
      } else
        elements.Add(active);
      // Add new status after viewstate; the last element first, so that the edits leave the
      // ranges of the elements before it in place
      for (int i = elements.Count - 1; i >= 0; i--) {
        LanguageElement element = elements[i];
        // A missing attribute counts as "true" (view state is on by default), so the first toggle
        // on an element writes EnableViewState="false".
        string existState = "true";
        HtmlAttribute existViewState = FindViewStateAttribute(element);
        if (existViewState != null)
          existState = GetExistViewStateValue(existViewState);
        HtmlAttribute viewStateAttribute = GetViewStateAttribute(existState, element);
        // The old attribute is deleted first; the new one then goes in at the old one's start.
        if (existViewState != null)
          RemoveViewState(existViewState, document);
        ApplyViewState(viewStateAttribute, existViewState, element, document);
        // Reformats the element after the edit so the inserted attribute is laid out with the rest
        // of the tag.
        document.Format(element.Range);
      }
    }

    /// <summary>
    /// Availability for the all-controls provider. The caret must be inside a tag that has at least
    /// one server control child.
    /// </summary>
    private RefactoringAvailability GetMultiplyAvailability(CheckAvailabilityEventArgs ea) {
      LanguageElement active = ea.CodeActive;
      if (active == null)
        return RefactoringAvailability.None;
      HtmlElement element;
      if (active is HtmlElement)
        element = active as HtmlElement;
      else {
        element = active.Parent as HtmlElement;
        if (element == null)
          return RefactoringAvailability.None;
      }
      // Check caret
      int offset = ea.Caret.Offset;
      HtmlAttributeCollection attributes = element.Attributes;
      int line = ea.Caret.Line;
      LanguageElementCollection items = new LanguageElementCollection();
      if (!FindAllControls(element, items))
        return RefactoringAvailability.None;
      // With attributes, the caret must not lie past the end of the last attribute by offset or by
      // line. With none, it must sit on the tag name's last line and not past the name's end.
      if (attributes.Count > 0) {
        if (offset > attributes[attributes.Count - 1].Range.End.Offset || line > attributes[attributes.Count - 1].Range.End.Line)
          return RefactoringAvailability.None;
      } else {
        if (offset > active.NameRange.End.Offset || line != active.NameRange.End.Line)
          return RefactoringAvailability.None;
      }
      if (!ActiveIsWebForm(element))
        return RefactoringAvailability.None;
      return RefactoringAvailability.Available;
    }

    /// <summary>
    /// Availability for the single-element provider. It also requires an empty selection and
    /// excludes register directives and the Application and WebHandler directives, whose names are
    /// compared case-sensitively.
    /// </summary>
    private RefactoringAvailability GetSimpleAvailability(CheckAvailabilityEventArgs ea) {
      #region Check selection
      TextSelection selection = SolriNex.Selection.Active;
      if (!selection.IsEmpty)
        return RefactoringAvailability.None;
      #endregion
      #region Validate Element
      LanguageElement active = ea.CodeActive;
      if (active == null)
        return RefactoringAvailability.None;
      HtmlElement element;
      if (active is HtmlElement)
        element = active as HtmlElement;
      else {
        element = active.Parent as HtmlElement;
        if (element == null)
          return RefactoringAvailability.None;
      }
      #endregion
      // Control html element
      // Check Caret
      if (element == null || element is RegisterDirective || (element is AspDirective && (element.Name == "Application" || element.Name == "WebHandler")))
        return RefactoringAvailability.None;
      int offset = ea.Caret.Offset;
      HtmlAttributeCollection attributes = element.Attributes;
      int line = ea.Caret.Line;
      if (attributes.Count > 0) {
        if (offset > attributes[attributes.Count - 1].Range.End.Offset || line > attributes[attributes.Count - 1].Range.End.Line)
          return RefactoringAvailability.None;
      } else {
        if (offset > active.NameRange.End.Offset || line != active.NameRange.End.Line)
          return RefactoringAvailability.None;
      }
      return RefactoringAvailability.Available;
    }

    private void InvalidatePreviews(RefactoringPreviewEventArgs ea) {
      // The paint region is widened by two space widths on each side and one line height above and
      // below, so the repaint covers the whole strike-through mark.
      Rectangle strikeThroughRectangle = ea.TextView.GetRectangleFromRange(this._StrikeThroughRange);
      int xPadding = ea.TextView.SpaceWidth * 2;
      int yPadding = ea.TextView.LineHeight;
      strikeThroughRectangle.Inflate(xPadding, yPadding);
      ea.TextView.Invalidate(strikeThroughRectangle);
    }

    /// <summary>
    /// Computes the same toggled attribute and insertion point as DoApply but edits nothing; the
    /// result is shown only in the preview window.
    /// </summary>
    private void PreparePreview(PrepareRefactoringPreviewEventArgs ea) {
      #region FindNode
      LanguageElement active = ea.CodeActive;
      HtmlElement element;
      if (active is HtmlElement)
        element = active as HtmlElement;
      else
        element = active.Parent as HtmlElement;
      #endregion
      #region Find ViewState
      string existState = "true";
      HtmlAttribute existViewState = FindViewStateAttribute(element);
      if (existViewState != null)
        existState = GetExistViewStateValue(existViewState);
      #endregion
      #region Create new values
      this._ViewState = GetViewStateAttribute(existState, element);
      // Trimmed on both ends so the preview shows just the attribute text.
      string viewStateStatement = SolriNex.Language.GenerateElement(this._ViewState).Trim();
      SourcePoint viewStateInsertionPoint = GetInsertionPoint(element, existViewState);
      #endregion
      #region Post process
      _ConvPreview = new CodePreviewWindow();
      _ConvPreview.InsertionPoint = viewStateInsertionPoint;
      _ConvPreview.AddCode(viewStateStatement);
      _ConvPreview.ShowPreview();
      // The old attribute is struck through only when one exists; with no old attribute the
      // preview shows only the insertion.
      if (existViewState != null) {
        if (!this._HandlingEditorForegroundPaint) {
          this._StrikeThroughRange = existViewState.Range;
          this._HandlingEditorForegroundPaint = true;
          EventNexus.EditorPaintForeground += new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
        }
        InvalidatePreviews(ea);
      }
      #endregion
    }

    private void rpToggleViewState_CheckAvailability(object sender, CheckAvailabilityEventArgs ea) {
      ea.Availability = GetSimpleAvailability(ea);
    }

    private void rpToggleViewState_Apply(object sender, ApplyRefactoringEventArgs ea) {
      LanguageElement active = ea.CodeActive;
      if (active == null)
        return;
      HtmlElement element;
      if (active is HtmlElement)
        element = active as HtmlElement;
      else {
        element = active.Parent as HtmlElement;
        if (element == null)
          return;
      }
      DoApply(element, ea.TextDocument, false);
    }

    private void rpToggleViewState_PreparePreview(object sender, PrepareRefactoringPreviewEventArgs ea) {
      PreparePreview(ea);
    }

    /// <summary>
    /// Removing a new delegate instance works because delegates built from the same target and
    /// method compare equal.
    /// </summary>
    private void rpToggleViewState_HidePreview(object sender, HideRefactoringPreviewEventArgs ea) {
      if (_ConvPreview != null) {
        _ConvPreview.HidePreview();
        _ConvPreview = null;
      }
      if (this._HandlingEditorForegroundPaint) {
        this._HandlingEditorForegroundPaint = false;
        EventNexus.EditorPaintForeground -= new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
      }
      // Invalidate previously messed with text
      InvalidatePreviews(ea);
    }

    /// <summary>
    /// Runs on every foreground paint while subscribed. Each call creates a new painter and
    /// disposes it.
    /// </summary>
    private void EventNexus_EditorPaintForeground(EditorPaintEventArgs ea) {
      using (StrikeThrough painter = new StrikeThrough()) {
        painter.TextView = ea.TextView;
        painter.FillColor = RefactorColors.StrikeThrough;
        painter.Range = this._StrikeThroughRange;
        painter.Paint(ea.Graphics);
      }
    }

    private void rpToggleViewStateForAllControls_Apply(object sender, ApplyRefactoringEventArgs ea) {
      LanguageElement active = ea.CodeActive;
      if (active == null)
        return;
      HtmlElement element;
      if (active is HtmlElement)
        element = active as HtmlElement;
      else {
        element = active.Parent as HtmlElement;
        if (element == null)
          return;
      }
      DoApply(element, ea.TextDocument, true);
    }

    private void rpToggleViewStateForAllControls_CheckAvailability(object sender, CheckAvailabilityEventArgs ea) {
      ea.Availability = GetMultiplyAvailability(ea);
    }

    private void rpToggleViewState_LanguageSupported(LanguageSupportedEventArgs ea) {
      // The provider is offered only when the active language ID is HTML, HTML/XML or CSS.
      ea.Handled = ea.LanguageID == "HTML" ||
                   ea.LanguageID == "HTML/XML" ||
                   ea.LanguageID == "CSS";
    }

    private void rpToggleViewStateForAllControls_LanguageSupported(LanguageSupportedEventArgs ea) {
      ea.Handled = ea.LanguageID == "HTML" ||
                   ea.LanguageID == "HTML/XML" ||
                   ea.LanguageID == "CSS";
    }

    public ToggleViewStatePlugIn() {
      // Must run before LoadUserInterfaceText, because InitializeComponent creates the two
      // providers whose text is then overwritten.
      InitializeComponent();
      // Update text
      LoadUserInterfaceText();
    }

    /// <summary>
    /// Replaces the placeholder strings set in InitializeComponent with the text from the UI
    /// resource classes.
    /// </summary>
    public void LoadUserInterfaceText() {
      this.rpToggleViewState.Description = DevExpress.Refactor.Core.UI.ToggleViewState.Description;
      this.rpToggleViewState.ProviderName = DevExpress.Refactor.Core.UI.ToggleViewState.Name;
      this.rpToggleViewState.ActionHintText = DevExpress.Refactor.Core.UI.ToggleViewState.ActionHintText;
      this.rpToggleViewStateForAllControls.Description = DevExpress.Refactor.Core.UI.ToggleViewStateForAllControls.Description;
      this.rpToggleViewStateForAllControls.ProviderName = DevExpress.Refactor.Core.UI.ToggleViewStateForAllControls.Name;
      this.rpToggleViewStateForAllControls.ActionHintText = DevExpress.Refactor.Core.UI.ToggleViewStateForAllControls.ActionHintText;
    }

    protected override void Dispose(bool disposing) {
      // The container owns both providers, so disposing it disposes them too.
      if (disposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Both providers activate automatically and are registered. Only the single-element provider
    /// has AutoUndo on and the preview handlers wired up.
    /// </summary>
    private void InitializeComponent() {
      this.components = new System.ComponentModel.Container();
      this.rpToggleViewState = new DevExpress.SolriNex.Core.CodeProvider(this.components);
      this.rpToggleViewStateForAllControls = new DevExpress.SolriNex.Core.CodeProvider(this.components);
      ((System.ComponentModel.ISupportInitialize)(this.rpToggleViewState)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.rpToggleViewStateForAllControls)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
      // 
      // rpToggleViewState
      // 
      this.rpToggleViewState.ActionHintText = "$ToggleViewState";
      this.rpToggleViewState.AutoActivate = true;
      this.rpToggleViewState.AutoUndo = true;
      this.rpToggleViewState.Description = "$Adds a ViewState attribute or invert value of existing attribute.";
      this.rpToggleViewState.ProviderName = "$ToggleViewState";
      this.rpToggleViewState.Register = true;
      this.rpToggleViewState.LanguageSupported += new DevExpress.SolriNex.Core.LanguageSupportedEventHandler(this.rpToggleViewState_LanguageSupported);
      this.rpToggleViewState.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpToggleViewState_HidePreview);
      this.rpToggleViewState.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpToggleViewState_PreparePreview);
      this.rpToggleViewState.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpToggleViewState_Apply);
      this.rpToggleViewState.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpToggleViewState_CheckAvailability);
      // 
      // rpToggleViewStateForAllControls
      // 
      this.rpToggleViewStateForAllControls.ActionHintText = "$ToggleViewStateForAllControls";
      this.rpToggleViewStateForAllControls.AutoActivate = true;
      this.rpToggleViewStateForAllControls.AutoUndo = false;
      this.rpToggleViewStateForAllControls.Description = "$Add a ViewState toggle for all controls on the Web Form.";
      this.rpToggleViewStateForAllControls.ProviderName = "$ToggleViewStateForAllControls";
      this.rpToggleViewStateForAllControls.Register = true;
      this.rpToggleViewStateForAllControls.LanguageSupported += new DevExpress.SolriNex.Core.LanguageSupportedEventHandler(this.rpToggleViewStateForAllControls_LanguageSupported);
      this.rpToggleViewStateForAllControls.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpToggleViewStateForAllControls_Apply);
      this.rpToggleViewStateForAllControls.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpToggleViewStateForAllControls_CheckAvailability);
      ((System.ComponentModel.ISupportInitialize)(this.rpToggleViewState)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.rpToggleViewStateForAllControls)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

    }
  }
}
