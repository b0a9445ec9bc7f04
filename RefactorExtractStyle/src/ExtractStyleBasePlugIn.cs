/*
 * Turns an HTML style attribute, or a selected part of its value, into a style definition and
 * replaces the attribute with a generated one, while showing a live preview before the change.
 * Subclasses supply the style and attribute definitions through the virtual methods; the base
 * versions return null or an empty range, so Apply and PreparePreview stop early unless these are
 * overridden. PreparePreview subscribes to editor foreground painting, builds strike-through and
 * insert markers and opens code preview windows, and HidePreview closes those windows and
 * unsubscribes. Options are loaded on first use and reloaded when the extract-style options page
 * changes.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.Refactor.Core;
using DevExpress.Refactor.Core.ASP;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.UserControls;

namespace Refactor_ExtractStyle {
    public class ExtractStyleBasePlugIn : StandardPlugIn {
        /// <summary>
        /// Set while EventNexus_EditorPaintForeground is subscribed, so PreparePreview adds the
        /// handler only once and HidePreview removes it only if it was added.
        /// </summary>
        protected bool _HandlingEditorForegroundPaint;
        protected CodePreviewWindow _StylePreviewWindow;
        protected CodePreviewWindow _AttributePreviewWindow;

        /// <summary>
        /// Created by CreatePreviewElements and drawn by the paint handler; they are assigned only
        /// on the first PreparePreview that subscribes the handler.
        /// </summary>
        private InsertSymbol _InsertSymbol;
        private StrikeThrough _StrikeThrough;
        protected StyleScopesOptions _Options;

        /// <summary>
        /// Loads the options on first access through LoadOptions, so callers never see a null value
        /// unless OptExtractStyle.LoadOptions returns one.
        /// </summary>
        protected StyleScopesOptions Options {
            get {
                if (_Options == null)
                    LoadOptions();
                return _Options;
            }
        }

        #region Virtual Methods
        /// <summary>
        /// The base returns null, which makes Apply and PreparePreview return before any edit or
        /// preview.
        /// </summary>
        protected virtual AttributeDefinition CreateAttributeDefinition(String Value) {
            return null;
        }

        /// <summary>
        /// When only part of the value is replaced, the rest of the original attribute follows the
        /// insertion point, so a trailing space keeps the new attribute apart from it.
        /// </summary>
        protected virtual void InsertAttributeDefinition(TextDocument doc, HtmlAttribute attribute, AttributeDefinition attributeDef, SourcePoint NewAttributeSourcePoint, bool isPartialSelection) {
            if (doc == null || attribute == null || attributeDef == null || NewAttributeSourcePoint == SourcePoint.Empty)
                return;

            doc.InsertText(NewAttributeSourcePoint, attributeDef.AttributeString + ((isPartialSelection) ? " " : String.Empty));
        }

        protected virtual SourceRange GetIDNameRange(HtmlAttribute attribute, bool currentElementHasID, AttributeDefinition attributeDef, SourcePoint NewAttributeSourcePoint) {
            return SourceRange.Empty;
        }

        protected virtual StyleDefinition CreateStyleDefinition(TextDocument doc, HtmlAttribute attribute, TextViewSelection selection) {
            return null;
        }
        #endregion

        #region Validation
        /// <summary>
        /// Requires the attribute name to be "style", compared case-insensitively, and then accepts
        /// a bare caret, a selection of the whole attribute or whole value, or a selection inside
        /// the value range that AspHelper accepts as a partial selection; a selection reaching
        /// outside the value is rejected.
        /// </summary>
        protected bool IsValidStyleAttributeSelection(HtmlAttribute attribute, TextViewSelection selection) {
            if (attribute == null || selection == null)
                return false;

            bool isValidStyleAttributeSelection = false;

            if (attribute == null || String.Compare(attribute.Name, "style", true) != 0)
                return false;

            // Empty selection text means only a caret, in which case the whole attribute is
            // extracted.
            if (selection.Text == String.Empty)
                isValidStyleAttributeSelection = true;

            if (!isValidStyleAttributeSelection && selection.Exists && selection.LogicalRange == attribute.Range)
                isValidStyleAttributeSelection = true;

            if (!isValidStyleAttributeSelection && selection.Exists) {
                if (!attribute.ValueRange.Contains(selection.LogicalRange))
                    return false;
            }

            if (!isValidStyleAttributeSelection && selection.Exists && WholeValueSelected(attribute, selection))
                isValidStyleAttributeSelection = true;

            if (!isValidStyleAttributeSelection && selection.Exists)
                isValidStyleAttributeSelection = AspHelper.IsPartialSelectionValid(attribute);

            return isValidStyleAttributeSelection;
        }
        #endregion

        #region Options
        protected void LoadOptions() {
            _Options = OptExtractStyle.LoadOptions();
        }
        #endregion

        #region Code Generation Helpers
        /// <summary>
        /// Accepts the attribute itself, a child of it, or a CSS property declaration whose
        /// grandparent is the attribute; the attribute name is not checked here.
        /// </summary>
        protected HtmlAttribute GetStyleAttribute(LanguageElement element) {
            if (element == null)
                return null;

            HtmlAttribute attribute = element as HtmlAttribute;
            if (attribute == null) {
                if (element.Parent is HtmlAttribute)
                    attribute = element.Parent as HtmlAttribute;
                else if (element.Parent is CssPropertyDeclaration)
                    attribute = element.Parent.Parent as HtmlAttribute;
            }

            return attribute;
        }
        #endregion

        #region Apply
        protected void Apply(ApplyRefactoringEventArgs ea) {
            TextDocument doc = ea.TextDocument;
            HtmlAttribute attribute = GetStyleAttribute(ea.Element);

            if (attribute == null)
                return;

            HtmlElement head = AspHelper.GetHeadElement((SourceFile)doc.FileNode);

            if (head == null)
                return;

            // Bound to the document so the range follows the edits below and can be formatted
            // after the style is inserted.
            SourceRange originalHeadRange = head.Range;
            originalHeadRange.BindToCode(doc);

            StyleDefinition styleDef = CreateStyleDefinition(doc, attribute, ea.TextView.Selection);
            if (styleDef == null)
                return;

            AttributeDefinition attributeDef = CreateAttributeDefinition(styleDef.StyleName);
            if (attributeDef == null)
                return;

            // The insertion point is taken before deletion; the deleted text starts at or after
            // this point, so the point stays valid.
            SourcePoint NewStyleAttributeSourcePoint = attribute.Range.Start;
            SourceRange originalStyleAttributeRange = attribute.Range;
            originalStyleAttributeRange.BindToCode(doc);
            bool isPartialAttributeSelected = IsPartialAttributeSelected(attribute, ea.TextView.Selection);

            // A partial selection removes only the selected text and leaves the rest of the
            // attribute in place; otherwise the whole attribute is removed.
            if (isPartialAttributeSelected)
                doc.DeleteText(ea.TextView.Selection.Range);
            else
                doc.DeleteText(attribute.Range);

            InsertAttributeDefinition(doc, attribute, attributeDef, NewStyleAttributeSourcePoint, isPartialAttributeSelected);

            SolriNex.Markers.Drop(doc, NewStyleAttributeSourcePoint, MarkerStyle.System, 0, false, true);

            bool currentElementHasID = AspHelper.HasIDAttribute(attribute.Parent as HtmlElement);
            // Bound so the identifier range keeps its position when styleDef.Insert adds text
            // earlier in the document.
            SourceRange idNameRange = GetIDNameRange(attribute, currentElementHasID, attributeDef, NewStyleAttributeSourcePoint);
            idNameRange.BindToCode(doc);

            styleDef.Insert();

            ILinkedIdentifierList lidl = AspHelper.CreateNewLIDList(doc);

            if (lidl == null)
                return;

            // Formats the head section that received the new style, using the bound range that now
            // covers the inserted text.
            doc.Format(originalHeadRange);

            lidl.Add(idNameRange);
            idNameRange.RemoveBinding();

            attribute.Range.RemoveBinding();
            originalHeadRange.RemoveAllBindings();

            // Reparses so the lookup below finds the style just inserted instead of the stale
            // parse tree.
            SolriNex.Source.ParseIfTextChanged();

            SourceFile file = (SourceFile)SolriNex.Source.ActiveFileNode;

            if (file == null)
                return;

            // The style is searched in the scope chosen in the options; if it cannot be found,
            // linked editing keeps only the identifier range.
            SourceRange styleRange = AspHelper.GetStyleDefinitionRange(Options.StyleScope, file, styleDef.StyleName, styleDef.CssClassIndicator, styleDef.ElementType);

            if (styleRange.IsEmpty)
                return;

            lidl.Add(styleRange);

            // Selecting the style range and adding it to the linked list lets both occurrences be
            // edited together.
            ea.TextDocument.Selection.Select(styleRange);

            lidl.Invalidate();
        }

        /// <summary>
        /// Returns the selected text for a partial selection, otherwise the full attribute value.
        /// </summary>
        protected String GetStyleCode(HtmlAttribute attribute, TextViewSelection selection) {
            return (selection != null && IsPartialAttributeSelected(attribute, selection)) ? selection.Text : attribute.Value;
        }
        #endregion

        #region Helpers
        bool WholeValueSelected(HtmlAttribute attribute, TextViewSelection selection) {
            if (attribute == null || selection == null)
                return false;

            // A selection covering the full attribute, not just the value, also counts as the
            // whole value.
            return (selection.LogicalRange == attribute.ValueRange || selection.LogicalRange == attribute.Range);
        }

        /// <summary>
        /// True when a selection exists and covers neither the value range nor the attribute range.
        /// </summary>
        bool IsPartialAttributeSelected(HtmlAttribute attribute, TextViewSelection selection) {
            return (selection.Exists && !WholeValueSelected(attribute, selection));
        }

        /// <summary>
        /// Strikes out the whole attribute unless a partial selection exists, in which case only
        /// the selection is struck.
        /// </summary>
        SourceRange GetStrikeThroughRange(HtmlAttribute attribute, TextViewSelection selection, bool isPartialSelected) {
            if (selection == null || !selection.Exists)
                return attribute.Range;

            if (!isPartialSelected)
                return attribute.Range;

            return selection.Range;
        }
        #endregion

        #region PreparePreview
        protected void PreparePreview(PrepareRefactoringPreviewEventArgs ea) {
            HtmlAttribute attribute = GetStyleAttribute(ea.Element);
            if (attribute == null || ea.TextView == null)
                return;

            StyleDefinition styleDef = CreateStyleDefinition(ea.TextDocument, attribute, ea.TextView.Selection);
            if (styleDef == null)
                return;
            AttributeDefinition attributeDef = CreateAttributeDefinition(styleDef.StyleName);
            if (attributeDef == null)
                return;

            // Markers and the paint subscription are created once per preview; the windows below
            // are recreated on each call.
            if (!_HandlingEditorForegroundPaint) {
                _HandlingEditorForegroundPaint = true;

                EventNexus.EditorPaintForeground += new EditorPaintEventHandler(EventNexus_EditorPaintForeground);

                bool isPartialAttributeSelected = IsPartialAttributeSelected(attribute, ea.TextView.Selection);

                SourceRange strikeThroughRange = GetStrikeThroughRange(attribute, ea.TextView.Selection, isPartialAttributeSelected);

                CreatePreviewElements(strikeThroughRange, ea.TextView);
            }

            CreateStylePreviewWindow(ea.TextView, styleDef);

            // The attribute preview is shown only when the parent element has no ID attribute.
            if (!AspHelper.HasIDAttribute(attribute.Parent as HtmlElement))
                CreateAttributePreviewWindow(ea.TextView, attribute, attributeDef.AttributeString);

            InvalidatePreviews(ea);
        }
        #endregion


        #region HidePreview
        /// <summary>
        /// Clears the window fields so a later PreparePreview starts fresh, and invalidates so the
        /// painted markers disappear.
        /// </summary>
        protected void HidePreview(HideRefactoringPreviewEventArgs ea) {
            if (_StylePreviewWindow != null) {
                _StylePreviewWindow.HidePreview();
                _StylePreviewWindow = null;
            }
            if (_AttributePreviewWindow != null) {
                _AttributePreviewWindow.HidePreview();
                _AttributePreviewWindow = null;
            }

            if (_HandlingEditorForegroundPaint) {
                _HandlingEditorForegroundPaint = false;
                // A new delegate instance removes the earlier one because delegates compare equal
                // by target and method.
                EventNexus.EditorPaintForeground -= new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
            }

            InvalidatePreviews(ea);
        }
        #endregion

        #region Preview Helpers
        /// <summary>
        /// Recomputes the same strike-through range as PreparePreview and repaints around it; for
        /// example, with SpaceWidth 7 and LineHeight 16 the rectangle grows by 14 pixels on the
        /// left and right and 16 pixels on the top and bottom.
        /// </summary>
        private void InvalidatePreviews(RefactoringPreviewEventArgs ea) {
            HtmlAttribute attribute = GetStyleAttribute(ea.Element);
            if (attribute == null || ea.TextView == null)
                return;

            bool isPartialAttributeSelected = IsPartialAttributeSelected(attribute, ea.TextView.Selection);
            SourceRange strikeThroughRange = GetStrikeThroughRange(attribute, ea.TextView.Selection, isPartialAttributeSelected);

            Rectangle rectToInvalidate = ea.TextView.GetRectangleFromRange(strikeThroughRange);
            int inflateWidth = ea.TextView.SpaceWidth * 2;
            int inflateHeight = ea.TextView.LineHeight;
            rectToInvalidate.Inflate(inflateWidth, inflateHeight);
            ea.TextView.Invalidate(rectToInvalidate);
        }

        /// <summary>
        /// Draws the insert symbol and strike-through created in CreatePreviewElements on each
        /// foreground paint while subscribed.
        /// </summary>
        protected void EventNexus_EditorPaintForeground(EditorPaintEventArgs ea) {
            _InsertSymbol.Paint(ea.Graphics);
            _StrikeThrough.Paint(ea.Graphics);
        }

        private void CreateStylePreviewWindow(TextView view, StyleDefinition styleDef) {
            if (view == null || styleDef == null)
                return;

            _StylePreviewWindow = new CodePreviewWindow(view, styleDef.PreviewPoint);
            _StylePreviewWindow.AddCode(styleDef.StyleCode.Trim());
            _StylePreviewWindow.ShowPreview();
        }

        private void CreateAttributePreviewWindow(TextView view, HtmlAttribute attribute, String previewCode) {
            if (view == null || attribute == null || SolriNex.StrUtil.IsNullOrEmpty(previewCode))
                return;

            // The attribute preview opens at the attribute's start, where Apply inserts the new
            // attribute.
            _AttributePreviewWindow = new CodePreviewWindow(view, new SourcePoint(attribute.StartLine, attribute.StartOffset));
            _AttributePreviewWindow.AddCode(previewCode);
            _AttributePreviewWindow.ShowPreview();
        }

        /// <summary>
        /// The insert symbol marks the top of the struck range, matching where the replacement text
        /// is inserted.
        /// </summary>
        private void CreatePreviewElements(SourceRange strikeThroughRange, TextView textView) {
            if (textView == null || strikeThroughRange == SourceRange.Empty)
                return;

            _InsertSymbol = new InsertSymbol();
            _InsertSymbol.TextView = textView;
            _InsertSymbol.FillColor = RefactorColors.InsertSymbol;
            _InsertSymbol.Point = strikeThroughRange.Top;

            _StrikeThrough = new StrikeThrough();
            _StrikeThrough.TextView = textView;
            _StrikeThrough.FillColor = RefactorColors.StrikeThrough;
            _StrikeThrough.Range = strikeThroughRange;
        }
        #endregion

        #region ExtractStyle Scopes Options Changed
        /// <summary>
        /// Reloads only when the changed pages include OptExtractStyle.
        /// </summary>
        protected void ESOptionsChanged(OptionsChangedEventArgs ea) {
            if (ea.OptionsPages.Contains(typeof(OptExtractStyle)))
                LoadOptions();
        }
        #endregion

        #region Component Designer generated code
        /// <summary>
        /// Pairs BeginInit and EndInit on the component's ISupportInitialize interface, with
        /// nothing configured between them.
        /// </summary>
        private void InitializeComponent() {
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }
        #endregion
    }
}
