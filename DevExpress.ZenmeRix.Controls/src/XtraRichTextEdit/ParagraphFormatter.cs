/*
 * Lays out one paragraph at a time. Format binds an iterator, opens the paragraph in the rows
 * controller, and calls ContinueFormat on the current state until a Final state is in place, then
 * closes the paragraph. ChangeState builds the next state object and, depending on the state,
 * records where the row, the word or the last tab starts, so states can roll back to these marks
 * when text does not fit. The measuring methods return empty sizes in this class, and the virtual
 * ones can be overridden.
 */
namespace DevExpress.ZenmeRix.Controls.XtraRichTextEdit {
	using System;
	using System.Drawing;

	using DevExpress.ZenmeRix.Controls.XtraRichTextEdit.Utils;

	public class ParagraphFormatter: IObjectMeasurer {
        /// <summary>
        /// Shared prototype boxes handed to RowsController.AddBox to say which kind of box to add;
        /// being static, the same instances serve every formatter.
        /// </summary>
        internal static TextBox textBox = new TextBox();
        internal static InlinePictureBox inlinePictureBox = new InlinePictureBox();
        internal static SpaceBox spaceBox = new SpaceBox();
        internal static ParagraphMarkBox paragraphBox = new ParagraphMarkBox();
        internal static LineBreakBox lineBreakBox = new LineBreakBox();
        internal static HyphenBox hyphenBox = new HyphenBox();
        internal static TabSpaceBox tabSpaceBox = new TabSpaceBox();

		FormatterStateBase state;
		ParagraphIterator iterator;
		SyllableIterator syllableIterator;
		RowsController rowsController;

		FormatterPosition rowStartPos;
		FormatterPosition wordStartPos;
		FormatterPosition lastTabStartPos;

		DocumentManager documentManager;
		bool suppressHyphenation;
		public ParagraphFormatter(DocumentManager documentManager, RowsController rowsController) {
			this.Initialize(documentManager, rowsController);
		}

		public ParagraphIterator Iterator { get { return iterator; } }
		public ParagraphIterator SyllableIterator { get { return syllableIterator; } }
		public Row CurrentRow { get { return this.RowsController.CurrentRow; } }
		public FormatterPosition RowStartPos { get { return rowStartPos; } }
		public FormatterPosition WordStartPos { get { return wordStartPos; } }
		internal RowsController RowsController { get { return rowsController; } }
		public DocumentManager DocumentManager { get { return documentManager; } }
		internal bool SuppressHyphenation { get { return suppressHyphenation; } }

		/// <summary>
		/// The order of steps matters because GetActiveIterator reads the state field. Marks taken
		/// before the assignment use the old state's iterator, and marks taken after it use the new
		/// state's Iterator, which a state can override.
		/// </summary>
		public virtual void ChangeState(FormatterState stateType) {
			switch(stateType) {
				case FormatterState.RowEmpty:
					this.StartNewRow();
					state = new StateRowEmpty(this);
					return;
				case FormatterState.RowWithSpacesOnly:
					state = new StateRowWithSpacesOnly(this);
					return;
				case FormatterState.RowWithTextOnly:
					state = new StateRowWithTextOnly(this);
					this.StartNewWord();
					return;
				case FormatterState.RowWithTextOnlyAfterFirstLeadingTab:
					state = new StateRowWithTextOnlyAfterFirstLeadingTab(this);
					this.StartNewWord();
					return;
				case FormatterState.RowFirstLeadingTab:
					state = new StateRowFirstLeadingTab(this);
					return;
				case FormatterState.RowLeadingTab:
					this.StartNewTab();
					state = new StateRowLeadingTab(this);
					return;
				case FormatterState.RowTab:
					this.StartNewTab();
					state = new StateRowTab(this);
					return;
				case FormatterState.RowSpaces:
					this.ResetLastTabPosition();
					state = new StateRowSpaces(this);
					return;
				case FormatterState.RowText:
					this.StartNewWord();
					state = new StateRowText(this);
					return;
				case FormatterState.RowTextSplit:
					this.StartNewRow();
					state = new StateRowTextSplit(this);
					return;
				case FormatterState.RowTextSplitAfterFirstLeadingTab:
					state = new StateRowTextSplitAfterFirstLeadingTab(this);
					this.StartNewWord();
					return;
				case FormatterState.RowEmptyHyphenation:
					this.UpdateSyllableIterator();
					this.StartNewRow();
					state = new StateRowEmptyHyphenation(this);
					return;
				case FormatterState.RowTextHyphenationFirstSyllable:
					this.UpdateSyllableIterator();
					state = new StateRowTextHyphenationFirstSyllable(this);
					this.StartNewWord();
					return;
				case FormatterState.RowTextHyphenationFirstSyllableAfterFirstLeadingTab:
					this.UpdateSyllableIterator();
					state = new StateRowTextHyphenationFirstSyllableAfterFirstLeadingTab(this);
					this.StartNewWord();
					return;
				case FormatterState.RowTextHyphenation:
					this.UpdateSyllableIterator();
					state = new StateRowTextHyphenation(this);
					this.StartNewWord();
					return;

				case FormatterState.Final:
					state = new StateFinal(this);
					return;
				case FormatterState.RowLineBreak:
					// The line-break state receives the state it replaces.
					state = new StateRowLineBreak(this, state);
					return;

				default:
					Exceptions.ThrowInternalException();
					break;
			}
		}

		protected virtual void Initialize(DocumentManager documentManager, RowsController rowsController) {
			if(documentManager == null)
				Exceptions.ThrowArgumentException("documentManager", documentManager);
			if(rowsController == null)
				Exceptions.ThrowArgumentException("rowsController", rowsController);
			this.documentManager = documentManager;
			this.rowsController = rowsController;
		}

		/// <summary>
		/// Prefers the current state's iterator and falls back to the formatter's own when there is
		/// no state yet or the state returns null.
		/// </summary>
		ParagraphIterator GetActiveIterator() {
			if(state != null)
			{
				ParagraphIterator stateIterator = state.Iterator;
				if(stateIterator != null)
					return stateIterator;
			}
			return this.Iterator;
		}

		/// <summary>
		/// Built once from the main iterator, and later calls keep it until ClearSyllableIterator
		/// drops it. Building it reads ahead on the main iterator to the end of the current word.
		/// </summary>
		public void UpdateSyllableIterator(){
			if(syllableIterator == null)
				syllableIterator = new SyllableIterator(this.Iterator, this.DocumentManager.GetHyphenizer());
		}

		public void ClearSyllableIterator() {
			syllableIterator = null;
		}

		/// <summary>
		/// RowEmpty is set first, so the row and word marks are recorded at the paragraph start
		/// before any box is read.
		/// </summary>
		public void Format(ParagraphIterator iterator) {
			if(iterator == null)
				Exceptions.ThrowArgumentException("iterator", iterator);
			this.iterator = iterator;
			this.BeginParagraph();
			this.ChangeState(FormatterState.RowEmpty);
			do {
				state.ContinueFormat();
			}
			while(state.Type != FormatterState.Final);
			EndParagraph();
		}
		void BeginParagraph() {
			Paragraph paragraph = Iterator.Paragraph;
			this.RowsController.BeginParagraph(paragraph);
			// Hyphenation is off when the paragraph suppresses it or the document is not
			// hyphenated.
			suppressHyphenation = paragraph.SuppressHyphenation || !DocumentManager.HyphenateDocument;
		}
		void EndParagraph() {
			this.RowsController.EndParagraph();
		}

		/// <summary>
		/// Base measurements set or return Size.Empty; real sizes come only from overrides.
		/// </summary>
		public virtual void MeasureText(BoxInfo boxInfo, string text, FontInfo fontInfo) {
			boxInfo.Size = Size.Empty;
		}

		public virtual Size MeasureInlinePicture(InlinePictureRange pic) {
			return Size.Empty;
		}

		/// <summary>
		/// Delegates to the range at the box start, passing this formatter as the measurer.
		/// </summary>
		public void MeasureText(BoxInfo boxInfo) {
			TextRangeBase range = this.DocumentManager.PieceTable.Ranges[boxInfo.StartPos.RangeIndex];
			range.Measure(boxInfo, this);
		}

		public virtual void MeasureSpaces(BoxInfo boxInfo){
			boxInfo.Size = Size.Empty;
		}
		public virtual void MeasureTab(BoxInfo boxInfo){
			boxInfo.Size = Size.Empty;
		}

		public virtual void MeasureParagraphMark(BoxInfo boxInfo){
			boxInfo.Size = Size.Empty;
		}

		public virtual void MeasureLineBreakMark(BoxInfo boxInfo){
			boxInfo.Size = Size.Empty;
		}

		public virtual Size MeasureHyphen(FormatterPosition prevCharacterPos, BoxInfo hyphenBoxInfo){
			return Size.Empty;
		}

		/// <summary>
		/// The row and word marks end up at the same position, and the tab mark is cleared.
		/// </summary>
		void StartNewRow() {
			rowStartPos = GetActiveIterator().GetCurrentPosition();
			ResetLastTabPosition();
			StartNewWord();
		}
		/// <summary>
		/// The word mark and the tab mark both take the current position.
		/// </summary>
		public void StartNewTab() {
			StartNewWord();
			this.lastTabStartPos = this.GetActiveIterator().GetCurrentPosition();
		}

		public void StartNewWord() {
			wordStartPos = GetActiveIterator().GetCurrentPosition();
			this.RowsController.StartNewWord();
		}

		/// <summary>
		/// Rewinds to the row mark, empties the row in the rows controller and forgets the tab
		/// mark.
		/// </summary>
		public void RollbackToStartOfRow() {
			ParagraphIterator iter = GetActiveIterator();
			iter.SetPosition(RowStartPos);
			this.RowsController.ClearRow();
			ResetLastTabPosition();
		}
		void ResetLastTabPosition() {
			lastTabStartPos = null;
		}
		public void RollbackToLastTab() {
			ParagraphIterator iter = GetActiveIterator();
			RollbackToLastTab(iter);
		}
		/// <summary>
		/// Does nothing when no tab mark is set, leaving the iterator where it is.
		/// </summary>
		public void RollbackToLastTab(ParagraphIterator iter) {
			if(lastTabStartPos != null)
				iter.SetPosition(lastTabStartPos);
		}
		public void RollbackToStartOfWord() {
			ParagraphIterator iter = GetActiveIterator();
			RollbackToStartOfWord(iter);
		}
		/// <summary>
		/// Rewinds to the word mark and asks the rows controller to remove its last text boxes.
		/// </summary>
		public void RollbackToStartOfWord(ParagraphIterator iter) {
			iter.SetPosition(WordStartPos);
			this.RowsController.RemoveLastTextBoxes();
		}
	}
}
