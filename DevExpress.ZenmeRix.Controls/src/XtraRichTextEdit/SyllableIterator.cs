/*
 * Walks one word so a layout state can see its hyphenation points. On creation it reads the word
 * from the main iterator, asks the hyphenizer for split indices and maps them to positions. Its
 * Next reports a hyphen char at each such position before the real char there, and IsEnd turns
 * true at the word end rather than at the paragraph end.
 */
using System;
using System.Collections;
using DevExpress.ZenmeRix.Controls.XtraRichTextEdit.Utils;

namespace DevExpress.ZenmeRix.Controls.XtraRichTextEdit {
	public class SyllableIterator : ParagraphIterator {
		FormatterPositionCollection hyphenPositions;
		FormatterPosition hyphenPos;
		int hyphenPosIndex;

		/// <summary>
		/// True while the current position is a hyphenation point whose hyphen Next has not yet
		/// consumed.
		/// </summary>
		bool hyphenAtCurrentPosition;

		Hyphenizer hyphenizer;

		ParagraphIterator iterator;
		FormatterPosition endPos;
		/// <summary>
		/// The main iterator passed in is moved to the end of the word, while this iterator stays
		/// at the word start.
		/// </summary>
		public SyllableIterator(ParagraphIterator iterator, Hyphenizer hyphenizer) : base(iterator.Paragraph, iterator.PieceTable){
			if(hyphenizer == null)
				Exceptions.ThrowArgumentException("hyphenizer", hyphenizer);

			this.Offset = iterator.Offset;
			this.RangeIndex = iterator.RangeIndex;

			this.hyphenizer = hyphenizer;
			this.iterator = iterator;

			this.HyphenizeCurrentWord();
		}

		public Hyphenizer Hyphenizer { get { return hyphenizer; } }
		internal ParagraphIterator Iterator { get { return iterator; } }
		internal FormatterPositionCollection HyphenPositions { 
			get { return hyphenPositions; } 
		}

		protected virtual char HyphenChar { get { return '\u001F'; } }
		public override char CurrentChar { 
			get {
				if(hyphenAtCurrentPosition)
					return HyphenChar;
				return base.CurrentChar; 
			} 
		}

		/// <summary>
		/// The end is the position where word reading stopped, so the first word-ending char after
		/// the word counts as the end.
		/// </summary>
		public override bool IsEnd {
			get {
				return (RangeIndex == endPos.RangeIndex && Offset >= endPos.Offset) ||
						RangeIndex > endPos.RangeIndex;
			}
		}

		void SetInvalidHyphenPos() {
			hyphenPos = new FormatterPosition();
			this.hyphenPosIndex = -1;
			hyphenPos.RangeIndex = -1;
			hyphenPos.Offset = -1;
		}

		/// <summary>
		/// After a move the pending hyphen is cleared, and the first hyphen point after the new
		/// position becomes the current one.
		/// </summary>
		public override void SetPosition(int rangeIndex, int offset) {
			base.SetPosition(rangeIndex, offset);

			this.hyphenAtCurrentPosition = false;
			int count = this.hyphenPositions.Count;
			for(int i = 0; i < count; i++) {
				FormatterPosition pos = this.hyphenPositions[i];
				if(pos.RangeIndex > rangeIndex || (pos.RangeIndex == rangeIndex && pos.Offset > offset)) {
					this.hyphenPosIndex = i;
					this.hyphenPos = this.hyphenPositions[this.hyphenPosIndex];
					break;
				}
			}
		}

		internal string GetCurrentWord() {
			System.Text.StringBuilder word = new System.Text.StringBuilder();
			while(!this.iterator.IsEnd) {
				char ch = this.iterator.CurrentChar;
				if(!IsEndOfWord(ch)) {
					word.Append(ch);
				}
				else
					break;
				this.iterator.Next();
			}
			this.endPos = iterator.GetCurrentPosition();
			return word.ToString();
		}

		/// <summary>
		/// Example: for the word "hyphen" with indices 2 and 4, the positions of "p" and "e" are
		/// recorded. The scan moves this iterator forward and then restores its start position.
		/// </summary>
		protected virtual void HyphenizeCurrentWord() {
			string word = this.GetCurrentWord();

			ArrayList hyphenPositionsInWord = this.hyphenizer.Hyphenize(word);
			this.hyphenPositions = new FormatterPositionCollection();
			int hyphenPositionsCount = hyphenPositionsInWord.Count;
			if(hyphenPositionsCount <= 0) {
				this.SetInvalidHyphenPos();
				return;
			}
			FormatterPosition currPos = this.GetCurrentPosition();
			int charIndex = 0;
			int hIndex = 0;
			while(!this.IsEnd && !IsWhiteSpace(base.CurrentChar)) {
				if(charIndex == (int)hyphenPositionsInWord[hIndex]) {
					hyphenPositions.Add(this.GetCurrentPosition());
					if((++hIndex) >= hyphenPositionsCount)
						break;
				}
				charIndex++;
				base.Next();
			}
			this.hyphenPosIndex = 0;
			this.hyphenPos = this.hyphenPositions[this.hyphenPosIndex];

			this.Offset = currPos.Offset;
			this.RangeIndex = currPos.RangeIndex;
		}

		static bool IsEndOfWord(char ch) {
			if(IsWhiteSpace(ch))
				return true;
			switch(ch) {
				case '\u000B':
					return true;
			}

			return false;
		}

		static bool IsWhiteSpace(char ch) {
			return ch == ' ' || ch == '\t';
		}

		/// <summary>
		/// A pending hyphen is consumed without moving: the flag clears and the next hyphen point
		/// becomes current, or -1 once none are left. Example: with a point at the "p" of "hyphen",
		/// reads give h, y, the hyphen char, then p.
		/// </summary>
		public override ParagraphIteratorResult Next() {
			if(hyphenAtCurrentPosition) {
				this.hyphenAtCurrentPosition = false;
				this.hyphenPosIndex++;
				if(this.hyphenPosIndex >= this.hyphenPositions.Count)
					this.SetInvalidHyphenPos();
				else
					this.hyphenPos = this.hyphenPositions[this.hyphenPosIndex];
				return ParagraphIteratorResult.Success;
			}
			ParagraphIteratorResult result = base.Next();
			if(result != ParagraphIteratorResult.Finished) {
				if(RangeIndex == hyphenPos.RangeIndex && Offset == hyphenPos.Offset) {
					this.hyphenAtCurrentPosition = true;
				}
				// Reaching the word end reports Finished even though the paragraph goes on.
				if(this.IsEnd)
					return ParagraphIteratorResult.Finished;
			}
			return result;
		}
	}
}
