/*
 * Offers a refactoring that replaces an initialized local variable with a generated method or
 * property that returns the local's initializer. The provider's CheckAvailability handler decides
 * whether the caret position qualifies. Its Apply handler stores the local in _Variable and its
 * analysis in _RefactoringInfo, then starts a modal target picker; ASP files with no script block
 * skip the picker and insert the code directly. Choosing a target runs ApplyRefactoring, which
 * wraps RefactoringLogic.Apply in editor locks and one compound text action. The preview handlers
 * share _Variable and _PreviewRanges with a foreground paint handler that draws strike-through and
 * insert marks alongside code preview windows.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.StructuralParser.CodeAnalysis;
using DevExpress.SolriNex.UserControls;
using DevExpress.Refactor.Core;
using DevExpress.Refactor.Core.IDEHelpers;
using DevExpress.Refactor.Diagnostics;
using DevExpress.ZenmeRix.TextBuffers;

namespace Refactor_Temps.ReplaceTempWithQuery {
    /// <summary>
    /// Plug-in component whose fields hold the designer-created UI pieces plus the state that lives
    /// across one refactoring session.
    /// </summary>
    public class ReplaceTempWithQueryPlugIn : StandardPlugIn {
        /// <summary>
        /// Modal picker used to choose where the generated member goes; Execute points its
        /// ShortcutsHint at the method hint or the property hint before starting it.
        /// </summary>
        private TargetPicker tpPicker;
        private ActionHint achHint;
        private IContainer components = null;
        private DevExpress.SolriNex.PlugInCore.BigHint bigHint;
        /// <summary>
        /// Provider whose CheckAvailability, PreparePreview, HidePreview and Apply events drive the
        /// whole flow. It is activated in Execute and deactivated after apply, on cancel, or when
        /// Execute throws.
        /// </summary>
        private RefactoringProvider rpReplaceTempWithQuery;
        private BigFeedback fdbkReplaceTempWithQueryCancelled;
        private ShortcutsHint keyHntReplaceTempWithMethod;
        /// <summary>
        /// The local being refactored, set through InitializeVariable. Refactor, the preview code
        /// and the paint handler all read it, and it is nulled after apply, cancel or hide preview.
        /// </summary>
        private InitializedVariable _Variable;
        private ShortcutsHint keyHntReplaceTempWithProperty;
        /// <summary>
        /// Analysis built in Execute and passed to RefactoringLogic.Apply; it is reset to null
        /// after a target is chosen or the picker is cancelled.
        /// </summary>
        private RefactoringInfo _RefactoringInfo;
        /// <summary>
        /// True while EventNexus_EditorPaintForeground is subscribed, so repeated PreparePreview
        /// calls add the handler only once and HidePreview removes it only once.
        /// </summary>
        private bool _HandlingEditorForegroundPaint;
        /// <summary>
        /// Code preview windows opened by CreateCodePreviewWindow, kept so HidePreviewCodeWindows
        /// can close every one of them.
        /// </summary>
        private ArrayList _CodePreviewWindows;
        /// <summary>
        /// SourceRange items returned by RefactoringLogic.GetRangesToReplace; they mark where
        /// previews and paint marks are drawn.
        /// </summary>
        private ArrayList _PreviewRanges;
        /// <summary>
        /// InitializeComponent must run first, because LoadUserInterfaceText writes into the
        /// components it creates.
        /// </summary>
        public ReplaceTempWithQueryPlugIn() {
            InitializeComponent();
            LoadUserInterfaceText();
        }
        /// <summary>
        /// Replaces the "$"-prefixed designer literals with text from the UI resource classes.
        /// Behavior descriptions are matched by action name, so each string here must equal an
        /// ActionName set on a shortcuts row in InitializeComponent.
        /// </summary>
        public void LoadUserInterfaceText() {
            rpReplaceTempWithQuery.Description = DevExpress.Refactor.Core.UI.ReplaceTempWithQuery.Description;
            rpReplaceTempWithQuery.ProviderName = DevExpress.Refactor.Core.UI.ReplaceTempWithQuery.Name;

            achHint.Feature = SharedText.Refactoring;
            achHint.Text = DevExpress.Refactor.Core.UI.ReplaceTempWithQuery.Name;

            keyHntReplaceTempWithMethod.Title = DevExpress.Refactor.Core.UI.ReplaceTempWithQuery.Name;
            keyHntReplaceTempWithMethod.ChangeBehaviorDescription("Refactor Target Move Up", SharedText.MoveTargetPickerUp);
            keyHntReplaceTempWithMethod.ChangeBehaviorDescription("Refactor Target Move Down", SharedText.MoveTargetPickerDown);
            // For the method hint, the accept row describes declaring a method at the target.
            keyHntReplaceTempWithMethod.ChangeBehaviorDescription("Refactor Accept", DevExpress.Refactor.Core.UI.ReplaceTempWithQuery.DeclarateMethodAtTargetLocation);
            keyHntReplaceTempWithMethod.ChangeBehaviorDescription("Refactor Cancel", SharedText.CancelThisRefactoring);

            keyHntReplaceTempWithMethod.Key = DevExpress.Refactor.Core.UI.ShortCutHint.Key;
            keyHntReplaceTempWithMethod.Behavior = DevExpress.Refactor.Core.UI.ShortCutHint.Behavior;
            keyHntReplaceTempWithMethod.UndefinedText = DevExpress.Refactor.Core.UI.ShortCutHint.UndefinedText;
			keyHntReplaceTempWithMethod.OrText = DevExpress.Refactor.Core.UI.ShortCutHint.OrText;

            bigHint.Feature = SharedText.Refactoring;
            bigHint.Title = DevExpress.Refactor.Core.UI.ReplaceTempWithQuery.Name;
            bigHint.Text = DevExpress.Refactor.Core.UI.ReplaceTempWithQuery.BigHintText;

            // The property hint mirrors the method hint row for row; only the accept text differs.
            keyHntReplaceTempWithProperty.Title = DevExpress.Refactor.Core.UI.ReplaceTempWithQuery.Name;
            keyHntReplaceTempWithProperty.ChangeBehaviorDescription("Refactor Target Move Up", SharedText.MoveTargetPickerUp);
            keyHntReplaceTempWithProperty.ChangeBehaviorDescription("Refactor Target Move Down", SharedText.MoveTargetPickerDown);
            keyHntReplaceTempWithProperty.ChangeBehaviorDescription("Refactor Accept", DevExpress.Refactor.Core.UI.ReplaceTempWithQuery.DeclaratePropertyAtTargetLocation);
            keyHntReplaceTempWithProperty.ChangeBehaviorDescription("Refactor Cancel", SharedText.CancelThisRefactoring);

            keyHntReplaceTempWithProperty.Key = DevExpress.Refactor.Core.UI.ShortCutHint.Key;
            keyHntReplaceTempWithProperty.Behavior = DevExpress.Refactor.Core.UI.ShortCutHint.Behavior;
            keyHntReplaceTempWithProperty.UndefinedText = DevExpress.Refactor.Core.UI.ShortCutHint.UndefinedText;
	        keyHntReplaceTempWithProperty.OrText = DevExpress.Refactor.Core.UI.ShortCutHint.OrText;
        }
        public override void InitializePlugIn() {
            base.InitializePlugIn();
        }
        public override void FinalizePlugIn() {
            base.FinalizePlugIn();
        }
        #region Component Designer generated code
        /// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
            components = new System.ComponentModel.Container();
            DevExpress.SolriNex.Core.ShortcutsHintRow shortcutsHintRow1 = new DevExpress.SolriNex.Core.ShortcutsHintRow();
            DevExpress.SolriNex.Core.ShortcutsHintRow shortcutsHintRow2 = new DevExpress.SolriNex.Core.ShortcutsHintRow();
            DevExpress.SolriNex.Core.ShortcutsHintRow shortcutsHintRow3 = new DevExpress.SolriNex.Core.ShortcutsHintRow();
            DevExpress.SolriNex.Core.ShortcutsHintRow shortcutsHintRow4 = new DevExpress.SolriNex.Core.ShortcutsHintRow();
            DevExpress.SolriNex.Core.ShortcutsHintRow shortcutsHintRow5 = new DevExpress.SolriNex.Core.ShortcutsHintRow();
            DevExpress.SolriNex.Core.ShortcutsHintRow shortcutsHintRow6 = new DevExpress.SolriNex.Core.ShortcutsHintRow();
            DevExpress.SolriNex.Core.ShortcutsHintRow shortcutsHintRow7 = new DevExpress.SolriNex.Core.ShortcutsHintRow();
            DevExpress.SolriNex.Core.ShortcutsHintRow shortcutsHintRow8 = new DevExpress.SolriNex.Core.ShortcutsHintRow();
            this.rpReplaceTempWithQuery = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            this.tpPicker = new DevExpress.SolriNex.PlugInCore.TargetPicker(this.components);
            this.keyHntReplaceTempWithMethod = new DevExpress.SolriNex.Core.ShortcutsHint(this.components);
            this.bigHint = new DevExpress.SolriNex.PlugInCore.BigHint(this.components);
            this.achHint = new DevExpress.SolriNex.PlugInCore.ActionHint(this.components);
            this.fdbkReplaceTempWithQueryCancelled = new DevExpress.SolriNex.Core.BigFeedback(this.components);
            this.keyHntReplaceTempWithProperty = new DevExpress.SolriNex.Core.ShortcutsHint(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpReplaceTempWithQuery)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tpPicker)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.bigHint)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.achHint)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpReplaceTempWithQuery
            // 
            this.rpReplaceTempWithQuery.ActionHintText = "";
            this.rpReplaceTempWithQuery.AutoActivate = true;
            this.rpReplaceTempWithQuery.AutoUndo = false;
            this.rpReplaceTempWithQuery.Description = "$Replaces each reference to this local variable with a call to an extracted metho" +
                "d, which returns the initial value assigned to this local.";
            this.rpReplaceTempWithQuery.ProviderName = "$Replace Temp with Query";
            this.rpReplaceTempWithQuery.Register = true;
            this.rpReplaceTempWithQuery.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpReplaceTempWithQuery_CheckAvailability);
            this.rpReplaceTempWithQuery.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpReplaceTempWithQuery_PreparePreview);
            this.rpReplaceTempWithQuery.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpReplaceTempWithQuery_HidePreview);
            this.rpReplaceTempWithQuery.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpReplaceTempWithQuery_Execute);
            // 
            // tpPicker
            // 
            this.tpPicker.BigHint = null;
            this.tpPicker.IsModalMode = true;
            this.tpPicker.ShortcutsHint = this.keyHntReplaceTempWithMethod;
            this.tpPicker.ShowHint = true;
            this.tpPicker.TargetSelected += new DevExpress.SolriNex.PlugInCore.TargetSelectedEventHandler(this.tpPicker_TargetSelected);
            this.tpPicker.Canceled += new System.EventHandler(this.tpPicker_Canceled);
            // 
            // keyHntReplaceTempWithMethod
            // 
            this.keyHntReplaceTempWithMethod.AnimationSpeed = DevExpress.SolriNex.Core.AnimationSpeed.NoAnimation;
            this.keyHntReplaceTempWithMethod.Behavior = "Behavior";
            this.keyHntReplaceTempWithMethod.FeatureDetail = null;
            this.keyHntReplaceTempWithMethod.Key = "Key";
            shortcutsHintRow1.ActionName = "Refactor Target Move Up";
            shortcutsHintRow1.Behavior = "$Move the target picker <b>up</b>.";
            shortcutsHintRow1.Icon = DevExpress.SolriNex.Core.BehaviorIcon.None;
            shortcutsHintRow1.RowName = "";
            shortcutsHintRow1.RowStyle = DevExpress.SolriNex.Core.RowStyle.Default;
            shortcutsHintRow2.ActionName = "Refactor Target Move Down";
            shortcutsHintRow2.Behavior = "$Move the target picker <b>down</b>.";
            shortcutsHintRow2.Icon = DevExpress.SolriNex.Core.BehaviorIcon.None;
            shortcutsHintRow2.RowName = "";
            shortcutsHintRow2.RowStyle = DevExpress.SolriNex.Core.RowStyle.Alternate;
            shortcutsHintRow3.ActionName = "Refactor Accept";
            shortcutsHintRow3.Behavior = "$<b>Declare a new method</b> at the target location.";
            shortcutsHintRow3.Icon = DevExpress.SolriNex.Core.BehaviorIcon.Check;
            shortcutsHintRow3.RowName = "";
            shortcutsHintRow3.RowStyle = DevExpress.SolriNex.Core.RowStyle.Default;
            shortcutsHintRow4.ActionName = "Refactor Cancel";
            shortcutsHintRow4.Behavior = "$<b>Cancel</b> this refactoring.";
            shortcutsHintRow4.Icon = DevExpress.SolriNex.Core.BehaviorIcon.X;
            shortcutsHintRow4.RowName = "";
            shortcutsHintRow4.RowStyle = DevExpress.SolriNex.Core.RowStyle.Arm;
            this.keyHntReplaceTempWithMethod.Shortcuts.Add(shortcutsHintRow1);
            this.keyHntReplaceTempWithMethod.Shortcuts.Add(shortcutsHintRow2);
            this.keyHntReplaceTempWithMethod.Shortcuts.Add(shortcutsHintRow3);
            this.keyHntReplaceTempWithMethod.Shortcuts.Add(shortcutsHintRow4);
            this.keyHntReplaceTempWithMethod.Title = "$Replace Temp with Query";
            this.keyHntReplaceTempWithMethod.UserGuidePage = "";
            // 
            // bigHint
            // 
            this.bigHint.Color = System.Drawing.Color.DarkGray;
            this.bigHint.DisableOnDismiss = false;
            this.bigHint.Feature = "$Refactoring";
            this.bigHint.IsSingleton = false;
            this.bigHint.OptionsPath = null;
            this.bigHint.ResetDisplayCountOnStartup = false;
            this.bigHint.Text = "$Select a target location and press Enter to create a new query, or press Escape" +
                " to cancel.";
            this.bigHint.Title = "$Replace Temp with Query";
            this.bigHint.UserGuidePage = "";
            // 
            // achHint
            // 
            this.achHint.Color = System.Drawing.Color.Red;
            this.achHint.Feature = "$Refactoring";
            this.achHint.OptionsPath = null;
            this.achHint.ResetDisplayCountOnStartup = false;
            this.achHint.Text = "$Replace Temp With Query";
            // 
            // fdbkReplaceTempWithQueryCancelled
            // 
            this.fdbkReplaceTempWithQueryCancelled.Text = "$Replace Temp\nwith Query\nCancelled";
            //
            // keyHntReplaceTempWithProperty
            //
            this.keyHntReplaceTempWithProperty.AnimationSpeed = DevExpress.SolriNex.Core.AnimationSpeed.NoAnimation;
            this.keyHntReplaceTempWithProperty.Behavior = "Behavior";
            this.keyHntReplaceTempWithProperty.FeatureDetail = null;
            this.keyHntReplaceTempWithProperty.Key = "Key";
            shortcutsHintRow5.ActionName = "Refactor Target Move Up";
            shortcutsHintRow5.Behavior = "$Move the target picker <b>up</b>.";
            shortcutsHintRow5.Icon = DevExpress.SolriNex.Core.BehaviorIcon.None;
            shortcutsHintRow5.RowName = "";
            shortcutsHintRow5.RowStyle = DevExpress.SolriNex.Core.RowStyle.Default;
            shortcutsHintRow6.ActionName = "Refactor Target Move Down";
            shortcutsHintRow6.Behavior = "$Move the target picker <b>down</b>.";
            shortcutsHintRow6.Icon = DevExpress.SolriNex.Core.BehaviorIcon.None;
            shortcutsHintRow6.RowName = "";
            shortcutsHintRow6.RowStyle = DevExpress.SolriNex.Core.RowStyle.Alternate;
            shortcutsHintRow7.ActionName = "Refactor Accept";
            shortcutsHintRow7.Behavior = "$<b>Declare a new property</b> at the target location.";
            shortcutsHintRow7.Icon = DevExpress.SolriNex.Core.BehaviorIcon.Check;
            shortcutsHintRow7.RowName = "";
            shortcutsHintRow7.RowStyle = DevExpress.SolriNex.Core.RowStyle.Default;
            shortcutsHintRow8.ActionName = "Refactor Cancel";
            shortcutsHintRow8.Behavior = "$<b>Cancel</b> this refactoring.";
            shortcutsHintRow8.Icon = DevExpress.SolriNex.Core.BehaviorIcon.X;
            shortcutsHintRow8.RowName = "";
            shortcutsHintRow8.RowStyle = DevExpress.SolriNex.Core.RowStyle.Arm;
            this.keyHntReplaceTempWithProperty.Shortcuts.Add(shortcutsHintRow5);
            this.keyHntReplaceTempWithProperty.Shortcuts.Add(shortcutsHintRow6);
            this.keyHntReplaceTempWithProperty.Shortcuts.Add(shortcutsHintRow7);
            this.keyHntReplaceTempWithProperty.Shortcuts.Add(shortcutsHintRow8);
            this.keyHntReplaceTempWithProperty.Title = "$Replace Temp with Query";
            this.keyHntReplaceTempWithProperty.UserGuidePage = "";
            ((System.ComponentModel.ISupportInitialize)(this.rpReplaceTempWithQuery)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tpPicker)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.bigHint)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.achHint)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }
        #endregion
        #region Helpers
        /// <summary>
        /// When the caret is on a reference, resolves it to its local declaration first. Anything
        /// that is not an InitializedVariable at the end, such as a parameter reference, gives
        /// null.
        /// </summary>
        private InitializedVariable GetActiveVariable() {
            LanguageElement element = SolriNex.Source.CodeActive;
            if (element is ElementReferenceExpression)
                element = SolriNex.Refactoring.FindLocalDeclaration(element);
            if (element is InitializedVariable)
                return (InitializedVariable)element;
            return null;
        }
        private void InitializeVariable() {
            _Variable = GetActiveVariable();
        }
        private void CleanUpVariable() {
            _Variable = null;
        }
        /// <summary>
        /// Finds the member that encloses the target, which is the starting context for the target
        /// picker. When there is no enclosing method or property, it falls back to an enclosing
        /// event and otherwise returns null.
        /// </summary>
        private static LanguageElement GetParentMethodOrPropertyOrEvent(LanguageElement target) {
            if(target == null)
                return null;
            LanguageElement parentMethodOrProperty = target.GetParentMethodOrProperty();
            if(parentMethodOrProperty == null)
                parentMethodOrProperty = target.GetParentEvent();
            return parentMethodOrProperty;
        }
        /// <summary>
        /// Only literal primitive expressions count as simple; a query is not offered for them.
        /// </summary>
        private bool IsSimpleExpression(Expression expression) {
            return expression is PrimitiveExpression;
        }
        /// <summary>
        /// True only for an array creation flagged as stackalloc.
        /// </summary>
        private bool IsStackAllocCreation(Expression expression) {
            if(expression == null)
                return false;
            ArrayCreateExpression createExpression = expression as ArrayCreateExpression;
            if(createExpression == null)
                return false;
            return createExpression.IsStackAlloc;
        }
        /// <summary>
        /// True when the reference is the qualifier of a member access that is itself the left side
        /// of an assignment, e.g. v in `v.X = 1`, in either statement or expression form. Used with
        /// value types, where assigning into a member of a query's returned copy would not update
        /// anything stored.
        /// </summary>
        private bool IsFirstLevelMemberAssignment(LanguageElement reference) {
            if(reference == null)
                return false;
            LanguageElement parent = reference.Parent;
            ElementReferenceExpression elemRefExpression = parent as ElementReferenceExpression;
            if(elemRefExpression == null)
                return false;
            Assignment assignment = elemRefExpression.Parent as Assignment;
            if(assignment != null)
                return assignment.LeftSide == elemRefExpression;
            AssignmentExpression assignmentExpression = elemRefExpression.Parent as AssignmentExpression;
            return assignmentExpression != null && assignmentExpression.LeftSide == elemRefExpression;
        }
        /// <summary>
        /// Returns false when the target is not an InitializedVariable or has no type reference;
        /// otherwise it resolves the declared type and lets DefaultValueGenerator decide.
        /// </summary>
        private bool IsValueType(RefactoringInfo info) {
            bool retVal = false;
            InitializedVariable variable = info.Target as InitializedVariable;
            if (variable == null)
                return retVal;
            ITypeReferenceExpression typeRef = variable.MemberTypeReference;
            if (typeRef == null)
                return retVal;
            ITypeElement decl = typeRef.GetDeclaration() as ITypeElement;
            return DefaultValueGenerator.IsValueType(decl);
        }
        /// <summary>
        /// Rejects null and literal initializers, and any creation expression: objects, arrays,
        /// stackalloc and array initializers. Each evaluation of a query over these would produce a
        /// fresh instance.
        /// </summary>
        private bool CanBeReplacedWithQuery(Expression expression) {
            return expression != null &&
                !IsSimpleExpression(expression) &&
                !IsStackAllocCreation(expression) &&
                !(expression is ObjectCreationExpression) &&
                !(expression is ArrayCreateExpression) &&
                !(expression is ArrayInitializerExpression);
        }
        /// <summary>
        /// A null info blocks the refactoring, while no references lets it through. Each reference
        /// is then checked: an indexer whose grandparent is a Property element blocks it, and so
        /// does a member assignment through a value-type local.
        /// </summary>
        private bool CheckParentsOfReferences(RefactoringInfo info) {
            if (info == null)
                return false;
            ArrayList references = info.References;
            if (references == null || references.Count == 0)
                return true;
            // Computed once outside the loop because it depends only on the target, not on each
            // reference.
            bool valueType = IsValueType(info);
            for (int i = 0; i < references.Count; i++) {
                LanguageElement refElem = references[i] as LanguageElement;
                if (refElem != null) {
                    LanguageElement parent = refElem.Parent;
                    if (parent is IndexerExpression) {
                        LanguageElement grandParent = parent.Parent;
                        if (grandParent.ElementType == LanguageElementType.Property)
                            return false;
                    }
                    if (valueType) {
                        if (IsFirstLevelMemberAssignment(refElem))
                            return false;
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// True only for a node in an ASP file that is not inside any AspScriptBlock; the generated
        /// member then has to go into new script code rather than through the picker.
        /// </summary>
        private bool NeedToAddScript(LanguageElement node) {
            if (node == null || node.FileNode == null)
                return false;
            SourceFile file = node.FileNode;
            return file != null && file.IsAspFile &&
                node.GetParent(LanguageElementType.AspScriptBlock) == null;
        }
        /// <summary>
        /// Bypasses the target picker. It drops an insertion point at the active element, stepping
        /// up from an HtmlElement to its parent, stores it, and applies with isScript set to true.
        /// </summary>
        private void InsertAspScriptCode() {
            TextDocument document = SolriNex.Documents.ActiveTextDocument;
            LanguageElement element = SolriNex.Source.Active;
            if (element is HtmlElement) {
                element = element.Parent;
            }
            TargetPickerOptions options = new TargetPickerOptions();
            TargetPickerLocation location = new TargetPickerLocation(element, options);
            EnvDTE.EditPoint editPoint = location.DropTargetEditPoint(document);
            SolriNex.Refactoring.StoreInsertionPoint(editPoint);
            ApplyRefactoring(location, true);
        }
        private void Refactor(TargetPickerLocation location) {
            Refactor(location, false);
        }
        /// <summary>
        /// Re-resolves _Variable if needed and returns silently when the caret is no longer on a
        /// usable local. Otherwise it logs the name and initializer and hands the work to
        /// RefactoringLogic.Apply together with _RefactoringInfo.
        /// </summary>
        private void Refactor(TargetPickerLocation location, bool isScript) {
            if (_Variable == null)
                InitializeVariable();
            if (_Variable == null)
                return;
            Expression initializer = _Variable.Expression;
            const string debugFormat = "Target:{0}";
            Log.SendMsg(debugFormat, _Variable.Name);
            const string debugFormat2 = "Initializer:{0}";
            Log.SendMsg(debugFormat2, initializer.ToString());
            TextDocument document = SolriNex.Documents.ActiveTextDocument;
            RefactoringLogic refactoringLogic = new RefactoringLogic();
            refactoringLogic.Apply(document, _Variable, location, _RefactoringInfo, isScript);
        }
        private void ApplyRefactoring(TargetPickerLocation location) {
            ApplyRefactoring(location, false);
        }
        /// <summary>
        /// Acquires the editor locks in this order: linked-identifier delete lock, source update,
        /// VB pretty-listing suppression, a named multi-file compound action, then a
        /// linked-identifier container group. The inner finally releases them in reverse even if
        /// Refactor throws, and it also deactivates the provider and clears _Variable. Exceptions
        /// are logged and not rethrown, and the log level is always restored.
        /// </summary>
        private void ApplyRefactoring(TargetPickerLocation location, bool isScript) {
            Log.IncreaseLevel("Replace Temp with Query refactoring");
            try {
                try {
                    SolriNex.LinkedIdentifiers.LockDelete();
                    SolriNex.Source.BeginUpdate();
                    SolriNex.VSSettings.SuppressVBPrettyListing();
                    ICompoundAction action1 = SolriNex.TextBuffers.NewMultiFileCompoundAction("Replace Temp with Query", true);
                    IMultiLidContainerGroup container = SolriNex.LinkedIdentifiers.OpenMultiLidContainerGroup();
                    try {
                        Refactor(location, isScript);
                    } finally {
                        container.Close();
                        action1.Close();
                        rpReplaceTempWithQuery.Deactivate();
                        SolriNex.VSSettings.RestoreVBPrettyListing();
                        SolriNex.Source.EndUpdate();
                        SolriNex.LinkedIdentifiers.UnlockDelete();
                        CleanUpVariable();
                    }
                } catch (Exception ex) {
                    Log.SendException("Replace Temp with Query refactoring has failed!", ex);
                }
            } finally {
                Log.DecreaseLevel();
            }
        }
        /// <summary>
        /// True if any parameter is out or ref; null or empty collections give false.
        /// </summary>
        private bool HasOutOrRefParameters(LanguageElementCollection parameters) {
            if (parameters == null || parameters.Count == 0)
                return false;
            foreach (Param param in parameters) {
                if (param.IsOutParam || param.IsReferenceParam)
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Applies only when the query will be a method; a property target always passes. Every
        /// non-null reference must then pass CanReplaceReferenceByMethod.
        /// </summary>
        private bool CanReplaceReferences(RefactoringInfo info) {
            if (!info.IsMethod)
                return true;
            ArrayList references = info.References;
            if(references == null)
                return true;
            int n = references.Count;
            for (int i = 0; i < n; i++) {
                LanguageElement refElement = references[i] as LanguageElement;
                if (refElement != null) {
                    if (!CanReplaceReferenceByMethod(refElement))
                        return false;
                }
            }
            return true;
        }
        /// <summary>
        /// A reference used as the operand of ++ or -- cannot become a method call, because the
        /// call result is not assignable.
        /// </summary>
        private bool CanReplaceReferenceByMethod(LanguageElement reference) {
            if (reference == null)
                return false;
            if (reference.Parent is UnaryIncrement)
                return false;
            if(reference.Parent is UnaryDecrement)
                return false;
            return true;
        }
        /// <summary>
        /// True when the initializer is an assignment expression or FindChildByElementType finds
        /// one under it. Moving such an initializer into a query would repeat its side effect on
        /// every call.
        /// </summary>
        private bool ContainsAssignmentExpressions(RefactoringInfo info) {
            if (info == null)
                return false;
            LanguageElement initializer = info.Initializer;
            if (initializer == null)
                return false;
            if (initializer.ElementType == LanguageElementType.AssignmentExpression)
                return true;
            if (initializer.FindChildByElementType(LanguageElementType.AssignmentExpression) != null)
                return true;
            return false;
        }
        #endregion

        #region rpReplaceTempWithQuery
        /// <summary>
        /// Starts at None and returns at the first failed check, so Available is set only when
        /// every check passes. The cheap syntactic checks come first, and RefactoringInfo is built
        /// (with false) only after they succeed.
        /// </summary>
        private void rpReplaceTempWithQuery_CheckAvailability(object sender, CheckAvailabilityEventArgs ea) {
            ea.Availability = RefactoringAvailability.None;
            if(ea.TextView == null)
                return;
            LanguageElement codeActive = ea.CodeActive;
            if(codeActive == null)
                return;
            InitializedVariable variable = null;
            if(codeActive is InitializedVariable)
                variable = codeActive as InitializedVariable;
            if(variable == null)
                return;

            // Short-form initializations, fields and anonymous-method initializers are not
            // offered.
            if(variable.IsShortInitialize)
                return;

            if(variable.IsField)
                return;

            if (variable.Expression is AnonymousMethodExpression)
                return;

            TextViewSelection selection = ea.TextView.Selection;
            // A selection is allowed only when it covers exactly the variable's name.
            if(selection.Exists && selection.LogicalRange != codeActive.NameRange)
                return;

            // The caret must sit within the variable's name, not elsewhere in the declaration.
            if(!variable.NameRange.Contains(ea.Caret))
                return;
            LanguageElement parent = variable.Parent;
            if (parent.DetailNodes.Contains(variable))
                return;
            if (!CanBeReplacedWithQuery(variable.Expression))
                return;

            // Re-resolved through GetActiveVariable so that the builder receives the same element
            // Execute will later use.
            InitializedVariable targetElement = GetActiveVariable();
            RefactoringInfoBuilder infoBuilder = new RefactoringInfoBuilder(ea.TextDocument, targetElement);
            RefactoringInfo info = infoBuilder.BuildRefactoringInfo(false);
            if (!CheckParentsOfReferences(info))
                return;
            if (ContainsAssignmentExpressions(info))
                return;

            // The generated signature cannot carry pin_ptr pointers, anonymous types, or out/ref
            // parameters, so any of these blocks the refactoring.
            if (ParametersHelper.HasPinPtrPointers(info.ReturnType, info.Parameters))
                return;
            if (SolriNex.Source.ContainsAnonymousType(info.ReturnType))
                return;
            if(SolriNex.Source.ContainsAnonymousType(info.Parameters))
                return;
            if (HasOutOrRefParameters(info.Parameters))
                return;

            if(!CanReplaceReferences(info))
                return;

            ea.Availability = RefactoringAvailability.Available;
        }
        /// <summary>
        /// Activates the provider first; the catch deactivates it and rethrows, so a failure here
        /// does not leave it active. After tpPicker.Start the session continues in
        /// tpPicker_TargetSelected or tpPicker_Canceled.
        /// </summary>
        private void rpReplaceTempWithQuery_Execute(object sender, ApplyRefactoringEventArgs ea) {
            rpReplaceTempWithQuery.Activate();
            try {
                InitializeVariable();
                tpPicker.Options.UseFullBlock = true;
                TextView txtView = SolriNex.TextViews.Active;
                TextDocument txtDoc = txtView.TextDocument;
                RefactoringInfoBuilder infoBuilder = new RefactoringInfoBuilder(txtDoc, _Variable);
                // Built with true here, while CheckAvailability builds with false.
                _RefactoringInfo = infoBuilder.BuildRefactoringInfo(true);
                // In ASP markup outside a script block, the code is inserted straight away and the
                // picker is never started.
                if (NeedToAddScript(_Variable)) {
                    InsertAspScriptCode();
                    return;
                }
                // The picker shows the hint whose accept row matches the kind of member that will
                // be declared.
                if (_RefactoringInfo.IsProperty)
                    tpPicker.ShortcutsHint = keyHntReplaceTempWithProperty;
                else
                    tpPicker.ShortcutsHint = keyHntReplaceTempWithMethod;                
                // Picking starts from the enclosing member, and code is inserted after the chosen
                // context.
                tpPicker.Start(txtView, GetParentMethodOrPropertyOrEvent(_Variable), InsertCode.AfterContext);
            } catch {
                rpReplaceTempWithQuery.Deactivate();
                throw;
            }
        }
        /// <summary>
        /// ApplyRefactoring already clears _Variable and deactivates the provider, so only the info
        /// is reset here.
        /// </summary>
        private void tpPicker_TargetSelected(object sender, TargetSelectedEventArgs ea) {
            ApplyRefactoring(ea.Location);
            _RefactoringInfo = null;
        }
        /// <summary>
        /// Undoes what Execute set up, without touching the document.
        /// </summary>
        private void tpPicker_Canceled(object sender, EventArgs e) {
            CleanUpVariable();
            rpReplaceTempWithQuery.Deactivate();
            _RefactoringInfo = null;
        }
        #region Preview
        /// <summary>
        /// Returns without opening any window when there is no variable, initializer or info. The
        /// calling code has its «Link», «MultiLink» and ««name»» markers removed. With no preview
        /// ranges, one window opens at the top of the initializer; otherwise one window opens per
        /// range, each showing the same code.
        /// </summary>
        private void CreateCodePreviewWindow(PrepareRefactoringPreviewEventArgs ea, RefactoringInfo info) {
            if (_Variable == null || _Variable.Expression == null || info == null)
                return;
                
            _CodePreviewWindows = new ArrayList();
            string code = info.CallingCodeExpansion;
            SolriNex.StrUtil.RemoveTextTags(ref code, "«Link(", ")»");
            SolriNex.StrUtil.RemoveTextTags(ref code, "«MultiLink(", ")»");
            SolriNex.StrUtil.RemoveTextTags(ref code, "««name", "name»»");
            if (_PreviewRanges == null || _PreviewRanges.Count == 0) {
                CodePreviewWindow window1 = new CodePreviewWindow(ea.TextView, _Variable.Expression.Range.Top);
                window1.AddCode(code);
                window1.ShowPreview();
                _CodePreviewWindows.Add(window1);
                return;
            }
            for (int i = 0; i < _PreviewRanges.Count; i++) {
                SourceRange range = (SourceRange)_PreviewRanges[i];
                CodePreviewWindow window = new CodePreviewWindow(ea.TextView, range.Top);
                window.AddCode(code);
                window.ShowPreview();
                _CodePreviewWindows.Add(window);
            }
        }
        /// <summary>
        /// Hides each stored window and drops the list, so a second call does nothing.
        /// </summary>
        private void HidePreviewCodeWindows() {
            if (_CodePreviewWindows != null) {
                for (int i = 0; i < _CodePreviewWindows.Count; i++) {
                    CodePreviewWindow window = (CodePreviewWindow)_CodePreviewWindows[i];
                    if (window != null)
                        window.HidePreview();
                }
                _CodePreviewWindows = null;
            }
        }
        /// <summary>
        /// Works from a fresh RefactoringInfo rather than _RefactoringInfo, which does not exist
        /// until Execute runs. The ranges must be stored before InvalidatePreviews and the paint
        /// handler use them.
        /// </summary>
        private void rpReplaceTempWithQuery_PreparePreview(object sender, PrepareRefactoringPreviewEventArgs ea) {
            InitializeVariable();
            if (_Variable == null)
                return;
            RefactoringInfoBuilder infoBuilder = new RefactoringInfoBuilder(ea.TextDocument, _Variable);
            RefactoringInfo info = infoBuilder.BuildRefactoringInfo(true);
            RefactoringLogic refactoringLogic = new RefactoringLogic();
            _PreviewRanges = refactoringLogic.GetRangesToReplace(ea.TextDocument, info);
            if (!_HandlingEditorForegroundPaint) {
                _HandlingEditorForegroundPaint = true;
                EventNexus.EditorPaintForeground += new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
            }
            InvalidatePreviews(ea);
            CreateCodePreviewWindow(ea, info);
        }
        /// <summary>
        /// The order matters here. Windows are hidden and painting stops, then the invalidation
        /// runs while _Variable is still set, because InvalidatePreviews returns early on null.
        /// Only after that are the shared fields cleared.
        /// </summary>
        private void rpReplaceTempWithQuery_HidePreview(object sender, HideRefactoringPreviewEventArgs ea) {
            HidePreviewCodeWindows();
            if (_HandlingEditorForegroundPaint) {
                _HandlingEditorForegroundPaint = false;
                EventNexus.EditorPaintForeground -= new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
            }
            InvalidatePreviews(ea);
            CleanUpVariable();
            _PreviewRanges = null;
        }
        /// <summary>
        /// Each rectangle grows by two space widths on the left and right and one line height on
        /// the top and bottom. With a SpaceWidth of 7 and a LineHeight of 16, a rectangle 100 wide
        /// and 16 high becomes 128 wide and 48 high, so marks drawn just outside the text are
        /// repainted too.
        /// </summary>
        private void InvalidatePreviews(RefactoringPreviewEventArgs ea) {
            if (_Variable == null || _Variable == null)
                return;
            int inflateSize = ea.TextView.SpaceWidth * 2;
            int lineHeight = ea.TextView.LineHeight;
            Rectangle rect = ea.TextView.GetRectangleFromLanguageElement(_Variable);
            rect.Inflate(inflateSize, lineHeight);
            ea.TextView.Invalidate(rect);
            if (_PreviewRanges != null) {
                for (int i = 0; i < _PreviewRanges.Count; i++) {
                    SourceRange range = (SourceRange)_PreviewRanges[i];
                    Rectangle startRect = ea.TextView.GetRectangleFromRange(range);
                    startRect.Inflate(inflateSize, lineHeight);
                    ea.TextView.Invalidate(startRect);
                }
            }
        }
        /// <summary>
        /// With no reference ranges, it marks the insert point at the top of the initializer and
        /// strikes through the initializer. Otherwise it strikes through the whole declaration,
        /// then marks and strikes each range that will be replaced.
        /// </summary>
        private void EventNexus_EditorPaintForeground(EditorPaintEventArgs ea) {
            if (_Variable == null || _Variable.Expression == null)
                return;
            InsertSymbol symbol = new InsertSymbol();
            symbol.TextView = ea.TextView;
            symbol.FillColor = RefactorColors.InsertSymbol;                        
            StrikeThrough strikeThroughPainter = new StrikeThrough();
            strikeThroughPainter.TextView = ea.TextView;
            strikeThroughPainter.FillColor = RefactorColors.StrikeThrough;
            SourceRange range = _Variable.Expression.Range.LogicalRange;
            if (_PreviewRanges == null || _PreviewRanges.Count == 0) {
                symbol.Point = range.Top;
                symbol.Paint(ea.Graphics);

                strikeThroughPainter.Range = range;
                strikeThroughPainter.Paint(ea.Graphics);
            }
            else {
                strikeThroughPainter.Range = _Variable.Range;
                strikeThroughPainter.Paint(ea.Graphics);
            }
            if (_PreviewRanges != null) {
                for (int i = 0; i < _PreviewRanges.Count; i++) {
                    SourceRange currRange = (SourceRange)_PreviewRanges[i];
                    symbol.Point = currRange.Top;
                    symbol.Paint(ea.Graphics);

                    strikeThroughPainter.Range = currRange;
                    strikeThroughPainter.Paint(ea.Graphics);
                }
            }
        }
        #endregion
        #endregion
    }
}
