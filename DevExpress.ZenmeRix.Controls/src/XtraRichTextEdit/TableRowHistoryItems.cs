/*
 * Undoable edits to a table row's left indent and height and to a cell's width. Each Redo saves
 * the current value before applying the new one, so Undo restores whatever was in place at the
 * last redo. A null document manager makes both calls do nothing.
 */
using System;
using DevExpress.ZenmeRix.Controls.XtraRichTextEdit.Tables;
using DevExpress.ZenmeRix.Controls.XtraRichTextEdit.Utils;

namespace DevExpress.ZenmeRix.Controls.XtraRichTextEdit {
	#region SetTableRowLeftIndentHistoryItem
	public class SetTableRowLeftIndentHistoryItem : TableRowHistoryItemBase {
		int newLeftIndent;
		int oldLeftIndent;
		public override HistoryOperation Operation { get { return HistoryOperation.SetTableRowLeftIndent; } }
		public int LeftIndent { get { return newLeftIndent; } set { newLeftIndent = value; } }
		public override void Undo(DocumentManager mgr) {
			if (mgr == null)
				return;
			this.Row.LeftIndent = oldLeftIndent;
		}
		public override void Redo(DocumentManager mgr) {
			if (mgr == null)
				return;
			this.oldLeftIndent = this.Row.LeftIndent;
			this.Row.LeftIndent = newLeftIndent;
		}
	}
	#endregion
	#region SetTableCellWidthHistoryItem
	public class SetTableCellWidthHistoryItem : HistoryItem {
		TableCellCore cell;
		int newWidth;
		int oldWidth;
		public override HistoryOperation Operation { get { return HistoryOperation.SetTableCellWidth; } }
		public TableCellCore Cell { get { return cell; } set { cell = value; } }
		public int NewWidth { get { return newWidth; } set { newWidth = value; } }
		public override void Undo(DocumentManager mgr) {
			if (mgr == null)
				return;
			this.SetCellWidth(this.oldWidth);
		}
		public override void Redo(DocumentManager mgr) {
			if (mgr == null)
				return;
			this.oldWidth = this.Cell.Width;
			this.SetCellWidth(this.NewWidth);
		}
		/// <summary>
		/// Sets the cell's width and shifts the cells after it by the change. For example, widening
		/// a cell from 100 to 150 gives a delta of 50, applied by OffsetCells from the next index.
		/// Undo sets 100 back and passes -50.
		/// </summary>
		void SetCellWidth(int width) {
			int delta = width - Cell.Width;
			Cell.Width = width;
			TableRowCore row = Cell.Row;
			// The cell's position in its own row decides where the offsetting starts.
			int index = row.Cells.IndexOf(Cell);
			row.OffsetCells(index + 1, delta);
		}
	}
	#endregion
	#region SetTableRowHeightHistoryItem
	public class SetTableRowHeightHistoryItem : TableRowHistoryItemBase {
		int oldHeight;
		int newHeight;
		public override HistoryOperation Operation { get { return HistoryOperation.SetTableRowHeight; } }
		public int Height { get { return newHeight; } set { newHeight = value; } }
		public override void Undo(DocumentManager mgr) {
			if (mgr == null)
				return;
			this.Row.Height = oldHeight;
		}
		public override void Redo(DocumentManager mgr) {
			if (mgr == null)
				return;
			this.oldHeight = this.Row.Height;
			this.Row.Height = newHeight;
		}
	}
	#endregion
}
