/*
 * Splits one CSS style rule into two new class rules, either at the caret's property or around a
 * selected set of properties. The refactoring provider built in InitializeComponent sends
 * availability, preview, hide-preview and apply events to the private handlers here. Both
 * PreparePreview and DoSplitStyle go through GetSplitsCode, which names the two rules, shares out
 * the parent's properties and generates their text. Apply replaces the parent rule's text with
 * that generated text. The preview fields are set in PreparePreview and cleared in HidePreview,
 * which also detaches the paint handler that PreparePreview attached.
 */
#region Using directives



using System;

using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections;

using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.UserControls;
using DevExpress.Refactor.Core;
using DevExpress.Refactor.Core.ASP;


using DevExpress.Refactor.Core.UI;

#endregion

namespace MergeStyles
{
    public class SplitStylePlugIn : StandardPlugIn
    {
        
        
        #region Member variables
        private IContainer components;
        /// <summary>
        /// Preview window created by PreparePreview; HidePreview hides it and sets it back to null.
        /// </summary>
        private CodePreviewWindow _SplitPreview;
        /// <summary>
        /// Range of the rule being replaced, struck through while the preview shows and used to
        /// work out the area to repaint; it is only assigned when the paint handler is first
        /// attached.
        /// </summary>
        private SourceRange _StrikeThroughRange;
        /// <summary>
        /// Keeps the paint handler from being attached twice or detached when it was never
        /// attached.
        /// </summary>
        private bool _HandlingEditorForegroundPaint;
        /// <summary>
        /// Provider created in InitializeComponent, owned by the components container and wired to
        /// the handlers below.
        /// </summary>
        private RefactoringProvider rpSplitStyle;
        #endregion


        #region InitializePlugIn
        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }
        #endregion
        #region FinalizePlugIn
        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }
        #endregion

        #region Support functions

        /// <summary>
        /// Removes every control character, including CR, LF and tab, so the generated rule comes
        /// back on one line; for example "a {\r\n\tcolor:red;\r\n}" becomes "a {color:red;}".
        /// addReturn then appends CRLF. Null or empty input returns an empty string even when
        /// addReturn is true.
        /// </summary>
        private string FormatCode(string code, bool addReturn)
        {
            if(String.IsNullOrEmpty(code)) return String.Empty;
            string formattedCode = String.Empty;
            foreach(char c in code)
                if (!Char.IsControl(c))
                    formattedCode += c;
            if(addReturn) formattedCode += "\r\n";
            return formattedCode;
        }

        /// <summary>
        /// Tries the class names divStyle1, divStyle2 and so on as the rule's first selector until
        /// LinkFinder reports no references to it in the active file. It returns the number kept.
        /// skipNumber steps over the number already taken by the first split: with a skip of 1,
        /// counter goes 1, is bumped to 2, and divStyle2 is tried first. A null rule returns 0 and
        /// changes nothing. The rule must already have at least one selector.
        /// </summary>
        private int GetValidName(CssStyleRule rule, int skipNumber)
        {
            if(rule == null) return 0;
            string styleName = "divStyle";
            LinkFinder linkFinder = new LinkFinder();
            int counter = 0;
            do {
                ++counter;
                if(counter == skipNumber) ++counter;
                rule.Selectors[0].Name = styleName + counter.ToString();
                rule.Selectors[0].SelectorType = CssSelectorType.Class;
            }
            while(
                linkFinder.ParentHaveReferenses("", SolriNex.Source.Active.FileNode, rule, 0)
                );
            return counter;
        }

        /// <summary>
        /// Returns true only when every selected node is a property declaration or sits inside one,
        /// and at least one but fewer than all of the parent's properties are selected. With three
        /// properties, selecting two passes and selecting all three fails. Nodes inside a
        /// declaration are accepted but add nothing to the list.
        /// </summary>
        private bool IsValidSelection(LanguageElement[] selectedNodes, CssStyleRule parent, out ArrayList selectedProperties)
        {
            selectedProperties = new ArrayList();
            if (selectedNodes == null || selectedNodes.Length < 1) return false;
            foreach(LanguageElement leChild in selectedNodes)
            {
                if(leChild is CssPropertyDeclaration || leChild.Parent is CssPropertyDeclaration)
                {
                    if(leChild is CssPropertyDeclaration)
                        selectedProperties.Add(leChild as CssPropertyDeclaration);
                }
                else
                    return false;
            }
            if(selectedProperties.Count < 1 || selectedProperties.Count >= parent.PropertiesCount)
                return false;
            return true;
        }

        /// <summary>
        /// Without a valid selection, properties before the active one go to the first rule and the
        /// active one onward go to the second. For color, width, margin with the caret on width,
        /// the first rule gets color and the second gets width and margin. With a selection, the
        /// selected properties go first in selection order and the rest of the parent's properties
        /// go second.
        /// </summary>
        private void AddProperties(LanguageElement active, CssStyleRule parent, LanguageElement[] selectedNodes, CssStyleRule firstSplit, CssStyleRule secondSplit)
        {
            ArrayList selectedProperties;
            bool reachActive = false;
            if(!IsValidSelection(selectedNodes, parent, out selectedProperties))
            {
                foreach(LanguageElement property in parent.Properties)
                {
                    if(property == active)
                        reachActive = true;
                    if(!reachActive)
                        firstSplit.Properties.Add(property);
                    else
                        secondSplit.Properties.Add(property);
                }
            }
            else
            {
                foreach(LanguageElement property in selectedProperties)
                    firstSplit.Properties.Add(property);
                foreach(CssPropertyDeclaration oldProperty in parent.Properties)
                {
                    bool containsProperty = false;
                    foreach(CssPropertyDeclaration newProperty in selectedProperties)
                    {
                        // Properties are matched by name and by Values.Equals, not by reference,
                        // so any parent property equal to a selected one is kept out of the second
                        // rule.
                        if(oldProperty.Name == newProperty.Name && oldProperty.Values.Equals(newProperty.Values))
                            containsProperty = true;
                    }
                    if(!containsProperty)
                        secondSplit.Properties.Add(oldProperty);
                }
            }
        }

        /// <summary>
        /// The first rule is named before the second so its number can be passed as skipNumber.
        /// Only the first rule's code gets a trailing CRLF, so the joined text puts the second rule
        /// on the next line.
        /// </summary>
        private void GetSplitsCode(LanguageElement active, CssStyleRule parent, LanguageElement[] selectedNodes,
            out string firstSplitCode, out string secondSplitCode)
        {
            CssStyleRule firstSplit = new CssStyleRule();
            firstSplit.Selectors.Add(new CssSelector());
            int skipNumber = GetValidName(firstSplit, 0);
            CssStyleRule secondSplit = new CssStyleRule();
            secondSplit.Selectors.Add(new CssSelector());
            GetValidName(secondSplit, skipNumber);
            AddProperties(active, parent, selectedNodes, firstSplit, secondSplit);

            string newStyleFirst = SolriNex.Language.GenerateElement(firstSplit);
            firstSplitCode = this.FormatCode(newStyleFirst, true);
            string newStyleSecond = SolriNex.Language.GenerateElement(secondSplit);
            secondSplitCode = this.FormatCode(newStyleSecond, false);
        }

        private void DoRefactoring(TextDocument document, LanguageElement active, CssStyleRule parent, LanguageElement[] selectedNodes)
        {
            // Returns only when both arguments are null; DoSplitStyle has already rejected a null
            // active element and a null parent.
            if(active == null && parent == null)
                return;
            string newStyleFirstCode;
            string newStyleSecondCode;
            GetSplitsCode(active, parent, selectedNodes, out newStyleFirstCode, out newStyleSecondCode);
            
            // The start point is read before DeleteText removes the rule, and the new text is
            // inserted where the parent rule began.
            SourcePoint ipInsert = parent.Range.Start;
            document.DeleteText(parent.Range);
            SourceRange newTextRange = document.InsertText(ipInsert, newStyleFirstCode);
            // The second rule goes exactly where the first insert ended, so it starts on the line
            // after the first rule.
            SourceRange fullTextRange = document.InsertText(
                newTextRange.End,
                newStyleSecondCode);
            // One range covers both insertions so a single Format call lays out both new rules.
            SourceRange fullInsertedRange = new SourceRange(newTextRange.Start, fullTextRange.End);
            document.Format(fullInsertedRange);
        }

        /// <summary>
        /// When the caret element sits inside a property declaration, the declaration is returned
        /// so callers can compare it with the rule's properties.
        /// </summary>
        private LanguageElement GetActiveElement(LanguageElement activeCode)
        {
            if(activeCode == null)
                return null;
            LanguageElement active = activeCode;
            if(active.Parent is CssPropertyDeclaration)
                return active.Parent;
            return active;
        }

        private void DoSplitStyle(ApplyRefactoringEventArgs ea)
        {
            // Does nothing unless the resolved element's parent is a CssStyleRule.
            LanguageElement active = this.GetActiveElement(ea.CodeActive);
            if (active == null) return;
            CssStyleRule parent = active.Parent as CssStyleRule;
            if (parent == null)
                return;
            this.DoRefactoring(ea.TextDocument, active, parent, ea.SelectedNodes);
        }

        #endregion

        #region Event handlers

        void EventNexus_EditorPaintForeground(EditorPaintEventArgs ea)
        {
            // A new StrikeThrough is made and disposed on every foreground paint and draws over
            // _StrikeThroughRange while the handler is attached.
            using(StrikeThrough strikeThrough = new StrikeThrough())
            {
                strikeThrough.TextView = ea.TextView;
                strikeThrough.FillColor = RefactorColors.StrikeThrough;
                strikeThrough.Range = _StrikeThroughRange;
                strikeThrough.Paint(ea.Graphics);
            }
        }
        
        
        #region InvalidatePreviews
        /// <summary>
        /// Rectangle.Inflate grows each side, so the area gains four space widths in width and two
        /// line heights in height around the struck-through rule.
        /// </summary>
        private void InvalidatePreviews(RefactoringPreviewEventArgs ea)
        {
            Rectangle rect = ea.TextView.GetRectangleFromRange(_StrikeThroughRange);
            int xInflate = ea.TextView.SpaceWidth*2;
            int yInflate = ea.TextView.LineHeight;
            rect.Inflate(xInflate, yInflate);
            ea.TextView.Invalidate(rect);
        }
        #endregion
        #region PreparePreview
        private void PreparePreview(PrepareRefactoringPreviewEventArgs ea)
        {
            TextDocument td = ea.TextDocument;
            TextSelection ts = td.ActiveView.Selection;

            string firstSplitCode;
            string secondSplitCode;
            LanguageElement leActive = this.GetActiveElement(ea.CodeActive);
            // Direct cast with no null check: it relies on the availability check having passed
            // for this element.
            CssStyleRule parent = (CssStyleRule)leActive.Parent;
            this.GetSplitsCode(leActive, parent, ea.SelectedNodes, out firstSplitCode, out secondSplitCode);

            string fullCode = firstSplitCode + secondSplitCode;
            _SplitPreview = new CodePreviewWindow();
            _SplitPreview.InsertionPoint = parent.Range.Start;
            _SplitPreview.AddCode(fullCode);
            _SplitPreview.ShowPreview();

            // If the handler is already attached, _StrikeThroughRange keeps its earlier value.
            if (!_HandlingEditorForegroundPaint)
            {
                _StrikeThroughRange = parent.Range;
                _HandlingEditorForegroundPaint = true;
                EventNexus.EditorPaintForeground +=new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
            }

            InvalidatePreviews(ea);
        }
        #endregion
        #region HidePreview
        private void HidePreview(HideRefactoringPreviewEventArgs ea)
        {
            if(_SplitPreview != null)
            {
                _SplitPreview.HidePreview();
                _SplitPreview = null;
            }
            // Detaching only when the flag is set keeps subscriptions and removals paired.
            if (_HandlingEditorForegroundPaint)
            {
                _HandlingEditorForegroundPaint = false;
                EventNexus.EditorPaintForeground -=new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
            }

            // Repaints the old strike-through area so the line disappears once the handler is
            // gone.
            InvalidatePreviews(ea);
        }
        #endregion

        #region GetAvailability
        private RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea)
        {
            ArrayList SelectedProperties;
            TextSelection textSelection = SolriNex.Selection.Active;
            LanguageElement active = this.GetActiveElement(ea.CodeActive);
            if (active == null)
                return RefactoringAvailability.Unavailable;
            // A valid multi-property selection only needs the reference check. The caret rules below apply
            // only when there is no such selection.
            if( this.IsValidSelection(ea.SelectedNodes, active.Parent as CssStyleRule, out SelectedProperties))
                return new LinkFinder().ParentHaveReferenses(ea.ActiveLanguage, ea.Element.FileNode, (CssStyleRule)active.Parent, 0)
                    ? RefactoringAvailability.Unavailable : RefactoringAvailability.Available;
            // Without a valid property selection, the caret path needs an empty text selection and
            // a property declaration at the caret.
            if (textSelection.IsEmpty == false)
                return RefactoringAvailability.Unavailable;
            if (!(active is CssPropertyDeclaration))
                return RefactoringAvailability.Unavailable;
            CssStyleRule parent = (CssStyleRule)active.Parent;
            int cssPropertyPos = 0;
            // Counts the properties that come before the active one; the active one is always
            // found because it is a child of parent.
            foreach(LanguageElement leProperty in parent.Properties)
            {
                if(leProperty == active)
                    break;
                ++cssPropertyPos;
            }
            // Position 0 is the first property, and splitting there would leave the first rule
            // empty. The caret on the second property gives 1 and passes.
            if (cssPropertyPos < 1)
                return RefactoringAvailability.Unavailable;
            LinkFinder linkFinder = new LinkFinder();
            // A rule that LinkFinder reports as referenced is never offered for splitting.
            if(linkFinder.ParentHaveReferenses(ea.ActiveLanguage, ea.Element.FileNode, parent, 0))
                return RefactoringAvailability.Unavailable;
            return RefactoringAvailability.Available;
        }

        #endregion

        #region Refactor Event Handlers
        private void rpSplitStyle_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
        {
            ea.Availability = this.GetAvailability(ea);
        }
        #endregion
        #region Apply
        private void rpSplitStyle_Apply(object sender, ApplyRefactoringEventArgs ea)
        {
            this.DoSplitStyle(ea);
        }

        private void rpSplitStyle_PreparePreview(object sender, PrepareRefactoringPreviewEventArgs ea)
        {
            this.PreparePreview(ea);
        }

        private void rpSplitStyle_HidePreview(object sender, HideRefactoringPreviewEventArgs ea)
        {
            this.HidePreview(ea);
        }
        #endregion
        #region LanguageSupported
        private void rpSplitStyle_LanguageSupported(LanguageSupportedEventArgs ea)
        {
            // Handled is true only for the language IDs "HTML", "HTML/XML" and "CSS".
            ea.Handled = ea.LanguageID == "HTML" || ea.LanguageID == "HTML/XML" || ea.LanguageID == "CSS";
        }
        #endregion
        
        #endregion

        #region UI

        public SplitStylePlugIn()
        {
            // This call is required by the Designer.
            InitializeComponent();
            // Add any constructor code after InitializeComponent call
            this.LoadUserInterfaceText();
        }
        /// <summary>
        /// Overwrites the designer placeholder strings with the UI resource texts, so it must run
        /// after InitializeComponent has created rpSplitStyle.
        /// </summary>
        public void LoadUserInterfaceText()
        {
            this.rpSplitStyle.Description = DevExpress.Refactor.Core.UI.SplitStyle.Description;
            this.rpSplitStyle.ProviderName = DevExpress.Refactor.Core.UI.SplitStyle.Name;
            this.rpSplitStyle.ActionHintText = DevExpress.Refactor.Core.UI.SplitStyle.Name;
        }
        /// <summary>
        /// Disposing the components container also disposes rpSplitStyle, which was created inside
        /// it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
                if (disposing && (components != null))
                    components.Dispose();
            base.Dispose(disposing);
        }
        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.rpSplitStyle = new RefactoringProvider(this.components);
            ((ISupportInitialize)(this.rpSplitStyle)).BeginInit();
            ((ISupportInitialize)(this)).BeginInit();
            // 
            // rpSplitStyle
            // 
            this.rpSplitStyle.ActionHintText = "$Splitstile";
            this.rpSplitStyle.AutoActivate = true;
            this.rpSplitStyle.AutoUndo = true;
            this.rpSplitStyle.Description = "$Breaks an existing style at the caret into two styles.";
            this.rpSplitStyle.ProviderName = "$SplitStyle";
            this.rpSplitStyle.Register = true;
            this.rpSplitStyle.LanguageSupported += new LanguageSupportedEventHandler(this.rpSplitStyle_LanguageSupported);
            this.rpSplitStyle.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpSplitStyle_Apply);
            this.rpSplitStyle.HidePreview += new HideRefactoringPreviewEventHandler(this.rpSplitStyle_HidePreview);
            this.rpSplitStyle.CheckAvailability += new CheckAvailabilityEventHandler(this.rpSplitStyle_CheckAvailability);
            this.rpSplitStyle.PreparePreview += new PrepareRefactoringPreviewEventHandler(this.rpSplitStyle_PreparePreview);
            ((ISupportInitialize)(this.rpSplitStyle)).EndInit();
            ((ISupportInitialize)(this)).EndInit();

        }
        #endregion
        #endregion
    }
}
