/*
 * Turns style sheet text into a tree in two passes. Tokenize runs a SourceScanner over the text,
 * tracking line and column, and queues tokens while putting comments in a separate collection.
 * HandleQueue then consumes that queue, sending each statement either to at-rule handling or to
 * ParseRule, which reads selectors, then declarations, then the value terms of each declaration.
 * For one call, ParseEmbedded sets the start point and declarations-only mode in instance fields
 * under ParseLock, so tokens carry positions in the enclosing file; it restores both afterwards.
 * Malformed input is mostly dropped token by token rather than reported.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Walks a text character by character and keeps the 1-based line and column of its
	/// position; a text embedded in another (a style block of a page) starts at its place there.
	/// </summary>
	public class SourceScanner
	{
		string _Text;
		int _Position;
		int _Line;
		int _Column;

		public SourceScanner(string text) : this(text, new SourcePoint(1, 1))
		{
		}
		public SourceScanner(string text, SourcePoint start)
		{
			// A null text is read as empty, so the scanner starts at its end.
			_Text = text == null ? String.Empty : text;
			_Line = start.Line;
			// The start point's Offset is taken as the starting column.
			_Column = start.Offset;
		}

		public string Text { get { return _Text; } }
		public int Position { get { return _Position; } }
		public bool AtEnd { get { return _Position >= _Text.Length; } }
		public char Current { get { return Peek(0); } }
		public SourcePoint Point { get { return new SourcePoint(_Line, _Column); } }

		/// <summary>
		/// Returns '\0' past the end, so lookahead never throws. '\0' is neither a digit, a name
		/// character nor white space, which ends every loop that tests it.
		/// </summary>
		public char Peek(int ahead)
		{
			int position = _Position + ahead;
			return position < _Text.Length ? _Text[position] : '\0';
		}
		/// <summary>
		/// Only '\n' starts a new line, so "\r\n" counts once and a lone '\r' counts as a column;
		/// at the end this does nothing.
		/// </summary>
		public void Advance()
		{
			if (AtEnd)
				return;
			if (_Text[_Position] == '\n')
			{
				_Line++;
				_Column = 1;
			}
			else
				_Column++;
			_Position++;
		}
		public void Advance(int count)
		{
			for (int i = 0; i < count; i++)
				Advance();
		}
		public bool StartsWith(string value)
		{
			// The comparison is ordinal and ignores case, so "URL(" matches "url(". Near the end
			// only the remaining characters are compared, so a value longer than what is left
			// never matches.
			return String.Compare(_Text, _Position, value, 0, value.Length, StringComparison.OrdinalIgnoreCase) == 0;
		}
		public void SkipWhiteSpace()
		{
			while (!AtEnd && Char.IsWhiteSpace(Current))
				Advance();
		}
		/// <summary>
		/// Moves up to the first occurrence of value (past it with include); to the end when there
		/// is none. False when value was not found.
		/// </summary>
		public bool SkipTo(string value, bool include)
		{
			while (!AtEnd && !StartsWith(value))
				Advance();
			if (AtEnd)
				return false;
			if (include)
				Advance(value.Length);
			return true;
		}
		/// <summary>
		/// Goes back to a place met before.
		/// </summary>
		public void Reset(int position, SourcePoint point)
		{
			// The caller must pass the point that belongs to that position; the pair is not
			// checked.
			_Position = position;
			_Line = point.Line;
			_Column = point.Offset;
		}
		public string Substring(int start, int end)
		{
			return _Text.Substring(start, end - start);
		}
		public Token MakeToken(int startPosition, SourcePoint start, int type, string value)
		{
			// The token ends at the current position, line and column, so it must be made after
			// its characters are consumed.
			return new Token(startPosition, _Position, start.Line, start.Offset, _Line, _Column, type, value);
		}
	}

	/// <summary>
	/// The style sheet parser ("CSS"): rules with their selectors and property declarations,
	/// @media blocks and @charset; comments go to the comment list.
	/// </summary>
	public class CssParser : ParserBase
	{
		/// <summary>
		/// Token types of this parser for kinds the shared Token constants do not name. OTHER
		/// covers any single character without a type of its own, such as '[', '=' or '~'.
		/// </summary>
		public const int HASH = 300;
		public const int AT_KEYWORD = 301;
		public const int IMPORTANT = 302;
		public const int URI = 303;
		public const int OTHER = 304;

		/// <summary>
		/// (1,1) except during ParseEmbedded, which also sets _DeclarationsOnly for the text of a
		/// style attribute.
		/// </summary>
		SourcePoint _Start = new SourcePoint(1, 1);
		bool _DeclarationsOnly;

		public override bool SupportsFileExtension(string ext)
		{
			return String.Compare(ext, ".css", StringComparison.OrdinalIgnoreCase) == 0;
		}

		#region Entry points
		public override LanguageElement Parse(ParserContext parserContext, ISourceReader sourceReader)
		{
			return ParseWhole(parserContext, sourceReader);
		}
		/// <summary>
		/// Parses the style sheet text that starts at start of another file into parent's nodes.
		/// </summary>
		public void ParseEmbedded(LanguageElement parent, string text, SourcePoint start, bool declarationsOnly)
		{
			// The lock spans the whole call because _Start and _DeclarationsOnly are instance
			// fields, read later by Tokenize and HandleQueue.
			lock (ParseLock)
			{
				_Start = start;
				_DeclarationsOnly = declarationsOnly;
				try
				{
					TokenQueueBase tokens;
					CommentCollection comments;
					// Comments found here are not kept.
					Tokenize(new SourceStringReader(text), out tokens, out comments);
					// With no list given, HandleQueue adds to Context, so the context must be set
					// first.
					SetContext(parent);
					HandleQueue(new ParseData(this, tokens, WholeSourceTokenReader.Instance), null);
				}
				finally
				{
					// Restored even on failure, so a later whole-file parse starts at (1,1) and
					// reads full statements.
					_Start = new SourcePoint(1, 1);
					_DeclarationsOnly = false;
				}
			}
		}
		internal static string ReadFile(SourceFile file)
		{
			// Null when there is no file, its path is empty or it does not exist on disk.
			if (file == null || String.IsNullOrEmpty(file.FilePath) || !File.Exists(file.FilePath))
				return null;
			return File.ReadAllText(file.FilePath);
		}
		internal static void SetRootRange(LanguageElement root, TokenQueueBase tokens)
		{
			// Only a SourceFile root gets a range. It runs from (1,1) to the end of the last token
			// taken from the queue, or ends at (1,1) when nothing was taken.
			if (!(root is SourceFile))
				return;
			root.SetStart(new SourcePoint(1, 1));
			Token last = tokens.LastDequeuedToken;
			root.SetEnd(last == null ? new SourcePoint(1, 1) : last.Range.End);
		}
		#endregion

		#region Tokenizer
		public override void Tokenize(ISourceReader sourceReader, out TokenQueueBase tokens, out CommentCollection comments)
		{
			tokens = new TokenQueueBase();
			comments = new CommentCollection();
			SourceScanner scanner = new SourceScanner(sourceReader == null ? null : sourceReader.ReadToEnd(), _Start);
			while (true)
			{
				// Branch order matters. Comments are recognized before anything else, and strings
				// and "url(" before names. Numbers are tried before names, so "-1px" is a number
				// while "-moz-box" is a name.
				scanner.SkipWhiteSpace();
				if (scanner.AtEnd)
					break;
				int startPosition = scanner.Position;
				SourcePoint start = scanner.Point;
				char ch = scanner.Current;
				if (scanner.StartsWith("/*"))
				{
					// An unclosed comment runs to the end of the text.
					scanner.SkipTo("*/", true);
					string text = scanner.Substring(startPosition, scanner.Position);
					comments.Add(new Comment(text, startPosition, scanner.Position, new SourceRange(start, scanner.Point)));
				}
				else if (scanner.StartsWith("<!--") || scanner.StartsWith("-->"))
					scanner.Advance(scanner.Current == '<' ? 4 : 3);
				else if (ch == '"' || ch == '\'')
				{
					ReadString(scanner);
					tokens.Enqueue(scanner.MakeToken(startPosition, start, Token.STRING, scanner.Substring(startPosition, scanner.Position)));
				}
				else if (scanner.StartsWith("url("))
				{
					// The token text keeps "url(" and ")", which ReadTerm strips.
					scanner.SkipTo(")", true);
					tokens.Enqueue(scanner.MakeToken(startPosition, start, URI, scanner.Substring(startPosition, scanner.Position)));
				}
				else if (Char.IsDigit(ch) || (ch == '.' || ch == '-' || ch == '+') && (Char.IsDigit(scanner.Peek(1)) || scanner.Peek(1) == '.' && Char.IsDigit(scanner.Peek(2))) && !PrecededByName(scanner))
				{
					// After the first character, digits and dots are taken, then either '%' or a
					// unit name, so "50%", "12px" and "1.5em" each become one NUMBER token.
					scanner.Advance();
					while (Char.IsDigit(scanner.Current) || scanner.Current == '.')
						scanner.Advance();
					if (scanner.Current == '%')
						scanner.Advance();
					else
						ReadName(scanner);
					tokens.Enqueue(scanner.MakeToken(startPosition, start, Token.NUMBER, scanner.Substring(startPosition, scanner.Position)));
				}
				else if (IsNameStart(ch) || ch == '-' && IsNameStart(scanner.Peek(1)))
				{
					ReadName(scanner);
					tokens.Enqueue(scanner.MakeToken(startPosition, start, Token.IDENTIFIER, scanner.Substring(startPosition, scanner.Position)));
				}
				else if ((ch == '#' || ch == '@') && IsNameChar(scanner.Peek(1)))
				{
					scanner.Advance();
					ReadName(scanner);
					// The value leaves out the '#' or '@' while the range keeps it; NameRangeOf
					// later takes it off ranges.
					tokens.Enqueue(scanner.MakeToken(startPosition, start, ch == '#' ? HASH : AT_KEYWORD, scanner.Substring(startPosition + 1, scanner.Position)));
				}
				else if (ch == '!' && IsImportant(scanner))
				{
					scanner.Advance();
					scanner.SkipWhiteSpace();
					ReadName(scanner);
					tokens.Enqueue(scanner.MakeToken(startPosition, start, IMPORTANT, "!important"));
				}
				else
				{
					// Any other character becomes a one-character token typed by GetCharTokenType.
					scanner.Advance();
					tokens.Enqueue(scanner.MakeToken(startPosition, start, GetCharTokenType(ch), ch.ToString()));
				}
			}
		}
		static bool PrecededByName(SourceScanner scanner)
		{
			// "a.b" is a class after an element, "a-1" one name.
			return scanner.Position > 0 && IsNameChar(scanner.Text[scanner.Position - 1]) && scanner.Current != '+';
		}
		static bool IsImportant(SourceScanner scanner)
		{
			// Skips white space after the '!' and compares the next nine characters with
			// "important", ignoring case.
			int i = 1;
			while (Char.IsWhiteSpace(scanner.Peek(i)))
				i++;
			return String.Compare(scanner.Text, scanner.Position + i, "important", 0, 9, StringComparison.OrdinalIgnoreCase) == 0;
		}
		static int GetCharTokenType(char ch)
		{
			switch (ch)
			{
				case '.': return Token.DOT;
				case ':': return Token.COLON;
				case ';': return Token.SEMICOLON;
				case ',': return Token.COMMA;
				case '{': return Token.OPEN_BRACE;
				case '}': return Token.CLOSE_BRACE;
				case '(': return Token.OPEN_PAREN;
				case ')': return Token.CLOSE_PAREN;
				case '*': return Token.ASTERIX;
				case '+': return Token.PLUS;
				case '>': return Token.GREATER_THAN;
				case '/': return Token.FORWARD_SLASH;
				default: return OTHER;
			}
		}
		internal static bool IsNameStart(char ch)
		{
			// Char.IsLetter accepts any Unicode letter, not only ASCII ones.
			return Char.IsLetter(ch) || ch == '_';
		}
		internal static bool IsNameChar(char ch)
		{
			return Char.IsLetterOrDigit(ch) || ch == '_' || ch == '-';
		}
		static void ReadName(SourceScanner scanner)
		{
			while (!scanner.AtEnd && IsNameChar(scanner.Current))
				scanner.Advance();
		}
		internal static void ReadString(SourceScanner scanner)
		{
			// A backslash makes the next character part of the string, so \" does not close it. An
			// unclosed string stops before the newline with no closing quote.
			char quote = scanner.Current;
			scanner.Advance();
			while (!scanner.AtEnd && scanner.Current != quote && scanner.Current != '\n')
			{
				if (scanner.Current == '\\')
					scanner.Advance();
				scanner.Advance();
			}
			if (scanner.Current == quote)
				scanner.Advance();
		}
		#endregion

		#region Parsing
		/// <summary>
		/// Reads the queued tokens as a style sheet (or, for a style attribute, as declarations)
		/// into nodeList when given, else under the current context.
		/// </summary>
		public override void HandleQueue(ParseData data, NodeList nodeList)
		{
			// In declarations-only mode the whole queue is read as declarations with inBlock
			// false, so a stray brace is dropped rather than ending the list. Otherwise statements
			// are read until the queue is empty. Every path through ParseStatement takes at least
			// one token, which keeps the loop finite. A null result adds nothing: a stray ';' or
			// '}', a skipped at-rule, or a rule without a block.
			TokenQueueBase queue = data.Queue;
			LanguageElement parent = Context;
			if (_DeclarationsOnly)
			{
				ParseDeclarations(queue, parent, nodeList, false);
				return;
			}
			while (queue.Count > 0)
			{
				LanguageElement element = ParseStatement(queue);
				if (element == null)
					continue;
				if (nodeList != null)
					nodeList.Add(element);
				else
					parent.AddNode(element);
			}
		}
		LanguageElement ParseStatement(TokenQueueBase queue)
		{
			// A stray '}' or ';' at statement level is consumed and gives no element. An
			// at-keyword goes to ParseAtRule and anything else starts a style rule.
			Token token = queue.CurrentToken;
			if (token.Type == Token.CLOSE_BRACE || token.Type == Token.SEMICOLON)
			{
				queue.Dequeue();
				return null;
			}
			if (token.Type == AT_KEYWORD)
				return ParseAtRule(queue);
			return ParseRule(queue, new CssStyleRule());
		}
		LanguageElement ParseAtRule(TokenQueueBase queue)
		{
			Token keyword = queue.Dequeue();
			// The keyword is compared in lower case, so "@MEDIA" is handled like "@media".
			string name = keyword.Value.ToLowerInvariant();
			if (name == "media")
			{
				CssMediaDirective media = new CssMediaDirective();
				media.Name = "media";
				media.SetStart(keyword);
				media.NameRange = keyword.Range.Clone();
				// Every identifier before the '{' becomes a media type and other tokens are
				// dropped: "@media screen, print {" gives "screen" and "print".
				while (queue.Count > 0 && !queue.CurrentTokenMatches(Token.OPEN_BRACE))
				{
					Token type = queue.Dequeue();
					if (type.Type == Token.IDENTIFIER)
						media.MediaTypes.Add(type.Value);
				}
				if (queue.Count > 0)
					queue.Dequeue();
				// Statements inside the block are read like top-level ones up to its '}'.
				while (queue.Count > 0 && !queue.CurrentTokenMatches(Token.CLOSE_BRACE))
					media.AddNode(ParseStatement(queue));
				// Ends at the closing brace, or at the last token taken when the text ends first.
				media.SetEnd(queue.Count > 0 ? queue.Dequeue() : queue.LastDequeuedToken);
				return media;
			}
			if (name == "page")
			{
				CssPageStyle page = new CssPageStyle();
				page.Name = "page";
				page.NameRange = keyword.Range.Clone();
				page.SetStart(keyword);
				// The start is already set at "@page", so ParseRule keeps it, and tokens up to '{'
				// such as ":first" are read as its selectors.
				return ParseRule(queue, page);
			}
			// Only "@charset" followed by a string is kept. Without one it falls through and is
			// skipped like any other at-rule.
			if (name == "charset" && queue.CurrentTokenMatches(Token.STRING))
			{
				CssCharsetDeclaration charset = new CssCharsetDeclaration();
				charset.Name = "charset";
				charset.SetStart(keyword);
				charset.Charset = Unquote(queue.Dequeue().Value);
				if (queue.CurrentTokenMatches(Token.SEMICOLON))
					queue.Dequeue();
				charset.SetEnd(queue.LastDequeuedToken);
				return charset;
			}
			// Other at-rules (@import, @font-face, ...) are skipped with their block.
			SkipBlockOrStatement(queue);
			return null;
		}
		static void SkipBlockOrStatement(TokenQueueBase queue)
		{
			// Drops tokens through a ';' outside any block, or through the '}' that closes the
			// first block. "@import url(a.css);" ends at its ';'. In "@font-face { src: x; }" the
			// inner ';' is at depth 1, so the run ends at '}'. A '}' met at depth 0 also ends it.
			int depth = 0;
			while (queue.Count > 0)
			{
				Token token = queue.Dequeue();
				if (token.Type == Token.OPEN_BRACE)
					depth++;
				else if (token.Type == Token.CLOSE_BRACE && --depth <= 0)
					return;
				else if (token.Type == Token.SEMICOLON && depth == 0)
					return;
			}
		}
		CssStyleRuleBase ParseRule(TokenQueueBase queue, CssStyleRuleBase rule)
		{
			// A start already set by the caller, such as the "@page" keyword, is kept.
			if (rule.Range.Start.IsEmpty)
				rule.SetStart(queue.CurrentToken);
			ParseSelectors(queue, rule);
			if (!queue.CurrentTokenMatches(Token.OPEN_BRACE))
			{
				// A rule without a block: what was read is dropped.
				SkipBlockOrStatement(queue);
				return null;
			}
			queue.Dequeue();
			// In-block mode stops at the rule's '}' without taking it, so it is consumed just
			// after.
			ParseDeclarations(queue, rule, null, true);
			if (queue.CurrentTokenMatches(Token.CLOSE_BRACE))
				queue.Dequeue();
			rule.SetEnd(queue.LastDequeuedToken);
			return rule;
		}
		void ParseSelectors(TokenQueueBase queue, CssStyleRuleBase rule)
		{
			// Each simple selector gets the one read before it as Ancestor, with no record of the
			// space or combinator between; '>', '+' and '~' are dropped. A comma ends the current
			// chain, and the last chain is added after the loop. "ul > li, p" gives "li" with
			// Ancestor "ul", then "p".
			CssSelector current = null;
			while (queue.Count > 0 && !queue.CurrentTokenMatches(Token.OPEN_BRACE) && !queue.CurrentTokenMatches(Token.CLOSE_BRACE))
			{
				Token token = queue.Dequeue();
				if (token.Type == Token.COMMA)
				{
					if (current != null)
						rule.AddSelector(current);
					current = null;
					continue;
				}
				if (token.Type == Token.GREATER_THAN || token.Type == Token.PLUS || token.Type == OTHER && token.Value == "~")
					continue;
				CssSelector selector = ReadSimpleSelector(queue, token);
				if (selector == null)
					continue;
				if (current != null)
					selector.Ancestor = current;
				current = selector;
			}
			if (current != null)
				rule.AddSelector(current);
		}
		/// <summary>
		/// One simple selector: "name", ".name", "#name", "*", ":name", ":name(param)" or
		/// "[attr...]" (kept as an element selector named by its text).
		/// </summary>
		CssSelector ReadSimpleSelector(TokenQueueBase queue, Token token)
		{
			// Returns null when the token cannot start a selector; the caller then drops that
			// token.
			CssSelector selector;
			Token name = token;
			switch (token.Type)
			{
				case Token.IDENTIFIER:
					selector = new CssSelector(token.Value, CssSelectorType.Element);
					break;
				case HASH:
					selector = new CssSelector(token.Value, CssSelectorType.ID);
					break;
				case Token.ASTERIX:
					selector = new CssSelector("*", CssSelectorType.Any);
					break;
				case Token.DOT:
					if (!queue.CurrentTokenMatches(Token.IDENTIFIER))
						return null;
					name = queue.Dequeue();
					selector = new CssClassSelector(name.Value);
					break;
				case Token.COLON:
					// A second colon is dropped, so "::before" reads like ":before".
					if (queue.CurrentTokenMatches(Token.COLON))
						queue.Dequeue();
					if (!queue.CurrentTokenMatches(Token.IDENTIFIER))
						return null;
					name = queue.Dequeue();
					// Only a '(' directly after the name makes a pseudo-function. Its parameter is
					// the token values joined with no spaces, so ":nth-child(2n + 1)" gets "2n+1".
					if (queue.CurrentTokenMatches(Token.OPEN_PAREN) && Adjacent(name, queue.CurrentToken))
					{
						CssPseudoFunctionSelector function = new CssPseudoFunctionSelector();
						function.Name = name.Value;
						queue.Dequeue();
						StringBuilder param = new StringBuilder();
						while (queue.Count > 0 && !queue.CurrentTokenMatches(Token.CLOSE_PAREN) && !queue.CurrentTokenMatches(Token.OPEN_BRACE))
							param.Append(queue.Dequeue().Value);
						function.Param = param.ToString();
						selector = function;
					}
					else
					{
						selector = new CssPseudoSelector();
						selector.Name = name.Value;
					}
					break;
				default:
					// An attribute selector is gathered from '[' through the first ']' as joined
					// token values, so "[type = text]" is kept as "[type=text]".
					if (token.Type != OTHER || token.Value != "[")
						return null;
					StringBuilder text = new StringBuilder("[");
					while (queue.Count > 0 && !queue.CurrentTokenMatches(Token.OPEN_BRACE))
					{
						name = queue.Dequeue();
						text.Append(name.Value);
						if (name.Value == "]")
							break;
					}
					selector = new CssSelector(text.ToString(), CssSelectorType.Element);
					break;
			}
			selector.SetStart(token);
			selector.SetEnd(queue.LastDequeuedToken);
			// The attribute form takes its whole range as name range. Others take the range of the
			// name token, so a class or pseudo name leaves out its '.' or ':', and an ID its '#'.
			selector.NameRange = token.Type == Token.OPEN_PAREN || token.Type == OTHER ? selector.Range.Clone() : NameRangeOf(name);
			// A pseudo-function's ')' is taken only now, after the first SetEnd, and the end is
			// moved onto it.
			if (queue.CurrentTokenMatches(Token.CLOSE_PAREN) && selector is CssPseudoFunctionSelector)
				selector.SetEnd(queue.Dequeue());
			return selector;
		}
		/// <summary>
		/// The range of a name token without its '#' or '@'.
		/// </summary>
		static SourceRange NameRangeOf(Token token)
		{
			SourceRange range = token.Range.Clone();
			if (token.Type == HASH || token.Type == AT_KEYWORD)
				range.Start = range.Start.OffsetPoint(0, 1);
			return range;
		}
		static bool Adjacent(Token first, Token second)
		{
			// Equal end and start mean no white space or comment lies between the two tokens.
			return first != null && second != null && first.Range.End == second.Range.Start;
		}
		/// <summary>
		/// "name: terms [!important]" separated by semicolons, up to a closing brace (inside a
		/// block) or the end.
		/// </summary>
		void ParseDeclarations(TokenQueueBase queue, LanguageElement parent, NodeList nodeList, bool inBlock)
		{
			// Tokens before a name are dropped one at a time, and a name not followed by ':' has
			// already been taken, so it is dropped too. Each declaration goes to nodeList when
			// given, otherwise to a rule through AddProperty so its typed list stays in step,
			// otherwise in as a plain node.
			while (queue.Count > 0)
			{
				Token token = queue.CurrentToken;
				if (token.Type == Token.CLOSE_BRACE && inBlock)
					return;
				if (token.Type != Token.IDENTIFIER)
				{
					queue.Dequeue();
					continue;
				}
				CssPropertyDeclaration property = new CssPropertyDeclaration(token.Value);
				property.SetStart(token);
				property.NameRange = token.Range.Clone();
				queue.Dequeue();
				if (!queue.CurrentTokenMatches(Token.COLON))
					continue;
				queue.Dequeue();
				ParseValues(queue, property);
				// The end is set before the ';' is taken, so the semicolon lies outside the
				// declaration's range.
				property.SetEnd(queue.LastDequeuedToken);
				if (queue.CurrentTokenMatches(Token.SEMICOLON))
					queue.Dequeue();
				if (nodeList != null)
					nodeList.Add(property);
				else if (parent is CssStyleRuleBase)
					((CssStyleRuleBase)parent).AddProperty(property);
				else
					parent.AddNode(property);
			}
		}
		void ParseValues(TokenQueueBase queue, CssPropertyDeclaration property)
		{
			// Holds the separator before the next term. A ',' or '/' sets it, and a term that
			// follows another with none set gets Space. In "font: 12px/1.5 Arial, serif" the terms
			// get None, Slash, Space and Comma.
			ExpressionDelimiter delimiter = ExpressionDelimiter.None;
			while (queue.Count > 0)
			{
				Token token = queue.CurrentToken;
				if (token.Type == Token.SEMICOLON || token.Type == Token.CLOSE_BRACE)
					return;
				// Values is rebuilt from the nodes on each read, so this counts the terms added so
				// far. The recovery also needs the name on a later line than the last token taken;
				// on the same line it is still read as a value.
				if (token.Type == Token.IDENTIFIER && queue.NextToken != null && queue.NextToken.Type == Token.COLON && property.Values.Count > 0 && token.Line > queue.LastDequeuedToken.EndLine)
					return;		// the next declaration, after a missing semicolon
				queue.Dequeue();
				if (token.Type == IMPORTANT)
				{
					property.IsImportant = true;
					continue;
				}
				if (token.Type == Token.COMMA || token.Type == Token.FORWARD_SLASH)
				{
					delimiter = token.Type == Token.COMMA ? ExpressionDelimiter.Comma : ExpressionDelimiter.Slash;
					continue;
				}
				CssTerm term = ReadTerm(queue, token);
				// Tokens that give no term, such as ')' or an OTHER character, are dropped, and
				// the pending delimiter carries on to the next term.
				if (term == null)
					continue;
				if (delimiter == ExpressionDelimiter.None && property.Values.Count > 0)
					delimiter = ExpressionDelimiter.Space;
				term.Delimiter = delimiter;
				CssExpression expression = new CssExpression();
				expression.Name = term.Name;
				expression.Delimiter = delimiter;
				expression.PrimitiveValue = term;
				expression.SetRange(term.Range.Clone());
				expression.NameRange = term.Range.Clone();
				property.AddValue(expression);
				delimiter = ExpressionDelimiter.None;
			}
		}
		CssTerm ReadTerm(TokenQueueBase queue, Token token)
		{
			// An identifier directly followed by '(' becomes a function reference. Its parameters
			// are read as terms, and its name is the rebuilt call text, so "rgb(1,2,3)" is named
			// "rgb(1, 2, 3)" and gets three number parameters.
			CssTerm term;
			switch (token.Type)
			{
				case Token.IDENTIFIER:
					if (queue.CurrentTokenMatches(Token.OPEN_PAREN) && Adjacent(token, queue.CurrentToken))
					{
						CssFunctionReference function = new CssFunctionReference();
						queue.Dequeue();
						StringBuilder text = new StringBuilder(token.Value + "(");
						while (queue.Count > 0 && !queue.CurrentTokenMatches(Token.CLOSE_PAREN) && !queue.CurrentTokenMatches(Token.SEMICOLON))
						{
							Token parameter = queue.Dequeue();
							text.Append(parameter.Type == Token.COMMA ? ", " : parameter.Value);
							// A comma only adds to the text. A nested call takes its own ')'
							// inside the recursive ReadTerm.
							CssTerm parameterTerm = parameter.Type == Token.COMMA ? null : ReadTerm(queue, parameter);
							if (parameterTerm != null)
								((NodeList)function.Parameters).Add(parameterTerm);
						}
						if (queue.CurrentTokenMatches(Token.CLOSE_PAREN))
							queue.Dequeue();
						text.Append(')');
						function.Name = text.ToString();
						term = function;
					}
					else
						term = new CssIdentifierReference();
					break;
				case HASH:
					term = new CssColorReference();
					break;
				case Token.STRING:
					CssStringLiteral literal = new CssStringLiteral();
					literal.Value = Unquote(token.Value);
					term = literal;
					break;
				case URI:
					CssURIReference uri = new CssURIReference();
					// Drops the four characters of "url(" and the last one, then trims and
					// unquotes: "url( 'a.png' )" gives "a.png".
					uri.URI = Unquote(token.Value.Substring(4, token.Value.Length - 5).Trim());
					term = uri;
					break;
				case Token.NUMBER:
					term = ReadNumber(token.Value);
					break;
				default:
					return null;
			}
			// Only a term still without a name takes the token text. A HASH value has lost its
			// '#', so "#fff" gets it back here.
			if (term.Name.Length == 0)
				term.Name = token.Type == HASH ? "#" + token.Value : token.Value;
			term.SetStart(token);
			term.SetEnd(queue.LastDequeuedToken);
			term.NameRange = term.Range.Clone();
			return term;
		}
		static CssTerm ReadNumber(string text)
		{
			// Splits the text into a numeric prefix and a unit suffix; a sign is allowed only as
			// the first character. The suffix picks the literal type: "-1.5em" gives a length
			// literal with value -1.5 and unit Em, "50%" a percent literal, "2khz" a frequency
			// literal. An unknown suffix such as "vw" still gives a length literal, with unit
			// None. A prefix that does not parse as a decimal leaves Value unset.
			int end = 0;
			while (end < text.Length && (Char.IsDigit(text[end]) || text[end] == '.' || end == 0 && (text[0] == '-' || text[0] == '+')))
				end++;
			string unit = text.Substring(end).ToLowerInvariant();
			CssNumberLiteralBase number;
			CssMeasureUnit measure = CssMeasureUnit.None;
			switch (unit)
			{
				case "": number = new CssNumberLiteral(); break;
				case "%": number = new CssPercentLiteral(); measure = CssMeasureUnit.Percent; break;
				case "ms": case "s": number = new CssTimeLiteral(); break;
				case "deg": case "rad": case "grad": number = new CssAngleLiteral(); break;
				case "hz": case "khz": number = new CssFrequencyLiteral(); break;
				default: number = new CssLengthLiteral(); break;
			}
			if (measure == CssMeasureUnit.None && unit.Length > 0)
			{
				// Unit names match the enum with a capital first letter, except "khz", whose name
				// KHz has two capitals; Enum.IsDefined is case-sensitive.
				string unitName = unit == "khz" ? "KHz" : Char.ToUpperInvariant(unit[0]) + unit.Substring(1);
				if (Enum.IsDefined(typeof(CssMeasureUnit), unitName))
					measure = (CssMeasureUnit)Enum.Parse(typeof(CssMeasureUnit), unitName);
			}
			// The unit is stored only when the literal is a CssMeasuredNumber.
			if (number is CssMeasuredNumber)
				((CssMeasuredNumber)number).Unit = measure;
			decimal value;
			if (Decimal.TryParse(text.Substring(0, end), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
				number.Value = value;
			number.Name = text;
			return number;
		}
		internal static string Unquote(string text)
		{
			// Strips one pair of matching quotes, single or double. Anything else, null included,
			// is returned unchanged.
			if (text != null && text.Length >= 2 && (text[0] == '"' || text[0] == '\'') && text[text.Length - 1] == text[0])
				return text.Substring(1, text.Length - 2);
			return text;
		}
		#endregion
	}
}
