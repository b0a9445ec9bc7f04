/*
 * Represents a table embedded in a paragraph as one text range that holds no text of its own and
 * is never joined with the ranges around it. HTML and RTF export are passed to the exporter
 * overloads for inline tables.
 */
namespace DevExpress.ZenmeRix.Controls.XtraRichTextEdit {
	using System;
	using System.Drawing;
	using System.Text;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using DevExpress.ZenmeRix.Controls.XtraRichTextEdit.RtfExport.Native;
	using DevExpress.ZenmeRix.Controls.XtraRichTextEdit.Tables;
	using DevExpress.ZenmeRix.Controls.XtraRichTextEdit.Utils;
	public class InlineTableRange : TextRangeBase {
		#region Fields
		Paragraph paragraph;
		TableCore table;
		#endregion
		#region Properties
		public override Paragraph Paragraph { get { return paragraph; } set {
			// The constructor also assigns through this setter, so a range can never be built
			// without a paragraph.
			if (value == null) Exceptions.ThrowArgumentException("Paragraph", value); 
			paragraph = value; 
		} 	}
		/// <summary>
		/// Always reports style 0 and ignores assignments.
		/// </summary>
		public override int StyleIndex { 
			get {return 0; } 
			set {} 
		}
		public TableCore Table { get { return table; } }
		#endregion
		public InlineTableRange(Paragraph paragraph, TableCore table) {
			if (table == null) Exceptions.ThrowArgumentException("table", table); 
			this.Paragraph = paragraph;
			this.table = table;
		}
		public override bool CanJoinWith(TextRangeBase nextRange) {
			if(nextRange == null)
				Exceptions.ThrowArgumentException("nextRange", nextRange);
			// Always false, so the table keeps its own range; a null argument still throws first.
			return false;
		}
		protected internal override void Measure(BoxInfo boxInfo, IObjectMeasurer measurer) {
			boxInfo.Size = new Size(10, 10); 
		}
		protected internal override string GetPlainText(StringBuilder growBuffer) {
			// Contributes no characters to plain text, whatever positions are asked for.
			return String.Empty;
		}
		protected internal override string GetPlainText(StringBuilder growBuffer, int from, int to) {
			return GetPlainText(growBuffer);
		}
		protected internal override void Export(WebControl parent, IHtmlContentExporter exporter) {
			exporter.Export(parent, this);
		}
		protected internal override void Export(RtfBuilder rtfBuilder, IRtfContentExporter exporter) {
			exporter.Export(rtfBuilder, this);
		}
	}
}
