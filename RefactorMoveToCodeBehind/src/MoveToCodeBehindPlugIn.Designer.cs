using System;
using System.ComponentModel;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.Refactor.Core;

namespace Refactor_MoveToCodeBehind {
  partial class MoveToCodeBehindPlugIn {
    private RefactoringProvider rpMoveToCodeBehind;
    private IContainer components;
    private TargetPicker tpMoveToCodeBehind;
    private ShortcutsHint keyHntMoveToCodeBehind;

    #region Component Designer generated code
    private void InitializeComponent() {
      this.components = new Container();
      ShortcutsHintRow shortcutsHintRow1 = new ShortcutsHintRow();
      ShortcutsHintRow shortcutsHintRow2 = new ShortcutsHintRow();
      ShortcutsHintRow shortcutsHintRow3 = new ShortcutsHintRow();
      ShortcutsHintRow shortcutsHintRow4 = new ShortcutsHintRow();
      this.rpMoveToCodeBehind = new RefactoringProvider(this.components);
      this.tpMoveToCodeBehind = new TargetPicker(this.components);
      this.keyHntMoveToCodeBehind = new ShortcutsHint(this.components);
      ((ISupportInitialize)(this.rpMoveToCodeBehind)).BeginInit();
      ((ISupportInitialize)(this.tpMoveToCodeBehind)).BeginInit();
      ((ISupportInitialize)(this)).BeginInit();
      // 
      // rpMoveToCodeBehind
      // 
      this.rpMoveToCodeBehind.ActionHintText = "$";
      this.rpMoveToCodeBehind.AutoActivate = false;
      this.rpMoveToCodeBehind.AutoUndo = false;
      this.rpMoveToCodeBehind.Description = "$Moves code located in <script> tags to the code-behind file.";
      this.rpMoveToCodeBehind.ProviderName = "$Move to Code-behind";
      this.rpMoveToCodeBehind.Register = true;
      this.rpMoveToCodeBehind.CheckAvailability += new CheckAvailabilityEventHandler(this.rpMoveToCodeBehind_CheckAvailability);
      this.rpMoveToCodeBehind.PreparePreview += new PrepareRefactoringPreviewEventHandler(this.rpMoveToCodeBehind_PreparePreview);
      this.rpMoveToCodeBehind.HidePreview += new HideRefactoringPreviewEventHandler(this.rpMoveToCodeBehind_HidePreview);
      this.rpMoveToCodeBehind.LanguageSupported += new LanguageSupportedEventHandler(this.rpMoveToCodeBehind_LanguageSupported);
      this.rpMoveToCodeBehind.Cancelled += new RefactoringCancelledEventHandler(this.rpMoveToCodeBehind_Cancelled);
      this.rpMoveToCodeBehind.Apply += new ApplyRefactoringEventHandler(this.rpMoveToCodeBehind_Apply);
      // 
      // tpMoveToCodeBehind
      // 
      this.tpMoveToCodeBehind.BigHint = null;
      this.tpMoveToCodeBehind.IsModalMode = true;
      this.tpMoveToCodeBehind.ShortcutsHint = this.keyHntMoveToCodeBehind;
      this.tpMoveToCodeBehind.ShowHint = true;
      this.tpMoveToCodeBehind.TargetSelected += new TargetSelectedEventHandler(this.tpMoveToCodeBehind_TargetSelected);
      this.tpMoveToCodeBehind.Canceled += new EventHandler(this.tpMoveToCodeBehind_Canceled);
      // 
      // keyHntMoveToCodeBehind
      // 
      this.keyHntMoveToCodeBehind.AnimationSpeed = AnimationSpeed.Normal;
      this.keyHntMoveToCodeBehind.Behavior = "Behavior";
      this.keyHntMoveToCodeBehind.FeatureDetail = null;
      this.keyHntMoveToCodeBehind.Key = "Key";
      shortcutsHintRow1.ActionName = "Refactor Target Move Up";
      shortcutsHintRow1.Behavior = "$Move the target picker <b>up</b>.";
      shortcutsHintRow1.Icon = BehaviorIcon.Arrows;
      shortcutsHintRow1.RowName = "";
      shortcutsHintRow1.RowStyle = RowStyle.Normal;
      shortcutsHintRow2.ActionName = "Refactor Target Move Down";
      shortcutsHintRow2.Behavior = "$Move the target picker <b>down</b>.";
      shortcutsHintRow2.Icon = BehaviorIcon.Arrows;
      shortcutsHintRow2.RowName = "";
      shortcutsHintRow2.RowStyle = RowStyle.Normal;
      shortcutsHintRow3.ActionName = "Refactor Accept";
      shortcutsHintRow3.Behavior = "$<b>Declare the new property</b> at the target location.";
      shortcutsHintRow3.Icon = BehaviorIcon.Checkmark;
      shortcutsHintRow3.RowName = "";
      shortcutsHintRow3.RowStyle = RowStyle.Normal;
      shortcutsHintRow4.ActionName = "Refactor Cancel";
      shortcutsHintRow4.Behavior = "$<b>Cancel</b> this refactoring.";
      shortcutsHintRow4.Icon = BehaviorIcon.Cancel;
      shortcutsHintRow4.RowName = "";
      shortcutsHintRow4.RowStyle = RowStyle.Bottom;
      this.keyHntMoveToCodeBehind.Shortcuts.Add(shortcutsHintRow1);
      this.keyHntMoveToCodeBehind.Shortcuts.Add(shortcutsHintRow2);
      this.keyHntMoveToCodeBehind.Shortcuts.Add(shortcutsHintRow3);
      this.keyHntMoveToCodeBehind.Shortcuts.Add(shortcutsHintRow4);
      this.keyHntMoveToCodeBehind.Title = "$Move To Code-behind - Targeting";
      this.keyHntMoveToCodeBehind.UserGuidePage = null;
      // 
      // MoveToCodeBehindPlugIn
      // 
      this.DocumentClosing += new DocumentEventHandler(this.MoveToCodeBehindPlugIn_DocumentClosing);
      this.TextChanged += new TextChangedEventHandler(this.MoveToCodeBehindPlugIn_TextChanged);
      this.OptionsChanged += new OptionsChangedEventHandler(this.MoveToCodeBehindPlugIn_OptionsChanged);
      ((ISupportInitialize)(this.rpMoveToCodeBehind)).EndInit();
      ((ISupportInitialize)(this.tpMoveToCodeBehind)).EndInit();
      ((ISupportInitialize)(this)).EndInit();
    }
    #endregion
  }
}
