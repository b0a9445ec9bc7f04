/*
 * Keeps a table model of rows and cells, where every cell's Left follows from the row's LeftIndent
 * and the widths of the cells before it, and edits it through undoable history items. TableRow is
 * the editing entry point. Each edit builds a HistoryItem, adds it to DocumentManager.History and
 * applies it by calling that item's Redo, so the same object can later undo it. Cell inserts,
 * removals and horizontal merges go through TableRowCore.InsertCell and RemoveCell, which shift
 * the Left of later cells. Vertical merges only change each cell's VerticalMerge flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DevExpress.ZenmeRix.Controls.XtraRichTextEdit.Utils;

namespace DevExpress.ZenmeRix.Controls.XtraRichTextEdit.Tables {
	/// <summary>
	/// Restart marks the top cell of a vertical span and Continue each cell under it in the span;
	/// None is a cell outside any span.
	/// </summary>
	public enum TableCellVerticalMerge { None, Restart, Continue }
	public class TableCore {
		DocumentManager documentManager;
		TableRowCoreCollection rows;
		public TableCore(DocumentManager documentManager) {
			// A null manager is passed to Exceptions.ThrowArgumentException before anything is
			// stored.
			if(documentManager == null)
				Exceptions.ThrowArgumentException("documentManager", documentManager);
			this.documentManager = documentManager;
			// The row collection keeps a reference back to this table so it can stamp each row it
			// takes in.
			this.rows = new TableRowCoreCollection(this);
		}
		public DocumentManager DocumentManager { get { return documentManager; } }
		public TableRowCoreCollection Rows { get { return rows; } }
	}
	public class TableRowCoreCollection : CollectionBase {
		TableCore table;
		public TableRowCoreCollection(TableCore table) { this.table = table; }
		public TableRowCore this[int index] { get { return (TableRowCore)InnerList[index]; } }
		/// <summary>
		/// Both Add and Insert set the row's Table before storing it; the comparer and history
		/// items find a row's position by looking it up in this list.
		/// </summary>
		public int Add(TableRowCore row) { row.Table = table; return InnerList.Add(row); }
		public void Insert(int index, TableRowCore row) { row.Table = table; InnerList.Insert(index, row); }
		/// <summary>
		/// Returns -1 for a row that is not in the table.
		/// </summary>
		public int IndexOf(TableRowCore row) { return InnerList.IndexOf(row); }
	}
	public class TableCellCoreCollection : CollectionBase {
		public TableCellCore this[int index] { get { return (TableCellCore)InnerList[index]; } }
		public int IndexOf(TableCellCore cell) { return InnerList.IndexOf(cell); }
		/// <summary>
		/// Internal, so code outside the assembly cannot add a cell except through TableRowCore,
		/// which keeps the Left values in step.
		/// </summary>
		internal void Insert(int index, TableCellCore cell) { InnerList.Insert(index, cell); }
	}
	/// <summary>A row of cells laid side by side: each cell's Left is the sum of the widths before it.</summary>
	public class TableRowCore {
		/// <summary>
		/// Width given to each cell the constructor creates; a row built with 3 cells and no indent
		/// has cells at Left 0, 600 and 1200.
		/// </summary>
		public const int DefaultCellWidth = 600;
		DocumentManager documentManager;
		TableCore table;
		TableCellCoreCollection cells = new TableCellCoreCollection();
		int leftIndent, height;
		/// <summary>
		/// Cells are added one at a time at the end, so each takes its Left from the previous cell
		/// and nothing after it needs shifting.
		/// </summary>
		public TableRowCore(DocumentManager documentManager, int cellCount) {
			this.documentManager = documentManager;
			for(int i = 0; i < cellCount; i++)
				InsertCell(i, new TableCellCore(DefaultCellWidth));
		}
		public DocumentManager DocumentManager { get { return documentManager; } }
		public TableCore Table { get { return table; } internal set { table = value; } }
		public TableCellCoreCollection Cells { get { return cells; } }
		/// <summary>
		/// Changing the indent shifts every cell by the difference before the new value is stored:
		/// going from 0 to 200 moves cells at 0 and 600 to 200 and 800.
		/// </summary>
		public int LeftIndent { get { return leftIndent; } set { OffsetCells(0, value - leftIndent); leftIndent = value; } }
		public int Height { get { return height; } set { height = value; } }
		/// <summary>
		/// Adds delta to the Left of each cell from startIndex to the end and leaves widths alone;
		/// a startIndex at or past Count changes nothing.
		/// </summary>
		public void OffsetCells(int startIndex, int delta) {
			for(int i = startIndex; i < cells.Count; i++)
				cells[i].Left += delta;
		}
		/// <summary>
		/// The copy takes only the width; Left and Row are set when it is inserted, and
		/// VerticalMerge keeps its default.
		/// </summary>
		public TableCellCore CloneCellWithoutContent(int cellIndex) {
			TableCellCore source = cells[ValidateExistingCellIndex(cellIndex)];
			return new TableCellCore(source.Width);
		}
		/// <summary>
		/// Returns the index unchanged when it lies in [0, Count); any other value goes to
		/// Exceptions.ThrowArgumentException.
		/// </summary>
		public int ValidateExistingCellIndex(int cellIndex) {
			if(cellIndex < 0 || cellIndex >= cells.Count)
				Exceptions.ThrowArgumentException("cellIndex", cellIndex);
			return cellIndex;
		}
		/// <summary>
		/// True when any cell starts or continues a vertical span.
		/// </summary>
		public bool ContainsVerticalMerge() {
			for(int i = 0; i < cells.Count; i++)
				if(cells[i].VerticalMerge != TableCellVerticalMerge.None)
					return true;
			return false;
		}
		internal void InsertCell(int index, TableCellCore cell) {
			cell.Row = this;
			// The new cell starts where its left neighbour ends, or at the indent when it becomes
			// the first cell, and every cell after it then moves right by its width. Example:
			// inserting a 300-wide cell at 1 among 600-wide cells at 0 and 600 places it at 600
			// and moves the old second cell to 900.
			cell.Left = index > 0 ? cells[index - 1].Left + cells[index - 1].Width : leftIndent;
			cells.Insert(index, cell);
			OffsetCells(index + 1, cell.Width);
		}
		/// <summary>
		/// Removes the cell and moves every later cell left by its width so the gap closes; the
		/// removed object is returned so history items can reinsert it.
		/// </summary>
		internal TableCellCore RemoveCell(int index) {
			TableCellCore cell = cells[index];
			cells.RemoveAt(index);
			OffsetCells(index, -cell.Width);
			return cell;
		}
	}
	public class TableCellCore {
		TableRowCore row;
		int width, left;
		TableCellVerticalMerge verticalMerge;
		public TableCellCore(int width) { this.width = width; }
		public TableRowCore Row { get { return row; } internal set { row = value; } }
		public int Width { get { return width; } set { width = value; } }
		public int Left { get { return left; } set { left = value; } }
		public TableCellVerticalMerge VerticalMerge { get { return verticalMerge; } set { verticalMerge = value; } }
	}
	public class TableRowCellsRange {
		TableRowCore row;
		int firstCellIndex, cellCount;
		public TableRowCellsRange(TableRowCore row, int firstCellIndex, int cellCount) {
			this.row = row;
			this.firstCellIndex = firstCellIndex;
			this.cellCount = cellCount;
		}
		public TableRowCore Row { get { return row; } }
		public int FirstCellIndex { get { return firstCellIndex; } }
		public int CellCount { get { return cellCount; } }
	}
	public class TableRowCellsRangeCollection : List<TableRowCellsRange> {
	}
	/// <summary>Orders ranges by the position of their rows in the table, top to bottom.</summary>
	public class TableRowCellRangeRowsOrderComparer : IComparer<TableRowCellsRange> {
		TableCore table;
		public TableRowCellRangeRowsOrderComparer(TableCore table) { this.table = table; }
		/// <summary>
		/// A row not found in the table gets index -1 and so sorts before all others.
		/// </summary>
		public int Compare(TableRowCellsRange x, TableRowCellsRange y) {
			return table.Rows.IndexOf(x.Row).CompareTo(table.Rows.IndexOf(y.Row));
		}
	}
	/// <summary>Edits one row; each edit is recorded in the document's history.</summary>
	public class TableRow {
		DocumentManager documentManager;
		TableRowCore row;
		public TableRow(DocumentManager documentManager, TableRowCore row) {
			this.documentManager = documentManager;
			this.row = row;
		}
		public TableRowCore Row { get { return row; } }
		/// <summary>
		/// A span of zero or one cell is left alone and records no history; otherwise the item is
		/// added to History and then applied by its Redo.
		/// </summary>
		public void MergeCellsHorizontally(int firstCellIndex, int cellCount) {
			if(cellCount <= 1)
				return;
			MergeTableCellsHorizontallyHistoryItem item = new MergeTableCellsHorizontallyHistoryItem(row, firstCellIndex, cellCount);
			documentManager.History.Add(item);
			item.Redo(documentManager);
		}
		public void InsertCell(int cellIndex, TableCellCore cell) {
			InsertTableCellHistoryItem item = new InsertTableCellHistoryItem(row, cellIndex, cell);
			documentManager.History.Add(item);
			item.Redo(documentManager);
		}
		public void DeleteCell(int cellIndex) {
			// The index is checked before the item is built, so an out-of-range index records
			// nothing in History.
			DeleteTableCellHistoryItem item = new DeleteTableCellHistoryItem(row, row.ValidateExistingCellIndex(cellIndex));
			documentManager.History.Add(item);
			item.Redo(documentManager);
		}
	}
	public class TableRows {
		Table table;
		public TableRows(Table table) { this.table = table; }
		public int Count { get { return table.TableCore.Rows.Count; } }
		/// <summary>
		/// Each access wraps the core row in a new TableRow bound to the table's DocumentManager;
		/// the wrapper holds no state of its own.
		/// </summary>
		public TableRow this[int index] { get { return new TableRow(table.TableCore.DocumentManager, table.TableCore.Rows[index]); } }
	}
	#region Cell history items
	/// <summary>The first cell takes the others' widths and they are removed.</summary>
	public class MergeTableCellsHorizontallyHistoryItem : HistoryItem {
		TableRowCore row;
		int firstCellIndex, cellCount;
		/// <summary>
		/// Cells taken out by the last Redo, in left-to-right order; Undo puts them back from this
		/// list.
		/// </summary>
		List<TableCellCore> removed = new List<TableCellCore>();
		public MergeTableCellsHorizontallyHistoryItem(TableRowCore row, int firstCellIndex, int cellCount) {
			this.row = row;
			this.firstCellIndex = firstCellIndex;
			this.cellCount = cellCount;
		}
		public override HistoryOperation Operation { get { return HistoryOperation.MergeTableCellsHorizontally; } }
		public override void Redo(DocumentManager mgr) {
			// Cleared first so a Redo after an Undo records only its own removals.
			removed.Clear();
			TableCellCore first = row.Cells[firstCellIndex];
			for(int i = 1; i < cellCount; i++) {
				// The next cell is always at firstCellIndex + 1, because each removal pulls the
				// rest left. RemoveCell shifts later cells left by the removed width and the
				// OffsetCells below moves them back, so only the first cell grows. Merging widths
				// 100, 50 and 70 from Left 0 gives one cell of width 220, and the cell that was at
				// 220 stays there.
				TableCellCore cell = row.RemoveCell(firstCellIndex + 1);
				removed.Add(cell);
				first.Width += cell.Width;
				row.OffsetCells(firstCellIndex + 1, cell.Width);
			}
		}
		public override void Undo(DocumentManager mgr) {
			TableCellCore first = row.Cells[firstCellIndex];
			// Each pass shrinks the first cell by one removed width and reinserts that cell in its
			// old slot; after the last pass every cell has its old Width and Left. Undoing the
			// 100, 50, 70 merge ends with cells at 0, 100 and 150 and the next cell back at 220.
			for(int i = 0; i < removed.Count; i++) {
				first.Width -= removed[i].Width;
				row.OffsetCells(firstCellIndex + 1, -removed[i].Width);
				row.InsertCell(firstCellIndex + 1 + i, removed[i]);
			}
		}
	}
	public class InsertTableCellHistoryItem : HistoryItem {
		TableRowCore row;
		int cellIndex;
		TableCellCore cell;
		public InsertTableCellHistoryItem(TableRowCore row, int cellIndex, TableCellCore cell) {
			this.row = row;
			this.cellIndex = cellIndex;
			this.cell = cell;
		}
		public override HistoryOperation Operation { get { return HistoryOperation.InsertTableCell; } }
		/// <summary>
		/// Both directions work by index, so Undo expects the inserted cell to still be at
		/// cellIndex.
		/// </summary>
		public override void Redo(DocumentManager mgr) { row.InsertCell(cellIndex, cell); }
		public override void Undo(DocumentManager mgr) { row.RemoveCell(cellIndex); }
	}
	public class DeleteTableCellHistoryItem : HistoryItem {
		TableRowCore row;
		int cellIndex;
		TableCellCore cell;
		public DeleteTableCellHistoryItem(TableRowCore row, int cellIndex) {
			this.row = row;
			this.cellIndex = cellIndex;
		}
		public override HistoryOperation Operation { get { return HistoryOperation.DeleteTableCell; } }
		/// <summary>
		/// The removed cell is kept on Redo so that Undo reinserts the same object at the same
		/// index.
		/// </summary>
		public override void Redo(DocumentManager mgr) { cell = row.RemoveCell(cellIndex); }
		public override void Undo(DocumentManager mgr) { row.InsertCell(cellIndex, cell); }
	}
	#endregion
}
namespace DevExpress.ZenmeRix.Controls.XtraRichTextEdit {
	using DevExpress.ZenmeRix.Controls.XtraRichTextEdit.Tables;
	#region Table history items
	/// <summary>
	/// Merges the cell at each given index of the rows FirstRowIndex to LastRowIndex into one
	/// vertical span: the top one restarts the merge, the others continue it.
	/// </summary>
	public class MergeTableCellsVerticallyHistoryItem : HistoryItem {
		TableCore table;
		int firstRowIndex, lastRowIndex;
		/// <summary>
		/// cellsIndexes[i] is the cell index in row firstRowIndex + i, so the span's column may
		/// fall at a different index in each row; the array needs one entry per row in the range.
		/// </summary>
		int[] cellsIndexes;
		TableCellVerticalMerge[] oldMerges;
		public override HistoryOperation Operation { get { return HistoryOperation.MergeTableCellsVertically; } }
		public TableCore Table { get { return table; } set { table = value; } }
		public int FirstRowIndex { get { return firstRowIndex; } set { firstRowIndex = value; } }
		public int LastRowIndex { get { return lastRowIndex; } set { lastRowIndex = value; } }
		public void SetCellsIndexes(int[] indexes) { cellsIndexes = indexes; }
		TableCellCore GetCell(int i) { return table.Rows[firstRowIndex + i].Cells[cellsIndexes[i]]; }
		public override void Redo(DocumentManager mgr) {
			// count is the number of rows in the range; one row or fewer does nothing and leaves
			// oldMerges null, which makes a later Undo a no-op. Example: rows 2 to 4 with indexes
			// {1, 1, 0} make row 2 cell 1 Restart, and row 3 cell 1 and row 4 cell 0 Continue.
			int count = lastRowIndex - firstRowIndex + 1;
			if(count <= 1)
				return;
			oldMerges = new TableCellVerticalMerge[count];
			for(int i = 0; i < count; i++) {
				// Each cell's old flag is saved before it is overwritten, so Undo restores
				// whatever mix of flags was there, not just None.
				oldMerges[i] = GetCell(i).VerticalMerge;
				GetCell(i).VerticalMerge = i == 0 ? TableCellVerticalMerge.Restart : TableCellVerticalMerge.Continue;
			}
		}
		public override void Undo(DocumentManager mgr) {
			if(oldMerges == null)
				return;
			for(int i = 0; i < oldMerges.Length; i++)
				GetCell(i).VerticalMerge = oldMerges[i];
		}
	}
	/// <summary>
	/// Cuts the vertical merges between BottomRow (the upper row) and TopRow (the row under it) from
	/// the given cell indexes on; with both rows the same, the merges through that row are cut.
	/// </summary>
	public class BreakTableRowCellsMergeHistoryItem : HistoryItem {
		TableCore table;
		TableRowCore topRow, bottomRow;
		int startTopCellIndex, startBottomCellIndex;
		List<KeyValuePair<TableCellCore, TableCellVerticalMerge>> oldMerges = new List<KeyValuePair<TableCellCore, TableCellVerticalMerge>>();
		public override HistoryOperation Operation { get { return HistoryOperation.BreakTableRowCellsMerge; } }
		public TableCore Table { get { return table; } set { table = value; } }
		public TableRowCore TopRow { get { return topRow; } set { topRow = value; } }
		public TableRowCore BottomRow { get { return bottomRow; } set { bottomRow = value; } }
		public int StartTopCellIndex { get { return startTopCellIndex; } set { startTopCellIndex = value; } }
		public int StartBottomCellIndex { get { return startBottomCellIndex; } set { startBottomCellIndex = value; } }
		/// <summary>
		/// The row below the given one, or null for the last row.
		/// </summary>
		TableRowCore NextRow(TableRowCore row) {
			int index = table.Rows.IndexOf(row) + 1;
			return index < table.Rows.Count ? table.Rows[index] : null;
		}
		/// <summary>
		/// False for a missing row or for a row too short to have that cell, so the last row or a
		/// ragged row never counts as continuing.
		/// </summary>
		static bool Continues(TableRowCore row, int cellIndex) {
			return row != null && cellIndex < row.Cells.Count && row.Cells[cellIndex].VerticalMerge == TableCellVerticalMerge.Continue;
		}
		/// <summary>
		/// Logs only real changes, in the order they are made, each with the flag the cell had
		/// before.
		/// </summary>
		void SetMerge(TableCellCore cell, TableCellVerticalMerge merge) {
			if(cell.VerticalMerge == merge)
				return;
			oldMerges.Add(new KeyValuePair<TableCellCore, TableCellVerticalMerge>(cell, cell.VerticalMerge));
			cell.VerticalMerge = merge;
		}
		public override void Redo(DocumentManager mgr) {
			// The log is cleared so that a Redo after an Undo records afresh.
			oldMerges.Clear();
			// TopRow's continuing cells are cut from the cells above them. Each becomes Restart,
			// starting a new span, if the row below still continues it, or None if it would stand
			// alone.
			for(int i = startTopCellIndex; i < topRow.Cells.Count; i++)
				if(topRow.Cells[i].VerticalMerge == TableCellVerticalMerge.Continue)
					SetMerge(topRow.Cells[i], Continues(NextRow(topRow), i) ? TableCellVerticalMerge.Restart : TableCellVerticalMerge.None);
			// With a single row there is no upper row to update.
			if(topRow == bottomRow)
				return;
			// Each BottomRow cell that starts a span loses Restart when the cell under it no
			// longer continues, as judged after the first loop's changes. Example: a column of
			// Restart, Continue, Continue, Continue in rows 1 to 4, cut with BottomRow = row 2 and
			// TopRow = row 3, becomes Restart, Continue, Restart, Continue, which is two spans of
			// two.
			for(int i = startBottomCellIndex; i < bottomRow.Cells.Count; i++)
				if(bottomRow.Cells[i].VerticalMerge == TableCellVerticalMerge.Restart && !Continues(topRow, i))
					SetMerge(bottomRow.Cells[i], TableCellVerticalMerge.None);
		}
		public override void Undo(DocumentManager mgr) {
			// Walks the log backwards, undoing the changes in the opposite order to Redo.
			for(int i = oldMerges.Count - 1; i >= 0; i--)
				oldMerges[i].Key.VerticalMerge = oldMerges[i].Value;
		}
	}
	public class InsertTableRowHistoryItem : HistoryItem {
		TableCore table;
		TableRowCore row;
		int rowIndex;
		public override HistoryOperation Operation { get { return HistoryOperation.InsertTableRow; } }
		public TableCore Table { get { return table; } set { table = value; } }
		public TableRowCore Row { get { return row; } set { row = value; } }
		public int RowIndex { get { return rowIndex; } set { rowIndex = value; } }
		/// <summary>
		/// Inserting through the row collection sets the row's Table.
		/// </summary>
		public override void Redo(DocumentManager mgr) { table.Rows.Insert(rowIndex, row); }
		public override void Undo(DocumentManager mgr) { table.Rows.RemoveAt(rowIndex); }
	}
	#endregion
}
