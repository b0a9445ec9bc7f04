using System;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Base of the parsers written as recursive descent over a token stream: la is the
	/// lookahead token, t the token just taken; Get moves one token on.
	/// </summary>
	public abstract class GeneratedParserBase : ParserBase
	{
		protected Token t;
		protected Token la;
		TokenQueueBase _Scanner;
		int _ErrorCount;

		/// <summary>
		/// The tokens still to read.
		/// </summary>
		protected TokenQueueBase Scanner
		{
			get { return _Scanner; }
		}
		public int ErrorCount { get { return _ErrorCount; } }

		/// <summary>
		/// Starts reading tokens: la becomes the first one.
		/// </summary>
		protected void SetTokens(TokenQueueBase tokens)
		{
			_Scanner = tokens == null ? new TokenQueueBase() : tokens;
			_ErrorCount = 0;
			t = null;
			la = null;
			Get();
		}
		protected virtual void Get()
		{
			t = la;
			la = _Scanner == null ? null : _Scanner.Dequeue();
			if (la == null)
				la = new Token(0, 0, 0, 0, 0, 0, Token.EOF, String.Empty);
		}
		protected bool LaMatches(int type)
		{
			return la != null && la.Type == type;
		}
		/// <summary>
		/// Takes a token of the given type, or counts an error and leaves the stream as it is.
		/// </summary>
		protected void Expect(int type)
		{
			if (LaMatches(type))
				Get();
			else
				SynErr(type);
		}
		protected virtual void SynErr(int expectedType)
		{
			_ErrorCount++;
			DevExpress.SolriNex.Diagnostics.Parser.Log.SendError(String.Format("Syntax error at {0}: token {1} expected, {2} found.", la == null ? SourcePoint.Empty : la.Range.Start, expectedType, la == null ? -1 : la.Type));
		}
	}

	/// <summary>
	/// A list of text ranges (the lite model's locations).
	/// </summary>
	public interface ITextRangeCollection
	{
		TextRange this[int index] { get; }
		int IndexOf(TextRange range);
		int Count { get; }
	}
}
