/*
 * Turns the document's piece table into a tree of ASP.NET web controls for HTML output. Export
 * walks the paragraphs in order and adds one P control per paragraph to the parent. It then hands
 * each range of the paragraph back to itself through range.Export, which calls the matching typed
 * IHtmlContentExporter.Export overload. HtmlExportHelper builds the actual controls: it turns
 * formatting into style strings registered as CSS classes through the script container. It also
 * renders inline pictures into bitmaps scaled to pixels at the resolution measured when the helper
 * is created.
 */
#region Using Directives

using System;
using System.Collections;
using System.Text;
using System.Drawing;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.ZenmeRix.Controls.XtraPrinting.Export.Web;
using DevExpress.ZenmeRix.Controls.XtraRichTextEdit.Model;
using DevExpress.ZenmeRix.Controls.XtraRichTextEdit.Utils;
using Size = System.Drawing.Size;
using Image = System.Drawing.Image;


#endregion
namespace DevExpress.ZenmeRix.Controls.XtraRichTextEdit {
	public sealed class HtmlContentExporter : IHtmlContentExporter {
		#region Fields
		/// <summary>
		/// Taken from the document manager once in the constructor; exporting reads paragraphs,
		/// ranges and the grow buffer from this instance.
		/// </summary>
		PieceTable pieceTable;
		HtmlExportHelper exportHelper;
		#endregion
		public HtmlContentExporter(DocumentManager documentManager, IScriptContainer scriptContainer) {
			if (documentManager == null)
				Exceptions.ThrowArgumentException("documentManager", documentManager);
			this.pieceTable = documentManager.PieceTable;
			this.exportHelper = new HtmlExportHelper(documentManager, scriptContainer);
		}
		#region Properties
		PieceTable PieceTable { get { return pieceTable; } }
		#endregion
		public void Export(WebControl parent) {
			if (parent == null)
				Exceptions.ThrowArgumentException("parent", parent);
			// Controls are appended to parent, so anything it already holds stays ahead of the
			// exported paragraphs.
			ExportParagraphs(parent, PieceTable.Paragraphs);
		}
		void ExportCore(WebControl parent, TextRangeBase range, string text, Color foreColor, Color backColor, bool underline, bool strikeout) {
			parent.Controls.Add(exportHelper.CreateTextControl(range, text, foreColor, backColor, underline, strikeout));
		}
		void ExportParagraphs(WebControl parent, ParagraphCollection paragraphs) {
			int count = paragraphs.Count;
			for (int i = 0; i < count; i++)
				ExportParagraph(parent, paragraphs[i]);
		}
		void ExportParagraph(WebControl parent, Paragraph paragraph) {
			WebControl paragraphControl = CreateParagraphControl(paragraph);
			parent.Controls.Add(paragraphControl);
			// ExportRanges treats StartRangeIndex as inclusive and EndRangeIndex as exclusive, so
			// equal indexes leave no range to export; the range at StartRangeIndex is then used
			// only to supply the font for the placeholder.
			if (paragraph.StartRangeIndex >= paragraph.EndRangeIndex)
				ExportEmptyParagraph(paragraphControl, this.PieceTable.Ranges[paragraph.StartRangeIndex]); 
			else
				ExportRanges(paragraphControl, paragraph.StartRangeIndex, paragraph.EndRangeIndex);
		}
		void ExportRanges(WebControl parent, int startRangeIndex, int endRangeIndex) {
			TextRangeCollection ranges = this.PieceTable.Ranges;
			for (int i = startRangeIndex; i < endRangeIndex; i++)
				ExportRange(parent, ranges[i]);
		}
		void ExportRange(WebControl parent, TextRangeBase range) {
			// The range chooses the IHtmlContentExporter.Export overload for its own type, so each
			// range kind reaches its own method below.
			range.Export(parent, this);
		}
		WebControl CreateParagraphControl(Paragraph paragraph) {
			return exportHelper.CreateParagraphControl(paragraph);
		}
		/// <summary>
		/// A non-breaking space keeps an otherwise empty P element from collapsing in the browser,
		/// so the blank line keeps its height; both colors are Transparent and no decoration is
		/// applied.
		/// </summary>
		void ExportEmptyParagraph(WebControl parent, TextRangeBase range) {
			ExportCore(parent, range, "&nbsp;", Color.Transparent, Color.Transparent, false, false);
		}
		#region IHtmlContentExporter members
		void IHtmlContentExporter.Export(WebControl parent, TextRange range) {
			// Reads the range's characters through the piece table's shared grow buffer and
			// preprocesses them for HTML before they become a literal control.
			string text = range.GetPlainText(pieceTable.GrowBuffer);
			text = HtmlStyleHelper.PreprocessHtmlContentText(text);
			Color foreColor = range.ForeColor;
			Color backColor = range.BackColor;
			// Color.Empty means no color was set on the range; it becomes black text on a
			// transparent background, so the span's style gets concrete colors.
			if (foreColor == Color.Empty)
				foreColor = Color.Black;
			if (backColor == Color.Empty)
				backColor = Color.Transparent;
			// Any underline or strikeout type other than None maps to a plain CSS decoration;
			// which kind of line it was is not carried over.
			bool underline = range.FontUnderlineType != FontUnderlineType.None;
			bool strikeout = range.FontStrikeoutType != FontStrikeoutType.None;
			ExportCore(parent, range, text, foreColor, backColor, underline, strikeout);
		}
		void IHtmlContentExporter.Export(WebControl parent, InlineTableRange range) {
		}
		void IHtmlContentExporter.Export(WebControl parent, InlineObjectRange range) {
		}
		void IHtmlContentExporter.Export(WebControl parent, InlinePictureRange range) {
			// Each picture is wrapped in its own span holding an image control whose source is
			// built from a rescaled bitmap.
			parent.Controls.Add(exportHelper.CreateImageControl(range));
		}
		void IHtmlContentExporter.Export(WebControl parent, ParagraphRange range) {
		}
		#endregion
	}
	public class HtmlExportHelper {
		DocumentManager documentManager;
		IScriptContainer scriptContainer;
		/// <summary>
		/// Every bitmap made by CreateBitmapFromSourceImage is appended here and kept for as long
		/// as the helper lives.
		/// </summary>
		ArrayList images = new ArrayList();
		/// <summary>
		/// Dots per inch used to convert picture sizes from document units to pixels; set once by
		/// CalculateDefaultImageResolution in the constructor.
		/// </summary>
		float horizontalResolution, verticalResolution;
		public HtmlExportHelper(DocumentManager documentManager, IScriptContainer scriptContainer) {
			if (documentManager == null)
				Exceptions.ThrowArgumentException("documentManager", documentManager);
			if (scriptContainer == null)
				Exceptions.ThrowArgumentException("scriptContainer", scriptContainer);
			this.documentManager = documentManager;
			this.scriptContainer = scriptContainer;
			CalculateDefaultImageResolution();
		}
		public WebControl CreateTextControl(TextRangeBase range, string text, Color foreColor, Color backColor, bool underline, bool strikeout) {
			if (range == null)
				Exceptions.ThrowArgumentException("range", range);
			WebControl control = new WebControl(System.Web.UI.HtmlTextWriterTag.Span);
			// The font comes from the document's font cache at the range's index, while the colors
			// are the ones passed in, not those stored on the range.
			string style = HtmlStyleRender.GetHtmlStyle(documentManager.FontCache[range.FontCacheIndex].Font, foreColor, backColor); 
			style += GetTextDecoration(underline, strikeout);
			// The full style string is registered with the script container, and the span refers
			// to it only by the returned class name.
			string className = scriptContainer.RegisterCssClass(style);
			control.CssClass = className;
			control.Controls.Add(new LiteralControl(text));
			return control;
		}
		#region GetTextDecoration
		/// <summary>
		/// Builds a CSS fragment to append to a style string. With both flags it gives
		/// ";text-decoration: line-through underline", with only underline ";text-decoration:
		/// underline", and with neither an empty string that leaves the style unchanged.
		/// </summary>
		internal static string GetTextDecoration(bool underline, bool strikeout) {
			StringBuilder result = new StringBuilder();
			if (strikeout) {
				result.Append(" line-through");
			}
			if (underline) {
				result.Append(" underline");
			}
			if (result.Length > 0) {
				result.Insert(0, ";text-decoration:");
			}
			return result.ToString();
		}
		#endregion
		public WebControl CreateParagraphControl(Paragraph paragraph) {
			WebControl control = new WebControl(System.Web.UI.HtmlTextWriterTag.P); 
			string style = HtmlParagraphStyleHelper.GetHtmlParagraphStyle(paragraph);
			string className = scriptContainer.RegisterCssClass(style);
			control.CssClass = className;
			// Tab stops go into an inline style next to the CSS class, and only when the paragraph
			// yields a non-empty value.
			string tabStops = HtmlParagraphTabsHelper.CreateTabStops(paragraph);
			if (tabStops.Length > 0)
				control.Style.Add("tab-stops", tabStops);
			return control;
		}
		public WebControl CreateImageControl(InlinePictureRange range) {
			if (range == null)
				Exceptions.ThrowArgumentException("range", range);
			WebControl control = new WebControl(System.Web.UI.HtmlTextWriterTag.Span);
			System.Web.UI.WebControls.Image image = new System.Web.UI.WebControls.Image();
			control.Controls.Add(image);
			Image htmlImage = GetHtmlImage(range);
			image.ImageUrl = HtmlHelper.GetImageSource(htmlImage, true);
			return control;
		}
		Image GetHtmlImage(InlinePictureRange range) {
			int scaledWidth, scaledHeight;
			Size originalSize = range.OriginalSize;
			// Scale factors are percentages: a picture 1000 document units wide with ScaleX 150
			// becomes 1500 units, which are then converted to pixels at the measured horizontal
			// resolution; height uses ScaleY and the vertical resolution.
			scaledWidth = Units.DocumentsToPixels(originalSize.Width * range.ScaleX / 100, horizontalResolution);
			scaledHeight = Units.DocumentsToPixels(range.OriginalSize.Height * range.ScaleY / 100, verticalResolution);
			return CreateBitmapFromSourceImage(range.Image, scaledWidth, scaledHeight);
		}
		Bitmap CreateBitmapFromSourceImage(Image image, int width, int height) {
			// Clearing to transparent first leaves any area the source does not paint transparent;
			// DrawImage stretches the source to exactly width by height.
			Bitmap result = new Bitmap(width, height); 
			using (Graphics graphics = Graphics.FromImage(result)) {
				graphics.Clear(Color.Transparent);
				graphics.DrawImage(image, 0, 0, width, height);
			}
			images.Add(result);
			return result;
		}
		void CalculateDefaultImageResolution() {
			// A new 1x1 GDI+ bitmap reports the resolution it was created with; it is read here
			// and the bitmap is released at once.
			using (Bitmap bitmap = new Bitmap(1, 1)) {
				horizontalResolution = bitmap.HorizontalResolution;
				verticalResolution = bitmap.VerticalResolution;
			}
		}
	}
}
