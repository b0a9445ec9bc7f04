/*
 * Turns laid-out boxes into absolutely positioned web controls added under a parent control.
 * Text-like boxes become text controls styled from their range's colors, underline and strikeout,
 * and pictures become image controls. Paragraph marks become a control holding the literal "<br>"
 * text. Boxes whose drawing bounds fail IsValidBounds are skipped.
 */
namespace DevExpress.ZenmeRix.Controls.XtraRichTextEdit {
    using System;
	using System.Text;
	using System.Drawing;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using DevExpress.ZenmeRix.Controls.XtraPrinting.Export.Web;
    using DevExpress.ZenmeRix.Controls.XtraRichTextEdit.Utils;
    using DevExpress.ZenmeRix.Controls.XtraPrinting;

    public class HtmlBoxExporter: BoundedBoxExporter {
        WebControl parent;
        HtmlExportHelper exportHelper;
        PointF offset;

        protected override PointF Offset {
            get { return offset; }
        }

        public HtmlBoxExporter(DocumentManager docManager, IScriptContainer scriptContainer, RectangleF bounds, WebControl parent, PointF offset):
            base(docManager, bounds) {
            // A null script container throws before the helper that receives it is built.
            if(scriptContainer == null)
                Exceptions.ThrowArgumentException("scriptContainer", scriptContainer);
            this.parent = parent;
            this.offset = offset;
            exportHelper = new HtmlExportHelper(docManager, scriptContainer);
        }

        public override void ExportTextBox(TextBox box) {
            ExportBoxAsText(box);
        }

        public override void ExportSpaceBox(SpaceBox box) {
            ExportBoxAsText(box);
        }

        public override void ExportLineBreakBox(LineBreakBox box) {
            ExportBoxAsText(box);
        }

        public override void ExportInlinePictureBox(InlinePictureBox box) {
            if(!CanExportBox(box))
                return;
            AddControl(exportHelper.CreateImageControl(box.GetRange(DocManager)), box);
        }

        public override void ExportTabSpaceBox(TabSpaceBox box) {
            ExportBoxAsText(box);
        }

        public override void ExportParagraphMarkBox(ParagraphMarkBox box) {
            // The markup goes through ExportTextAsIs, so it skips the preprocessing that
            // ExportText applies to box text.
            ExportTextAsIs(box, "<br>");
        }

        /// <summary>
        /// A box is exported only when its bounds, after the exporter's drawing adjustment, are
        /// valid.
        /// </summary>
        bool CanExportBox(Box box) {
            RectangleF drawingBounds = GetDrawingBounds(box.Bounds);
            return IsValidBounds(drawingBounds);
        }

        void ExportBoxAsText(Box box) {
            ExportText(box, GetBoxText(box));
        }

        /// <summary>
        /// Box text is passed through the HTML preprocessing before it is written.
        /// </summary>
        void ExportText(Box box, string text) {
            ExportTextAsIs(box, HtmlStyleHelper.PreprocessHtmlContentText(text));
        }

        void ExportTextAsIs(Box box, string text) {
            if(!CanExportBox(box))
                return;
            TextRangeBase range = box.GetRange(DocManager);
            // The defaults are black text on a transparent background, and only a TextRange
            // overrides them. An empty color on that range falls back to the same default, and
            // pictures and other range types keep the defaults.
            Color backColor = Color.Transparent;
            Color foreColor = Color.Black;
            bool isUnderline = false;
            bool isStrikeout = false;
            TextRange textRange = range as TextRange;
            if(textRange != null) {
                backColor = textRange.BackColor;
                foreColor = textRange.ForeColor;
                if(foreColor == Color.Empty)
                    foreColor = Color.Black;
                if(backColor == Color.Empty)
                    backColor = Color.Transparent;
                isUnderline = textRange.FontUnderlineType != DocumentFontUnderlineType.None;
                isStrikeout = textRange.FontStrikeoutType != DocumentFontStrikeoutType.None;
            }
            AddControl(exportHelper.CreateTextControl(range, text, foreColor, backColor, isUnderline, isStrikeout), box);
        }
        void AddControl(WebControl control, Box box) {
            parent.Controls.Add(control);
            // Bounds are converted with the 300 and 72 factors and written as pt offsets using the
            // invariant culture, so decimals use a dot whatever the server culture is.
            RectangleF drawBounds = GraphicsUnitConverter.Convert(GetDrawingBounds(box.Bounds), 300f, 72f);
            string styleStr = "position:absolute;left:{0}pt;top:{1}pt;";
            string style = string.Format(System.Globalization.CultureInfo.InvariantCulture, styleStr, drawBounds.Left, drawBounds.Top);
            control.Attributes.Add("style", style);
        }
    }
}
