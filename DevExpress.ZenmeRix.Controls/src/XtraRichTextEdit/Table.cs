/*
 * Wraps a core table with editing operations that record history items, so merges, cell inserts
 * and deletes, and row inserts can be undone. Each change builds a history item, adds it to the
 * document history, then calls its Redo to perform the change, so one code path serves both the
 * first application and later redos. Compound operations open a history transaction and close it
 * in a finally block, which keeps the transaction balanced when a step throws.
 */
using System;
using System.Collections.Generic;
using DevExpress.ZenmeRix.Controls.XtraRichTextEdit.Tables;
using DevExpress.ZenmeRix.Controls.XtraRichTextEdit.Utils;

namespace DevExpress.ZenmeRix.Controls.XtraRichTextEdit {
	#region Table
	public class Table {
		#region Fields
		TableCore table;
		#endregion
		public Table(TableCore table) {
			this.table = table;
		}
		#region Properties
		internal TableCore TableCore { get { return table; } }
		DocumentManager DocumentManager { get { return TableCore.DocumentManager; } }
		public TableRows Rows { get { return new TableRows(this); } }
		#endregion
		#region MergeCells
		/// <summary>
		/// Collects each range's FirstCellIndex in range order; an empty collection gives an empty
		/// array.
		/// </summary>
		static int[] GetMergedCellsIndexes(TableRowCellsRangeCollection ranges) {
			int count = ranges.Count;
			int[] result = new int[count];
			for (int i = 0; i < count; i++) {
				TableRowCellsRange range = ranges[i];
				result[i] = range.FirstCellIndex;
			}
			return result;
		}
		/// <summary>
		/// Expects at least one range, sorted by row. The first and last ranges give the top and
		/// bottom rows of the vertical merge, and an empty collection fails when the last range is
		/// read.
		/// </summary>
		internal void MergeCellsVertically(TableRowCellsRangeCollection ranges) {
			int rangesCount = ranges.Count;
			int[] cellsIndexes = GetMergedCellsIndexes(ranges);
			MergeTableCellsVerticallyHistoryItem historyItem = new MergeTableCellsVerticallyHistoryItem();
			TableRowCore lastRow = ranges[rangesCount - 1].Row;
			historyItem.FirstRowIndex = TableCore.Rows.IndexOf(ranges[0].Row);
			historyItem.LastRowIndex = TableCore.Rows.IndexOf(lastRow);
			historyItem.SetCellsIndexes(cellsIndexes);
			historyItem.Table = TableCore;
			this.DocumentManager.History.Add(historyItem);
			historyItem.Redo(this.DocumentManager);
		}
		TableRowCellsRangeCollection CreateSortedRowCellsRanges(TableRowCellsRangeCollection ranges) {
			TableRowCellsRangeCollection actualSelection = new TableRowCellsRangeCollection();
			actualSelection.AddRange(ranges);
			actualSelection.Sort(new TableRowCellRangeRowsOrderComparer(TableCore));
			return actualSelection;
		}
		/// <summary>
		/// Works on a sorted copy, so the caller's collection keeps its order. Each row is merged
		/// horizontally first, starting at its range's FirstCellIndex, and the vertical step then
		/// records those same start indexes. For example, ranges over cells 1 to 2 in rows 3 to 5
		/// merge each row's pair, then join the rows at cell 1.
		/// </summary>
		public void MergeCells(TableRowCellsRangeCollection ranges) {
			this.DocumentManager.History.BeginTransaction();
			try {
				TableRowCellsRangeCollection actualSelection = CreateSortedRowCellsRanges(ranges);
				MergeCellsHorizontally(this.DocumentManager, actualSelection);
				this.MergeCellsVertically(actualSelection);
			}
			finally {
				this.DocumentManager.History.EndTransaction();
			}
		}
		static void MergeCellsHorizontally(DocumentManager documentManager, TableRowCellsRangeCollection ranges) {
			int count = ranges.Count;
			for (int i = 0; i < count; i++) {
				TableRowCellsRange result = ranges[i];
				TableRow tableRow = new TableRow(documentManager, result.Row);
				tableRow.MergeCellsHorizontally(result.FirstCellIndex, result.CellCount);
			}
		}
		#endregion
		#region InsertCell
		/// <summary>
		/// Breaks the merge in one row from startCellIndex by giving the history item the same row
		/// as both top and bottom.
		/// </summary>
		void BreakMerge(TableRowCore row, int startCellIndex) {
			BreakTableRowCellsMergeHistoryItem history = new BreakTableRowCellsMergeHistoryItem();
			history.Table = TableCore;
			history.BottomRow = row;
			history.TopRow = row;
			history.StartTopCellIndex = startCellIndex;
			history.StartBottomCellIndex = startCellIndex;
			this.DocumentManager.History.Add(history);
			history.Redo(this.DocumentManager);
		}
		internal void InsertCell(int rowIndex, int cellIndex, TableCellCore newCell) {
			ValidateRowIndex(rowIndex);
			TableRow row = Rows[rowIndex];
			this.DocumentManager.History.BeginTransaction();
			try {
				// The merge at the insert position is broken first, inside the same transaction,
				// so one undo reverses both steps.
				this.BreakMerge(row.Row, cellIndex);
				row.InsertCell(cellIndex, newCell);
			}
			finally {
				this.DocumentManager.History.EndTransaction();
			}
		}
		internal void InsertCellShiftCellsRight(int rowIndex, int cellIndex) {
			this.ValidateRowIndex(rowIndex);
			// The new cell copies the cell now at cellIndex, without its content, and is then
			// inserted through InsertCell.
			TableCellCore newCell = this.TableCore.Rows[rowIndex].CloneCellWithoutContent(cellIndex);
			this.InsertCell(rowIndex, cellIndex, newCell);
		}
		void ValidateRowIndex(int rowIndex) {
			if (rowIndex < 0 || rowIndex >= this.TableCore.Rows.Count)
				Exceptions.ThrowArgumentException("rowIndex", rowIndex);
		}
		#endregion
		#region Delete Cell 
		internal TableCellCore DeleteCellShiftCellsLeft(int rowIndex, int cellIndex) {
			ValidateRowIndex(rowIndex);
			TableRowCore row = this.TableCore.Rows[rowIndex];
			// The core cell is captured before deletion and returned to the caller;
			// ValidateExistingCellIndex supplies the index used to read it.
			TableCellCore result = row.Cells[row.ValidateExistingCellIndex(cellIndex)];
			this.DocumentManager.History.BeginTransaction();
			try {
				this.BreakMerge(row, cellIndex);
				TableRow tableRow = new TableRow(this.DocumentManager, row);
				tableRow.DeleteCell(cellIndex);
			}
			finally {
				this.DocumentManager.History.EndTransaction();
			}
			return result;
		}
		#endregion
		#region InsertRow
		void BreakMergeBeforeInsert(int rowIndex) {
			BreakTableRowCellsMergeHistoryItem history = new BreakTableRowCellsMergeHistoryItem();
			TableRowCoreCollection rows = this.table.Rows;
			history.BottomRow = rows[rowIndex - 1];
			history.TopRow = rows[rowIndex];
			history.StartBottomCellIndex = 0;
			history.StartBottomCellIndex = 0;
			history.Table = this.table;
			this.DocumentManager.History.Add(history);
			history.Redo(this.DocumentManager);
		}
		public TableRow InsertNewRow(int rowIndex, int cellCount) {
			this.DocumentManager.History.BeginTransaction();
			try {
				TableRowCoreCollection rows = this.table.Rows;
				// A vertical merge is broken only when inserting between two existing rows and the
				// lower row contains one. Index 0 inserts above the first row and index Count
				// appends, so neither needs a break. The bounds check keeps rows[rowIndex - 1] in
				// range.
				if (0 < rowIndex && rowIndex < rows.Count && rows[rowIndex].ContainsVerticalMerge())
					this.BreakMergeBeforeInsert(rowIndex);
				TableRowCore newRow = new TableRowCore(this.DocumentManager, cellCount);
				InsertTableRowHistoryItem history = new InsertTableRowHistoryItem();
				history.RowIndex = rowIndex;
				history.Row = newRow;
				history.Table = TableCore;
				this.DocumentManager.History.Add(history);
				history.Redo(this.DocumentManager);
			}
			finally {
				this.DocumentManager.History.EndTransaction();
			}
			// After Redo has inserted the row at rowIndex, a wrapper for that position is
			// returned.
			return Rows[rowIndex];
		}
		#endregion
	}
	#endregion
}
