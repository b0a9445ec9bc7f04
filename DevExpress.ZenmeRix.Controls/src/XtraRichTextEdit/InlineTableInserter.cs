/*
 * Inserts a table into a paragraph as one inline object one character long and records the
 * insertion in the document history.
 */
#region Using Directives

using System;
using DevExpress.ZenmeRix.Controls.XtraRichTextEdit.Model;
using DevExpress.ZenmeRix.Controls.XtraRichTextEdit.Utils;
using DevExpress.ZenmeRix.Controls.XtraRichTextEdit.Tables;

#endregion
#region InlineTableInserter
namespace DevExpress.ZenmeRix.Controls.XtraRichTextEdit {
	#region InlineTableInserter
	public class InlineTableInserter : ObjectInserter {
		#region Fields
		TableCore table;
		#endregion
		public InlineTableInserter(PieceTable pieceTable, TableCore table)
			: base(pieceTable) {
			TextLength = 1;
			this.table = table;
		}
		/// <summary>
		/// Never merges, so Merge raises an internal exception if called.
		/// </summary>
		public override bool CanMerge(int logPosition) {
			return false;
		}
		public override void Merge(int logPosition) {
			Exceptions.ThrowInternalException();
		}
		public override void PerformInsert(Paragraph paragraph, int rangeIndex, int logPosition) {
			// The index of the last character currently in the grow buffer becomes the start index
			// of the new range.
			int bufferStart = PieceTable.GrowBuffer.Length - 1;
			InsertInlineTableRange(paragraph, rangeIndex, bufferStart);
		}
		void InsertInlineTableRange(Paragraph paragraph, int where, int startIndex) {
			InlineTableRangeInsertedHistoryItem item = new InlineTableRangeInsertedHistoryItem();
			item.PieceTableIndex = where;
			item.StartIndex = startIndex;
			item.ParagraphIndex = paragraph.Index;
			item.Table = table;
			// The item goes into history first, and its Redo then performs the insertion, so the
			// model change and its history record come from the same item.
			DocumentManager.History.Add(item);
			item.Redo(DocumentManager);
		}
	}
	#endregion
}
#endregion
