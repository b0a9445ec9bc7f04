/*
 * Formats a document to a given size and sends the laid-out boxes to one of three exporters:
 * drawing on a graphics surface, building HTML controls, or collecting plain text. Each exporter
 * is disposed after its export.
 */
namespace DevExpress.ZenmeRix.Controls.XtraRichTextEdit {
	using DevExpress.ZenmeRix.Controls.XtraPrinting;
	using System.Drawing;
    using DevExpress.ZenmeRix.Controls.XtraRichTextEdit.Utils;
    using DevExpress.ZenmeRix.Controls.XtraPrinting.Export.Web;
    using System.Web.UI.WebControls;

    public class GraphicsDocumentPrinter: DocumentPrinter {
        public GraphicsDocumentPrinter(DocumentManager docManager)
            : base(docManager) {
        }
        public void Format(SizeF formatSize) {
            // Fractions are dropped, so a size of 100.7 by 50.9 formats at 100 by 50.
            ColumnSize = Size.Truncate(formatSize);
            Format();
        }

        public void Draw(IGraphics gr, RectangleF bounds) {
            using(GraphicsBoxExporter exporter = new GraphicsBoxExporter(DocManager, gr, bounds)) {
                // Clipping is narrowed to the intersection of the target bounds and the existing
                // clip, and the old clip is restored in finally even if the export throws.
                RectangleF oldClipBounds = gr.ClipBounds;
                RectangleF newClipBounds = bounds;
                try {
                    newClipBounds.Intersect(oldClipBounds);
                    gr.ClipBounds = newClipBounds;
                    Export(exporter);
                }
                finally {
                    gr.ClipBounds = oldClipBounds;
                }
            }
        }
        public void CreateHtmlContent(IScriptContainer scriptContainer, RectangleF bounds, WebControl parent, PointF offset) {
            using(HtmlBoxExporter exporter = new HtmlBoxExporter(DocManager, scriptContainer, bounds, parent, offset)) {
                Export(exporter);
            }
        }
        public string GetFormattedPlainText() {
            using(TextBoxExporter exporter = new TextBoxExporter(DocManager)) {
                Export(exporter);
                return exporter.GetResultingText();
            }
        }
    }
}
