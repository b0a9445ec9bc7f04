using System;
using System.Collections;
using System.IO;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A token read from source: its kind (Type), its text (Value, EscapedValue) and its range.
	/// The constants are the token kinds shared by the parsers. The numbers the files name
	/// themselves stay free for the language parsers: 47, 69, 98 and 131-134 are literals to
	/// ExpressionParserBase, 151 and 153 comments to LanguageParserBase; ParseData reads 73 and 74
	/// as the parentheses.
	/// </summary>
	[Serializable]
	public class Token
	{
		public const int EOF = 0;
		public const int IDENTIFIER = 1;
		public const int STRING = 2;
		public const int NUMBER = 3;
		public const int CHAR = 4;
		public const int COMMA = 60;
		public const int DOT = 61;
		public const int DOUBLE_COLON = 62;
		public const int COLON = 63;
		public const int SEMICOLON = 64;
		public const int PLUS = 65;
		public const int MINUS = 66;
		public const int ASTERIX = 67;
		public const int FORWARD_SLASH = 68;
		public const int BITWISE_AND = 87;
		public const int EQUAL = 70;
		public const int NOT_EQUAL = 71;
		public const int QUESTION = 72;
		public const int OPEN_PAREN = 73;
		public const int CLOSE_PAREN = 74;
		public const int OPEN_BRACE = 75;
		public const int CLOSE_BRACE = 76;
		public const int OPEN_BRACKET = 77;
		public const int CLOSE_BRACKET = 78;
		public const int LESS_THAN = 79;
		public const int GREATER_THAN = 80;
		public const int LESS_THAN_OR_EQUAL = 81;
		public const int GREATER_THAN_OR_EQUAL = 82;
		public const int DOUBLE_LESS_THAN = 83;
		public const int DOUBLE_GREATER_THAN = 84;
		public const int DOUBLE_QUESTION = 85;
		public const int ASSIGN = 86;

		int _StartPosition;
		int _EndPosition;
		int _Type;
		string _Value;
		string _EscapedValue;
		SourceRange _Range;

		public Token()
		{
			_Range = SourceRange.Empty;
		}
		public Token(int startPosition, int endPosition, int startLine, int startOffset, int endLine, int endOffset, int type, string value)
		{
			_StartPosition = startPosition;
			_EndPosition = endPosition;
			_Range = new SourceRange(startLine, startOffset, endLine, endOffset);
			_Type = type;
			_Value = value;
		}

		public int Type { get { return _Type; } set { _Type = value; } }
		public string Value { get { return _Value; } set { _Value = value; } }
		/// <summary>
		/// The value as written in source (an escaped identifier keeps its escape); the plain value
		/// when none was set.
		/// </summary>
		public string EscapedValue
		{
			get { return _EscapedValue == null ? _Value : _EscapedValue; }
			set { _EscapedValue = value; }
		}
		public SourceRange Range { get { return _Range; } }
		public int StartPosition { get { return _StartPosition; } }
		public int EndPosition { get { return _EndPosition; } }
		public int Line { get { return _Range.Start.Line; } }
		public int Column { get { return _Range.Start.Offset; } }
		public int EndLine { get { return _Range.End.Line; } }
		public int EndColumn { get { return _Range.End.Offset; } }

		public bool Match(int type)
		{
			return _Type == type;
		}
		public Token Clone()
		{
			Token clone = (Token)MemberwiseClone();
			clone._Range = _Range.Clone();
			return clone;
		}
		public override string ToString()
		{
			return _Value;
		}
	}

	/// <summary>
	/// A token that also carries a category (for colouring).
	/// </summary>
	[Serializable]
	public class CategorizedToken : Token
	{
		TokenCategory _Category;

		public CategorizedToken(int startPosition, int endPosition, int startLine, int startOffset, int endLine, int endOffset, int type, string value)
			: base(startPosition, endPosition, startLine, startOffset, endLine, endOffset, type, value)
		{
		}
		public TokenCategory Category { get { return _Category; } set { _Category = value; } }
	}

	public enum TokenCategory
	{
		Unknown,
		Text,
		Keyword,
		Identifier,
		Operator,
		Number,
		String,
		Comment,
		PreprocessorKeyword,
		XmlComment,
		HtmlElementName,
		HtmlAttributeName,
		HtmlAttributeValue,
		HtmlEntity,
		CssSelector,
		CssPropertyName,
		CssPropertyValue
	}

	/// <summary>
	/// A first-in first-out queue of tokens, read from its front (CurrentToken) and remembering
	/// the last token taken from it.
	/// </summary>
	public class TokenQueueBase
	{
		ArrayList _Tokens = new ArrayList();
		int _Head;
		Token _LastDequeuedToken;

		public TokenQueueBase()
		{
		}

		public int Count { get { return _Tokens.Count - _Head; } }
		public Token CurrentToken { get { return LookUpToken(0); } }
		public Token NextToken { get { return LookUpToken(1); } }
		public Token LastToken { get { return Count == 0 ? null : (Token)_Tokens[_Tokens.Count - 1]; } }
		public Token LastDequeuedToken { get { return _LastDequeuedToken; } }

		/// <summary>
		/// The token index places ahead of the current one, or null past the end.
		/// </summary>
		public Token LookUpToken(int index)
		{
			int position = _Head + index;
			if (index < 0 || position >= _Tokens.Count)
				return null;
			return (Token)_Tokens[position];
		}
		public void Enqueue(Token token)
		{
			if (token != null)
				_Tokens.Add(token);
		}
		public Token Dequeue()
		{
			if (Count == 0)
				return null;
			Token token = (Token)_Tokens[_Head];
			_Tokens[_Head] = null;
			_Head++;
			if (_Head > 64 && _Head * 2 > _Tokens.Count)
			{
				_Tokens.RemoveRange(0, _Head);
				_Head = 0;
			}
			_LastDequeuedToken = token;
			return token;
		}
		public Token DequeueToken()
		{
			return Dequeue();
		}
		public void Clear()
		{
			_Tokens.Clear();
			_Head = 0;
		}
		public bool CurrentTokenMatches(int type)
		{
			Token token = CurrentToken;
			return token != null && token.Type == type;
		}
		/// <summary>
		/// Takes the tokens before the first one of the given type (outside parentheses, brackets
		/// and braces) into a new queue; the token of that type stays current here.
		/// </summary>
		public TokenQueueBase QueueUpTo(int tokenType)
		{
			TokenQueueBase result = new TokenQueueBase();
			int depth = 0;
			while (Count > 0)
			{
				Token token = CurrentToken;
				if (depth == 0 && token.Type == tokenType)
					break;
				if (token.Type == Token.OPEN_PAREN || token.Type == Token.OPEN_BRACKET || token.Type == Token.OPEN_BRACE)
					depth++;
				else if ((token.Type == Token.CLOSE_PAREN || token.Type == Token.CLOSE_BRACKET || token.Type == Token.CLOSE_BRACE) && depth > 0)
					depth--;
				result.Enqueue(Dequeue());
			}
			return result;
		}
		public virtual TokenQueueBase Clone()
		{
			TokenQueueBase clone = (TokenQueueBase)Activator.CreateInstance(GetType(), true);
			for (int i = _Head; i < _Tokens.Count; i++)
				clone._Tokens.Add(_Tokens[i]);
			clone._LastDequeuedToken = _LastDequeuedToken;
			return clone;
		}
	}

	/// <summary>
	/// Source text handed to a tokenizer.
	/// </summary>
	public interface ISourceReader
	{
		string ReadToEnd();
		TextReader Reader { get; }
	}

	/// <summary>
	/// Reads source from a string.
	/// </summary>
	public class SourceStringReader : ISourceReader
	{
		string _Text;

		public SourceStringReader(string text)
		{
			_Text = text == null ? String.Empty : text;
		}
		public string Text { get { return _Text; } }
		public string ReadToEnd()
		{
			return _Text;
		}
		public TextReader Reader { get { return new StringReader(_Text); } }
	}

	/// <summary>
	/// Hands a parser its tokens queue by queue (a statement or a declaration head at a time).
	/// </summary>
	public interface ITokenReader
	{
		/// <summary>
		/// Adds the next group of tokens to the queue; false at the end of the source.
		/// </summary>
		bool ReadNext(TokenQueueBase queue);
	}

	/// <summary>
	/// A piece of source text with its range.
	/// </summary>
	public class SourceTextRange
	{
		string _Text;
		SourceRange _Range;

		public SourceTextRange(string text, SourceRange range)
		{
			_Text = text;
			_Range = range;
		}
		public string Text { get { return _Text; } }
		public SourceRange Range { get { return _Range; } }
	}
}
