/*
 * Reads HTML, XML and ASP.NET page text in two passes. Tokenize scans the whole text into a flat
 * queue of typed tokens and a comment list. HandleQueue then drains that queue into a tree of
 * elements, attributes, directives, code embeddings and text. Script and style bodies arrive as
 * one raw-text token, so markup inside them is never tokenized. Style attributes and style blocks
 * go to a shared CSS parser, JavaScript blocks are split by JavaScriptStatements, and server-side
 * C# blocks go to a C# parser. Directives set the file's page language, which later server-side
 * scripts without their own language take, so their order in the text matters.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// The HTML/ASP.NET page parser ("HTML", "HTML/XML", "XML"): elements with their attributes,
	/// "&lt;%@ %&gt;" directives, server controls, script and style blocks, code embeddings and
	/// comments. A tag left open at the next "&lt;" ends there, and the page reads on.
	/// </summary>
	public class HtmlParser : ParserBase
	{
		/// <summary>
		/// Token type codes shared by the tokenizer and the parse helpers; they sit in the same
		/// queue as Token.ASSIGN, which ReadTagBody also enqueues, and are matched by type.
		/// </summary>
		public const int TAG_START = 400;
		public const int TAG_END = 401;
		public const int TAG_EMPTY_END = 402;
		public const int END_TAG = 403;
		public const int ATTR_NAME = 404;
		public const int ATTR_VALUE = 405;
		public const int TEXT = 406;
		public const int COMMENT = 407;
		public const int DIRECTIVE_START = 408;
		public const int CODE_END = 409;
		public const int CODE = 410;
		public const int DECLARATION = 411;
		public const int RAW_TEXT = 412;

		/// <summary>
		/// Elements that never take content: HandleQueue never pushes them as open, even without
		/// "/&gt;", so an end tag for one finds nothing to close and is dropped.
		/// </summary>
		static readonly string[] VoidElements = { "area", "base", "basefont", "br", "col", "embed", "frame", "hr", "img", "input", "isindex", "link", "meta", "param", "source", "wbr" };

		/// <summary>
		/// One instance serves every style attribute and style block this parser meets.
		/// </summary>
		CssParser _CssParser = new CssParser();

		public override bool SupportsFileExtension(string ext)
		{
			// A null extension counts as empty, and the comparison ignores case, so ".HTML"
			// matches.
			return LanguageParsers.IsAspExtension(ext) || Array.IndexOf(new string[] { ".htm", ".html", ".xml" }, (ext == null ? "" : ext).ToLowerInvariant()) >= 0;
		}
		public override LanguageElement Parse(ParserContext parserContext, ISourceReader sourceReader)
		{
			return ParseWhole(parserContext, sourceReader);
		}

		#region Tokenizer
		public override void Tokenize(ISourceReader sourceReader, out TokenQueueBase tokens, out CommentCollection comments)
		{
			tokens = new TokenQueueBase();
			comments = new CommentCollection();
			// Every token records both a character offset and a line/column point, taken before
			// its branch moves the scanner.
			SourceScanner scanner = new SourceScanner(sourceReader == null ? null : sourceReader.ReadToEnd());
			while (!scanner.AtEnd)
			{
				int startPosition = scanner.Position;
				SourcePoint start = scanner.Point;
				// Directives are tested before the general "<%" case because "<%@" also starts
				// with "<%"; otherwise a directive would become one opaque CODE token.
				if (scanner.StartsWith("<%@"))
				{
					scanner.Advance(3);
					tokens.Enqueue(scanner.MakeToken(startPosition, start, DIRECTIVE_START, "<%@"));
					ReadTagBody(scanner, tokens, true);
				}
				else if (scanner.StartsWith("<%") || scanner.StartsWith("<!--") || scanner.StartsWith("<!") || scanner.StartsWith("<?"))
				{
					// "<!--" is tested before "<!" so comments are not taken as declarations; "<!"
					// and "<?" both give a DECLARATION ending at the first '>', e.g. "<!DOCTYPE
					// html>" is one token.
					int type = scanner.StartsWith("<%") ? CODE : scanner.StartsWith("<!--") ? COMMENT : DECLARATION;
					scanner.SkipTo(type == CODE ? "%>" : type == COMMENT ? "-->" : ">", true);
					Token token = scanner.MakeToken(startPosition, start, type, scanner.Substring(startPosition, scanner.Position));
					tokens.Enqueue(token);
					// Comments are both queued as tokens and collected in the comment list.
					if (type == COMMENT)
						comments.Add(new Comment(token.Value, startPosition, scanner.Position, token.Range.Clone()));
				}
				else if (scanner.StartsWith("</") && CssParser.IsNameStart(scanner.Peek(2)))
				{
					// Anything between the name and '>' is skipped; if a '<' comes first it is not
					// consumed, so in "</div <p>" the p tag still reads.
					scanner.Advance(2);
					string name = ReadName(scanner);
					while (!scanner.AtEnd && scanner.Current != '>' && scanner.Current != '<')
						scanner.Advance();
					if (scanner.Current == '>')
						scanner.Advance();
					tokens.Enqueue(scanner.MakeToken(startPosition, start, END_TAG, name));
				}
				else if (scanner.Current == '<' && CssParser.IsNameStart(scanner.Peek(1)))
				{
					scanner.Advance();
					string name = ReadName(scanner);
					tokens.Enqueue(scanner.MakeToken(startPosition, start, TAG_START, name));
					// Only a tag closed by a plain '>' switches to raw text, so "<script/>" or a
					// left-open script has no body token.
					int closer = ReadTagBody(scanner, tokens, false);
					if (closer == TAG_END && IsRawTextElement(name))
						ReadRawText(scanner, tokens, name);
				}
				else
				{
					// Text always takes at least one character, so a '<' that starts no markup, as
					// in "a < b", is absorbed as text rather than stalling the loop.
					scanner.Advance();
					while (!scanner.AtEnd && !StartsMarkup(scanner))
						scanner.Advance();
					tokens.Enqueue(scanner.MakeToken(startPosition, start, TEXT, scanner.Substring(startPosition, scanner.Position)));
				}
			}
		}
		static bool StartsMarkup(SourceScanner scanner)
		{
			if (scanner.Current != '<')
				return false;
			char next = scanner.Peek(1);
			// '&&' binds tighter than '||', so the '/' case needs a name start after it, matching
			// the end-tag test in Tokenize.
			return next == '%' || next == '!' || next == '?' || CssParser.IsNameStart(next) || next == '/' && CssParser.IsNameStart(scanner.Peek(2));
		}
		static bool IsRawTextElement(string name)
		{
			return String.Compare(name, "script", StringComparison.OrdinalIgnoreCase) == 0 || String.Compare(name, "style", StringComparison.OrdinalIgnoreCase) == 0;
		}
		static string ReadName(SourceScanner scanner)
		{
			int start = scanner.Position;
			// ':' and '.' are allowed beyond CSS name characters, so "asp:Button" reads as one
			// name.
			while (!scanner.AtEnd && (CssParser.IsNameChar(scanner.Current) || scanner.Current == ':' || scanner.Current == '.'))
				scanner.Advance();
			return scanner.Substring(start, scanner.Position);
		}
		/// <summary>
		/// The attributes of a tag or directive up to its end; returns the end's token type, or 0
		/// when the tag is left open (the text ends or another tag starts).
		/// </summary>
		static int ReadTagBody(SourceScanner scanner, TokenQueueBase tokens, bool directive)
		{
			// Each pass reads one piece: a closer, embedded code, '=' with its value, a stray
			// quote, slash or percent, or an attribute name.
			while (true)
			{
				scanner.SkipWhiteSpace();
				if (scanner.AtEnd)
					return 0;
				int startPosition = scanner.Position;
				SourcePoint start = scanner.Point;
				char ch = scanner.Current;
				// Directives close only at "%>", tags at "/>" or '>'; the advance length comes
				// from ch, so "/>" and "%>" take two characters and '>' one.
				if (directive && scanner.StartsWith("%>") || !directive && (scanner.StartsWith("/>") || ch == '>'))
				{
					int type = directive ? CODE_END : ch == '>' ? TAG_END : TAG_EMPTY_END;
					scanner.Advance(ch == '>' ? 1 : 2);
					tokens.Enqueue(scanner.MakeToken(startPosition, start, type, scanner.Substring(startPosition, scanner.Position)));
					return type;
				}
				// Code inside a tag, e.g. <a href=x <%= y %>>, is skipped and yields no token.
				if (scanner.StartsWith("<%"))
				{
					scanner.SkipTo("%>", true);
					continue;
				}
				// A '<' that is not code leaves the tag open without consuming it, so the main
				// loop reads the next tag from there.
				if (ch == '<')
					return 0;
				if (ch == '=')
				{
					scanner.Advance();
					tokens.Enqueue(scanner.MakeToken(startPosition, start, Token.ASSIGN, "="));
					scanner.SkipWhiteSpace();
					startPosition = scanner.Position;
					start = scanner.Point;
					// An empty unquoted value, as in "a= >", gives ASSIGN with no ATTR_VALUE;
					// ParseAttributes then sets the value to empty.
					if (ReadValue(scanner, directive))
						tokens.Enqueue(scanner.MakeToken(startPosition, start, ATTR_VALUE, scanner.Substring(startPosition, scanner.Position)));
					continue;
				}
				// Stray quotes, slashes and percents are dropped one at a time; a '/' not followed
				// by '>' lands here.
				if (ch == '"' || ch == '\'' || ch == '/' || ch == '%')
				{
					scanner.Advance();
					continue;
				}
				// A name runs to whitespace, '=', '<', '>', a quote or '/', or to "%>" inside a
				// directive.
				while (!scanner.AtEnd && !Char.IsWhiteSpace(scanner.Current) && "=<>\"'/".IndexOf(scanner.Current) < 0 && !(directive && scanner.StartsWith("%>")))
					scanner.Advance();
				if (scanner.Position == startPosition)
				{
					scanner.Advance();		// a stray '>' in a directive
					continue;
				}
				tokens.Enqueue(scanner.MakeToken(startPosition, start, ATTR_NAME, scanner.Substring(startPosition, scanner.Position)));
			}
		}
		/// <summary>
		/// A quoted value (code embeddings inside it are skipped whole; an unclosed quote ends at
		/// the end of its first line when a tag starts before the quote would) or an unquoted one.
		/// </summary>
		static bool ReadValue(SourceScanner scanner, bool directive)
		{
			// Returns whether a value token should be made; a quoted value always returns true,
			// even when empty or unclosed.
			char quote = scanner.Current;
			if (quote == '"' || quote == '\'')
			{
				scanner.Advance();
				int lineEnd = -1;
				SourcePoint lineEndPoint = SourcePoint.Empty;
				while (!scanner.AtEnd && scanner.Current != quote)
				{
					// Only the first line break is remembered, as the fallback end of an unclosed
					// quote.
					if (lineEnd < 0 && (scanner.Current == '\r' || scanner.Current == '\n'))
					{
						lineEnd = scanner.Position;
						lineEndPoint = scanner.Point;
					}
					// Before any line break, markup inside quotes stays value text; after one, a
					// markup start ends the search.
					if (scanner.StartsWith("<%"))
						scanner.SkipTo("%>", true);
					else if (lineEnd >= 0 && StartsMarkup(scanner))
						break;
					else
						scanner.Advance();
				}
				// Example: title="abc, a newline, then "<p>" with no closing quote: the loop stops
				// at "<p>", the scanner rewinds to the newline, the value is "\"abc", and the p
				// tag still parses. If the text simply ends, the value runs to the end.
				if (scanner.Current == quote)
					scanner.Advance();
				else if (lineEnd >= 0)
					scanner.Reset(lineEnd, lineEndPoint);
				return true;
			}
			int start = scanner.Position;
			// Unquoted values stop at whitespace, '<', '>', "/>" or, in a directive, "%>"; so
			// "a=b/>" gives value "b".
			while (!scanner.AtEnd && !Char.IsWhiteSpace(scanner.Current) && scanner.Current != '>' && scanner.Current != '<' && !scanner.StartsWith("/>") && !(directive && scanner.StartsWith("%>")))
				scanner.Advance();
			return scanner.Position > start;
		}
		static void ReadRawText(SourceScanner scanner, TokenQueueBase tokens, string name)
		{
			int startPosition = scanner.Position;
			SourcePoint start = scanner.Point;
			// Ends at "</" plus the name as written in the start tag when no name character
			// follows, so "</scripts" does not end a script; with no match the body runs to the
			// end of the text. The end tag is left for the main loop.
			while (!scanner.AtEnd && !(scanner.StartsWith("</" + name) && !CssParser.IsNameChar(scanner.Peek(name.Length + 2))))
				scanner.Advance();
			tokens.Enqueue(scanner.MakeToken(startPosition, start, RAW_TEXT, scanner.Substring(startPosition, scanner.Position)));
		}
		#endregion

		#region Parsing
		/// <summary>
		/// Builds the page's elements from the queued tokens under the current context (or into
		/// nodeList); end tags close the innermost open element of their name and the elements
		/// open inside it.
		/// </summary>
		public override void HandleQueue(ParseData data, NodeList nodeList)
		{
			// open is a stack of elements still taking children, innermost last; each new element
			// goes to the innermost open one, else to nodeList when given, else to the context
			// element.
			TokenQueueBase queue = data.Queue;
			LanguageElement root = Context;
			SourceFile file = root.FileNode;
			List<HtmlElement> open = new List<HtmlElement>();
			while (queue.Count > 0)
			{
				Token token = queue.Dequeue();
				LanguageElement element = null;
				HtmlElement opened = null;
				switch (token.Type)
				{
					case TAG_START:
						HtmlElement tag = ParseStartTag(token, queue, file);
						element = tag;
						// Self-closed, left-open (marked empty by ParseStartTag) and void elements
						// take no children.
						if (tag.IsEmptyTag || IsVoid(tag.Name))
							break;
						// Script and style consume their body and end tag right away, so they are
						// never pushed.
						if (tag is HtmlScriptDefinition || tag is HtmlStyleDefinition)
							ParseRawContent(tag, queue);
						else
							opened = tag;
						break;
					case END_TAG:
						// Searches from the innermost element for a name match, ignoring case;
						// elements opened inside it close first as left open. Example: with html,
						// body and p open, "</body>" closes p at its content end, then body at the
						// tag. An unmatched end tag is dropped.
						for (int i = open.Count - 1; i >= 0; i--)
						{
							if (String.Compare(open[i].Name, token.Value, StringComparison.OrdinalIgnoreCase) != 0)
								continue;
							while (open.Count > i + 1)
								CloseOpen(open, null);
							CloseOpen(open, token);
							break;
						}
						break;
					case DIRECTIVE_START:
						element = ParseDirective(token, queue, file);
						break;
					// The block keeps its full text, delimiters included, as its Name.
					case CODE:
						AspCodeEmbedding code = new AspCodeEmbedding();
						code.Name = token.Value;
						element = code;
						break;
					case COMMENT:
						element = new Comment(token.Value, token.StartPosition, token.EndPosition, null);
						break;
					case TEXT:
						// Whitespace-only text makes no node; other text is trimmed, but its range
						// still covers the untrimmed token.
						if (token.Value.Trim().Length > 0)
							element = new HtmlText(token.Value.Trim());
						break;
				}
				if (element == null)
					continue;
				// Elements whose parsing set no range take their token's range.
				if (element.Range.IsEmpty)
					element.SetRange(token.Range.Clone());
				if (open.Count > 0)
					open[open.Count - 1].AddNode(element);
				else if (nodeList != null)
					nodeList.Add(element);
				else
					root.AddNode(element);
				// Pushed only after being added, so the element becomes a child of the previously
				// innermost element, not of itself.
				if (opened != null)
					open.Add(opened);
			}
			// Elements still open when the queue runs out close at their content end.
			while (open.Count > 0)
				CloseOpen(open, null);
		}
		/// <summary>
		/// Ends the innermost open element: at endTag, or (left open) at the end of its content.
		/// </summary>
		static void CloseOpen(List<HtmlElement> open, Token endTag)
		{
			// The content end starts at the inner start, moves to the last child's end, and for a
			// real end tag becomes that tag's start. Example: "<ul><li>a" with no end tags closes
			// li at the end of "a", then ul at li's end.
			HtmlElement element = open[open.Count - 1];
			open.RemoveAt(open.Count - 1);
			SourcePoint contentEnd = element.InnerRange.Start;
			if (element.NodeCount > 0)
				contentEnd = ((LanguageElement)element.Nodes[element.NodeCount - 1]).Range.End;
			if (endTag != null)
			{
				contentEnd = endTag.Range.Start;
				element.SetEnd(endTag);
			}
			else
				element.SetEnd(contentEnd);
			element.InnerRange = new SourceRange(element.InnerRange.Start, contentEnd);
		}
		static bool IsVoid(string name)
		{
			return Array.IndexOf(VoidElements, name.ToLowerInvariant()) >= 0;
		}
		static HtmlElement CreateElement(string name, List<HtmlAttribute> attributes)
		{
			// Lowercased so "SCRIPT" and "Asp:Label" match; the first test wins, so a script with
			// runat="server" stays a script definition.
			string lowerName = name.ToLowerInvariant();
			if (lowerName == "script")
				return new HtmlScriptDefinition();
			if (lowerName == "style")
				return new HtmlStyleDefinition();
			if (lowerName == "html")
				return new HtmlDocumentElement();
			if (lowerName.StartsWith("asp:") || FindAttribute(attributes, "runat", "server") != null)
				return new ServerControlElement();
			return new HtmlElement();
		}
		static HtmlAttribute FindAttribute(List<HtmlAttribute> attributes, string name, string value)
		{
			foreach (HtmlAttribute attribute in attributes)
				if (String.Compare(attribute.Name, name, StringComparison.OrdinalIgnoreCase) == 0
					&& (value == null || String.Compare(attribute.Value, value, StringComparison.OrdinalIgnoreCase) == 0))
					return attribute;
			return null;
		}
		/// <summary>
		/// name="value" pairs up to the tag's end; a style attribute's value is read as CSS
		/// declarations under it.
		/// </summary>
		List<HtmlAttribute> ParseAttributes(TokenQueueBase queue)
		{
			List<HtmlAttribute> result = new List<HtmlAttribute>();
			// Stops at the first token that is not an attribute name, normally the tag's closer.
			while (queue.CurrentTokenMatches(ATTR_NAME))
			{
				Token name = queue.Dequeue();
				HtmlAttribute attribute = new HtmlAttribute(name.Value, null);
				attribute.SetRange(name.Range.Clone());
				attribute.NameRange = name.Range.Clone();
				if (queue.CurrentTokenMatches(Token.ASSIGN))
				{
					// The range grows with each piece read, so a name with '=' and no value ends
					// at the '='.
					attribute.SetEnd(queue.Dequeue());
					if (queue.CurrentTokenMatches(ATTR_VALUE))
					{
						Token value = queue.Dequeue();
						attribute.SetEnd(value);
						attribute.Value = CssParser.Unquote(value.Value);
						SourceRange valueRange = value.Range.Clone();
						// Value tokens are never empty, so the first character exists. For "'x'"
						// the range loses one character at each end; for an unclosed "\"abc" only
						// the opening quote leaves the range and the value.
						char first = value.Value[0];
						if (first == '"' || first == '\'')
						{
							valueRange.Start = valueRange.Start.OffsetPoint(0, 1);
							if (value.Value.Length > 1 && value.Value[value.Value.Length - 1] == first)
								valueRange.End = valueRange.End.OffsetPoint(0, -1);
							else
								attribute.Value = value.Value.Substring(1);
						}
						attribute.ValueRange = valueRange;
					}
					else
						attribute.Value = String.Empty;
				}
				// Only style attributes with a value are read as CSS, with the declarations placed
				// from the value's start point.
				if (String.Compare(attribute.Name, "style", StringComparison.OrdinalIgnoreCase) == 0 && attribute.ValueRange != null)
					_CssParser.ParseEmbedded(attribute, attribute.Value, attribute.ValueRange.Start, true);
				result.Add(attribute);
			}
			return result;
		}
		HtmlElement ParseStartTag(Token start, TokenQueueBase queue, SourceFile file)
		{
			List<HtmlAttribute> attributes = ParseAttributes(queue);
			HtmlElement element = CreateElement(start.Value, attributes);
			element.Name = start.Value;
			element.SetStart(start);
			// The name range skips the leading '<'.
			element.NameRange = new SourceRange(start.Range.Start.OffsetPoint(0, 1), start.Range.End);
			foreach (HtmlAttribute attribute in attributes)
				element.AddAttribute(attribute);
			// The element first ends at the last token read (the last attribute or the name), then
			// at the closer when one follows.
			element.SetEnd(queue.LastDequeuedToken);
			if (queue.CurrentTokenMatches(TAG_END) || queue.CurrentTokenMatches(TAG_EMPTY_END))
			{
				Token end = queue.Dequeue();
				element.IsEmptyTag = end.Type == TAG_EMPTY_END;
				element.SetEnd(end);
			}
			else
				element.IsEmptyTag = true;		// left open: it ends where the next tag starts
			// The inner range starts empty at the tag's end; ParseRawContent or CloseOpen widens
			// it later.
			element.InnerRange = new SourceRange(element.Range.End, element.Range.End);
			HtmlScriptDefinition script = element as HtmlScriptDefinition;
			if (script != null)
			{
				// The language is settled here, before ParseRawContent picks a body parser by it.
				script.Language = GetScriptLanguage(script, file);
				HtmlAttribute src = script.Attributes["src"];
				if (src != null && file != null && !String.IsNullOrEmpty(src.Value))
					file.IncludedScriptFiles.Add(GetFullPath(file, src.Value));
			}
			return element;
		}
		/// <summary>
		/// The body of a script or style block and its end tag: a JavaScript block's statements
		/// and a style block's rules become its nodes.
		/// </summary>
		void ParseRawContent(HtmlElement element, TokenQueueBase queue)
		{
			// Nothing is parsed when no body token follows.
			if (!queue.CurrentTokenMatches(RAW_TEXT))
				return;
			Token raw = queue.Dequeue();
			element.InnerRange = raw.Range.Clone();
			HtmlScriptDefinition script = element as HtmlScriptDefinition;
			if (script != null)
			{
				script.ScriptText = raw.Value;
				script.CodeRange = raw.Range.Clone();
				// Only JavaScript and server-side C# bodies get child nodes; other languages keep
				// just the text and code range.
				if (script.Language == DotNetLanguageType.JavaScript)
					JavaScriptStatements.Split(script, raw.Value, raw.Range.Start);
				else if (script.Language == DotNetLanguageType.CSharp && script.Attributes["runat"] != null)
					new CSharpParser().ParseEmbedded(script, raw.Value, raw.Range.Start);
			}
			else
				_CssParser.ParseEmbedded(element, raw.Value, raw.Range.Start, false);
			element.SetEnd(raw);
			// Only an end tag directly after the body is taken.
			if (queue.CurrentTokenMatches(END_TAG))
				element.SetEnd(queue.Dequeue());
		}
		static DotNetLanguageType GetScriptLanguage(HtmlScriptDefinition script, SourceFile file)
		{
			// language wins over type; both are first read as .NET names by GetLanguage.
			HtmlAttribute language = script.Attributes["language"];
			if (language == null)
				language = script.Attributes["type"];
			DotNetLanguageType result = language == null ? DotNetLanguageType.Unknown : GetLanguage(language.Value);
			if (result != DotNetLanguageType.Unknown)
				return result;
			// A server block with no known language takes the page language from directives read
			// so far, or Unknown without a file.
			if (script.Attributes["runat"] != null)
				return file == null ? DotNetLanguageType.Unknown : file.AspPageLanguage;
			// Client blocks with neither attribute default to JavaScript; otherwise a substring
			// test decides, so "text/javascript" matches and "module" gives Unknown.
			if (language == null || language.Value.ToLowerInvariant().IndexOf("javascript") >= 0 || language.Value.ToLowerInvariant().IndexOf("jscript") >= 0 || language.Value.ToLowerInvariant().IndexOf("ecmascript") >= 0)
				return DotNetLanguageType.JavaScript;
			return DotNetLanguageType.Unknown;
		}
		static DotNetLanguageType GetLanguage(string name)
		{
			// Exact names after trimming and lowercasing: " VB " and "C#" match, "text/javascript"
			// does not.
			switch ((name == null ? "" : name).Trim().ToLowerInvariant())
			{
				case "c#":
				case "cs":
				case "csharp":
					return DotNetLanguageType.CSharp;
				case "vb":
				case "vbnet":
				case "visualbasic":
					return DotNetLanguageType.VisualBasic;
				default:
					return DotNetLanguageType.Unknown;
			}
		}
		static string GetFullPath(SourceFile file, string src)
		{
			// Both slash kinds become the platform separator. Example: a page in /site with src
			// "js/x.js" gives /site/js/x.js; rooted paths, or a page with no folder, return the
			// normalized src unresolved.
			string path = src.Replace('\\', Path.DirectorySeparatorChar).Replace('/', Path.DirectorySeparatorChar);
			string folder = Path.GetDirectoryName(file.FilePath);
			if (Path.IsPathRooted(path) || String.IsNullOrEmpty(folder))
				return path;
			return Path.GetFullPath(Path.Combine(folder, path));
		}
		/// <summary>
		/// "&lt;%@ Name attributes %&gt;"; the Page, Control and Master directives set the page's
		/// language.
		/// </summary>
		AspDirective ParseDirective(Token start, TokenQueueBase queue, SourceFile file)
		{
			// A leading name is the directive's name only when no '=' follows it; "<%@
			// Language="C#" %>" has none and is treated as a Page directive.
			Token name = queue.CurrentTokenMatches(ATTR_NAME) && (queue.NextToken == null || queue.NextToken.Type != Token.ASSIGN) ? queue.Dequeue() : null;
			List<HtmlAttribute> attributes = ParseAttributes(queue);
			string directiveName = name == null ? "Page" : name.Value;
			AspDirective directive;
			switch (directiveName.ToLowerInvariant())
			{
				case "page": directive = new PageDirective(); break;
				case "control": directive = new ControlDirective(); break;
				case "master": directive = new MasterDirective(); break;
				case "register": directive = new RegisterDirective(); break;
				default: directive = new AspDirective(); break;
			}
			directive.Name = directiveName;
			directive.SetStart(start);
			// With no name, the name range is the "<%@" token's.
			directive.NameRange = name == null ? start.Range.Clone() : name.Range.Clone();
			foreach (HtmlAttribute attribute in attributes)
				directive.AddAttribute(attribute);
			if (queue.CurrentTokenMatches(CODE_END))
				queue.Dequeue();
			// Ends at "%>" when present, otherwise at the last attribute or name token read.
			directive.SetEnd(queue.LastDequeuedToken);
			directive.InnerRange = new SourceRange(directive.Range.End, directive.Range.End);
			directive.IsEmptyTag = true;
			HtmlAttribute language = directive.Attributes["language"];
			HtmlAttribute inherits = directive.Attributes["inherits"];
			// Only typed directives other than Register (Page, Control, Master) set the page
			// language and base type; a later one overwrites an earlier one, and an unrecognized
			// language sets Unknown.
			if (file != null && !(directive is RegisterDirective) && directive.GetType() != typeof(AspDirective))
			{
				if (language != null)
					file.AspPageLanguage = GetLanguage(language.Value);
				if (inherits != null)
					file.AspPageBaseType = inherits.Value;
			}
			return directive;
		}
		#endregion
	}

	/// <summary>
	/// Splits a JavaScript block into its top-level statements (SnippetCodeElement) and comments.
	/// </summary>
	public static class JavaScriptStatements
	{
		public static void Split(LanguageElement parent, string text, SourcePoint start)
		{
			SourceScanner scanner = new SourceScanner(text, start);
			while (true)
			{
				scanner.SkipWhiteSpace();
				if (scanner.AtEnd)
					return;
				int startPosition = scanner.Position;
				SourcePoint startPoint = scanner.Point;
				LanguageElement element;
				if (scanner.StartsWith("//") || scanner.StartsWith("<!--") || scanner.StartsWith("-->") || scanner.StartsWith("/*"))
				{
					if (scanner.StartsWith("/*"))
						scanner.SkipTo("*/", true);
					else
						while (!scanner.AtEnd && scanner.Current != '\n' && scanner.Current != '\r')
							scanner.Advance();
					string comment = scanner.Substring(startPosition, scanner.Position);
					element = new Comment(comment, startPosition, scanner.Position, null);
				}
				else
				{
					ReadStatement(scanner);
					// The statement text is trimmed, but its range keeps any trailing whitespace
					// ReadStatement passed.
					element = new SnippetCodeElement(scanner.Substring(startPosition, scanner.Position).Trim());
				}
				element.SetRange(new SourceRange(startPoint, scanner.Point));
				parent.AddNode(element);
			}
		}
		static void ReadStatement(SourceScanner scanner)
		{
			// depth counts all three bracket kinds together, so only the total nesting matters.
			int depth = 0;
			int start = scanner.Position;
			while (!scanner.AtEnd)
			{
				char ch = scanner.Current;
				// Escaped characters are skipped; quoted strings stop at a newline, template
				// strings span lines, and the closing delimiter is consumed.
				if (ch == '"' || ch == '\'' || ch == '`')
				{
					scanner.Advance();
					while (!scanner.AtEnd && scanner.Current != ch && (ch == '`' || scanner.Current != '\n'))
					{
						if (scanner.Current == '\\')
							scanner.Advance();
						scanner.Advance();
					}
					scanner.Advance();
					continue;
				}
				// A top-level line comment ends the statement before it, so Split emits the
				// comment on its own; inside brackets it is skipped to the line end.
				if (scanner.StartsWith("//"))
				{
					if (depth == 0)
						return;
					while (!scanner.AtEnd && scanner.Current != '\n')
						scanner.Advance();
					continue;
				}
				if (scanner.StartsWith("/*"))
				{
					scanner.SkipTo("*/", true);
					continue;
				}
				if (ch == '{' || ch == '(' || ch == '[')
					depth++;
				else if (ch == '}' || ch == ')' || ch == ']')
				{
					depth--;
					// A top-level '}' ends the statement unless ContinuesAfterBlock sees it go on:
					// "if (a) { b(); } else { c(); }" stays one statement, while "function f() {}"
					// followed by "g();" on the next line gives two.
					if (depth <= 0 && ch == '}')
					{
						scanner.Advance();
						if (!ContinuesAfterBlock(scanner))
							return;
						continue;
					}
				}
				else if (ch == ';' && depth <= 0)
				{
					scanner.Advance();
					return;
				}
				else if (ch == '\n' && depth <= 0 && EndsStatement(scanner.Substring(start, scanner.Position), scanner))
					return;
				scanner.Advance();
			}
		}
		/// <summary>
		/// After a closing brace at the top: "else", "catch", "finally", "while", ")" or an operator
		/// carry the statement on (an object literal or a function expression).
		/// </summary>
		static bool ContinuesAfterBlock(SourceScanner scanner)
		{
			// Looks past whitespace without moving; a following ';' is consumed into the
			// statement.
			int i = 0;
			while (Char.IsWhiteSpace(scanner.Peek(i)))
				i++;
			char next = scanner.Peek(i);
			if (next == ';')
			{
				scanner.Advance(i + 1);
				return false;
			}
			if (".,)(=+-*/?:&|".IndexOf(next) >= 0 && next != '\0')
				return true;
			// Keywords are matched by ordinal prefix comparison at the next non-blank character.
			foreach (string word in new string[] { "else", "catch", "finally", "while" })
				if (String.Compare(scanner.Text, scanner.Position + i, word, 0, word.Length, StringComparison.Ordinal) == 0)
					return true;
			return false;
		}
		static bool EndsStatement(string statement, SourceScanner scanner)
		{
			// A line ends the statement unless its text ends in an operator or open bracket, or
			// the next line starts with one. Example: "x = a" then "+ b" continues; "x = a" then
			// "y()" ends.
			string text = statement.TrimEnd();
			if (text.Length == 0)
				return false;
			char last = text[text.Length - 1];
			if ("=+-*/?:,&|(.!<>".IndexOf(last) >= 0)
				return false;
			// Peeking starts at 1 because the current character is the newline.
			int i = 1;
			while (Char.IsWhiteSpace(scanner.Peek(i)))
				i++;
			char next = scanner.Peek(i);
			return next == '\0' || ".+-*/=?:,&|({".IndexOf(next) < 0;
		}
	}
}
