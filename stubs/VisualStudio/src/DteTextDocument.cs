// Stands in for the IDE (Visual Studio): a document's text as the automation model hands it out
// (Document.Object("TextDocument")): text points, edit points that read and change the buffer's
// lines (1-based line and column; "\r\n" between lines), and the selection (the caret that
// Edit.GoTo moves, and the anchor that Edit.LineDownExtend / Edit.CharRightExtend leave behind).
using System;
using EnvDTE;

namespace VisualStudio
{
	public partial class DteDocument
	{
		/// <summary>"TextDocument" gives the document's text.</summary>
		public object Object(string ModelKind)
		{
			if (ModelKind == null || ModelKind.Length == 0 || ModelKind == "TextDocument")
				return ComProxy.Create(new DteTextDocument(this), typeof(TextDocument));
			return null;
		}
		internal DteTextBuffer Buffer { get { return buffer; } }
	}

	public partial class DteTextBuffer
	{
		internal int anchorLine, anchorColumn;

		internal string GetLine(int line)
		{
			return (string)lines[line - 1];
		}
		/// <summary>The text from one point to the other (in either order).</summary>
		internal string GetText(int line1, int col1, int line2, int col2)
		{
			Order(ref line1, ref col1, ref line2, ref col2);
			if (line1 == line2)
				return GetLine(line1).Substring(col1 - 1, col2 - col1);
			System.Text.StringBuilder text = new System.Text.StringBuilder(GetLine(line1).Substring(col1 - 1));
			for (int line = line1 + 1; line < line2; line++)
				text.Append("\r\n").Append(GetLine(line));
			return text.Append("\r\n").Append(GetLine(line2).Substring(0, col2 - 1)).ToString();
		}
		/// <summary>Replaces the text between two points; returns where the new text ends.</summary>
		internal void Replace(int line1, int col1, int line2, int col2, string text, out int endLine, out int endCol)
		{
			Order(ref line1, ref col1, ref line2, ref col2);
			string before = GetLine(line1).Substring(0, col1 - 1), after = GetLine(line2).Substring(col2 - 1);
			string[] parts = (text == null ? "" : text).Replace("\r\n", "\n").Replace('\r', '\n').Split('\n');
			lines.RemoveRange(line1 - 1, line2 - line1 + 1);
			for (int i = 0; i < parts.Length; i++)
				lines.Insert(line1 - 1 + i, (i == 0 ? before : "") + parts[i] + (i == parts.Length - 1 ? after : ""));
			endLine = line1 + parts.Length - 1;
			endCol = (parts.Length == 1 ? before.Length : 0) + parts[parts.Length - 1].Length + 1;
			dirty = true;
		}
		internal void Clamp(ref int line, ref int col)
		{
			line = Math.Max(1, Math.Min(line, LineCount));
			col = Math.Max(1, Math.Min(col, GetLine(line).Length + 1));
		}
		static void Order(ref int line1, ref int col1, ref int line2, ref int col2)
		{
			if (line1 > line2 || line1 == line2 && col1 > col2)
			{
				int l = line1, c = col1;
				line1 = line2; col1 = col2;
				line2 = l; col2 = c;
			}
		}
	}

	public class DteTextDocument
	{
		internal readonly DteDocument document;

		internal DteTextDocument(DteDocument document)
		{
			this.document = document;
		}
		internal DteTextBuffer Buffer { get { return document.Buffer; } }
		public Document Parent { get { return document.Proxy; } }
		public DTE DTE { get { return document.DTE; } }
		/// <summary>
		/// The setter is ignored in this stub; in Visual Studio setting Language changes the
		/// language the document is edited as.
		/// </summary>
		public string Language { get { return document.Language; } set { } }
		public TextPoint StartPoint { get { return new DteEditPoint(this, 1, 1).Proxy; } }
		public TextPoint EndPoint
		{
			get
			{
				int line = Buffer.LineCount;
				return new DteEditPoint(this, line, Buffer.GetLine(line).Length + 1).Proxy;
			}
		}
		public EditPoint CreateEditPoint(TextPoint TextPoint)
		{
			if (TextPoint == null)
				return new DteEditPoint(this, 1, 1).Proxy;
			return new DteEditPoint(this, TextPoint.Line, TextPoint.LineCharOffset).Proxy;
		}
		public TextSelection Selection { get { return (TextSelection)ComProxy.Create(new DteTextSelection(this), typeof(TextSelection)); } }
	}

	/// <summary>A point in a document's text; as an edit point it reads and edits the text.</summary>
	public class DteEditPoint
	{
		readonly DteTextDocument parent;
		int line, col;

		internal DteEditPoint(DteTextDocument parent, int line, int col)
		{
			this.parent = parent;
			parent.Buffer.Clamp(ref line, ref col);
			this.line = line;
			this.col = col;
		}
		internal EditPoint Proxy { get { return (EditPoint)ComProxy.Create(this, typeof(EditPoint)); } }
		public TextDocument Parent { get { return (TextDocument)ComProxy.Create(parent, typeof(TextDocument)); } }
		public DTE DTE { get { return parent.DTE; } }
		public int Line { get { return line; } }
		public int LineCharOffset { get { return col; } }
		/// <summary>
		/// Always equal to LineCharOffset in this stub; in Visual Studio it counts display columns,
		/// so a tab before the point adds up to the tab size.
		/// </summary>
		public int DisplayColumn { get { return col; } }
		public int LineLength { get { return parent.Buffer.GetLine(line).Length; } }
		public bool AtStartOfLine { get { return col == 1; } }
		public bool AtEndOfLine { get { return col == LineLength + 1; } }
		public EditPoint CreateEditPoint() { return new DteEditPoint(parent, line, col).Proxy; }
		public void MoveToLineAndOffset(int Line, int Offset)
		{
			parent.Buffer.Clamp(ref Line, ref Offset);
			line = Line;
			col = Offset;
		}
		public void MoveToPoint(TextPoint Point)
		{
			MoveToLineAndOffset(Point.Line, Point.LineCharOffset);
		}
		public void StartOfLine() { col = 1; }
		public void CharRight(int Count)
		{
			Other(Count, out line, out col);
		}
		public void EndOfLine() { col = LineLength + 1; }
		void Other(object pointOrCount, out int line2, out int col2)
		{
			TextPoint point = pointOrCount as TextPoint;
			if (point != null)
			{
				line2 = point.Line;
				col2 = point.LineCharOffset;
				return;
			}
			// A count of characters, a line break counting as one.
			int count = Convert.ToInt32(pointOrCount);
			line2 = line;
			col2 = col;
			DteTextBuffer buffer = parent.Buffer;
			while (count > 0)
			{
				int left = buffer.GetLine(line2).Length + 1 - col2;
				if (count <= left || line2 == buffer.LineCount)
				{
					col2 += Math.Min(count, left);
					return;
				}
				count -= left + 1;
				line2++;
				col2 = 1;
			}
		}
		public string GetText(object PointOrCount)
		{
			int line2, col2;
			Other(PointOrCount, out line2, out col2);
			return parent.Buffer.GetText(line, col, line2, col2);
		}
		public string GetLines(int Start, int ExclusiveEnd)
		{
			return parent.Buffer.GetText(Start, 1, ExclusiveEnd, 1);
		}
		/// <summary>Inserts the text here; the point moves to the text's end.</summary>
		public void Insert(string Text)
		{
			parent.Buffer.Replace(line, col, line, col, Text, out line, out col);
		}
		public void Delete(object PointOrCount)
		{
			int line2, col2, endLine, endCol;
			Other(PointOrCount, out line2, out col2);
			parent.Buffer.Replace(line, col, line2, col2, "", out endLine, out endCol);
			line = Math.Min(line, line2);
			col = line == line2 && line2 < this.line ? col2 : Math.Min(col, line == line2 ? col2 : col);
			parent.Buffer.Clamp(ref line, ref col);
		}
		/// <summary>
		/// Flags is ignored in this stub; in Visual Studio it takes vsEPReplaceTextOptions, such as
		/// keeping markers or formatting the new text.
		/// </summary>
		public void ReplaceText(object PointOrCount, string Text, int Flags)
		{
			int line2, col2, endLine, endCol;
			Other(PointOrCount, out line2, out col2);
			parent.Buffer.Replace(line, col, line2, col2, Text, out endLine, out endCol);
		}
	}

	/// <summary>The selection: from the anchor to the active point (the caret).</summary>
	public class DteTextSelection
	{
		readonly DteTextDocument parent;

		internal DteTextSelection(DteTextDocument parent)
		{
			this.parent = parent;
		}
		DteTextBuffer Buffer { get { return parent.Buffer; } }
		public TextDocument Parent { get { return (TextDocument)ComProxy.Create(parent, typeof(TextDocument)); } }
		public DTE DTE { get { return parent.DTE; } }
		public VirtualPoint ActivePoint { get { return (VirtualPoint)ComProxy.Create(new DteEditPoint(parent, Buffer.caretLine, Buffer.caretColumn), typeof(VirtualPoint)); } }
		public VirtualPoint AnchorPoint
		{
			get
			{
				if (Buffer.anchorLine == 0)
					return ActivePoint;
				return (VirtualPoint)ComProxy.Create(new DteEditPoint(parent, Buffer.anchorLine, Buffer.anchorColumn), typeof(VirtualPoint));
			}
		}
		public int CurrentLine { get { return Buffer.caretLine; } }
		public int CurrentColumn { get { return Buffer.caretColumn; } }
		public bool IsEmpty { get { return Buffer.anchorLine == 0 || Buffer.anchorLine == Buffer.caretLine && Buffer.anchorColumn == Buffer.caretColumn; } }
		public string Text
		{
			get { return IsEmpty ? "" : Buffer.GetText(Buffer.anchorLine, Buffer.anchorColumn, Buffer.caretLine, Buffer.caretColumn); }
		}
		public void MoveToLineAndOffset(int Line, int Offset, bool Extend)
		{
			if (Extend && Buffer.anchorLine == 0)
			{
				Buffer.anchorLine = Buffer.caretLine;
				Buffer.anchorColumn = Buffer.caretColumn;
			}
			else if (!Extend)
				Buffer.anchorLine = Buffer.anchorColumn = 0;
			Buffer.Clamp(ref Line, ref Offset);
			Buffer.caretLine = Line;
			Buffer.caretColumn = Offset;
		}
		public void MoveToPoint(TextPoint Point, bool Extend)
		{
			MoveToLineAndOffset(Point.Line, Point.LineCharOffset, Extend);
		}
		public void Cancel()
		{
			Buffer.anchorLine = Buffer.anchorColumn = 0;
		}
	}
}

namespace VisualStudio
{
	public partial class Dte
	{
		/// <summary>Edit.LineDownExtend [count] / Edit.CharRightExtend [count]: moves the caret down
		/// lines or right characters, extending the selection from where it started.</summary>
		void ExtendSelectionCommand(bool lines, string args)
		{
			DteDocument document = ActiveDocumentModel;
			if (document == null)
				throw new InvalidOperationException("There is no open document.");
			int count = args.Length == 0 ? 1 : int.Parse(args);
			DteTextDocument text = new DteTextDocument(document);
			DteTextBuffer buffer = document.Buffer;
			DteEditPoint point = new DteEditPoint(text, buffer.caretLine, buffer.caretColumn);
			if (lines)
				point.MoveToLineAndOffset(buffer.caretLine + count, buffer.caretColumn);
			else
				point.CharRight(count);
			new DteTextSelection(text).MoveToLineAndOffset(point.Line, point.LineCharOffset, true);
		}
	}
}
