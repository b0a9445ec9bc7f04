/*
 * Wraps an IDE text document so that the rest of the framework can read and edit it by 1-based
 * line and offset, and keeps the parse tree, bound ranges and selection in step with each edit.
 * Every edit ends in SetText. It deletes and inserts through fresh edit points, records an undo
 * entry, and then calls Edited to move bound ranges and the view's selection and to raise the
 * text-changed event. Each document owns at most one TextView, created on first use. The view
 * hands out selection and caret objects that read the IDE's selection live, and it lays text out
 * in fixed cells for painters.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// A text document open in the IDE: its text, edited through the IDE's edit points, the parsed
	/// file (parsed again when the text changed), and the ranges bound to it, which follow its edits.
	/// </summary>
	public partial class TextDocument : IDocument, ISourceRangeBinder
	{
		/// <summary>
		/// Ranges registered through ISourceRangeBinder; Edited moves each of them after every
		/// change.
		/// </summary>
		readonly ArrayList _Bindings = new ArrayList();
		SourceFile _FileNode;
		string _ParsedText;
		TextView _View;

		public string FileName { get { return FullName; } }
		public string Text
		{
			get
			{
				// Fetched from the IDE on every read and never cached, so ParseIfTextChanged
				// always compares the current text against the text it last parsed.
				EnvDTE.EditPoint start = _Document.StartPoint.CreateEditPoint();
				return start.GetText(_Document.EndPoint);
			}
		}
		public string Language { get { return SolriNex.Language.GetLanguageIDFromFile(FullName); } }
		/// <summary>The parsed file; parsed when first asked for or after the text changed.</summary>
		public SourceFile FileNode
		{
			get
			{
				ParseIfTextChanged();
				return _FileNode;
			}
		}
		public TextView ActiveView
		{
			get
			{
				if (_View == null)
					_View = new TextView(this);
				return _View;
			}
		}
		public TextView FirstView { get { return ActiveView; } }
		public DocumentSelection Selection { get { return new DocumentSelection(this); } }

		public void ParseIfTextChanged()
		{
			string text = Text;
			if (_FileNode != null && text == _ParsedText && !_FileNode.IsInvalid)
				return;
			// A file with no parser for its extension still gets an empty SourceFile, so FileNode
			// is not null after this runs.
			ParserBase parser = SolriNex.Language.GetParserFromFileExt(Path.GetExtension(FullName));
			SourceFile file = new SourceFile(FullName);
			if (parser != null)
			{
				ParserContext context = new ParserContext();
				context.Context = file;
				parser.Parse(context, new SourceStringReader(text));
			}
			file.Document = this;
			// Each parse adds the new SourceFile to the project found for the file, if there is
			// one.
			ProjectElement project = SolriNex.Source.FindProject(FullName);
			if (project != null)
				project.AddSourceFile(file);
			_FileNode = file;
			_ParsedText = text;
		}

		EnvDTE.EditPoint PointAt(SourcePoint point)
		{
			EnvDTE.EditPoint edit = _Document.StartPoint.CreateEditPoint();
			edit.MoveToLineAndOffset(point.Line, point.Offset);
			return edit;
		}
		EnvDTE.TextPoint TextPointAt(SourcePoint point)
		{
			return PointAt(point);
		}
		public string GetText(SourceRange range)
		{
			return PointAt(range.Start).GetText(TextPointAt(range.End));
		}
		public string GetText(int line1, int offset1, int line2, int offset2)
		{
			return GetText(new SourceRange(line1, offset1, line2, offset2));
		}
		public string GetLine(int line)
		{
			EnvDTE.EditPoint start = PointAt(new SourcePoint(line, 1));
			EnvDTE.EditPoint end = PointAt(new SourcePoint(line, 1));
			// The end stops at the end of the line, so the line break is not part of the result.
			end.EndOfLine();
			return start.GetText(end);
		}
		/// <summary>Replaces the range's text; the returned range holds the new text.</summary>
		public SourceRange SetText(SourceRange range, string text)
		{
			SourcePoint start = range.Start, oldEnd = range.End;
			// The old text is read before deleting, for the undo entry.
			string oldText = GetText(range);
			EnvDTE.EditPoint edit = PointAt(start);
			edit.Delete(TextPointAt(oldEnd));
			// A new edit point is made at the start for the insertion; after Insert it sits just
			// past the inserted text, which gives the new end. Example: replacing (2,5)-(2,9) with
			// "ab" gives newEnd (2,7).
			edit = PointAt(start);
			edit.Insert(text == null ? String.Empty : text);
			SourcePoint newEnd = new SourcePoint(edit.Line, edit.LineCharOffset);
			SolriNex.UndoStack.TextEdited(this, start, newEnd, oldText);
			Edited(start, oldEnd, newEnd);
			return new SourceRange(start, newEnd);
		}
		public SourceRange InsertText(SourcePoint point, string text)
		{
			return SetText(new SourceRange(point, point), text);
		}
		public void DeleteText(SourceRange range)
		{
			SetText(range, String.Empty);
		}
		public void DeleteText(int line1, int offset1, int line2, int offset2)
		{
			DeleteText(new SourceRange(line1, offset1, line2, offset2));
		}
		public void DeleteLine(int line)
		{
			// The range runs to column 1 of the next line, so the line break is deleted too.
			DeleteText(new SourceRange(line, 1, line + 1, 1));
		}
		/// <summary>Lays the text out: inside the tags of a page, one space between attributes.</summary>
		public void Format()
		{
			Format(new SourceRange(new SourcePoint(1, 1), new SourcePoint(_Document.EndPoint.Line, _Document.EndPoint.LineCharOffset)));
		}
		public void Format(SourceRange range)
		{
			if (range == null || range.IsEmpty || Language != "HTML")
				return;
			string text = GetText(range);
			System.Text.StringBuilder result = new System.Text.StringBuilder(text.Length);
			// A range that starts inside a tag (after a space) is laid out as part of that tag.
			string before = GetText(new SourceRange(new SourcePoint(1, 1), range.Start));
			// This is the text between the last line break and the range start; when it is blank,
			// the range starts in indentation, which is kept.
			string lineBefore = before.Substring(before.LastIndexOf('\n') + 1);
			// When neither bracket is found, both positions are -1, so inTag starts false.
			bool inTag = before.LastIndexOf('<') > before.LastIndexOf('>'), lineStart = lineBefore.Trim().Length == 0;
			bool spaceBefore = before.EndsWith(" ");
			char quote = '\0';
			// Inside a tag and outside quotes, a run of spaces is cut to its last space, and a
			// leading space is dropped when the text before already ends in one. Example: <a
			// href="x  y"> becomes <a href="x  y">, and the quoted spaces are kept.
			for (int i = 0; i < text.Length; i++)
			{
				char ch = text[i];
				// Indentation after a line break is kept: lineStart stays true over spaces and
				// tabs until other text comes.
				if (ch == '\r' || ch == '\n')
					lineStart = true;
				else if (ch != ' ' && ch != '\t')
					lineStart = false;
				if (quote != '\0')
				{
					if (ch == quote)
						quote = '\0';
				}
				else if (ch == '<')
					inTag = true;
				else if (ch == '>')
					inTag = false;
				else if (inTag && (ch == '"' || ch == '\''))
					quote = ch;
				else if (inTag && ch == ' ' && !lineStart && (i + 1 < text.Length && text[i + 1] == ' ' || i == 0 && spaceBefore))
					continue;
				result.Append(ch);
			}
			// The text is set only when something changed, so an already formatted range adds no
			// undo entry and raises no change events.
			if (result.ToString() != text)
				SetText(range, result.ToString());
		}
		void Edited(SourcePoint start, SourcePoint oldEnd, SourcePoint newEnd)
		{
			// A copy is enumerated so that changes to the binding list during ApplyEdit cannot
			// break the loop.
			foreach (SourceRange bound in (ArrayList)_Bindings.Clone())
				bound.ApplyEdit(start, oldEnd, newEnd);
			if (_View != null)
				_View.Selection.Edited(start, oldEnd, newEnd);
			SolriNex.TextChanged(this);
		}
		void ISourceRangeBinder.AddBinding(SourceRange range)
		{
			_Bindings.Add(range);
		}
		void ISourceRangeBinder.RemoveBinding(SourceRange range)
		{
			_Bindings.Remove(range);
		}

		/// <summary>The caret, as the IDE's selection holds it.</summary>
		internal SourcePoint Caret
		{
			get
			{
				EnvDTE.VirtualPoint point = _Document.Selection.ActivePoint;
				return new SourcePoint(point.Line, point.LineCharOffset);
			}
			set { _Document.Selection.MoveToLineAndOffset(value.Line, value.Offset, false); }
		}
		/// <summary>The selected range (empty at the caret when nothing is selected).</summary>
		internal SourceRange SelectionRange
		{
			get
			{
				EnvDTE.VirtualPoint anchor = _Document.Selection.AnchorPoint;
				SourcePoint a = new SourcePoint(anchor.Line, anchor.LineCharOffset), c = Caret;
				// Anchor and caret are ordered so that Start never comes after End: anchor (5,3)
				// with caret (2,1) gives (2,1)-(5,3).
				return a < c ? new SourceRange(a, c) : new SourceRange(c, a);
			}
		}
		internal void Select(SourceRange range)
		{
			// Moves to the start, then extends to the end, so the caret ends up at the range's
			// end.
			_Document.Selection.MoveToLineAndOffset(range.Start.Line, range.Start.Offset, false);
			_Document.Selection.MoveToLineAndOffset(range.End.Line, range.End.Offset, true);
		}
	}

	/// <summary>Selecting text of a document.</summary>
	public class DocumentSelection
	{
		readonly TextDocument _Document;
		internal DocumentSelection(TextDocument document)
		{
			_Document = document;
		}
		public void Select(SourceRange range)
		{
			_Document.Select(range);
		}
	}

	public class TextSelection
	{
		protected readonly TextDocument _Document;
		internal TextSelection(TextDocument document)
		{
			_Document = document;
		}
		/// <summary>
		/// A selection built with no document, which SelectionServices hands out when no view is
		/// active, is empty and has empty text.
		/// </summary>
		public bool IsEmpty { get { return _Document == null || _Document.SelectionRange.IsEmpty; } }
		public string Text { get { return IsEmpty ? String.Empty : _Document.GetText(_Document.SelectionRange); } }
	}

	/// <summary>A view's selection. Once read, its range follows the document's edits.</summary>
	public class TextViewSelection : TextSelection
	{
		SourceRange _Range;
		internal TextViewSelection(TextDocument document) : base(document)
		{
		}
		public bool Exists { get { return !IsEmpty; } }
		public SourceRange Range
		{
			get
			{
				SourceRange current = _Document.SelectionRange;
				// The stored range is kept while both it and the IDE's selection are non-empty, so
				// the range that Edited moved survives; once either is empty, the IDE's selection
				// is taken.
				if (_Range == null || _Range.IsEmpty || current.IsEmpty)
					_Range = current;
				return _Range;
			}
		}
		public SourceRange LogicalRange { get { return Range; } }
		internal void Edited(SourcePoint start, SourcePoint oldEnd, SourcePoint newEnd)
		{
			if (_Range == null)
				return;
			// Text inserted at the selection's start comes before it.
			if (start == oldEnd && start == _Range.Start && !_Range.IsEmpty)
			{
				// The inserted text is left outside the range: the start moves to newEnd while the
				// end moves with the edit, so inserting "ab" at the start (3,5) of a range makes
				// it start at (3,7).
				SourcePoint end = _Range.End.AfterEdit(start, oldEnd, newEnd);
				_Range = new SourceRange(newEnd, end);
			}
			else
				_Range.ApplyEdit(start, oldEnd, newEnd);
			// The IDE selection is reset to the adjusted range after every edit.
			_Document.Select(_Range);
		}
		public void Set(SourceRange range)
		{
			_Range = range.Clone();
			_Document.Select(range);
		}
		public void Set(SourceRange range, bool ensureVisible)
		{
			Set(range);
		}
		public void Delete()
		{
			_Document.DeleteText(Range);
		}
		public void ExtendToWholeLines()
		{
			SourceRange range = Range;
			// The start goes to column 1. An end already at column 1 stays; any other end moves to
			// the start of the next line: (4,6)-(7,3) gives (4,1)-(8,1), and (4,6)-(7,1) gives
			// (4,1)-(7,1).
			Set(new SourceRange(new SourcePoint(range.Start.Line, 1), range.End.Offset == 1 ? range.End : new SourcePoint(range.End.Line + 1, 1)));
		}
	}

	public class TextViewCaret
	{
		readonly TextDocument _Document;
		internal TextViewCaret(TextDocument document)
		{
			_Document = document;
		}
		public SourcePoint SourcePoint { get { return _Document.Caret; } }
		public int Line { get { return _Document.Caret.Line; } }
		public int Offset { get { return _Document.Caret.Offset; } }
		public void MoveTo(SourcePoint point)
		{
			_Document.Caret = point;
		}
		public void MoveTo(int line, int offset)
		{
			_Document.Caret = new SourcePoint(line, offset);
		}
		public EnvDTE.EditPoint CreateEditPoint()
		{
			EnvDTE.EditPoint point = _Document.Document.StartPoint.CreateEditPoint();
			point.MoveToLineAndOffset(_Document.Caret.Line, _Document.Caret.Offset);
			return point;
		}
	}

	/// <summary>
	/// A view of a document. The IDE draws its text; a view lays it out here as fixed-width cells
	/// (for previews and painters) and knows its top line.
	/// </summary>
	public class TextView
	{
		readonly TextDocument _Document;
		TextViewSelection _Selection;
		int _TopLine = 1;

		internal TextView(TextDocument document)
		{
			_Document = document;
		}
		public TextDocument TextDocument { get { return _Document; } }
		public TextViewSelection Selection
		{
			get
			{
				if (_Selection == null)
					_Selection = new TextViewSelection(_Document);
				return _Selection;
			}
		}
		public TextViewCaret Caret { get { return new TextViewCaret(_Document); } }
		/// <summary>
		/// Fixed cell size: 7 pixels per column and 15 per line, whatever the font.
		/// </summary>
		public int SpaceWidth { get { return 7; } }
		public int LineHeight { get { return 15; } }
		public int TopLine { get { return _TopLine; } }
		public void SetTopLine(int line)
		{
			// Clamped so that the top line is never below 1.
			_TopLine = Math.Max(1, line);
		}
		public Rectangle GetRectangleFromRange(SourceRange range)
		{
			if (range == null)
				return Rectangle.Empty;
			int top = (range.Start.Line - _TopLine) * LineHeight;
			int left = (range.Start.Offset - 1) * SpaceWidth;
			int right = range.End.Line == range.Start.Line ? (range.End.Offset - 1) * SpaceWidth : left + SpaceWidth;
			return new Rectangle(left, top, Math.Max(0, right - left), range.LineCount * LineHeight);
		}
		public Rectangle GetRectangleFromLanguageElement(LanguageElement element)
		{
			return element == null ? Rectangle.Empty : GetRectangleFromRange(element.Range);
		}
		public void Invalidate(SourceRange range)
		{
		}
		public void Invalidate(Rectangle rectangle)
		{
		}
		public void EnsureSpanIsVisible(SourceRange range)
		{
			// Only scrolls up: a range below the top line leaves the top line as it is.
			if (range != null && range.Start.Line < _TopLine)
				_TopLine = range.Start.Line;
		}
	}
}
