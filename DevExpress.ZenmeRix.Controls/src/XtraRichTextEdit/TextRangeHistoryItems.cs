/*
 * History items for the piece table's text ranges: inserting an inline table range, changing one
 * character property of a text range, and changing a paragraph's style. Each item finds its target
 * by PieceTableIndex in mgr.PieceTable.Ranges. It therefore needs the range list in the state it
 * had when the item was recorded, so items must be undone and redone in order. A null document
 * manager makes Undo and Redo return without effect.
 */
using System.Drawing;
using DevExpress.ZenmeRix.Controls.XtraRichTextEdit.Tables;
using DevExpress.ZenmeRix.Controls.XtraRichTextEdit.Utils;

namespace DevExpress.ZenmeRix.Controls.XtraRichTextEdit {
	#region InlineTableRangeInsertedHistoryItem
	public class InlineTableRangeInsertedHistoryItem : TextRangeInsertedBaseHistoryItem {
		TableCore table;
		public override HistoryOperation Operation { get { return HistoryOperation.InsertInlineTableRange; } }
		public TableCore Table { get { return table; } set { table = value; } }
		public override void Undo(DocumentManager mgr) {
			if (mgr == null)
				return;
			// Removes the range that Redo inserted at PieceTableIndex, then resets merging and
			// recalculates paragraph positions with -1, -1 to mirror the 1, 1 used in Redo.
			mgr.PieceTable.Ranges.RemoveAt(PieceTableIndex);
			mgr.PieceTable.ResetMerging();
			mgr.PieceTable.RecalcParagraphsPositions(ParagraphIndex, -1, -1);
		}
		public override void Redo(DocumentManager mgr) {
			if (mgr == null)
				return;
			TextRangeCollection ranges = mgr.PieceTable.Ranges;
			// The new range joins the paragraph of the range now at PieceTableIndex, is inserted
			// in front of it, and takes the recorded StartIndex.
			InlineTableRange tableRun = new InlineTableRange(ranges[PieceTableIndex].Paragraph, Table);
			tableRun.StartIndex = StartIndex;
			ranges.Insert(PieceTableIndex, tableRun);
			// ResetMerging and RecalcParagraphsPositions run after each insert or removal of the
			// table range.
			mgr.PieceTable.ResetMerging();
			mgr.PieceTable.RecalcParagraphsPositions(ParagraphIndex, 1, 1);
		}
	}
	#endregion
	#region TextRangeChangePropertyHistoryItem
	/// <summary>
	/// Base for undoable character property changes. Redo snapshots the range's formatting info and
	/// options indexes before the subclass assigns the new value. Undo writes both indexes back
	/// instead of a property value, so one undo path serves every property. Both snapshots stay at
	/// -1 until Redo runs.
	/// </summary>
	public abstract class TextRangeChangePropertyHistoryItem : TextRangeBaseHistoryItem {
		int oldFormattingOptionsIndex = -1;
		int oldFormattingInfoIndex = -1;
		protected abstract void AssignNewPropertyValue(TextRange range);
		public int OldFormattingOptionsIndex { get { return oldFormattingOptionsIndex; } set { oldFormattingOptionsIndex = value; } }
		public int OldFormattingInfoIndex { get { return oldFormattingInfoIndex; } set { oldFormattingInfoIndex = value; } }
		public override void Undo(DocumentManager mgr) {
			if (mgr == null)
				return;
			TextRangeCollection ranges = mgr.PieceTable.Ranges;
			// The range at PieceTableIndex must be a TextRange; any other range kind throws
			// InvalidCastException.
			TextRange range = (TextRange)ranges[PieceTableIndex];
			range.FormattingInfoIndex = OldFormattingInfoIndex;
			range.FormattingOptionsIndex = OldFormattingOptionsIndex;
		}
		public override void Redo(DocumentManager mgr) {
			if (mgr == null)
				return;
			TextRangeCollection ranges = mgr.PieceTable.Ranges;
			TextRange range = (TextRange)ranges[PieceTableIndex];
			// The indexes are read before AssignNewPropertyValue, so they describe the range as it
			// was before this change.
			this.OldFormattingInfoIndex = range.FormattingInfoIndex;
			this.OldFormattingOptionsIndex = range.FormattingOptionsIndex;
			AssignNewPropertyValue(range);
		}
	}
	#endregion
	#region TextRangeChangeBooleanPropertyHistoryItem
	/// <summary>
	/// Supplies a bool NewValue for subclasses that differ only in which property
	/// AssignNewPropertyValue sets.
	/// </summary>
	public abstract class TextRangeChangeBooleanPropertyHistoryItem : TextRangeChangePropertyHistoryItem {
		bool newValue;
		public bool NewValue { get { return newValue; } set { newValue = value; } }
	}
	#endregion
	#region TextRangeChangeIntegerPropertyHistoryItem
	/// <summary>
	/// Follows the same pattern with an int NewValue.
	/// </summary>
	public abstract class TextRangeChangeIntegerPropertyHistoryItem : TextRangeChangePropertyHistoryItem {
		int newValue;
		public int NewValue { get { return newValue; } set { newValue = value; } }
	}
	#endregion
	#region TextRangeChangeColorPropertyHistoryItem
	/// <summary>
	/// Follows the same pattern with a System.Drawing.Color NewValue.
	/// </summary>
	public abstract class TextRangeChangeColorPropertyHistoryItem : TextRangeChangePropertyHistoryItem {
		Color newValue;
		public Color NewValue { get { return newValue; } set { newValue = value; } }
	}
	#endregion
	#region TextRangeChangeFontNameHistoryItem
	/// <summary>
	/// Declares its own string NewValue instead of using one of the typed bases.
	/// </summary>
	public class TextRangeChangeFontNameHistoryItem : TextRangeChangePropertyHistoryItem {
		string newValue;
		public string NewValue { get { return newValue; } set { newValue = value; } }
		public override HistoryOperation Operation { get { return HistoryOperation.ChangeTextRangeFontName; } }
		protected override void AssignNewPropertyValue(TextRange range) {
			// A null NewValue is passed to FontName unchanged; this item does not check it.
			range.FontName = NewValue;
		}
	}
	#endregion
	#region TextRangeChangeFontSizeHistoryItem
	/// <summary>
	/// Declares its own int NewValue instead of deriving from
	/// TextRangeChangeIntegerPropertyHistoryItem, and behaves the same way.
	/// </summary>
	public class TextRangeChangeFontSizeHistoryItem : TextRangeChangePropertyHistoryItem {
		int newValue;
		public int NewValue { get { return newValue; } set { newValue = value; } }
		public override HistoryOperation Operation { get { return HistoryOperation.ChangeTextRangeFontSize; } }
		protected override void AssignNewPropertyValue(TextRange range) {
			// Any int, including zero or a negative number, is passed to FontSize unchanged here.
			range.FontSize = NewValue;
		}
	}
	#endregion
	#region TextRangeChangeFontBoldHistoryItem
	public class TextRangeChangeFontBoldHistoryItem : TextRangeChangeBooleanPropertyHistoryItem {
		public override HistoryOperation Operation { get { return HistoryOperation.ChangeTextRangeFontBold; } }
		protected override void AssignNewPropertyValue(TextRange range) {
			// Each concrete item sets one property on the range. The base Redo has already saved
			// the indexes that Undo restores.
			range.FontBold = NewValue;
		}
	}
	#endregion
	#region TextRangeChangeFontItalicHistoryItem
	public class TextRangeChangeFontItalicHistoryItem : TextRangeChangeBooleanPropertyHistoryItem {
		public override HistoryOperation Operation { get { return HistoryOperation.ChangeTextRangeFontItalic; } }
		protected override void AssignNewPropertyValue(TextRange range) {
			range.FontItalic = NewValue;
		}
	}
	#endregion
	#region TextRangeChangeAllCapsHistoryItem
	public class TextRangeChangeAllCapsHistoryItem : TextRangeChangeBooleanPropertyHistoryItem {
		public override HistoryOperation Operation { get { return HistoryOperation.ChangeTextRangeAllCaps; } }
		protected override void AssignNewPropertyValue(TextRange range) {
			range.AllCaps = NewValue;
		}
	}
	#endregion
	#region TextRangeChangeUnderlineWordsOnlyHistoryItem
	public class TextRangeChangeUnderlineWordsOnlyHistoryItem : TextRangeChangeBooleanPropertyHistoryItem {
		public override HistoryOperation Operation { get { return HistoryOperation.ChangeTextRangeUnderlineWordsOnly; } }
		protected override void AssignNewPropertyValue(TextRange range) {
			range.UnderlineWordsOnly = NewValue;
		}
	}
	#endregion
	#region TextRangeChangeStrikeoutWordsOnlyHistoryItem
	public class TextRangeChangeStrikeoutWordsOnlyHistoryItem : TextRangeChangeBooleanPropertyHistoryItem {
		public override HistoryOperation Operation { get { return HistoryOperation.ChangeTextRangeStrikeoutWordsOnly; } }
		protected override void AssignNewPropertyValue(TextRange range) {
			range.StrikeoutWordsOnly = NewValue;
		}
	}
	#endregion
	#region TextRangeChangeFontUnderlineTypeHistoryItem
	public class TextRangeChangeFontUnderlineTypeHistoryItem : TextRangeChangeIntegerPropertyHistoryItem {
		public override HistoryOperation Operation { get { return HistoryOperation.ChangeTextRangeFontUnderlineType; } }
		protected override void AssignNewPropertyValue(TextRange range) {
			range.FontUnderlineType = NewValue;
		}
	}
	#endregion
	#region TextRangeChangeFontStrikeoutTypeHistoryItem
	public class TextRangeChangeFontStrikeoutTypeHistoryItem : TextRangeChangeIntegerPropertyHistoryItem {
		public override HistoryOperation Operation { get { return HistoryOperation.ChangeTextRangeFontStrikeoutType; } }
		protected override void AssignNewPropertyValue(TextRange range) {
			range.FontStrikeoutType = NewValue;
		}
	}
	#endregion
	#region TextRangeChangeBackColorHistoryItem
	public class TextRangeChangeBackColorHistoryItem : TextRangeChangeColorPropertyHistoryItem {
		public override HistoryOperation Operation { get { return HistoryOperation.ChangeTextRangeBackColor; } }
		protected override void AssignNewPropertyValue(TextRange range) {
			range.BackColor = NewValue;
		}
	}
	#endregion
	#region TextRangeChangeForeColorHistoryItem
	public class TextRangeChangeForeColorHistoryItem : TextRangeChangeColorPropertyHistoryItem {
		public override HistoryOperation Operation { get { return HistoryOperation.ChangeTextRangeForeColor; } }
		protected override void AssignNewPropertyValue(TextRange range) {
			// Color.Empty is passed through like any other Color value.
			range.ForeColor = NewValue;
		}
	}
	#endregion
	#region TextRangeChangeStrikeoutColorHistoryItem
	public class TextRangeChangeStrikeoutColorHistoryItem : TextRangeChangeColorPropertyHistoryItem {
		public override HistoryOperation Operation { get { return HistoryOperation.ChangeTextRangeStrikeoutColor; } }
		protected override void AssignNewPropertyValue(TextRange range) {
			range.StrikeoutColor = NewValue;
		}
	}
	#endregion
	#region TextRangeChangeUnderlineColorHistoryItem
	public class TextRangeChangeUnderlineColorHistoryItem : TextRangeChangeColorPropertyHistoryItem {
		public override HistoryOperation Operation { get { return HistoryOperation.ChangeTextRangeUnderlineColor; } }
		protected override void AssignNewPropertyValue(TextRange range) {
			range.UnderlineColor = NewValue;
		}
	}
	#endregion
	#region ChangeParagraphStyleHistoryItem
	/// <summary>
	/// Changes the style index of the paragraph range at PieceTableIndex. Unlike the property
	/// items, Redo does not capture the previous value. The caller must set OldStyleIndex before
	/// Undo, or Undo writes the default of -1.
	/// </summary>
	public class ChangeParagraphStyleHistoryItem : TextRangeBaseHistoryItem {
		#region Fields
		int oldStyleIndex = -1;
		int newStyleIndex = -1;
		#endregion
		public override HistoryOperation Operation { get { return HistoryOperation.ChangeParagraphStyle; } }
		public int OldStyleIndex { get { return this.oldStyleIndex; } set { this.oldStyleIndex = value; } }
		public int NewStyleIndex { get { return this.newStyleIndex; } set { this.newStyleIndex = value; } }
		#region Undo/Redo
		public override void Undo(DocumentManager mgr) {
			if (mgr == null)
				return;
			TextRangeCollection textRanges = mgr.PieceTable.Ranges;
			// The range at PieceTableIndex must be a ParagraphRange, or the cast throws
			// InvalidCastException.
			ParagraphRange paragraphRange = (ParagraphRange)textRanges[this.PieceTableIndex];
			paragraphRange.StyleIndex = this.OldStyleIndex;
		}
		public override void Redo(DocumentManager mgr) {
			if (mgr == null)
				return;
			TextRangeCollection textRanges = mgr.PieceTable.Ranges;
			ParagraphRange paragraphRange = (ParagraphRange)textRanges[this.PieceTableIndex];
			paragraphRange.StyleIndex = this.NewStyleIndex;
		}
		#endregion
	}
	#endregion
}
