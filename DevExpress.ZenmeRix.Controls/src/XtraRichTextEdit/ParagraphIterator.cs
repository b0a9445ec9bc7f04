/*
 * Walks a paragraph's text char by char across the piece table's ranges, and is itself the current
 * position as a range index plus an offset. Moving to another range refreshes the cached last
 * offset and buffer start for that range, and positions can be captured and restored for rollback.
 */
using DevExpress.ZenmeRix.Controls.XtraRichTextEdit.Native;
using DevExpress.ZenmeRix.Controls.XtraRichTextEdit.Utils ;

namespace DevExpress.ZenmeRix.Controls.XtraRichTextEdit {
	public class ParagraphIterator:FormatterPosition {
		PieceTable table;
		Paragraph paragraph;
		int maxOffset;
		int rangeStartIndex;
		int endRangeIndex;
		public ParagraphIterator(Paragraph paragraph, PieceTable table) {
			if( paragraph == null )
				Exceptions.ThrowArgumentException( "paragraph", paragraph );
			if( table == null )
				Exceptions.ThrowArgumentException( "table", table );
			this.paragraph = paragraph;
			this.table = table;
			this.endRangeIndex = paragraph.EndRangeIndex;
			SetRangeIndex(paragraph.StartRangeIndex);
		}

		public override int RangeIndex {
			get { return base.RangeIndex; }
			// The refresh is skipped when the index is unchanged; any other value recomputes the
			// cached range data.
			set {
				if(RangeIndex == value)
					return;
				SetRangeIndex(value);
			}
		}

		void SetRangeIndex(int rangeIndex) {
			base.RangeIndex = rangeIndex;
			TextRangeBase range = this.table.Ranges[this.RangeIndex];
			this.maxOffset = range.Length - 1;
			rangeStartIndex = range.StartIndex;
		}

		public void SetPosition(FormatterPosition pos) {
			if(pos == null)
				Exceptions.ThrowArgumentException("pos", pos);
			SetPosition(pos.RangeIndex, pos.Offset);
		}
		public virtual void SetPosition(int rangeIndex, int offset) {
			this.RangeIndex = rangeIndex;
			this.Offset = offset;
		}
		public virtual bool IsEnd { get { return this.RangeIndex >= this.endRangeIndex; } }

		/// <summary>
		/// Reads the shared grow buffer at the range's buffer start plus the offset.
		/// </summary>
		public virtual char CurrentChar { get { return this.table.GrowBuffer[rangeStartIndex + this.Offset]; } }

		internal PieceTable PieceTable { get { return table; } }
		internal Paragraph Paragraph { get { return paragraph; } }
		/// <summary>
		/// Example: in a range of 3 chars, the first two calls from offset 0 return Success. The
		/// third moves to offset 0 of the next range and returns RangeFinished, or Finished if that
		/// range is the paragraph's end range.
		/// </summary>
		public virtual ParagraphIteratorResult Next() {
			if(Offset < maxOffset) {
				this.Offset++;
				return ParagraphIteratorResult.Success;
			}
			else {
				if(RangeIndex < paragraph.EndRangeIndex) {
					this.RangeIndex++;
					this.Offset = 0;
					if(!IsEnd)
						return ParagraphIteratorResult.RangeFinished;
				} else
					return ParagraphIteratorResult.Finished;
			}
			return ParagraphIteratorResult.Finished;
		}

		public FormatterPosition GetCurrentPosition() {
			FormatterPosition pos = new FormatterPosition();
			pos.RangeIndex = this.RangeIndex;
			pos.Offset = this.Offset;
			return pos;
		}

		/// <summary>
		/// At offset 0 it steps back to the last char of the previous range.
		/// </summary>
		public FormatterPosition GetPreviousPosition() {
			FormatterPosition pos = new FormatterPosition();
			if(this.Offset == 0) {
				pos.RangeIndex = this.RangeIndex - 1;
				pos.Offset = this.table.Ranges[pos.RangeIndex].Length - 1;
			}
			else {
				pos.RangeIndex = this.RangeIndex;
				pos.Offset = this.Offset - 1;
			}
			return pos;
		}
	}
}
