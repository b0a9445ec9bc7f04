/*
 * Converts the document's piece table to RTF text and back. RtfBuilder collects the RTF output and
 * remembers whether a control word needs a space before the next text. RtfExporter walks the
 * paragraphs and their ranges, writing into a fresh builder and numbering fonts and colors through
 * an RtfExportHelper; it wraps the result in a full document with font and color tables only when
 * it made that helper itself. RtfImporter scans RTF one character at a time with a stack of group
 * states and fills its font and color tables. It holds text in a buffer until a formatting change,
 * group end or paragraph end, then appends it as a run with cached paragraph styles.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using DevExpress.ZenmeRix.Controls.XtraPrinting;
using DevExpress.ZenmeRix.Controls.XtraRichTextEdit.Utils;

namespace DevExpress.ZenmeRix.Controls.XtraRichTextEdit {
	/// <summary>
	/// Accumulates RTF output; needsSpace is set after a control word so the next text gets a
	/// delimiting space, while braces and backslashes delimit by themselves and need none.
	/// </summary>
	public class RtfBuilder {
		StringBuilder result = new StringBuilder();
		bool needsSpace;
		/// <summary>
		/// Consecutive commands such as \pard\ql need no space between them, because the backslash
		/// ends the previous word.
		/// </summary>
		public void WriteCommand(string command) {
			result.Append(command);
			needsSpace = true;
		}
		public void WriteCommand(string command, int value) {
			WriteCommand(command + value.ToString(CultureInfo.InvariantCulture));
		}
		public void OpenGroup() { result.Append('{'); needsSpace = false; }
		public void CloseGroup() { result.Append('}'); needsSpace = false; }
		public void WriteText(string text) {
			if(needsSpace)
				result.Append(' ');
			needsSpace = false;
			foreach(char ch in text) {
				if(ch == '\\' || ch == '{' || ch == '}')
					result.Append('\\').Append(ch);
				else if(ch == '\t')
					WriteControl("\\tab");
				else if(ch == '\v' || ch == '\n')
					WriteControl("\\line");
				else if(ch > 127)
					result.Append("\\u" + ((int)(short)ch).ToString(CultureInfo.InvariantCulture) + "?");
				else
					result.Append(ch);
			}
		}
		/// <summary>
		/// The trailing space keeps a following letter from being read as part of the control word;
		/// needsSpace is left alone because the space is already written.
		/// </summary>
		void WriteControl(string control) {
			result.Append(control).Append(' ');
		}
		public override string ToString() { return result.ToString(); }
	}
	/// <summary>
	/// Writes the document as RTF: one \pard ... \par per paragraph, one group per text run. Fonts
	/// and colors are numbered by the given export helper; without one the exporter makes its own
	/// and writes a whole document with font and color tables.
	/// </summary>
	public class RtfExporter : IRtfContentExporter {
		DocumentManager documentManager;
		RtfExportHelper rtfExportHelper;
		bool ownHelper;
		RtfBuilder rtfBuilder;
		/// <summary>
		/// A null helper makes ownHelper true, which later decides whether Export writes a bare
		/// body or a whole document.
		/// </summary>
		public RtfExporter(DocumentManager documentManager, RtfExportHelper rtfExportHelper) {
			if(documentManager == null)
				Exceptions.ThrowArgumentException("documentManager", documentManager);
			this.documentManager = documentManager;
			this.ownHelper = rtfExportHelper == null;
			this.rtfExportHelper = ownHelper ? new RtfExportHelper() : rtfExportHelper;
		}
		protected RtfBuilder RtfBuilder { get { return rtfBuilder; } }
		protected DocumentManager DocumentManager { get { return documentManager; } }
		/// <summary>
		/// Multiplies before dividing, so 300 units give 1440 twips and 150 give 720; integer
		/// division truncates, so 1 unit gives 4 twips.
		/// </summary>
		static int ToTwips(int documents) { return documents * 1440 / 300; }
		/// <summary>
		/// Each paragraph opens with \pard, which resets the previous paragraph's properties, then
		/// its properties, then every range from StartRangeIndex to EndRangeIndex inclusive. Each
		/// range's Export receives the builder and this exporter.
		/// </summary>
		public string Export() {
			rtfBuilder = new RtfBuilder();
			PieceTable pieceTable = documentManager.PieceTable;
			for(int i = 0; i < pieceTable.Paragraphs.Count; i++) {
				Paragraph paragraph = pieceTable.Paragraphs[i];
				rtfBuilder.WriteCommand("\\pard");
				ExportParagraphProperties(paragraph);
				for(int r = paragraph.StartRangeIndex; r <= paragraph.EndRangeIndex; r++)
					pieceTable.Ranges[r].Export(rtfBuilder, this);
			}
			// With a shared helper the caller owns the font and color tables, so only the body is
			// returned.
			if(!ownHelper)
				return rtfBuilder.ToString();
			StringBuilder result = new StringBuilder("{\\rtf1\\ansi\\deff0{\\fonttbl");
			// Font entries are numbered by their position in the helper's list; names are written
			// without escaping.
			for(int i = 0; i < rtfExportHelper.Fonts.Count; i++)
				result.AppendFormat("{{\\f{0} {1};}}", i, rtfExportHelper.Fonts[i]);
			// The leading ';' makes entry 0 the default color, so the first helper color is
			// written as entry 1.
			result.Append("}{\\colortbl ;");
			foreach(Color color in rtfExportHelper.Colors)
				result.AppendFormat("\\red{0}\\green{1}\\blue{2};", color.R, color.G, color.B);
			result.Append("}").Append(rtfBuilder.ToString()).Append("}");
			return result.ToString();
		}
		/// <summary>
		/// Alignment always gets a command, defaulting to \ql; indents and spacing of zero are
		/// omitted. A hanging first line is written as a negative \fi, e.g. a hanging indent of 75
		/// gives \fi-360.
		/// </summary>
		protected virtual void ExportParagraphProperties(Paragraph paragraph) {
			ParagraphStyle style = paragraph.ParagraphStyle;
			switch(style.Alignment) {
				case ParagraphAlignment.Center: rtfBuilder.WriteCommand("\\qc"); break;
				case ParagraphAlignment.Right: rtfBuilder.WriteCommand("\\qr"); break;
				case ParagraphAlignment.Justify: rtfBuilder.WriteCommand("\\qj"); break;
				default: rtfBuilder.WriteCommand("\\ql"); break;
			}
			if(style.LeftIndent != 0)
				rtfBuilder.WriteCommand("\\li", ToTwips(style.LeftIndent));
			if(style.RightIndent != 0)
				rtfBuilder.WriteCommand("\\ri", ToTwips(style.RightIndent));
			if(style.SpacingBefore != 0)
				rtfBuilder.WriteCommand("\\sb", ToTwips(style.SpacingBefore));
			if(style.SpacingAfter != 0)
				rtfBuilder.WriteCommand("\\sa", ToTwips(style.SpacingAfter));
			if(style.FirstLineIndentType != ParagraphFirstLineIndent.None)
				rtfBuilder.WriteCommand("\\fi", ToTwips(style.FirstLineIndentType == ParagraphFirstLineIndent.Hanging ? -style.FirstLineIndent : style.FirstLineIndent));
		}
		/// <summary>
		/// Each run is its own group, so its formatting ends at the closing brace and does not leak
		/// into the next run. \fs is in half-points, so a 12-point font is written as \fs24; a back
		/// color whose alpha is zero is left out.
		/// </summary>
		void IRtfContentExporter.Export(RtfBuilder builder, TextRange range) {
			builder.OpenGroup();
			builder.WriteCommand("\\f", rtfExportHelper.GetFontNameIndex(range.FontName));
			builder.WriteCommand("\\fs", range.FontSize * 2);
			if(range.FontBold)
				builder.WriteCommand("\\b");
			if(range.FontItalic)
				builder.WriteCommand("\\i");
			if(range.AllCaps)
				builder.WriteCommand("\\caps");
			if(range.FontUnderlineType != FontUnderlineType.None)
				builder.WriteCommand(range.UnderlineWordsOnly ? "\\ulw" : "\\ul");
			if(range.FontStrikeoutType != FontStrikeoutType.None)
				builder.WriteCommand(range.FontStrikeoutType == FontStrikeoutType.Double ? "\\striked1" : "\\strike");
			if(!range.ForeColor.IsEmpty)
				builder.WriteCommand("\\cf", rtfExportHelper.GetColorIndex(range.ForeColor));
			if(!range.BackColor.IsEmpty && range.BackColor.A > 0)
				builder.WriteCommand("\\highlight", rtfExportHelper.GetColorIndex(range.BackColor));
			builder.WriteText(range.GetPlainText(documentManager.PieceTable.GrowBuffer));
			builder.CloseGroup();
		}
		void IRtfContentExporter.Export(RtfBuilder builder, InlineTableRange range) {
		}
		void IRtfContentExporter.Export(RtfBuilder builder, InlineObjectRange range) {
		}
		void IRtfContentExporter.Export(RtfBuilder builder, InlinePictureRange range) {
		}
		/// <summary>
		/// Ends the paragraph that Export opened with \pard.
		/// </summary>
		void IRtfContentExporter.Export(RtfBuilder builder, ParagraphRange range) {
			builder.WriteCommand("\\par");
		}
	}
	/// <summary>
	/// Reads RTF into the document: paragraphs (\par ends one) with alignment, indents and spacing (\pard
	/// resets them), text runs with font, size, bold, italic,
	/// underline, strikeout, caps and colors, tabs and line breaks, \'hh and \u characters. Groups
	/// it does not know that hold no document text (style sheet, info, pictures, ignorable \*
	/// destinations) are skipped.
	/// </summary>
	public class RtfImporter : IDisposable {
		/// <summary>
		/// Formatting and destination for the current group; '{' pushes a copy and '}' restores the
		/// saved one, so changes inside a group end with it. FontNumber -1 means the \deff font,
		/// and Destination is inherited by nested groups, so entries like {\f0 Arial;} inside the
		/// font table still count.
		/// </summary>
		class State {
			public bool Skip, Bold, Italic, Caps, Underline, UnderlineWords, Strike;
			public int FontSize, FontNumber = -1, ColorIndex, BackColorIndex;
			public ParagraphAlignment Alignment;
			public int LeftIndent, RightIndent, SpacingBefore, SpacingAfter, FirstLineIndent;
			public string Destination;
			public State Clone() { return (State)MemberwiseClone(); }
		}
		/// <summary>
		/// A control word in this list marks its whole group as skipped, so its text never reaches
		/// the document.
		/// </summary>
		static readonly string[] skippedDestinations = { "stylesheet", "info", "pict", "object", "header", "footer", "headerl", "headerr",
			"footerl", "footerr", "listtable", "listoverridetable", "fldinst", "themedata", "colorschememapping", "latentstyles",
			"datastore", "xmlnstbl", "rsidtbl", "generator", "filetbl", "revtbl", "footnote" };
		DocumentManager documentManager;
		Stack<State> states = new Stack<State>();
		State state = new State();
		StringBuilder text = new StringBuilder();
		Dictionary<int, string> fonts = new Dictionary<int, string>();
		List<Color> colors = new List<Color>();
		/// <summary>
		/// Maps a key of paragraph property values to a style index, so equal paragraphs share one
		/// style.
		/// </summary>
		Dictionary<string, int> paragraphStyles = new Dictionary<string, int>();
		/// <summary>
		/// fontTableNumber is the \f number the next font name belongs to; red, green and blue
		/// collect the color table entry in progress.
		/// </summary>
		int fontTableNumber, red, green, blue;
		/// <summary>
		/// Tells an empty color table entry (just ';') from an explicit black, so the empty one
		/// becomes Color.Empty.
		/// </summary>
		bool hasColor;
		int defaultFont;
		string input;
		int pos;
		int skipAfterUnicode = 1;
		/// <summary>
		/// True once a \par has closed a paragraph; the next paragraph is appended only when more
		/// text or another \par arrives.
		/// </summary>
		bool paragraphPending;
		Encoding encoding;
		public RtfImporter(DocumentManager documentManager) {
			if(documentManager == null)
				Exceptions.ThrowArgumentException("documentManager", documentManager);
			this.documentManager = documentManager;
			try {
				// Used only to decode \'hh bytes; code page 1252, or ISO-8859-1 if getting it
				// throws.
				encoding = Encoding.GetEncoding(1252);
			}
			catch(Exception) {
				encoding = Encoding.GetEncoding("iso-8859-1");
			}
		}
		public void Dispose() {
		}
		public void Import(Stream stream) {
			// ISO-8859-1 maps every byte to the char of the same value, so the RTF bytes pass
			// through unchanged; the final true leaves the caller's stream open.
			using(StreamReader reader = new StreamReader(stream, Encoding.GetEncoding("iso-8859-1"), false, 4096, true))
				input = reader.ReadToEnd();
			pos = 0;
			while(pos < input.Length) {
				char ch = input[pos++];
				switch(ch) {
					case '{':
						states.Push(state);
						state = state.Clone();
						break;
					case '}':
						// Text is flushed before the state is popped, so it still takes the inner
						// group's formatting; an unmatched '}' keeps the current state.
						FlushText();
						if(states.Count > 0)
							state = states.Pop();
						break;
					case '\\':
						ReadControl();
						break;
					// Bare line breaks carry no meaning in RTF and are dropped.
					case '\r':
					case '\n':
						break;
					default:
						AddChar(ch);
						break;
				}
			}
			// Sends on trailing text that has no closing \par.
			FlushText();
		}
		void AddChar(char ch) {
			if(state.Skip)
				return;
			// In the font table the buffer gathers a name until ';', which stores it trimmed under
			// the last \f number. In the color table only ';' matters: it commits the collected
			// color and resets the components.
			if(state.Destination == "fonttbl") {
				if(ch == ';')
					fonts[fontTableNumber] = text.ToString().Trim();
				else {
					text.Append(ch);
					return;
				}
				text.Length = 0;
				return;
			}
			if(state.Destination == "colortbl") {
				if(ch == ';') {
					colors.Add(hasColor ? Color.FromArgb(red, green, blue) : Color.Empty);
					red = green = blue = 0;
					hasColor = false;
				}
				return;
			}
			text.Append(ch);
		}
		void ReadControl() {
			// A backslash at the very end of the input is ignored.
			if(pos >= input.Length)
				return;
			char ch = input[pos];
			if(!Char.IsLetter(ch)) {
				pos++;
				switch(ch) {
					case '\'':
						// \'hh reads two hex digits and decodes the byte, e.g. \'e9 gives é; a
						// non-hex pair makes Byte.Parse throw out of Import, and fewer than two
						// remaining characters drop the escape.
						if(pos + 2 <= input.Length) {
							byte code = Byte.Parse(input.Substring(pos, 2), NumberStyles.HexNumber);
							pos += 2;
							AddChar(encoding.GetString(new byte[] { code })[0]);
						}
						break;
					case '*':
						state.Skip = true;
						break;
					case '~':
						AddChar('\u00A0');
						break;
					case '_':
						AddChar('-');
						break;
					case '-':
						break;
					case '\r':
					case '\n':
						ParagraphEnd();
						break;
					// Other symbols, such as \\, \{ and \}, add the character itself.
					default:
						AddChar(ch);
						break;
				}
				return;
			}
			// A control word is a run of letters with an optional signed number; one following
			// space is its delimiter and is consumed. For "\fs24 Hi" the word is fs, the parameter
			// 24, and "Hi" is read as text. A lone '-' or an out-of-range number makes Int32.Parse
			// throw.
			int start = pos;
			while(pos < input.Length && Char.IsLetter(input[pos]))
				pos++;
			string word = input.Substring(start, pos - start);
			bool hasParam = false;
			int param = 0;
			int paramStart = pos;
			if(pos < input.Length && (input[pos] == '-' || Char.IsDigit(input[pos]))) {
				pos++;
				while(pos < input.Length && Char.IsDigit(input[pos]))
					pos++;
				param = Int32.Parse(input.Substring(paramStart, pos - paramStart), CultureInfo.InvariantCulture);
				hasParam = true;
			}
			if(pos < input.Length && input[pos] == ' ')
				pos++;
			ApplyControlWord(word, hasParam, param);
		}
		void ApplyControlWord(string word, bool hasParam, int param) {
			// A word with no parameter or a nonzero one turns a toggle on, so \b turns bold on and
			// \b0 turns it off.
			bool on = !hasParam || param != 0;
			if(Array.IndexOf(skippedDestinations, word) >= 0) {
				state.Skip = true;
				return;
			}
			switch(word) {
				case "fonttbl":
				case "colortbl":
					state.Destination = word;
					return;
				case "deff": defaultFont = param; return;
				case "f":
					if(state.Destination == "fonttbl")
						fontTableNumber = param;
					else
						ChangeFormat(delegate { state.FontNumber = param; });
					return;
				case "red": red = param; hasColor = true; return;
				case "green": green = param; hasColor = true; return;
				case "blue": blue = param; hasColor = true; return;
				case "uc": skipAfterUnicode = param; return;
				case "u":
					AddChar((char)(param < 0 ? param + 65536 : param));
					pos += Math.Min(skipAfterUnicode, input.Length - pos);
					return;
				case "par": ParagraphEnd(); return;
				// \pard resets only paragraph properties; character formatting stays.
				case "pard":
					state.Alignment = ParagraphAlignment.Left;
					state.LeftIndent = state.RightIndent = state.SpacingBefore = state.SpacingAfter = state.FirstLineIndent = 0;
					return;
				case "ql": state.Alignment = ParagraphAlignment.Left; return;
				case "qc": state.Alignment = ParagraphAlignment.Center; return;
				case "qr": state.Alignment = ParagraphAlignment.Right; return;
				case "qj": state.Alignment = ParagraphAlignment.Justify; return;
				case "li": state.LeftIndent = FromTwips(param); return;
				case "ri": state.RightIndent = FromTwips(param); return;
				case "sb": state.SpacingBefore = FromTwips(param); return;
				case "sa": state.SpacingAfter = FromTwips(param); return;
				case "fi": state.FirstLineIndent = FromTwips(param); return;
				case "tab": AddChar('\t'); return;
				case "line": AddChar('\v'); return;
				// Character formatting goes through ChangeFormat, so the text read before the
				// control word keeps the old formatting.
				case "b": ChangeFormat(delegate { state.Bold = on; }); return;
				case "i": ChangeFormat(delegate { state.Italic = on; }); return;
				case "caps": ChangeFormat(delegate { state.Caps = on; }); return;
				case "ul": ChangeFormat(delegate { state.Underline = on; state.UnderlineWords = false; }); return;
				case "ulw": ChangeFormat(delegate { state.Underline = on; state.UnderlineWords = on; }); return;
				case "ulnone": ChangeFormat(delegate { state.Underline = false; }); return;
				case "strike": ChangeFormat(delegate { state.Strike = on; }); return;
				case "fs": ChangeFormat(delegate { state.FontSize = param; }); return;
				case "cf": ChangeFormat(delegate { state.ColorIndex = param; }); return;
				case "cb":
				case "highlight": ChangeFormat(delegate { state.BackColorIndex = param; }); return;
				case "plain":
					ChangeFormat(delegate {
						state.Bold = state.Italic = state.Caps = state.Underline = state.UnderlineWords = state.Strike = false;
						state.FontSize = 0;
						state.FontNumber = -1;
						state.ColorIndex = state.BackColorIndex = 0;
					});
					return;
			}
		}
		delegate void Change();
		/// <summary>
		/// Flushing first closes the current run before the state changes.
		/// </summary>
		void ChangeFormat(Change change) {
			FlushText();
			change();
		}
		void ParagraphEnd() {
			// A \par inside a skipped group or a table does nothing.
			if(state.Skip || state.Destination != null)
				return;
			FlushText();
			AppendPendingParagraph();
			SetParagraphStyle();
			paragraphPending = true;
		}
		/// <summary>
		/// Rounds to the nearest unit, e.g. 720 twips give 150 and 100 give 21, undoing ToTwips up
		/// to rounding.
		/// </summary>
		static int FromTwips(int twips) { return (int)Math.Round(twips * 300 / 1440.0); }
		/// <summary>The last paragraph takes a style, one per set of values, with the paragraph properties now in effect.</summary>
		void SetParagraphStyle() {
			string key = String.Join(" ", state.Alignment, state.LeftIndent, state.RightIndent, state.SpacingBefore, state.SpacingAfter, state.FirstLineIndent);
			int index;
			if(!paragraphStyles.TryGetValue(key, out index)) {
				Style style = new Style(documentManager);
				style.ParagraphStyle.Alignment = state.Alignment;
				style.ParagraphStyle.LeftIndent = state.LeftIndent;
				style.ParagraphStyle.RightIndent = state.RightIndent;
				style.ParagraphStyle.SpacingBefore = state.SpacingBefore;
				style.ParagraphStyle.SpacingAfter = state.SpacingAfter;
				// The sign of \fi picks Indented or Hanging and the magnitude becomes the indent,
				// mirroring the exporter.
				style.ParagraphStyle.FirstLineIndentType = state.FirstLineIndent > 0 ? ParagraphFirstLineIndent.Indented : state.FirstLineIndent < 0 ? ParagraphFirstLineIndent.Hanging : ParagraphFirstLineIndent.None;
				style.ParagraphStyle.FirstLineIndent = Math.Abs(state.FirstLineIndent);
				paragraphStyles[key] = index = documentManager.Styles.Add(style);
			}
			PieceTable pieceTable = documentManager.PieceTable;
			pieceTable.Ranges[pieceTable.Paragraphs[pieceTable.Paragraphs.Count - 1].EndRangeIndex].StyleIndex = index;
		}
		/// <summary>A \par ends the last paragraph; the next one starts only when more follows (the last \par is the document's last mark).</summary>
		void AppendPendingParagraph() {
			// For "A\par B\par", B opens the second paragraph, and the last \par leaves only a
			// flag behind.
			if(paragraphPending)
				documentManager.PieceTable.AppendParagraph();
			paragraphPending = false;
		}
		/// <summary>
		/// Entry 0 and out-of-range indices give Color.Empty, so \cf0 or a bad index leaves the
		/// run's color as it is.
		/// </summary>
		Color GetColor(int index) {
			return index > 0 && index < colors.Count ? colors[index] : Color.Empty;
		}
		void FlushText() {
			// Inside a table the buffer keeps a partial font name, so it is cleared only outside
			// one.
			if(text.Length == 0 || state.Skip || state.Destination != null) {
				if(state.Destination == null)
					text.Length = 0;
				return;
			}
			AppendPendingParagraph();
			SetParagraphStyle();
			TextRange range = documentManager.PieceTable.AppendText(text.ToString());
			text.Length = 0;
			string fontName;
			// Uses the run's \f number, or the \deff font when none was set; unknown or empty
			// names leave the font as it is.
			if(fonts.TryGetValue(state.FontNumber >= 0 ? state.FontNumber : defaultFont, out fontName) && fontName.Length > 0)
				range.FontName = fontName;
			// Half-points become points, e.g. \fs24 gives 12; \fs1 gives 0, which Math.Max raises
			// to 1.
			if(state.FontSize > 0)
				range.FontSize = Math.Max(1, state.FontSize / 2);
			if(state.Bold)
				range.FontBold = true;
			if(state.Italic)
				range.FontItalic = true;
			if(state.Caps)
				range.AllCaps = true;
			if(state.Underline) {
				range.FontUnderlineType = FontUnderlineType.Single;
				if(state.UnderlineWords)
					range.UnderlineWordsOnly = true;
			}
			if(state.Strike)
				range.FontStrikeoutType = FontStrikeoutType.Single;
			Color color = GetColor(state.ColorIndex);
			if(!color.IsEmpty)
				range.ForeColor = color;
			color = GetColor(state.BackColorIndex);
			if(!color.IsEmpty)
				range.BackColor = color;
		}
	}
}
