using System;
using System.Collections;
using System.Text;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Where a parse starts: the element the parsed nodes go under and the parser's other
	/// contexts.
	/// </summary>
	public class ParserContext
	{
		LanguageElement _Context;
		RegionDirective _RegionContext;
		CompilerDirective _CompilerDirectiveContext;
		NodeList _TextStrings;
		IDocument _Document;

		public LanguageElement Context { get { return _Context; } set { _Context = value; } }
		public RegionDirective RegionContext { get { return _RegionContext; } set { _RegionContext = value; } }
		public CompilerDirective CompilerDirectiveContext { get { return _CompilerDirectiveContext; } set { _CompilerDirectiveContext = value; } }
		public NodeList TextStrings { get { return _TextStrings; } set { _TextStrings = value; } }
		public IDocument Document { get { return _Document; } set { _Document = value; } }
		/// <summary>
		/// The file the context lies in.
		/// </summary>
		public SourceFile SourceFile { get { return _Context == null ? null : _Context.FileNode; } }
	}

	/// <summary>
	/// Base of the language parsers. It keeps the current context (the element new nodes are
	/// added to) and the region, directive and string contexts, reads tokens queue by queue
	/// and lets the elements parse themselves from ParseData.
	/// </summary>
	public abstract partial class ParserBase
	{
		LanguageElement _Context;
		RegionDirective _RegionContext;
		CompilerDirective _CompilerDirectiveContext;
		NodeList _TextStrings;
		LanguageElementParserBase _ElementParser;

		protected ParserBase()
		{
		}

		public LanguageElement Context { get { return _Context; } }
		public RegionDirective RegionContext { get { return _RegionContext; } set { _RegionContext = value; } }
		public CompilerDirective CompilerDirectiveContext { get { return _CompilerDirectiveContext; } set { _CompilerDirectiveContext = value; } }
		public NodeList TextStrings { get { return _TextStrings; } set { _TextStrings = value; } }
		public LanguageElementParserBase ElementParser
		{
			get
			{
				if (_ElementParser == null)
					_ElementParser = CreateElementParser();
				return _ElementParser;
			}
		}
		protected virtual LanguageElementParserBase CreateElementParser()
		{
			return new LanguageElementParserBase(this);
		}

		public void SetContext(LanguageElement context)
		{
			_Context = context;
		}
		/// <summary>
		/// Closes the current context at the given token and makes its parent current.
		/// </summary>
		public void GotoParent(Token currentToken)
		{
			if (_Context == null)
				return;
			if (currentToken != null)
				_Context.SetEnd(currentToken);
			if (_Context.Parent != null)
				_Context = _Context.Parent;
		}
		/// <summary>
		/// Sets the contexts from parserContext (a file when none is given) for a parse.
		/// </summary>
		protected void InitializeContexts(ParserContext parserContext)
		{
			_Context = parserContext == null ? null : parserContext.Context;
			if (_Context == null)
				_Context = new SourceFile();
			SourceFile file = _Context.FileNode;
			_RegionContext = parserContext == null ? null : parserContext.RegionContext;
			if (_RegionContext == null && file != null)
				_RegionContext = file.RegionRootNode;
			_CompilerDirectiveContext = parserContext == null ? null : parserContext.CompilerDirectiveContext;
			if (_CompilerDirectiveContext == null && file != null)
				_CompilerDirectiveContext = file.CompilerDirectiveRootNode;
			_TextStrings = parserContext == null ? null : parserContext.TextStrings;
			if (_TextStrings == null && file != null)
				_TextStrings = file.TextStrings;
		}

		public virtual void NextTokenQueue(ITokenReader tokenReader, TokenQueueBase queue)
		{
			if (queue != null)
				queue.Clear();
			AddNextTokenQueue(tokenReader, queue);
		}
		public virtual void AddNextTokenQueue(ITokenReader tokenReader, TokenQueueBase queue)
		{
			if (tokenReader == null || queue == null)
				return;
			tokenReader.ReadNext(queue);
		}
		/// <summary>
		/// Builds the elements the queued tokens start and lets each parse itself; they are added
		/// to nodeList when given, else under the current context.
		/// </summary>
		public abstract void HandleQueue(ParseData data, NodeList nodeList);
		public abstract LanguageElement Parse(ParserContext parserContext, ISourceReader sourceReader);
		public abstract void Tokenize(ISourceReader sourceReader, out TokenQueueBase tokens, out CommentCollection comments);

		public virtual SourceFile GetSourceFile(string sourceFileName)
		{
			return new SourceFile(sourceFileName);
		}
		public virtual bool SupportsFileExtension(string ext)
		{
			return false;
		}
	}

	/// <summary>
	/// Token helpers the elements use while they parse themselves.
	/// </summary>
	public class LanguageElementParserBase
	{
		ParserBase _Parser;

		public LanguageElementParserBase(ParserBase parser)
		{
			_Parser = parser;
		}

		public ParserBase Parser { get { return _Parser; } }

		public TokenQueueBase ToTokenQueue(ISourceReader reader)
		{
			TokenQueueBase tokens;
			CommentCollection comments;
			_Parser.Tokenize(reader, out tokens, out comments);
			return tokens == null ? new TokenQueueBase() : tokens;
		}
		/// <summary>
		/// Drops tokens up to the first of the given type; that one too when include is set.
		/// </summary>
		public void SkipUpTo(TokenQueueBase queue, int tokenType, bool include)
		{
			if (queue == null)
				return;
			while (queue.Count > 0 && !queue.CurrentTokenMatches(tokenType))
				queue.Dequeue();
			if (include && queue.Count > 0)
				queue.Dequeue();
		}
		/// <summary>
		/// The text of the tokens up to the first of the given type (taken from the queue),
		/// joined by single spaces. With unparented, a token of that type inside parentheses
		/// does not stop the scan.
		/// </summary>
		public string StringUpTo(TokenQueueBase queue, int tokenType, bool include, bool unparented)
		{
			TokenQueueBase taken = QueueUpTo(queue, tokenType, include, unparented);
			StringBuilder text = new StringBuilder();
			while (taken.Count > 0)
			{
				if (text.Length > 0)
					text.Append(' ');
				text.Append(taken.Dequeue().EscapedValue);
			}
			return text.ToString();
		}
		public TokenQueueBase QueueUpTo(TokenQueueBase queue, int tokenType, bool include, bool unparented)
		{
			TokenQueueBase result = new TokenQueueBase();
			if (queue == null)
				return result;
			int depth = 0;
			while (queue.Count > 0)
			{
				Token token = queue.CurrentToken;
				if (token.Type == tokenType && (depth == 0 || !unparented))
				{
					if (include)
						result.Enqueue(queue.Dequeue());
					break;
				}
				if (token.Type == Token.OPEN_PAREN)
					depth++;
				else if (token.Type == Token.CLOSE_PAREN && depth > 0)
					depth--;
				result.Enqueue(queue.Dequeue());
			}
			return result;
		}
		/// <summary>
		/// Reads "A.B.C" (identifiers joined by dots or double colons) from the queue; the name
		/// range of element becomes its range, and with markEnd the element ends there.
		/// </summary>
		public SourceTextRange ReadQualifiedIdentifier(ParseData data, LanguageElement element, bool markEnd)
		{
			TokenQueueBase queue = data == null ? null : data.Queue;
			if (queue == null || queue.Count == 0)
				return null;
			StringBuilder text = new StringBuilder();
			SourcePoint start = queue.CurrentToken.Range.Start;
			SourcePoint end = start;
			bool expectName = true;
			while (queue.Count > 0)
			{
				Token token = queue.CurrentToken;
				bool separator = token.Type == Token.DOT || token.Type == Token.DOUBLE_COLON;
				if (expectName == separator)
					break;
				text.Append(separator ? "." : token.EscapedValue);
				end = token.Range.End;
				queue.Dequeue();
				expectName = separator;
			}
			if (text.Length == 0)
				return null;
			SourceRange range = new SourceRange(start, end);
			if (element != null)
			{
				element.NameRange = range.Clone();
				if (markEnd)
					element.SetEnd(end);
			}
			return new SourceTextRange(text.ToString(), range);
		}
	}

	/// <summary>
	/// A comment met while tokenizing.
	/// </summary>
	[Serializable]
	public class Comment : LanguageElement
	{
		int _StartPos;
		int _EndPos;

		public Comment()
		{
		}
		public Comment(string text, int startPos, int endPos, SourceRange range)
		{
			Name = text;
			_StartPos = startPos;
			_EndPos = endPos;
			SetRange(range);
		}
		public int StartPos { get { return _StartPos; } }
		public int EndPos { get { return _EndPos; } }
		public int StartLine { get { return Range.Start.Line; } }
		public int StartOffset { get { return Range.Start.Offset; } }
		public int EndLine { get { return Range.End.Line; } }
		public int EndOffset { get { return Range.End.Offset; } }
		/// <summary>A line comment ("//", "'") or a block comment.</summary>
		public CommentType CommentType
		{
			get
			{
				string text = Name == null ? String.Empty : Name.TrimStart();
				return text.StartsWith("//") || text.StartsWith("'") ? CommentType.CPPStyle : CommentType.CStyle;
			}
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			Comment comment = source as Comment;
			if (comment == null)
				return;
			_StartPos = comment._StartPos;
			_EndPos = comment._EndPos;
		}
	}

	public enum CommentType
	{
		CStyle,
		CPPStyle
	}

	/// <summary>
	/// An XML documentation comment (/// in C#).
	/// </summary>
	[Serializable]
	public class XmlDocComment : Comment
	{
		public XmlDocComment()
		{
		}
		public XmlDocComment(string text, int startPos, int endPos, SourceRange range) : base(text, startPos, endPos, range)
		{
		}
	}

	[Serializable]
	public class CommentCollection : LanguageElementCollectionBase
	{
		public new Comment this[int index]
		{
			get { return (Comment)base[index]; }
			set { base[index] = value; }
		}
	}
}
