/*
 * Base for the states of the paragraph formatter's state machine. A state reads the shared
 * paragraph iterator up to a character its subclass calls a terminator and measures that span as a
 * box. It then asks the rows controller whether the box fits the row and column, and sends the
 * answer to a success, row-overfull or column-overfull handler. To move on, a state asks the
 * formatter for a new state object, which replaces it. Helpers add text, picture, line-break and
 * paragraph-mark boxes, test fit with or without a trailing hyphen, and split a too-wide box by
 * pulling its end back.
 */
using System;
using System.Drawing;
using DevExpress.ZenmeRix.Controls.XtraPrinting;
using DevExpress.ZenmeRix.Controls.XtraRichTextEdit.Utils;
namespace DevExpress.ZenmeRix.Controls.XtraRichTextEdit {

	#region FormatterStateBase
	public abstract class FormatterStateBase {
		#region SplitBoxResult
		protected enum SplitBoxResult {
			Success,
			SuccessSuppressedHorizontalOverfull,
			FailedHorizontalOverfull
		}
		#endregion

		#region AdjustEndPositionResult
		enum AdjustEndPositionResult {
			Success,
			Failure
		}
		#endregion

		ParagraphFormatter formatter;
		#region Properties
		public abstract FormatterState Type { get; }
		public virtual ParagraphIterator Iterator { get { return formatter.Iterator; } }
		public Row CurrentRow { get { return formatter.CurrentRow; } }
		protected ParagraphFormatter Formatter { get { return formatter; } }
		protected RowsController RowsController { get { return formatter.RowsController; } }
		#endregion

		protected FormatterStateBase(ParagraphFormatter formatter) {
			if(formatter == null)
				Exceptions.ThrowArgumentException("formatter", formatter);

			this.formatter = formatter;
		}

		#region Methods
		/// <summary>
		/// Appends the span up to the character before the terminator, leaving the terminator for
		/// the next call. If the iterator stops first, the partial span is appended, and the
		/// paragraph finishes only when the main iterator and any syllable iterator are both at
		/// their end.
		/// </summary>
		public virtual void ContinueFormat() {
			ParagraphIterator iterator = this.Iterator;
			BoxInfo boxInfo = new BoxInfo();
			boxInfo.StartPos = iterator.GetCurrentPosition();
			do {
				boxInfo.IteratorResult = iterator.Next();
				if(boxInfo.IteratorResult != ParagraphIteratorResult.Success) {
					// After RangeFinished the iterator sits at offset 0 of the next range, so the
					// previous position is the last char of the range just read.
					boxInfo.EndPos = iterator.GetPreviousPosition();

					this.AppendBox(boxInfo); 
					if(iterator.IsEnd && (Formatter.SyllableIterator == null || Formatter.SyllableIterator.IsEnd))
						this.FinishParagraph();

					return;
				}
			}
			while(!this.IsTerminatorChar(iterator.CurrentChar));
			boxInfo.EndPos = iterator.GetPreviousPosition();

			this.AppendBox(boxInfo); 
		}

		/// <summary>
		/// Measures a paragraph mark at the current position and adds it, which ends the row and
		/// sets Final, the state that stops the formatter's loop.
		/// </summary>
		protected virtual void FinishParagraph() {
			BoxInfo boxInfo = CreateParagraphMarkBoxInfo();
			ApplyParagraphMarkSize(boxInfo);
			FinalizeParagraph(boxInfo);
		}
		protected internal virtual void FinishLine(BoxInfo boxInfo) {
			FinalizeLine(boxInfo);
		}

		protected abstract bool IsTerminatorChar(char ch);

		protected abstract void AddSuccess(BoxInfo boxInfo);
		protected abstract void HorizontalOverfull(BoxInfo boxInfo);
		protected abstract void ColumnOverfull(BoxInfo boxInfo);

		protected abstract AddBoxResult CanAddBox(BoxInfo boxInfo);
		protected virtual AddBoxResult CanAddBoxWithoutHyphen(BoxInfo boxInfo) {
			return CanAddBox(boxInfo);
		}

		protected virtual void ApplyParagraphMarkSize(BoxInfo boxInfo) { }

		protected internal virtual void ApplyLineBreakMarkSize(BoxInfo boxInfo) { }

		/// <summary>
		/// The mark joins the row before EndRow closes it, and Final is set last so that Format's
		/// loop sees it when this call returns.
		/// </summary>
		protected void FinalizeParagraph(BoxInfo boxInfo) {
			this.RowsController.AddBox(ParagraphFormatter.paragraphBox, boxInfo);
			this.RowsController.EndRow(Formatter);
			ChangeState(FormatterState.Final);
		}
		protected void FinalizeLine(BoxInfo boxInfo) {
			this.RowsController.AddBox(ParagraphFormatter.lineBreakBox, boxInfo);
			this.RowsController.EndRow(Formatter);
			ChangeState(FormatterState.RowEmpty);
		}
		protected BoxInfo CreateParagraphMarkBoxInfo() {
			BoxInfo info = new BoxInfo();
			info.StartPos = this.Iterator.GetCurrentPosition();
			info.EndPos = info.StartPos;
			Formatter.MeasureParagraphMark(info);
			return info;
		}
		protected BoxInfo CreateLineBreakBoxInfo() {
			BoxInfo info = new BoxInfo();
			info.StartPos = this.Iterator.GetCurrentPosition();
			info.EndPos = info.StartPos;
			Formatter.MeasureLineBreakMark(info);
			return info;
		}
		protected virtual void MeasureBoxContent(BoxInfo boxInfo) {
			this.Formatter.MeasureText(boxInfo);
		}
		AddBoxResult ObtainAddBoxResult(BoxInfo boxInfo) {
			if(Iterator.CurrentChar == '\u001F')
				return CanAddBox(boxInfo);
			else
				return CanAddBoxWithoutHyphen(boxInfo);
		}
		protected virtual void AppendBox(BoxInfo boxInfo) {
			this.MeasureBoxContent(boxInfo);
			AddBoxResult canAddBoxResult = ObtainAddBoxResult(boxInfo);
			DispatchAddBoxResult(boxInfo, canAddBoxResult);
		}

		/// <summary>
		/// Float-object intersection is handled like an unknown result and throws an internal
		/// exception.
		/// </summary>
		void DispatchAddBoxResult(BoxInfo boxInfo, AddBoxResult result) {
			switch(result) {
				case AddBoxResult.Success:
					AddSuccess(boxInfo);
					break;
				case AddBoxResult.HorizontalIntersect:
					HorizontalOverfull(boxInfo);
					break;
				case AddBoxResult.LeaveColumn:
					ColumnOverfull(boxInfo);
					break;
				case AddBoxResult.IntersectWithFloatObject:
					Exceptions.ThrowInternalException();
					break;
				default:
					Exceptions.ThrowInternalException();
					break;
			}
		}
		
		protected void ChangeState(FormatterState stateType) {
			this.Formatter.ChangeState(stateType);
		}
		/// <summary>
		/// The range at the box start decides the box kind: an inline picture range adds a picture
		/// box and takes the row height from the picture, and any other range adds a text box whose
		/// measured size updates the height.
		/// </summary>
		protected void AddTextBox(BoxInfo boxInfo) {
			TextRangeBase range = Formatter.DocumentManager.PieceTable.Ranges[boxInfo.StartPos.RangeIndex];
			InlinePictureRange pictureRange = range as InlinePictureRange;
			if(pictureRange != null) {
				this.RowsController.AddBox(ParagraphFormatter.inlinePictureBox, boxInfo);
				this.RowsController.UpdateCurrentRowHeightFromPicture(pictureRange, Formatter);

				return;

			}
			this.RowsController.AddBox(ParagraphFormatter.textBox, boxInfo);
			this.RowsController.UpdateCurrentRowHeight(boxInfo);
		}
		/// <summary>
		/// Column fit is tested before row width, so a box that leaves the column reports
		/// LeaveColumn even if it is also too wide.
		/// </summary>
		protected AddBoxResult CanAddBoxCore(BoxInfo boxInfo) {
			if(!this.RowsController.CanFitCurrentRowToColumn(boxInfo)) {
				return AddBoxResult.LeaveColumn;
			}
			if(!this.RowsController.CanFitBoxToCurrentRow(boxInfo.Size))
				return AddBoxResult.HorizontalIntersect;
			return AddBoxResult.Success;
		}
		/// <summary>
		/// Example: a box 40 wide whose hyphen after EndPos measures 5 is tested as 45 wide; the
		/// box's own size is unchanged.
		/// </summary>
		Size CalcBoxSizeWithHyphen(BoxInfo boxInfo) {
			int hyphenWidth = Formatter.MeasureHyphen(boxInfo.EndPos, null).Width;
			Size sz = boxInfo.Size;
			sz.Width += hyphenWidth;
			return sz;
		}
		protected AddBoxResult CanAddBoxWithHyphenCore(BoxInfo boxInfo) {
			if(!this.RowsController.CanFitCurrentRowToColumn(boxInfo)) {
				return AddBoxResult.LeaveColumn;
			}
			Size szWithHyphen = CalcBoxSizeWithHyphen(boxInfo);
			if(!this.RowsController.CanFitBoxToCurrentRow(szWithHyphen))
				return AddBoxResult.HorizontalIntersect;
			return AddBoxResult.Success;
		}

		bool IsCurrentRowEmpty() {
			return this.RowsController.CurrentRow.Boxes.Count <= 0;
		}
		/// <summary>
		/// FormatterPosition is a reference type, so lastPos is the same object that
		/// AdjustEndPositionToFit shrinks, and on success the iterator resumes just after the new
		/// end. Example: a box at offsets 3 to 9 that fits once cut to 3 to 6 resumes at offset 7.
		/// </summary>
		protected SplitBoxResult SplitBox(BoxInfo boxInfo) {
			FormatterPosition firstPos = boxInfo.StartPos;
			FormatterPosition lastPos = boxInfo.EndPos;

			AdjustEndPositionResult adjustResult = AdjustEndPositionToFit(boxInfo);
			if(adjustResult == AdjustEndPositionResult.Success) {
				Iterator.SetPosition(lastPos.RangeIndex, lastPos.Offset + 1);
				return SplitBoxResult.Success;
			}

			ParagraphIterator iter = Iterator;
			iter.SetPosition(firstPos);
			// When nothing fits and the row is empty, the iterator steps one char past the box
			// start so the next scan does not begin at the same place; a row that already holds
			// boxes reports failure instead.
			if(this.IsCurrentRowEmpty()) {
				iter.Next();
				return SplitBoxResult.SuccessSuppressedHorizontalOverfull;
			}
			return SplitBoxResult.FailedHorizontalOverfull;
		}

		/// <summary>
		/// Re-measures the box and drops its last char until it fits without a hyphen. Only the
		/// offset moves, and a box cut down to its start char alone is never tested, which gives
		/// Failure.
		/// </summary>
		AdjustEndPositionResult AdjustEndPositionToFit(BoxInfo boxInfo) {
			FormatterPosition endPos = boxInfo.EndPos;
			int startPosOffset = boxInfo.StartPos.Offset;
			while(endPos.Offset > startPosOffset) {
				Formatter.MeasureText(boxInfo);
				if(CanAddBoxWithoutHyphen(boxInfo) == AddBoxResult.Success){
					return AdjustEndPositionResult.Success;
				}
				endPos.Offset--;
			}
			return AdjustEndPositionResult.Failure;
		}
		/// <summary>
		/// Needs at least one box in the row; the row then takes the height of its last box.
		/// </summary>
		protected void SetCurrentRowHeightToLastBoxHeight() {
			Row row = this.CurrentRow;
			int count = row.Boxes.Count;
			row.Height = (row.Boxes[count - 1]).Bounds.Height;
		}
		protected void EndRow() {
			Formatter.RowsController.EndRow(Formatter);
		}

		protected bool ShouldChangeStateManually(ParagraphIteratorResult iteratorResult, char currentCharacter) {
			return iteratorResult == ParagraphIteratorResult.Success || (!Iterator.IsEnd && IsTerminatorChar(currentCharacter));
		}
		#endregion
	}
	#endregion
}
