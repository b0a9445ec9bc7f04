/*
 * Lays out a piece table's paragraphs into rows and columns of positioned boxes, then replays
 * those boxes to exporters that either draw them or turn them back into text.
 * DocumentPrinter.Format walks each paragraph's ranges and splits text into word, space, tab and
 * line-break runs. It measures each run on a scaled 1x1 bitmap and feeds it to RowsController,
 * which tracks the running x and top and closes rows into columns supplied by the columns
 * controller. Each Box is cloned from a static prototype of its kind, so the box type alone
 * decides which exporter callback receives it. Export visits columns, rows and boxes in order,
 * calling EndRow after each row's boxes; both Export and GetEffectiveHeight read the result of
 * Format, so Format must run first.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Text;
using DevExpress.ZenmeRix.Controls.XtraPrinting;
using DevExpress.ZenmeRix.Controls.XtraRichTextEdit.Utils;

namespace DevExpress.ZenmeRix.Controls.XtraRichTextEdit {
	#region Positions
	/// <summary>
	/// A place in the document: RangeIndex selects a range in the piece table and Offset a
	/// character inside that range, as Box.GetRange and the GetPlainText slicing read them.
	/// </summary>
	public class FormatterPosition {
		int rangeIndex;
		int offset;
		public virtual int RangeIndex { get { return rangeIndex; } set { rangeIndex = value; } }
		public int Offset { get { return offset; } set { offset = value; } }
	}
	public class FormatterPositionCollection : CollectionBase {
		public FormatterPosition this[int index] { get { return (FormatterPosition)InnerList[index]; } }
		public int Add(FormatterPosition pos) { return InnerList.Add(pos); }
	}
	public enum ParagraphIteratorResult { Success, RangeFinished, Finished }
	public enum AddBoxResult { Success, HorizontalIntersect, LeaveColumn, IntersectWithFloatObject }
	public enum FormatterState {
		RowEmpty, RowWithSpacesOnly, RowWithTextOnly, RowWithTextOnlyAfterFirstLeadingTab, RowFirstLeadingTab, RowLeadingTab, RowTab,
		RowSpaces, RowText, RowTextSplit, RowTextSplitAfterFirstLeadingTab, RowEmptyHyphenation, RowTextHyphenationFirstSyllable,
		RowTextHyphenationFirstSyllableAfterFirstLeadingTab, RowTextHyphenation, Final, RowLineBreak
	}
	/// <summary>A box being laid out: the characters from StartPos to EndPos (inclusive) and their size.</summary>
	public class BoxInfo {
		FormatterPosition startPos, endPos;
		ParagraphIteratorResult iteratorResult;
		Size size;
		public FormatterPosition StartPos { get { return startPos; } set { startPos = value; } }
		public FormatterPosition EndPos { get { return endPos; } set { endPos = value; } }
		public ParagraphIteratorResult IteratorResult { get { return iteratorResult; } set { iteratorResult = value; } }
		public Size Size { get { return size; } set { size = value; } }
	}
	#endregion
	#region Boxes, rows, columns
	/// <summary>A laid-out piece of a row, in document units (300 per inch).</summary>
	public abstract class Box {
		Rectangle bounds;
		FormatterPosition startPos, endPos;
		public Rectangle Bounds { get { return bounds; } set { bounds = value; } }
		public FormatterPosition StartPos { get { return startPos; } set { startPos = value; } }
		public FormatterPosition EndPos { get { return endPos; } set { endPos = value; } }
		/// <summary>
		/// Only StartPos selects the range, so a box is expected to lie within one range, and both
		/// offsets are read against that range.
		/// </summary>
		public TextRangeBase GetRange(DocumentManager documentManager) {
			return documentManager.PieceTable.Ranges[startPos.RangeIndex];
		}
		/// <summary>A new box of this kind for the given characters.</summary>
		internal Box CreateBox(BoxInfo info) {
			// MemberwiseClone keeps the prototype's runtime type, so the copy exports through the
			// same callback; only the positions and the bounds are replaced, and
			// RowsController.AddBox then sets the final bounds.
			Box result = (Box)MemberwiseClone();
			result.startPos = info.StartPos;
			result.endPos = info.EndPos;
			result.bounds = new Rectangle(Point.Empty, info.Size);
			return result;
		}
		public abstract void ExportTo(BoxExporter exporter);
	}
	public class TextBox : Box { public override void ExportTo(BoxExporter exporter) { exporter.ExportTextBox(this); } }
	public class SpaceBox : Box { public override void ExportTo(BoxExporter exporter) { exporter.ExportSpaceBox(this); } }
	public class LineBreakBox : Box { public override void ExportTo(BoxExporter exporter) { exporter.ExportLineBreakBox(this); } }
	public class TabSpaceBox : Box { public override void ExportTo(BoxExporter exporter) { exporter.ExportTabSpaceBox(this); } }
	public class ParagraphMarkBox : Box { public override void ExportTo(BoxExporter exporter) { exporter.ExportParagraphMarkBox(this); } }
	public class HyphenBox : Box { public override void ExportTo(BoxExporter exporter) { exporter.ExportHyphenBox(this); } }
	public class InlinePictureBox : Box {
		/// <summary>
		/// Hides the base method to return the picture range; the cast throws InvalidCastException
		/// if the box's range is not a picture.
		/// </summary>
		public new InlinePictureRange GetRange(DocumentManager documentManager) {
			return (InlinePictureRange)base.GetRange(documentManager);
		}
		public override void ExportTo(BoxExporter exporter) { exporter.ExportInlinePictureBox(this); }
	}
	public class BoxCollection : CollectionBase {
		public Box this[int index] { get { return (Box)InnerList[index]; } }
		public int Add(Box box) { return InnerList.Add(box); }
		public void RemoveRange(int index, int count) { InnerList.RemoveRange(index, count); }
	}
	/// <summary>
	/// Height grows to the tallest box; Bounds is set only when RowsController.EndRow closes the
	/// row.
	/// </summary>
	public class Row {
		BoxCollection boxes = new BoxCollection();
		Rectangle bounds;
		int height;
		public BoxCollection Boxes { get { return boxes; } }
		public Rectangle Bounds { get { return bounds; } set { bounds = value; } }
		public int Height { get { return height; } set { height = value; } }
	}
	public class RowCollection : CollectionBase {
		public Row this[int index] { get { return (Row)InnerList[index]; } }
		public int Add(Row row) { return InnerList.Add(row); }
	}
	public class Column {
		Rectangle bounds;
		RowCollection rows = new RowCollection();
		public Rectangle Bounds { get { return bounds; } set { bounds = value; } }
		public RowCollection Rows { get { return rows; } }
	}
	public class ColumnCollection : CollectionBase {
		public Column this[int index] { get { return (Column)InnerList[index]; } }
		public int Add(Column column) { return InnerList.Add(column); }
	}
	public class Page {
		ColumnCollection columns = new ColumnCollection();
		public ColumnCollection Columns { get { return columns; } }
	}
	public class PageCollection : CollectionBase {
		public Page this[int index] { get { return (Page)InnerList[index]; } }
		public int Add(Page page) { return InnerList.Add(page); }
	}
	public class Caret {
		FormatterPosition position = new FormatterPosition();
		public FormatterPosition Position { get { return position; } }
	}
	#endregion
	#region RowsController
	/// <summary>
	/// Places boxes left to right in the current row, inside the paragraph's indents; EndRow puts
	/// the row into the current column (the next column when it does not fit) and starts a new one.
	/// </summary>
	public class RowsController {
		DocumentManager documentManager;
		ColumnsController columnsController;
		IObjectMeasurer measurer;
		Column column;
		Row currentRow;
		Paragraph paragraph;
		/// <summary>
		/// top is the y of the row being built and advances by paragraph spacing and row heights;
		/// left and right are the row's usable edges after indents; x is where the next box goes.
		/// </summary>
		int top, left, right, x;
		/// <summary>
		/// Marks the first box of the current word, so RemoveLastTextBoxes can drop that word's
		/// boxes.
		/// </summary>
		int wordStartBoxIndex;
		/// <summary>
		/// Only the first row of a paragraph gets the first-line indent.
		/// </summary>
		bool firstRowOfParagraph;
		public RowsController(DocumentManager documentManager, ColumnsController columnsController, IObjectMeasurer measurer) {
			this.documentManager = documentManager;
			this.columnsController = columnsController;
			this.measurer = measurer;
			// Called with null to get the first column; rows start at that column's top.
			this.column = columnsController.GetNextColumn(null);
			this.top = column.Bounds.Top;
			this.currentRow = new Row();
		}
		public Row CurrentRow { get { return currentRow; } }
		public Column CurrentColumn { get { return column; } }
		ParagraphStyle ParagraphStyle { get { return paragraph.ParagraphStyle; } }
		public void BeginParagraph(Paragraph paragraph) {
			this.paragraph = paragraph;
			// Spacing before is added to top unconditionally, so it also applies ahead of the
			// first paragraph in a column.
			top += ParagraphStyle.SpacingBefore;
			firstRowOfParagraph = true;
			StartRow();
		}
		public void EndParagraph() {
			top += ParagraphStyle.SpacingAfter;
		}
		void StartRow() {
			currentRow = new Row();
			// Example: column left 0, LeftIndent 100, FirstLineIndent 40 gives a first row
			// starting at 140 when Indented or 60 when Hanging, and later rows at 100.
			left = column.Bounds.Left + ParagraphStyle.LeftIndent;
			if(firstRowOfParagraph) {
				if(ParagraphStyle.FirstLineIndentType == ParagraphFirstLineIndent.Indented)
					left += ParagraphStyle.FirstLineIndent;
				else if(ParagraphStyle.FirstLineIndentType == ParagraphFirstLineIndent.Hanging)
					left -= ParagraphStyle.FirstLineIndent;
			}
			right = column.Bounds.Right - ParagraphStyle.RightIndent;
			x = left;
			wordStartBoxIndex = 0;
		}
		public int RowLeft { get { return left; } }
		public int CurrentX { get { return x; } }
		public void AddBox(Box box, BoxInfo boxInfo) {
			Box result = box.CreateBox(boxInfo);
			// Every box in a row takes top as its y; EndRow shifts them later if the row moves to
			// another column or gets aligned.
			result.Bounds = new Rectangle(x, top, boxInfo.Size.Width, boxInfo.Size.Height);
			currentRow.Boxes.Add(result);
			x += boxInfo.Size.Width;
		}
		public void UpdateCurrentRowHeight(BoxInfo boxInfo) {
			currentRow.Height = Math.Max(currentRow.Height, boxInfo.Size.Height);
		}
		public void UpdateCurrentRowHeightFromPicture(InlinePictureRange range, IObjectMeasurer formatter) {
			currentRow.Height = Math.Max(currentRow.Height, measurer.MeasureInlinePicture(range).Height);
		}
		public bool CanFitCurrentRowToColumn(BoxInfo boxInfo) {
			int height = Math.Max(currentRow.Height, boxInfo.Size.Height);
			// A column with no rows accepts any row, so a row taller than the column is still
			// placed instead of being pushed on again and again.
			return column.Rows.Count == 0 || top + height <= column.Bounds.Bottom;
		}
		public bool CanFitBoxToCurrentRow(Size size) {
			// Touching the right edge still fits: x 900, width 100 and right 1000 give true.
			return x + size.Width <= right;
		}
		public void StartNewWord() {
			wordStartBoxIndex = currentRow.Boxes.Count;
		}
		public void ClearRow() {
			currentRow.Boxes.Clear();
			currentRow.Height = 0;
			x = left;
			wordStartBoxIndex = 0;
		}
		public void RemoveLastTextBoxes() {
			// Drops the boxes from wordStartBoxIndex to the end, then moves x back to the right
			// edge of the box before them, or to left when the whole row was removed.
			int count = currentRow.Boxes.Count - wordStartBoxIndex;
			if(count <= 0)
				return;
			currentRow.Boxes.RemoveRange(wordStartBoxIndex, count);
			x = wordStartBoxIndex > 0 ? currentRow.Boxes[wordStartBoxIndex - 1].Bounds.Right : left;
		}
		/// <summary>
		/// Aligns the row's boxes after the paragraph's alignment, moves the row to the next column
		/// when its height does not fit, and starts a new row under it.
		/// </summary>
		public void EndRow(IObjectMeasurer formatter) {
			// The row height becomes the tallest box's height, so callers of AddBox need not
			// update it.
			for(int i = 0; i < currentRow.Boxes.Count; i++)
				currentRow.Height = Math.Max(currentRow.Height, currentRow.Boxes[i].Bounds.Height);
			// A row moves only when the column already has rows and the row's bottom would pass
			// the column's bottom; if there is no next column, the row stays and overflows.
			if(column.Rows.Count > 0 && top + currentRow.Height > column.Bounds.Bottom) {
				Column next = columnsController.GetNextColumn(column);
				if(next != null) {
					// The boxes were placed at the old top, so they shift down by the distance to
					// the new column's top before the column switches.
					MoveBoxes(0, next.Bounds.Top - top);
					column = next;
					top = next.Bounds.Top;
				}
			}
			// free is the unused width. Example: right 1000 and x 700 move centered boxes by 150
			// and right-aligned ones by 300; other alignments leave the boxes in place.
			int free = right - x;
			if(ParagraphStyle.Alignment == ParagraphAlignment.Center)
				MoveBoxes(free / 2, 0);
			else if(ParagraphStyle.Alignment == ParagraphAlignment.Right)
				MoveBoxes(free, 0);
			// The row's bounds span the indented edges, not the shifted boxes.
			currentRow.Bounds = new Rectangle(left, top, right - left, currentRow.Height);
			column.Rows.Add(currentRow);
			top += currentRow.Height;
			// Cleared before StartRow so that later rows of this paragraph lose the first-line
			// indent.
			firstRowOfParagraph = false;
			StartRow();
		}
		void MoveBoxes(int dx, int dy) {
			for(int i = 0; i < currentRow.Boxes.Count; i++) {
				Box box = currentRow.Boxes[i];
				Rectangle r = box.Bounds;
				r.Offset(dx, dy);
				box.Bounds = r;
			}
		}
	}
	#endregion
	#region DocumentPrinter
	/// <summary>
	/// Lays the document out in columns of ColumnSize (stacked one under the other; a height of 0
	/// or less is unbounded) and hands the boxes to an exporter. This is a plain greedy line
	/// breaker: a row takes words while they fit its width.
	/// </summary>
	public class DocumentPrinter : IDisposable, IObjectMeasurer {
		public const int DefaultTabWidth = 150;
		/// <summary>
		/// Prototypes only: AddBox places clones made by CreateBox, never these instances.
		/// </summary>
		static readonly TextBox textBox = new TextBox();
		static readonly InlinePictureBox inlinePictureBox = new InlinePictureBox();
		static readonly SpaceBox spaceBox = new SpaceBox();
		static readonly ParagraphMarkBox paragraphBox = new ParagraphMarkBox();
		static readonly LineBreakBox lineBreakBox = new LineBreakBox();
		static readonly TabSpaceBox tabSpaceBox = new TabSpaceBox();
		DocumentManager docManager;
		Size columnSize;
		ColumnCollection columns = new ColumnCollection();
		Bitmap measureBitmap;
		Graphics measureGraphics;
		public DocumentPrinter(DocumentManager docManager) {
			if(docManager == null)
				Exceptions.ThrowArgumentException("docManager", docManager);
			this.docManager = docManager;
		}
		protected DocumentManager DocManager { get { return docManager; } }
		protected Size ColumnSize { get { return columnSize; } set { columnSize = value; } }
		public ColumnCollection Columns { get { return columns; } }
		Graphics MeasureGraphics {
			get {
				// Created on first use. The 1x1 bitmap supplies a Graphics to measure with, scaled
				// by device resolution over GraphicsDpi.Document so that MeasureString returns
				// document units.
				if(measureGraphics == null) {
					measureBitmap = new Bitmap(1, 1);
					measureGraphics = Graphics.FromImage(measureBitmap);
					measureGraphics.ScaleTransform(measureGraphics.DpiX / GraphicsDpi.Document, measureGraphics.DpiY / GraphicsDpi.Document);
				}
				return measureGraphics;
			}
		}
		public void MeasureText(BoxInfo boxInfo, string text, FontInfo fontInfo) {
			// GenericTypographic drops the padding that default measuring adds, and
			// MeasureTrailingSpaces keeps the width of spaces, which space-only runs would
			// otherwise lose.
			StringFormat format = new StringFormat(StringFormat.GenericTypographic);
			format.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
			SizeF size = MeasureGraphics.MeasureString(text, fontInfo.DocumentFont, PointF.Empty, format);
			// Width is rounded up. Height is the font's line height rather than the string's, so
			// every box in one font has the same height.
			boxInfo.Size = new Size((int)Math.Ceiling(size.Width), (int)Math.Ceiling(fontInfo.DocumentFont.GetHeight(MeasureGraphics)));
		}
		public Size MeasureInlinePicture(InlinePictureRange pic) {
			// Integer percent scaling truncates: width 601 at 50 gives 300.
			return new Size(pic.OriginalSize.Width * pic.ScaleX / 100, pic.OriginalSize.Height * pic.ScaleY / 100);
		}
		protected void Format() {
			PrintColumnsController columnsController = new PrintColumnsController();
			// A height of 0 or less becomes Int32.MaxValue / 4, which is large enough to act as
			// unbounded while top + height stays far from overflow.
			columnsController.Size = new Size(columnSize.Width, columnSize.Height > 0 ? columnSize.Height : Int32.MaxValue / 4);
			RowsController rows = new RowsController(docManager, columnsController, this);
			PieceTable pieceTable = docManager.PieceTable;
			for(int i = 0; i < pieceTable.Paragraphs.Count; i++) {
				Paragraph paragraph = pieceTable.Paragraphs[i];
				rows.BeginParagraph(paragraph);
				// EndRangeIndex is the paragraph's mark, so this loop covers only the content
				// ranges; the mark is handled below.
				for(int r = paragraph.StartRangeIndex; r < paragraph.EndRangeIndex; r++)
					FormatRange(rows, paragraph, r);
				BoxInfo mark = CreateBoxInfo(paragraph.EndRangeIndex, 0, 0);
				// The mark is measured as one space in its range's font only to get a height, then
				// set to zero width so it takes no room and does not change alignment. An empty
				// paragraph therefore still produces a row of that height.
				MeasureText(mark, " ", docManager.FontCache[pieceTable.Ranges[paragraph.EndRangeIndex].FontCacheIndex]);
				mark.Size = new Size(0, mark.Size.Height);
				rows.AddBox(paragraphBox, mark);
				// Every paragraph closes its last row here, so text ending in a line break leaves
				// one more row holding only the mark.
				rows.EndRow(null);
				rows.EndParagraph();
			}
			columns = columnsController.Columns;
		}
		/// <summary>
		/// Both offsets are inclusive, as GetPlainText(from, to) reads them.
		/// </summary>
		static BoxInfo CreateBoxInfo(int rangeIndex, int startOffset, int endOffset) {
			BoxInfo info = new BoxInfo();
			info.StartPos = new FormatterPosition();
			info.StartPos.RangeIndex = rangeIndex;
			info.StartPos.Offset = startOffset;
			info.EndPos = new FormatterPosition();
			info.EndPos.RangeIndex = rangeIndex;
			info.EndPos.Offset = endOffset;
			return info;
		}
		void FormatRange(RowsController rows, Paragraph paragraph, int rangeIndex) {
			TextRangeBase range = docManager.PieceTable.Ranges[rangeIndex];
			TextRange textRange = range as TextRange;
			if(textRange == null) {
				// A non-text range becomes one box covering all its characters. It wraps only when
				// it does not fit and the row already has boxes; anything other than a picture
				// exports as a text box.
				BoxInfo info = CreateBoxInfo(rangeIndex, 0, range.Length - 1);
				range.Measure(info, this);
				if(!rows.CanFitBoxToCurrentRow(info.Size) && rows.CurrentRow.Boxes.Count > 0)
					rows.EndRow(null);
				rows.AddBox(range is InlinePictureRange ? (Box)inlinePictureBox : textBox, info);
				return;
			}
			string text = textRange.GetPlainText(docManager.PieceTable.GrowBuffer);
			int start = 0;
			// Splits the text into runs: each tab, vertical tab or new line on its own, each
			// maximal run of spaces, and each maximal run of other characters. Example: ab, two
			// spaces, c, tab, d gives five runs.
			while(start < text.Length) {
				char ch = text[start];
				int end = start;
				if(ch == '\t' || ch == '\v' || ch == '\n')
					end = start;
				else {
					bool space = ch == ' ';
					while(end + 1 < text.Length && text[end + 1] != '\t' && text[end + 1] != '\v' && text[end + 1] != '\n' && (text[end + 1] == ' ') == space)
						end++;
				}
				BoxInfo info = CreateBoxInfo(rangeIndex, start, end);
				range.Measure(info, this);
				// A line break gets zero width and closes the row right after it is added.
				if(ch == '\v' || ch == '\n') {
					info.Size = new Size(0, info.Size.Height);
					rows.AddBox(lineBreakBox, info);
					rows.EndRow(null);
				}
				else if(ch == '\t') {
					// Tab positions are measured from the row's left edge, so an indented row gets
					// its own tab grid.
					int position = rows.CurrentX - rows.RowLeft;
					int next = GetNextTabPosition(paragraph, position);
					// Example with no tab stops: at position 200 the next stop is (200 / 150 + 1)
					// * 150 = 300, so the tab is 100 wide; at exactly 300 the next stop is 450.
					info.Size = new Size(next - position, info.Size.Height);
					rows.AddBox(tabSpaceBox, info);
				}
				else if(ch == ' ')
					rows.AddBox(spaceBox, info);
				else {
					// Only words get a fit check, and only when the row already has boxes. Spaces
					// never end a row and may run past the right edge, and a word wider than an
					// empty row is placed anyway.
					if(!rows.CanFitBoxToCurrentRow(info.Size) && rows.CurrentRow.Boxes.Count > 0)
						rows.EndRow(null);
					rows.AddBox(textBox, info);
				}
				start = end + 1;
			}
		}
		static int GetNextTabPosition(Paragraph paragraph, int position) {
			// Returns the first merged stop, in collection order, that lies strictly beyond
			// position; if there is none, returns the next multiple of DefaultTabWidth.
			TabFormattingInfo tabs = paragraph.GetTabs();
			for(int i = 0; i < tabs.Count; i++)
				if(tabs[i].Position > position)
					return tabs[i].Position;
			return (position / DefaultTabWidth + 1) * DefaultTabWidth;
		}
		protected void Export(BoxExporter exporter) {
			// Visits boxes in layout order, column by column and row by row, and reports each
			// row's end after its boxes.
			for(int c = 0; c < columns.Count; c++) {
				RowCollection rows = columns[c].Rows;
				for(int r = 0; r < rows.Count; r++) {
					for(int b = 0; b < rows[r].Boxes.Count; b++)
						rows[r].Boxes[b].ExportTo(exporter);
					exporter.EndRow(rows[r]);
				}
			}
		}
		/// <summary>The distance from the first column's top to the bottom of the last row.</summary>
		public double GetEffectiveHeight() {
			// Searches back from the last column for one that has rows, so trailing empty columns
			// are ignored; with no rows at all the height is 0.
			for(int c = columns.Count - 1; c >= 0; c--) {
				RowCollection rows = columns[c].Rows;
				if(rows.Count > 0)
					return rows[rows.Count - 1].Bounds.Bottom - columns[0].Bounds.Top;
			}
			return 0;
		}
		public virtual void Dispose() {
			// Both fields are set to null so that a later measurement creates a fresh bitmap and
			// Graphics rather than reusing disposed ones.
			if(measureGraphics != null)
				measureGraphics.Dispose();
			if(measureBitmap != null)
				measureBitmap.Dispose();
			measureGraphics = null;
			measureBitmap = null;
		}
	}
	#endregion
	#region Box exporters
	public class BoxExporter : IDisposable {
		/// <summary>The bounds of a row's boxes (the row's own bounds when it has none).</summary>
		public static Rectangle CalcRowContentBounds(Row row) {
			// Example: boxes spanning x 0 to 100 and 100 to 250, both 40 high, in a row of height
			// 50 give x 0 to 250 and height 50.
			if(row.Boxes.Count == 0)
				return row.Bounds;
			Rectangle result = row.Boxes[0].Bounds;
			for(int i = 1; i < row.Boxes.Count; i++)
				result = Rectangle.Union(result, row.Boxes[i].Bounds);
			result.Height = Math.Max(result.Height, row.Height);
			return result;
		}
		public virtual void ExportTextBox(TextBox box) { }
		public virtual void ExportSpaceBox(SpaceBox box) { }
		public virtual void ExportLineBreakBox(LineBreakBox box) { }
		public virtual void ExportInlinePictureBox(InlinePictureBox box) { }
		public virtual void ExportTabSpaceBox(TabSpaceBox box) { }
		public virtual void ExportParagraphMarkBox(ParagraphMarkBox box) { }
		public virtual void ExportHyphenBox(HyphenBox box) { }
		public virtual void EndRow(Row row) { }
		public virtual void Dispose() { }
	}
	/// <summary>Exports the boxes that fall inside Bounds, moved by the bounds' location and Offset.</summary>
	public abstract class BoundedBoxExporter : BoxExporter {
		DocumentManager docManager;
		RectangleF bounds;
		protected BoundedBoxExporter(DocumentManager docManager, RectangleF bounds) {
			if(docManager == null)
				Exceptions.ThrowArgumentException("docManager", docManager);
			this.docManager = docManager;
			this.bounds = bounds;
		}
		protected DocumentManager DocManager { get { return docManager; } }
		protected RectangleF Bounds { get { return bounds; } }
		protected abstract PointF Offset { get; }
		/// <summary>
		/// Moves a box from layout coordinates by the bounds' origin plus the subclass's Offset.
		/// </summary>
		protected RectangleF GetDrawingBounds(Rectangle boxBounds) {
			return new RectangleF(boxBounds.X + bounds.X + Offset.X, boxBounds.Y + bounds.Y + Offset.Y, boxBounds.Width, boxBounds.Height);
		}
		protected bool IsValidBounds(RectangleF drawingBounds) {
			// Zero-width boxes such as line breaks and marks may not count as intersecting, so
			// they are also accepted when their top-left point lies inside the bounds.
			return bounds.IntersectsWith(drawingBounds) || (drawingBounds.Width == 0 && bounds.Contains(drawingBounds.Location));
		}
		/// <summary>
		/// Tabs, breaks, marks and hyphens have fixed text; all other boxes read their characters
		/// from the range by inclusive offsets.
		/// </summary>
		protected string GetBoxText(Box box) {
			if(box is TabSpaceBox)
				return "\t";
			if(box is LineBreakBox || box is ParagraphMarkBox)
				return String.Empty;
			if(box is HyphenBox)
				return "-";
			return box.GetRange(docManager).GetPlainText(docManager.PieceTable.GrowBuffer, box.StartPos.Offset, box.EndPos.Offset);
		}
	}
	public class GraphicsBoxExporter : BoundedBoxExporter {
		IGraphics graphics;
		public GraphicsBoxExporter(DocumentManager docManager, IGraphics graphics, RectangleF bounds)
			: base(docManager, bounds) {
			this.graphics = graphics;
		}
		/// <summary>
		/// Tab, line-break and mark boxes keep the base no-ops, so they draw nothing.
		/// </summary>
		protected override PointF Offset { get { return PointF.Empty; } }
		void DrawText(Box box, string text) {
			RectangleF r = GetDrawingBounds(box.Bounds);
			// Skips boxes outside the bounds or with no text, and boxes whose range is not a
			// TextRange, such as the text boxes made for other non-text ranges.
			if(!IsValidBounds(r) || text.Length == 0)
				return;
			TextRange range = box.GetRange(DocManager) as TextRange;
			if(range == null)
				return;
			// The background is filled only when the run has a color set; an empty fore color
			// draws in black.
			if(range.BackColor != Color.Empty && range.BackColor != Color.Transparent)
				graphics.FillRectangle(range.BackColor, r);
			graphics.DrawString(text, DocManager.FontCache[range.FontCacheIndex].DocumentFont, range.ForeColor == Color.Empty ? Color.Black : range.ForeColor, r);
		}
		public override void ExportTextBox(TextBox box) { DrawText(box, GetBoxText(box)); }
		public override void ExportSpaceBox(SpaceBox box) { DrawText(box, GetBoxText(box)); }
		public override void ExportHyphenBox(HyphenBox box) { DrawText(box, "-"); }
		public override void ExportInlinePictureBox(InlinePictureBox box) {
			RectangleF r = GetDrawingBounds(box.Bounds);
			// The picture is stretched into its box rectangle.
			if(IsValidBounds(r))
				graphics.DrawImage(box.GetRange(DocManager).Image, r);
		}
	}
	/// <summary>The laid-out text, one line per row.</summary>
	public class TextBoxExporter : BoxExporter {
		DocumentManager docManager;
		/// <summary>
		/// Each row's text followed by a new line.
		/// </summary>
		StringBuilder text = new StringBuilder();
		public TextBoxExporter(DocumentManager docManager) {
			this.docManager = docManager;
		}
		string GetText(Box box) {
			return box.GetRange(docManager).GetPlainText(docManager.PieceTable.GrowBuffer, box.StartPos.Offset, box.EndPos.Offset);
		}
		public override void ExportTextBox(TextBox box) { text.Append(GetText(box)); }
		public override void ExportSpaceBox(SpaceBox box) { text.Append(GetText(box)); }
		public override void ExportTabSpaceBox(TabSpaceBox box) { text.Append('\t'); }
		public override void ExportHyphenBox(HyphenBox box) { text.Append('-'); }
		/// <summary>
		/// Rows, not paragraphs, end lines, so wrapped text keeps its layout breaks; line-break and
		/// mark boxes add no characters.
		/// </summary>
		public override void EndRow(Row row) { text.Append(Environment.NewLine); }
		public string GetResultingText() {
			string result = text.ToString();
			// Drops only the final row's new line: a, NewLine, b, NewLine becomes a, NewLine, b.
			return result.EndsWith(Environment.NewLine) ? result.Substring(0, result.Length - Environment.NewLine.Length) : result;
		}
	}
	#endregion
}
