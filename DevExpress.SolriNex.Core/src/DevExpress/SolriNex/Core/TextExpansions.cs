/*
 * Builds and inserts text expansions: TextCommands and TextCommandServices write «Name(argument)»
 * commands, and TextExpansionServices.Insert copies the plain text into the active document while
 * acting on the commands, then links identifiers and sets the caret or selection. StrUtil adds and
 * strips tags and line terminators, StringServices derives property names from locals, and
 * SmartTextBuffer lets referenced ranges of a string be replaced while the later ranges follow.
 * The SolriNex part holds one shared instance of each service.
 */
using System;
using System.Collections;
using System.Text;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.ZenmeRix.Constants
{
	/// <summary>The commands text expansions hold («Name» or «Name(argument)»).</summary>
	public static class TextCommands
	{
		/// <summary>
		/// Insert puts the caret here; with a BlockAnchor before it, the text between the two is
		/// selected instead.
		/// </summary>
		public const string Caret = "«Caret»";
		public const string BlockAnchor = "«BlockAnchor»";
		public const string GotoInsertionPoint = "«GotoInsertionPoint»";
		public const string BeginFormat = "«BeginFormat»";
		public const string EndFormat = "«EndFormat»";

		/// <summary>The text as a linked identifier: every one of the same text in the expansion is linked.</summary>
		public static string MultiLink(string text)
		{
			// Insert writes the argument as text and joins every MultiLink with the same argument
			// into one linked-identifier list.
			return "«MultiLink(" + text + ")»";
		}
		/// <summary>The text, selected once inserted.</summary>
		public static string Selected(string text)
		{
			// E.g. Selected("name") gives «BlockAnchor»name«Caret», which Insert selects once
			// inserted.
			return BlockAnchor + text + Caret;
		}
	}
}

namespace DevExpress.SolriNex.Core
{
	public sealed partial class SolriNex
	{
		static readonly TextExpansionServices _TextExpansions = new TextExpansionServices();
		static readonly TextCommandServices _TextCommands = new TextCommandServices();
		static readonly StringServices _Strings = new StringServices();

		public static TextExpansionServices TextExpansions { get { return _TextExpansions; } }
		public static TextCommandServices TextCommands { get { return _TextCommands; } }
		public static StringServices Strings { get { return _Strings; } }

		public static partial class StrUtil
		{
			const string TypeTagStart = "«Type(", TypeTagEnd = ")»";

			/// <summary>The type name marked, so generation leaves it as written.</summary>
			public static string AddTypeTagsToText(string text)
			{
				return TypeTagStart + text + TypeTagEnd;
			}
			public static void RemoveTypeTags(ref string text)
			{
				RemoveTextTags(ref text, TypeTagStart, TypeTagEnd);
			}
			/// <summary>Removes each start tag and the end tag after it, keeping the text between them.</summary>
			public static void RemoveTextTags(ref string text, string startTag, string endTag)
			{
				if (text == null)
					return;
				int start;
				// Each pass drops one start tag and the first end tag after it, e.g. a«Type(int)»b
				// becomes aintb; a start tag with no end tag after it ends the loop and stays in
				// the text.
				while ((start = text.IndexOf(startTag, StringComparison.Ordinal)) >= 0)
				{
					int end = text.IndexOf(endTag, start + startTag.Length, StringComparison.Ordinal);
					if (end < 0)
						break;
					text = text.Substring(0, start) + text.Substring(start + startTag.Length, end - start - startTag.Length) + text.Substring(end + endTag.Length);
				}
			}
			public static bool EndsWithLineTerminator(string text)
			{
				return text != null && (text.EndsWith("\n") || text.EndsWith("\r"));
			}
			public static string RemoveLastLineTerminator(string text)
			{
				if (text == null)
					return null;
				// Only one terminator goes: \r\n as a pair, else a single \n or \r, so "x\n\n"
				// becomes "x\n".
				if (text.EndsWith("\r\n"))
					return text.Substring(0, text.Length - 2);
				return EndsWithLineTerminator(text) ? text.Substring(0, text.Length - 1) : text;
			}
			public static SharedStringBuilder GetSharedStringBuilder()
			{
				return new SharedStringBuilder();
			}
		}
	}

	/// <summary>A string builder used in a using block.</summary>
	public sealed class SharedStringBuilder : IDisposable
	{
		readonly StringBuilder _Builder = new StringBuilder();

		public SharedStringBuilder Append(string text)
		{
			_Builder.Append(text);
			return this;
		}
		public override string ToString()
		{
			return _Builder.ToString();
		}
		public void Dispose()
		{
			// Disposing empties the buffer, so a ToString after the using block returns an empty
			// string.
			_Builder.Length = 0;
		}
	}

	public class TextCommandServices
	{
		/// <summary>The command with its arguments: «Name(a,b)».</summary>
		public string Format(string name, params string[] arguments)
		{
			// E.g. Format("Link", "a", "b") gives «Link(a,b)»; with no arguments only «Name» is
			// written.
			return "«" + name + (arguments == null || arguments.Length == 0 ? "" : "(" + String.Join(",", arguments) + ")") + "»";
		}
	}

	public class StringServices
	{
		/// <summary>The text for the key made from the argument: "PropertyNameFromLocal" gives a
		/// local's name without its prefix ("_", "m_", "l") with a capital first letter.</summary>
		public string Get(string key, string argument)
		{
			if (key != "PropertyNameFromLocal" || String.IsNullOrEmpty(argument))
				return argument;
			// E.g. "_count" and "m_count" both give "Count", and so does "lCount"; the l goes only
			// before a capital, so "list" gives "List".
			string name = argument.TrimStart('_');
			if (name.StartsWith("m_"))
				name = name.Substring(2);
			else if (name.Length > 1 && name[0] == 'l' && Char.IsUpper(name[1]))
				name = name.Substring(1);
			// A name that was only a prefix falls back to the whole argument, so "m_" gives "M_"
			// and name[0] always exists.
			if (name.Length == 0)
				name = argument;
			return Char.ToUpperInvariant(name[0]) + name.Substring(1);
		}
	}

	/// <summary>Text whose parts, once referenced, can be replaced; the later references follow.</summary>
	public class SmartTextBuffer
	{
		string _Text;
		readonly ArrayList _References = new ArrayList();

		public SmartTextBuffer(string text)
		{
			_Text = text == null ? String.Empty : text;
		}
		public string Text { get { return _Text; } }
		/// <summary>A reference to the range of the text (line 1, offset 1 at its start).</summary>
		public TextReference CreateReference(SourceRange range)
		{
			TextReference reference = new TextReference(this, IndexOf(range.Start), IndexOf(range.End));
			_References.Add(reference);
			return reference;
		}
		int IndexOf(SourcePoint point)
		{
			int index = 0;
			// Lines and offsets are 1-based: in "ab\ncd" the point (2, 2) gives 3 + 2 - 1 = 4, the
			// d; a line past the last, or an index past the end, gives the text's length.
			for (int line = 1; line < point.Line; line++)
			{
				int next = _Text.IndexOf('\n', index);
				if (next < 0)
					return _Text.Length;
				index = next + 1;
			}
			return Math.Min(_Text.Length, index + point.Offset - 1);
		}
		internal void Replace(TextReference reference, string text)
		{
			int start = reference.Start, end = reference.End;
			_Text = _Text.Substring(0, start) + text + _Text.Substring(end);
			// Other references that begin or end at or after the old end move by the change in
			// length: with ranges [0,3) and [5,8), replacing the first with "x" gives delta -2 and
			// moves the second to [3,6).
			int delta = text.Length - (end - start);
			foreach (TextReference other in _References)
				if (other != reference)
					other.Shift(end, delta);
			reference.Set(start, start + text.Length);
		}
	}

	public class TextReference
	{
		readonly SmartTextBuffer _Buffer;
		int _Start, _End;

		internal TextReference(SmartTextBuffer buffer, int start, int end)
		{
			_Buffer = buffer;
			_Start = start;
			_End = end;
		}
		internal int Start { get { return _Start; } }
		internal int End { get { return _End; } }
		internal void Set(int start, int end)
		{
			_Start = start;
			_End = end;
		}
		internal void Shift(int from, int delta)
		{
			if (_Start >= from)
				_Start += delta;
			if (_End >= from)
				_End += delta;
		}
		public string Text
		{
			get { return _Buffer.Text.Substring(_Start, _End - _Start); }
			set { _Buffer.Replace(this, value == null ? String.Empty : value); }
		}
	}

	/// <summary>
	/// Inserts text that holds commands: «GotoInsertionPoint» inserts at the stored insertion point
	/// (else the caret), «BeginFormat»…«EndFormat» indents the lines between them as the line
	/// inserted into, «MultiLink(name)» links each name with the others of its text,
	/// «BlockAnchor» and «Caret» select from the anchor to the caret (or place the caret).
	/// </summary>
	public class TextExpansionServices
	{
		public SourceRange Insert(string expansion)
		{
			TextDocument document = SolriNex.Documents.ActiveTextDocument;
			// Without an active document or an expansion, nothing is inserted and
			// SourceRange.Empty is returned.
			if (document == null || expansion == null)
				return SourceRange.Empty;
			SourcePoint start = document.Caret;
			string documentText = document.Text;
			// Lines are written with \r\n when the document has one or has no \n at all, else with
			// \n; the expansion is reduced to bare \n so Append can write each one as this
			// terminator.
			string newLine = documentText.IndexOf("\r\n", StringComparison.Ordinal) >= 0 || documentText.IndexOf('\n') < 0 ? "\r\n" : "\n";
			expansion = expansion.Replace("\r\n", "\n");
			// The command acts here, before parsing: insertion starts at the refactoring's
			// insertion point when one is set, else at the caret; inside the loop the command is
			// only dropped.
			if (expansion.IndexOf(DevExpress.ZenmeRix.Constants.TextCommands.GotoInsertionPoint, StringComparison.Ordinal) >= 0 && SolriNex.Refactoring.GetInsertionPoint() != null)
			{
				EnvDTE.EditPoint point = SolriNex.Refactoring.GetInsertionPoint();
				start = new SourcePoint(point.Line, point.LineCharOffset);
			}
			string line = document.GetLine(start.Line) ?? String.Empty;
			// The leading spaces and tabs of the line inserted into, given to each new line inside
			// BeginFormat…EndFormat.
			string indent = line.Substring(0, line.Length - line.TrimStart(' ', '\t').Length);

			StringBuilder text = new StringBuilder();
			// caret and anchor are offsets into the built text, -1 while unset; formatting counts
			// open BeginFormats; pendingIndent holds a new line's indent back until a character
			// follows, so blank lines stay bare.
			int caret = -1, anchor = -1, formatting = 0;
			bool pendingIndent = false;
			ArrayList links = new ArrayList();
			int i = 0;
			while (i < expansion.Length)
			{
				int open = expansion.IndexOf('«', i);
				int close = open < 0 ? -1 : expansion.IndexOf('»', open);
				// The text before the next closed «…», or all the rest when none remains; a « with
				// no » after it stays as text.
				string plain = expansion.Substring(i, (close < 0 ? expansion.Length : open) - i);
				Append(text, plain, newLine, indent, formatting > 0, ref pendingIndent);
				if (close < 0)
					break;
				string command = expansion.Substring(open + 1, close - open - 1), argument = null;
				int paren = command.IndexOf('(');
				// An argument is taken only when the command ends with ")", as in «Link(name)»,
				// which gives command Link and argument name.
				if (paren >= 0 && command.EndsWith(")"))
				{
					argument = command.Substring(paren + 1, command.Length - paren - 2);
					command = command.Substring(0, paren);
				}
				i = close + 1;
				switch (command)
				{
					case "BeginFormat":
						formatting++;
						break;
					case "EndFormat":
						// An EndFormat with no open BeginFormat is ignored, so the count never
						// drops below zero.
						if (formatting > 0)
							formatting--;
						break;
					case "GotoInsertionPoint":
						break;
					case "Caret":
						// The pending indent is written first, so the marker lands after its
						// line's indent.
						Flush(text, indent, ref pendingIndent);
						caret = text.Length;
						break;
					case "BlockAnchor":
						Flush(text, indent, ref pendingIndent);
						anchor = text.Length;
						break;
					case "MultiLink":
					case "Link":
						Flush(text, indent, ref pendingIndent);
						// Name and offset are kept, and the links are made only once the text is
						// in the document; a null argument writes nothing and records an empty
						// name.
						links.Add(new object[] { argument ?? String.Empty, text.Length });
						text.Append(argument);
						break;
					default:
						// Any other command, such as «Type(int)», is copied unchanged into the
						// text.
						Append(text, expansion.Substring(open, close - open + 1), newLine, indent, formatting > 0, ref pendingIndent);
						break;
				}
			}
			string inserted = text.ToString();
			SourceRange range = document.InsertText(start, inserted);
			Hashtable lists = new Hashtable();
			foreach (object[] link in links)
			{
				string name = (string)link[0];
				int at = (int)link[1];
				ILinkedIdentifierList list = (ILinkedIdentifierList)lists[name];
				if (list == null)
					lists[name] = list = SolriNex.LinkedIdentifiers.NewList(document);
				list.Add(new SourceRange(PointAt(start, inserted, at), PointAt(start, inserted, at + name.Length)));
			}
			// With a caret marker, the range from the anchor, or from the caret itself when there
			// is none, to the caret is selected; else the caret goes after the inserted text.
			if (caret >= 0)
				document.Select(new SourceRange(anchor >= 0 ? PointAt(start, inserted, anchor) : PointAt(start, inserted, caret), PointAt(start, inserted, caret)));
			else
				document.Caret = range.End;
			return range;
		}
		static void Append(StringBuilder text, string plain, string newLine, string indent, bool formatting, ref bool pendingIndent)
		{
			foreach (char ch in plain)
			{
				if (ch == '\n')
				{
					text.Append(newLine);
					pendingIndent = formatting;
					continue;
				}
				if (ch != '\r')
					Flush(text, indent, ref pendingIndent);
				text.Append(ch);
			}
		}
		static void Flush(StringBuilder text, string indent, ref bool pendingIndent)
		{
			if (pendingIndent)
				text.Append(indent);
			pendingIndent = false;
		}
		static SourcePoint PointAt(SourcePoint start, string text, int index)
		{
			// On the first line the column counts on from start.Offset; later lines use a 1-based
			// column after their last \n. E.g. in "a\r\n    b" index 8 gives (start.Line + 1, 8 -
			// 3 + 1 = 6), just after b.
			int line = start.Line, lineStart = 0;
			for (int i = 0; i < index; i++)
				if (text[i] == '\n')
				{
					line++;
					lineStart = i + 1;
				}
			return line == start.Line ? new SourcePoint(line, start.Offset + index) : new SourcePoint(line, index - lineStart + 1);
		}
	}

	public partial class SourceServices
	{
		int _UpdateLevel;

		/// <summary>Edits of a refactoring follow; EndUpdate ends them.</summary>
		public void BeginUpdate()
		{
			// Calls nest: IsUpdating stays true until each BeginUpdate has its EndUpdate, and
			// extra EndUpdates stop at zero.
			_UpdateLevel++;
		}
		public void EndUpdate()
		{
			if (_UpdateLevel > 0)
				_UpdateLevel--;
		}
		public bool IsUpdating { get { return _UpdateLevel > 0; } }
		/// <summary>Whether the type is (or has as an argument) an anonymous type, which has no name to write.</summary>
		public bool ContainsAnonymousType(TypeReferenceExpression type)
		{
			if (type == null)
				return false;
			// Names beginning "<>" count as anonymous; the base type and each type argument are
			// searched in turn, so a generic over one counts too.
			if (type.Name != null && type.Name.StartsWith("<>"))
				return true;
			if (type.BaseType != null && ContainsAnonymousType(type.BaseType))
				return true;
			if (type.TypeArguments != null)
				foreach (TypeReferenceExpression argument in type.TypeArguments)
					if (ContainsAnonymousType(argument))
						return true;
			return false;
		}
		public bool ContainsAnonymousType(LanguageElementCollection parameters)
		{
			if (parameters != null)
				foreach (LanguageElement parameter in parameters)
					if (parameter is Member && ContainsAnonymousType(((Member)parameter).MemberTypeReference))
						return true;
			return false;
		}
		/// <summary>
		/// Adds a prototype to the type of a method implemented outside it (C++). C# and Basic
		/// declare members inside their types, so nothing is added for them.
		/// </summary>
		public void AddPrototype(Method method, string prototype)
		{
			if (method == null || !ParserServices.HasLanguageService || !ParserServices.LanguageService.SupportsPrototypesAndImplementations())
				return;
			TypeDeclaration type = method.GetParentClassInterfaceStructOrModule();
			TextDocument document = SolriNex.Documents.ActiveTextDocument;
			if (type == null || document == null || type.BlockEnd == null || type.BlockEnd.IsEmpty)
				return;
			// The prototype goes in at the start of the type's block end, in the active document.
			document.InsertText(type.BlockEnd.Start, prototype);
		}
	}
}
