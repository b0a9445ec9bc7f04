/*
 * Specializes the shared extract-style engine for class selectors: the rule is a
 * StyleClassDefinition and the element gets an AttributeClassDefinition naming it. Designer setup
 * wires one refactoring provider whose availability, preview, hide and apply events forward to the
 * base class, plus an options-changed handler that reloads scope options. The base Apply and
 * PreparePreview call back into the overrides here to build the rule, the attribute and the linked
 * name range.
 */
using System;
using System.ComponentModel;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.Refactor.Core;
using DevExpress.Refactor.Core.ASP;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.UserControls;

namespace Refactor_ExtractStyle {
    /// <summary>
    /// Extract Style (class): the extracted rule is a class selector and the element gets a class
    /// attribute naming it.
    /// </summary>
    public class ExtractStyleClassPlugIn : ExtractStyleBasePlugIn {
        /// <summary>
        /// Created and owned by the components container; all of its events are hooked in
        /// InitializeComponent.
        /// </summary>
        private RefactoringProvider rpExtractStyleClass;
        private IContainer components;

        /// <summary>
        /// Runs the designer setup first; the interface text then overwrites the designer's
        /// placeholder strings.
        /// </summary>
        public ExtractStyleClassPlugIn() {
            InitializeComponent();
            LoadUserInterfaceText();
        }

        /// <summary>
        /// Each setting goes through the base type that declares it; the provider name and the
        /// action hint share the same Name string.
        /// </summary>
        public void LoadUserInterfaceText() {
            ((PlugInExtension)(rpExtractStyleClass)).Description = DevExpress.Refactor.Core.UI.ExtractStyleClass.Description;
            ((ProviderBase)(rpExtractStyleClass)).ProviderName = DevExpress.Refactor.Core.UI.ExtractStyleClass.Name;
            ((ContentProvider)(rpExtractStyleClass)).ActionHintText = DevExpress.Refactor.Core.UI.ExtractStyleClass.Name;
        }

        public override void InitializePlugIn() {
            base.InitializePlugIn();
        }

        public override void FinalizePlugIn() {
            base.FinalizePlugIn();
        }

        #region Component Designer generated code
        /// <summary>
        /// The options-changed subscription here keeps the cached style scope current, so Apply
        /// later searches for the inserted rule using the latest scope setting.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.rpExtractStyleClass = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpExtractStyleClass)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpExtractStyleClass
            // 
            ((ContentProvider)(this.rpExtractStyleClass)).ActionHintText = "$Extract Style (class)";
            ((ContentProvider)(this.rpExtractStyleClass)).AutoActivate = true;
            ((ContentProvider)(this.rpExtractStyleClass)).AutoUndo = true;
            ((PlugInExtension)(this.rpExtractStyleClass)).Description = "$Converts an inline style to a named class style.";
            ((ProviderBase)(this.rpExtractStyleClass)).ProviderName = "$Extract Style (class)";
            ((PlugInExtension)(this.rpExtractStyleClass)).Register = true;
            ((ContentProvider)(this.rpExtractStyleClass)).CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpExtractStyleClass_CheckAvailability);
            ((ContentProvider)(this.rpExtractStyleClass)).PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpExtractStyleClass_PreparePreview);
            ((ContentProvider)(this.rpExtractStyleClass)).HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpExtractStyleClass_HidePreview);
            ((ContentProvider)(this.rpExtractStyleClass)).LanguageSupported += new DevExpress.SolriNex.Core.LanguageSupportedEventHandler(this.rpExtractStyleClass_LanguageSupported);
            ((ContentProvider)(this.rpExtractStyleClass)).Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpExtractStyleClass_Apply);
            this.OptionsChanged += new DevExpress.SolriNex.Core.OptionsChangedEventHandler(this.ExtractStyleClassPlugIn_OptionsChanged);
            ((System.ComponentModel.ISupportInitialize)(this.rpExtractStyleClass)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }
        #endregion

        /// <summary>
        /// The rule name becomes the attribute's value; the base class inserts and previews this
        /// definition's AttributeString.
        /// </summary>
        protected override AttributeDefinition CreateAttributeDefinition(String Value) {
            return new AttributeClassDefinition(Value);
        }

        /// <summary>
        /// Keeps the base behaviour unchanged, including the trailing space added on a partial
        /// selection.
        /// </summary>
        protected override void InsertAttributeDefinition(TextDocument doc, HtmlAttribute attribute, AttributeDefinition attributeDef, SourcePoint NewAttributeSourcePoint, bool isPartialSelection) {
            base.InsertAttributeDefinition(doc, attribute, attributeDef, NewAttributeSourcePoint, isPartialSelection);
        }

        /// <summary>
        /// The name starts 7 characters past the insert point, which assumes the generated text
        /// opens with a 7-character prefix before the value. With `class="` that is c,l,a,s,s,=," =
        /// 7, so a name of length 4 at offset 10 spans 17 to 21.
        /// </summary>
        protected override SourceRange GetIDNameRange(HtmlAttribute attribute, bool currentElementHasID, AttributeDefinition attributeDef, SourcePoint NewAttributeSourcePoint) {
            // An empty range is still bound and added to the link list by the base Apply.
            if (attributeDef == null || NewAttributeSourcePoint == SourcePoint.Empty)
                return SourceRange.Empty;

            int line = NewAttributeSourcePoint.Line;
            int offSet = NewAttributeSourcePoint.Offset + 7;

            // The range stays on one line, since the inserted attribute text is treated as a
            // single line.
            return new SourceRange(line, offSet, line, offSet + attributeDef.Value.Length);
        }

        protected override StyleDefinition CreateStyleDefinition(TextDocument doc, HtmlAttribute attribute, TextViewSelection selection) {
            if (doc == null || attribute == null)
                return null;

            // GetStyleCode supplies either the selected text or the whole value, depending on
            // whether the selection is partial.
            LanguageElement attributeParent = attribute.Parent;
            // The rule name is derived from the parent element's name; the same name is also
            // passed as the element type.
            return new StyleClassDefinition(doc, AspHelper.GetStyleName(doc, attributeParent.Name), GetStyleCode(attribute, selection), attributeParent.Name, Options);
        }

        #region ExtractStyle (class) Helpers
        /// <summary>
        /// Server controls carry their class in CssClass, plain HTML elements in class. If either
        /// is present the refactoring is not offered, since a second class attribute would be
        /// added.
        /// </summary>
        private bool HasClassAttribute(HtmlAttribute attribute) {
            if (attribute == null)
                return false;

            // A server control is judged only by CssClass, so a plain class attribute on it does
            // not block the refactoring.
            ServerControlElement pElement1 = attribute.Parent as ServerControlElement;

            if (pElement1 != null)
                return (pElement1.Attributes["CssClass"] != null);

            HtmlElement pElement2 = attribute.Parent as HtmlElement;

            // Reached only for non-server elements; an attribute whose parent is neither kind
            // counts as having no class.
            return (pElement2 != null && pElement2.Attributes["class"] != null);
        }
        #endregion

        #region CheckAvailability (ExtractStyle (class))
        void rpExtractStyleClass_CheckAvailability(object sender, CheckAvailabilityEventArgs ea) {
            HtmlAttribute attribute = GetStyleAttribute(ea.Element);

            if (attribute == null)
                return;

            // Needs a valid selection, an HTML element in the file and no existing class
            // attribute. Otherwise availability is left unchanged.
            if (IsValidStyleAttributeSelection(attribute, ea.TextView.Selection)
                && AspHelper.HasHtmlElement((LanguageElement)attribute.FileNode)
                && !HasClassAttribute(attribute)
            ) {
                // Set only when every check passes; an earlier return leaves the availability
                // untouched.
                ea.Availability = RefactoringAvailability.Expression;
            }
        }
        #endregion

        #region Apply (ExtractStyle (class))
        /// <summary>
        /// Rule name, attribute text and link range come from the overrides above.
        /// </summary>
        private void rpExtractStyleClass_Apply(object sender, ApplyRefactoringEventArgs ea) {
            Apply(ea);
        }
        #endregion

        #region LanguageSupported (ExtractStyle (class))
        private void rpExtractStyleClass_LanguageSupported(LanguageSupportedEventArgs ea) {
            // Marks the event handled only for ASP languages; for all others Handled is false.
            ea.Handled = AspHelper.IsAspLanguage(ea.LanguageID);
        }
        #endregion

        #region HidePreview (ExtractStyle (class))
        private void rpExtractStyleClass_HidePreview(object sender, HideRefactoringPreviewEventArgs ea) {
            HidePreview(ea);
        }
        #endregion

        #region PreparePreview (ExtractStyle (class))
        /// <summary>
        /// Builds the previews from the same definitions that Apply would insert.
        /// </summary>
        void rpExtractStyleClass_PreparePreview(object sender, PrepareRefactoringPreviewEventArgs ea) {
            PreparePreview(ea);
        }
        #endregion

        #region ExtractStyle Options Changed
        /// <summary>
        /// Reloads only when the extract-style options page is among the changed pages.
        /// </summary>
        private void ExtractStyleClassPlugIn_OptionsChanged(OptionsChangedEventArgs ea) {
            ESOptionsChanged(ea);
        }
        #endregion
    }
}
