/*
 * Holds the document model as a piece table: an append-only character buffer, an ordered list of
 * ranges that each point into it by StartIndex and Length, and paragraphs that own consecutive
 * ranges. A new PieceTable already has one paragraph with its mark. AppendText and AppendPicture
 * put a new range just before the last mark, and AppendParagraph adds a fresh mark after it, so a
 * mark always closes each paragraph. RecalcParagraphsPositions keeps the paragraphs' range indexes
 * in step after an insertion. The range subclasses supply text, measurement and exporter dispatch
 * for layout and export, and TextRange resolves each character property from its own formatting or
 * else from the paragraph's style.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Web.UI.WebControls;
using Image = System.Drawing.Image;
using DevExpress.ZenmeRix.Controls.XtraRichTextEdit.Utils;

namespace DevExpress.ZenmeRix.Controls.XtraRichTextEdit {
	#region PieceTable
	/// <summary>
	/// The document text: characters are only ever appended to GrowBuffer, and the ranges point into
	/// it (StartIndex, Length) in document order. Each paragraph owns the ranges
	/// [StartRangeIndex, EndRangeIndex) and ends with its paragraph-mark range at EndRangeIndex.
	/// </summary>
	public class PieceTable {
		DocumentManager documentManager;
		TextRangeCollection ranges = new TextRangeCollection();
		ParagraphCollection paragraphs = new ParagraphCollection();
		StringBuilder growBuffer = new StringBuilder();
		int mergeRangeIndex = -1;
		public PieceTable(DocumentManager documentManager) {
			if(documentManager == null)
				Exceptions.ThrowArgumentException("documentManager", documentManager);
			this.documentManager = documentManager;
			// Starts with one empty paragraph in style 0, so LastParagraph has a paragraph to
			// return from the outset.
			AddParagraph(0);
		}
		public DocumentManager DocumentManager { get { return documentManager; } }
		public TextRangeCollection Ranges { get { return ranges; } }
		public ParagraphCollection Paragraphs { get { return paragraphs; } }
		public StringBuilder GrowBuffer { get { return growBuffer; } }
		/// <summary>The range that typed text may still be merged into, or -1.</summary>
		public int MergeRangeIndex { get { return mergeRangeIndex; } set { mergeRangeIndex = value; } }
		public void ResetMerging() {
			mergeRangeIndex = -1;
		}
		/// <summary>
		/// After ranges were inserted into (or removed from) the paragraph at paragraphIndex: its end
		/// moves by deltaRangeCount and its length by deltaLength; the later paragraphs move by
		/// deltaRangeCount.
		/// </summary>
		public void RecalcParagraphsPositions(int paragraphIndex, int deltaRangeCount, int deltaLength) {
			// Example: adding one 5-character range to paragraph 0 spanning ranges 0 to 2 makes it
			// 0 to 3 and adds 5 to its length, while paragraph 1 at 3 to 4 moves to 4 to 5. The
			// changed paragraph's start and the later paragraphs' lengths stay as they are.
			Paragraph paragraph = paragraphs[paragraphIndex];
			paragraph.EndRangeIndex += deltaRangeCount;
			paragraph.Length += deltaLength;
			for(int i = paragraphIndex + 1; i < paragraphs.Count; i++) {
				paragraphs[i].StartRangeIndex += deltaRangeCount;
				paragraphs[i].EndRangeIndex += deltaRangeCount;
			}
		}
		Paragraph AddParagraph(int styleIndex) {
			Paragraph paragraph = new Paragraph(this);
			// A new paragraph starts empty: its start and end both equal the index its mark gets,
			// and its length of 1 counts the mark.
			paragraph.Index = paragraphs.Count;
			paragraph.StartRangeIndex = ranges.Count;
			paragraph.EndRangeIndex = ranges.Count;
			paragraph.Length = 1;
			ParagraphRange mark = new ParagraphRange(paragraph);
			mark.StartIndex = growBuffer.Length;
			mark.StyleIndex = styleIndex;
			// The mark takes one carriage-return character in the buffer, although ParagraphRange
			// reports its text as a new line.
			growBuffer.Append('\r');
			ranges.Add(mark);
			paragraphs.Add(paragraph);
			return paragraph;
		}
		Paragraph LastParagraph { get { return paragraphs[paragraphs.Count - 1]; } }
		void InsertIntoLastParagraph(TextRangeBase range) {
			Paragraph paragraph = LastParagraph;
			// Inserting at EndRangeIndex puts the range right before the mark and pushes the mark
			// one place on; RecalcParagraphsPositions then moves EndRangeIndex back onto the mark.
			ranges.Insert(paragraph.EndRangeIndex, range);
			RecalcParagraphsPositions(paragraph.Index, 1, range.Length);
		}
		/// <summary>Adds a text run, formatted by the last paragraph's style, before that paragraph's mark.</summary>
		public TextRange AppendText(string text) {
			// Null or empty text is rejected, so every text run has at least one character.
			if(String.IsNullOrEmpty(text))
				Exceptions.ThrowArgumentException("text", text);
			TextRange range = new TextRange(LastParagraph);
			// StartIndex is the buffer length before the append: with 10 characters buffered,
			// appending Hi makes a run covering characters 10 and 11.
			range.StartIndex = growBuffer.Length;
			range.Length = text.Length;
			growBuffer.Append(text);
			InsertIntoLastParagraph(range);
			return range;
		}
		public InlinePictureRange AppendPicture(Image image) {
			InlinePictureRange range = new InlinePictureRange(LastParagraph, image);
			range.StartIndex = growBuffer.Length;
			// A picture takes one placeholder space in the buffer and keeps the default length of
			// 1.
			growBuffer.Append(' ');
			InsertIntoLastParagraph(range);
			return range;
		}
		/// <summary>Ends the last paragraph; the new one takes its style.</summary>
		public Paragraph AppendParagraph() {
			// The new mark copies the last mark's style index; earlier paragraphs keep their marks
			// where they are.
			return AddParagraph(LastParagraph.StyleIndex);
		}
	}
	public class Paragraph {
		PieceTable pieceTable;
		/// <summary>
		/// StartRangeIndex is the first content range and EndRangeIndex the mark; Length counts
		/// characters, mark included.
		/// </summary>
		int index, startRangeIndex, endRangeIndex, length;
		ParagraphTabFormatting tabs;
		public Paragraph(PieceTable pieceTable) {
			this.pieceTable = pieceTable;
			this.tabs = new ParagraphTabFormatting(pieceTable.DocumentManager);
		}
		public PieceTable PieceTable { get { return pieceTable; } }
		public int Index { get { return index; } set { index = value; } }
		public int StartRangeIndex { get { return startRangeIndex; } set { startRangeIndex = value; } }
		/// <summary>The index of the paragraph's mark range.</summary>
		public int EndRangeIndex { get { return endRangeIndex; } set { endRangeIndex = value; } }
		public int Length { get { return length; } set { length = value; } }
		/// <summary>The paragraph style is the one its mark range holds.</summary>
		public int StyleIndex { get { return pieceTable.Ranges[endRangeIndex].StyleIndex; } }
		public Style Style { get { return pieceTable.DocumentManager.Styles[StyleIndex]; } }
		public ParagraphStyle ParagraphStyle { get { return Style.ParagraphStyle; } }
		public bool SuppressHyphenation { get { return ParagraphStyle.SuppressHyphenation; } }
		public ParagraphTabFormatting Tabs { get { return tabs; } }
		/// <summary>The paragraph's own tab stops merged with its style's.</summary>
		public TabFormattingInfo GetTabs() {
			return TabFormattingInfo.Merge(tabs.GetTabs(), Style.TabStyle.GetTabs());
		}
	}
	public class ParagraphCollection : CollectionBase {
		public Paragraph this[int index] { get { return (Paragraph)InnerList[index]; } }
		public int Add(Paragraph paragraph) { return InnerList.Add(paragraph); }
	}
	public class TextRangeCollection : CollectionBase {
		public TextRangeBase this[int index] { get { return (TextRangeBase)InnerList[index]; } }
		public int Add(TextRangeBase range) { return InnerList.Add(range); }
		public void Insert(int index, TextRangeBase range) { InnerList.Insert(index, range); }
		public int IndexOf(TextRangeBase range) { return InnerList.IndexOf(range); }
	}
	public static class TextManipulatorHelper {
		/// <summary>The document's text, paragraphs separated by new lines.</summary>
		public static string GetText(PieceTable pieceTable) {
			StringBuilder result = new StringBuilder();
			// Each mark contributes a new line, so the text ends with one, which is trimmed below.
			// Example: one paragraph holding Hi gives Hi followed by a new line and returns Hi.
			for(int i = 0; i < pieceTable.Ranges.Count; i++)
				result.Append(pieceTable.Ranges[i].GetPlainText(pieceTable.GrowBuffer));
			int trail = Environment.NewLine.Length;
			// The length check keeps the result from having a negative length when the ranges
			// yield too little text.
			if(result.Length >= trail)
				result.Length -= trail;
			return result.ToString();
		}
	}
	#endregion
	#region Ranges
	/// <summary>
	/// The ranges call back into this service to measure themselves; DocumentPrinter implements it
	/// with its scaled measuring graphics.
	/// </summary>
	public interface IObjectMeasurer {
		void MeasureText(BoxInfo boxInfo, string text, FontInfo fontInfo);
		Size MeasureInlinePicture(InlinePictureRange pic);
	}
	/// <summary>
	/// Each range's Export calls the overload for its own type, so an exporter handles every kind
	/// of range without type tests.
	/// </summary>
	public interface IHtmlContentExporter {
		void Export(WebControl parent, TextRange range);
		void Export(WebControl parent, InlineTableRange range);
		void Export(WebControl parent, InlineObjectRange range);
		void Export(WebControl parent, InlinePictureRange range);
		void Export(WebControl parent, ParagraphRange range);
	}
	/// <summary>
	/// Same dispatch as the HTML exporter, for RTF output.
	/// </summary>
	public interface IRtfContentExporter {
		void Export(RtfBuilder rtfBuilder, TextRange range);
		void Export(RtfBuilder rtfBuilder, InlineTableRange range);
		void Export(RtfBuilder rtfBuilder, InlineObjectRange range);
		void Export(RtfBuilder rtfBuilder, InlinePictureRange range);
		void Export(RtfBuilder rtfBuilder, ParagraphRange range);
	}
	public abstract class TextRangeBase {
		Paragraph paragraph;
		int styleIndex;
		/// <summary>
		/// Marks, pictures and objects keep this default of one character; text runs set their own
		/// length.
		/// </summary>
		int length = 1;
		int startIndex;
		public virtual Paragraph Paragraph { get { return paragraph; } set { paragraph = value; } }
		public virtual int StyleIndex { get { return styleIndex; } set { styleIndex = value; } }
		public int Length { get { return length; } set { length = value; } }
		public int StartIndex { get { return startIndex; } set { startIndex = value; } }
		/// <summary>
		/// Reached through the paragraph, so a range needs its Paragraph set before these are read.
		/// </summary>
		protected DocumentManager DocumentManager { get { return Paragraph.PieceTable.DocumentManager; } }
		/// <summary>The font of the paragraph's style.</summary>
		public virtual int FontCacheIndex {
			get {
				CharacterStyle style = DocumentManager.Styles[Paragraph.StyleIndex].CharacterStyle;
				return DocumentManager.FontCache.GetFontIndex(style.FontName, style.FontSize, GetFontStyle(style.FontBold, style.FontItalic, style.FontUnderlineType, style.FontStrikeoutType));
			}
		}
		internal static FontStyle GetFontStyle(bool bold, bool italic, int underline, int strikeout) {
			// Each true flag and each line type other than None adds its FontStyle bit: bold with
			// an underline gives Bold | Underline.
			FontStyle result = FontStyle.Regular;
			if(bold)
				result |= FontStyle.Bold;
			if(italic)
				result |= FontStyle.Italic;
			if(underline != FontUnderlineType.None)
				result |= FontStyle.Underline;
			if(strikeout != FontStrikeoutType.None)
				result |= FontStyle.Strikeout;
			return result;
		}
		public virtual bool CanJoinWith(TextRangeBase nextRange) {
			// By default a range joins nothing; TextRange overrides this.
			return false;
		}
		protected internal abstract void Measure(BoxInfo boxInfo, IObjectMeasurer measurer);
		protected internal abstract string GetPlainText(StringBuilder growBuffer);
		protected internal abstract string GetPlainText(StringBuilder growBuffer, int from, int to);
		protected internal abstract void Export(WebControl parent, IHtmlContentExporter exporter);
		protected internal abstract void Export(RtfBuilder rtfBuilder, IRtfContentExporter exporter);
	}
	/// <summary>
	/// A run of text with its own character formatting; a value not set on the run comes from the
	/// paragraph's style.
	/// </summary>
	public class TextRange : TextRangeBase {
		TextRangeCharacterFormatting formatting;
		/// <summary>
		/// A run must belong to a paragraph, since its style and its default formatting come from
		/// that paragraph.
		/// </summary>
		public TextRange(Paragraph paragraph) {
			if(paragraph == null)
				Exceptions.ThrowArgumentException("paragraph", paragraph);
			Paragraph = paragraph;
			formatting = new TextRangeCharacterFormatting(this);
		}
		/// <summary>A run takes its style from its paragraph; assignments are ignored.</summary>
		public override int StyleIndex { get { return Paragraph.StyleIndex; } set { } }
		internal DocumentManager Manager { get { return DocumentManager; } }
		public int FormattingInfoIndex { get { return formatting.FormattingInfoIndex; } set { formatting.FormattingInfoIndex = value; } }
		public int FormattingOptionsIndex { get { return formatting.FormattingOptionsIndex; } set { formatting.FormattingOptionsIndex = value; } }
		public string FontName { get { return formatting.FontName; } set { formatting.FontName = value; } }
		public int FontSize { get { return formatting.FontSize; } set { formatting.FontSize = value; } }
		public bool FontBold { get { return formatting.FontBold; } set { formatting.FontBold = value; } }
		public bool FontItalic { get { return formatting.FontItalic; } set { formatting.FontItalic = value; } }
		public bool AllCaps { get { return formatting.AllCaps; } set { formatting.AllCaps = value; } }
		public bool UnderlineWordsOnly { get { return formatting.UnderlineWordsOnly; } set { formatting.UnderlineWordsOnly = value; } }
		public bool StrikeoutWordsOnly { get { return formatting.StrikeoutWordsOnly; } set { formatting.StrikeoutWordsOnly = value; } }
		public int FontUnderlineType { get { return formatting.FontUnderlineType; } set { formatting.FontUnderlineType = value; } }
		public int FontStrikeoutType { get { return formatting.FontStrikeoutType; } set { formatting.FontStrikeoutType = value; } }
		public Color ForeColor { get { return formatting.ForeColor; } set { formatting.ForeColor = value; } }
		public Color BackColor { get { return formatting.BackColor; } set { formatting.BackColor = value; } }
		public Color UnderlineColor { get { return formatting.UnderlineColor; } set { formatting.UnderlineColor = value; } }
		public Color StrikeoutColor { get { return formatting.StrikeoutColor; } set { formatting.StrikeoutColor = value; } }
		/// <summary>
		/// Unlike the base, uses the run's resolved properties, so values set on the run override
		/// the style's.
		/// </summary>
		public override int FontCacheIndex {
			get { return DocumentManager.FontCache.GetFontIndex(FontName, FontSize, GetFontStyle(FontBold, FontItalic, FontUnderlineType, FontStrikeoutType)); }
		}
		public override bool CanJoinWith(TextRangeBase nextRange) {
			if(nextRange == null)
				Exceptions.ThrowArgumentException("nextRange", nextRange);
			TextRange next = nextRange as TextRange;
			// Joining needs the same paragraph, buffer text that continues without a gap, and the
			// same formatting indexes: a run at 10 with length 5 joins only a run starting at 15.
			// A null argument throws.
			return next != null && next.Paragraph == Paragraph && next.StartIndex == StartIndex + Length
				&& next.FormattingInfoIndex == FormattingInfoIndex && next.FormattingOptionsIndex == FormattingOptionsIndex;
		}
		protected internal override void Measure(BoxInfo boxInfo, IObjectMeasurer measurer) {
			// Measures only the box's slice, by inclusive offsets, in the run's own font; the
			// measurer writes the size into boxInfo.
			string text = GetPlainText(Paragraph.PieceTable.GrowBuffer, boxInfo.StartPos.Offset, boxInfo.EndPos.Offset);
			measurer.MeasureText(boxInfo, text, DocumentManager.FontCache[FontCacheIndex]);
		}
		protected internal override string GetPlainText(StringBuilder growBuffer) {
			return growBuffer.ToString(StartIndex, Length);
		}
		protected internal override string GetPlainText(StringBuilder growBuffer, int from, int to) {
			// from and to are inclusive: from 2, to 4 reads three characters starting at
			// StartIndex + 2.
			return growBuffer.ToString(StartIndex + from, to - from + 1);
		}
		protected internal override void Export(WebControl parent, IHtmlContentExporter exporter) {
			exporter.Export(parent, this);
		}
		protected internal override void Export(RtfBuilder rtfBuilder, IRtfContentExporter exporter) {
			exporter.Export(rtfBuilder, this);
		}
	}
	/// <summary>A text run's character formatting; values it does not set come from its paragraph's style.</summary>
	class TextRangeCharacterFormatting : CharacterFormatting {
		TextRange range;
		public TextRangeCharacterFormatting(TextRange range) {
			this.range = range;
		}
		protected override DocumentManager DocumentManager { get { return range.Manager; } }
		/// <summary>
		/// Resolved on every read, so changing the paragraph's style changes every property the run
		/// does not set itself.
		/// </summary>
		CharacterStyle Style { get { return DocumentManager.Styles[range.Paragraph.StyleIndex].CharacterStyle; } }
		/// <summary>
		/// Each getter uses the run's FormattingInfo value only when the matching FormattingOptions
		/// flag is on, and otherwise the paragraph style's character value.
		/// </summary>
		public string FontName { get { return FormattingOptions.UseFontName ? FormattingInfo.FontName : Style.FontName; } set { SetFontNameCore(value); } }
		public int FontSize { get { return FormattingOptions.UseFontSize ? FormattingInfo.FontSize : Style.FontSize; } set { SetFontSizeCore(value); } }
		public bool FontBold { get { return FormattingOptions.UseFontBold ? FormattingInfo.FontBold : Style.FontBold; } set { SetFontBoldCore(value); } }
		public bool FontItalic { get { return FormattingOptions.UseFontItalic ? FormattingInfo.FontItalic : Style.FontItalic; } set { SetFontItalicCore(value); } }
		public bool AllCaps { get { return FormattingOptions.UseAllCaps ? FormattingInfo.AllCaps : Style.AllCaps; } set { SetAllCapsCore(value); } }
		public bool UnderlineWordsOnly { get { return FormattingOptions.UseUnderlineWordsOnly ? FormattingInfo.UnderlineWordsOnly : Style.UnderlineWordsOnly; } set { SetUnderlineWordsOnlyCore(value); } }
		public bool StrikeoutWordsOnly { get { return FormattingOptions.UseStrikeoutWordsOnly ? FormattingInfo.StrikeoutWordsOnly : Style.StrikeoutWordsOnly; } set { SetStrikeoutWordsOnlyCore(value); } }
		public int FontUnderlineType { get { return FormattingOptions.UseFontUnderlineType ? FormattingInfo.FontUnderlineType : Style.FontUnderlineType; } set { SetFontUnderlineTypeCore(value); } }
		public int FontStrikeoutType { get { return FormattingOptions.UseFontStrikeoutType ? FormattingInfo.FontStrikeoutType : Style.FontStrikeoutType; } set { SetFontStrikeoutTypeCore(value); } }
		public Color ForeColor { get { return FormattingOptions.UseForeColor ? FormattingInfo.ForeColor : Style.ForeColor; } set { SetForeColorCore(value); } }
		public Color BackColor { get { return FormattingOptions.UseBackColor ? FormattingInfo.BackColor : Style.BackColor; } set { SetBackColorCore(value); } }
		public Color UnderlineColor { get { return FormattingOptions.UseUnderlineColor ? FormattingInfo.UnderlineColor : Style.UnderlineColor; } set { SetUnderlineColorCore(value); } }
		public Color StrikeoutColor { get { return FormattingOptions.UseStrikeoutColor ? FormattingInfo.StrikeoutColor : Style.StrikeoutColor; } set { SetStrikeoutColorCore(value); } }
	}
	/// <summary>A paragraph's mark: it holds the paragraph's style index.</summary>
	public class ParagraphRange : TextRangeBase {
		public ParagraphRange(Paragraph paragraph) {
			Paragraph = paragraph;
		}
		protected internal override void Measure(BoxInfo boxInfo, IObjectMeasurer measurer) {
			// Marks measure as nothing; the layout sizes them itself from a space in the mark's
			// font.
			boxInfo.Size = Size.Empty;
		}
		protected internal override string GetPlainText(StringBuilder growBuffer) {
			// Returns a new line whatever the buffer holds at StartIndex and whatever offsets are
			// passed.
			return Environment.NewLine;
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
	/// <summary>An embedded object one character long, with no text.</summary>
	public class InlineObjectRange : TextRangeBase {
		object value;
		public InlineObjectRange(Paragraph paragraph, object value) {
			Paragraph = paragraph;
			this.value = value;
		}
		public object Value { get { return value; } }
		protected internal override void Measure(BoxInfo boxInfo, IObjectMeasurer measurer) {
			// Takes no room in the layout and contributes no text.
			boxInfo.Size = Size.Empty;
		}
		protected internal override string GetPlainText(StringBuilder growBuffer) {
			return String.Empty;
		}
		protected internal override string GetPlainText(StringBuilder growBuffer, int from, int to) {
			return String.Empty;
		}
		protected internal override void Export(WebControl parent, IHtmlContentExporter exporter) {
			exporter.Export(parent, this);
		}
		protected internal override void Export(RtfBuilder rtfBuilder, IRtfContentExporter exporter) {
			exporter.Export(rtfBuilder, this);
		}
	}
	/// <summary>
	/// A picture in the text. OriginalSize is in document units (300 per inch), ScaleX and ScaleY in
	/// percent.
	/// </summary>
	public class InlinePictureRange : TextRangeBase {
		Image image;
		Size originalSize;
		int scaleX = 100, scaleY = 100;
		public InlinePictureRange(Paragraph paragraph, Image image) {
			if(image == null)
				Exceptions.ThrowArgumentException("image", image);
			Paragraph = paragraph;
			this.image = image;
			// A zero or negative resolution falls back to 96 dpi. Pixels convert to document
			// units: a 96-pixel-wide image at 96 dpi becomes Units.DocumentDpi wide, one inch.
			float dpiX = image.HorizontalResolution > 0 ? image.HorizontalResolution : 96f;
			float dpiY = image.VerticalResolution > 0 ? image.VerticalResolution : 96f;
			this.originalSize = new Size((int)Math.Round(image.Width * Units.DocumentDpi / dpiX), (int)Math.Round(image.Height * Units.DocumentDpi / dpiY));
		}
		public Image Image { get { return image; } }
		public Size OriginalSize { get { return originalSize; } set { originalSize = value; } }
		public int ScaleX { get { return scaleX; } set { scaleX = value; } }
		public int ScaleY { get { return scaleY; } set { scaleY = value; } }
		protected internal override void Measure(BoxInfo boxInfo, IObjectMeasurer measurer) {
			boxInfo.Size = measurer.MeasureInlinePicture(this);
		}
		protected internal override string GetPlainText(StringBuilder growBuffer) {
			return String.Empty;
		}
		protected internal override string GetPlainText(StringBuilder growBuffer, int from, int to) {
			return String.Empty;
		}
		protected internal override void Export(WebControl parent, IHtmlContentExporter exporter) {
			exporter.Export(parent, this);
		}
		protected internal override void Export(RtfBuilder rtfBuilder, IRtfContentExporter exporter) {
			exporter.Export(rtfBuilder, this);
		}
	}
	#endregion
	#region ObjectInserter
	/// <summary>
	/// Inserts an object of TextLength characters: Insert appends its characters to the grow buffer
	/// and then merges it into the range before it or inserts a new range.
	/// </summary>
	public abstract class ObjectInserter {
		PieceTable pieceTable;
		int textLength;
		protected ObjectInserter(PieceTable pieceTable) {
			if(pieceTable == null)
				Exceptions.ThrowArgumentException("pieceTable", pieceTable);
			this.pieceTable = pieceTable;
		}
		public PieceTable PieceTable { get { return pieceTable; } }
		public DocumentManager DocumentManager { get { return pieceTable.DocumentManager; } }
		public int TextLength { get { return textLength; } set { textLength = value; } }
		/// <summary>
		/// A subclass that returns true must also override Merge, whose default throws.
		/// </summary>
		public virtual bool CanMerge(int logPosition) {
			return false;
		}
		public virtual void Merge(int logPosition) {
			Exceptions.ThrowInternalException();
		}
		public abstract void PerformInsert(Paragraph paragraph, int rangeIndex, int logPosition);
		public void Insert(Paragraph paragraph, int rangeIndex, int logPosition) {
			// rangeIndex may equal EndRangeIndex, which places the object just before the
			// paragraph's mark.
			if(rangeIndex < paragraph.StartRangeIndex || rangeIndex > paragraph.EndRangeIndex)
				Exceptions.ThrowArgumentException("rangeIndex", rangeIndex);
			// The buffer grows by TextLength spaces before either path runs, so Merge and
			// PerformInsert are called with the new characters already at the buffer's end; with
			// TextLength 0 nothing is appended.
			pieceTable.GrowBuffer.Append(' ', textLength);
			if(CanMerge(logPosition))
				Merge(logPosition);
			else
				PerformInsert(paragraph, rangeIndex, logPosition);
		}
	}
	#endregion
}
