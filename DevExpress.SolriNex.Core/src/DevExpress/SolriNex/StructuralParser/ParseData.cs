/*
 * Carries the state that one parse step works on: the parser, the current token queue and the
 * token reader, plus a node list set only during HandleQueue. Most members forward to Parser or
 * its ElementParser with the current Queue. After NullOutQueue the queue is null, and the
 * accessors then return neutral values (null, -1, 0 or empty) instead of throwing. HandleQueue
 * with an explicit queue swaps the queue and node list in and restores them afterwards, so nested
 * handling leaves the caller's state intact.
 */
namespace DevExpress.SolriNex.StructuralParser {
	using System;
	public class ParseData {
		/// <summary>
		/// Token type codes matched in GetInitializersQueue as the opening and closing parenthesis.
		/// </summary>
		private const int ParenthesisOpenType = 73;
		private const int ParenthesisCloseType = 74;
		private ParserBase _Parser;
		private NodeList _NodeList;
		private TokenQueueBase _Queue;
		private TokenQueueBase _SavedQueue;
		private ITokenReader _TokenReader;
		/// <summary>
		/// All three arguments are required; a null one throws ArgumentNullException.
		/// </summary>
		public ParseData(ParserBase parser, TokenQueueBase queue, ITokenReader tokenReader) {
			if(parser == null)
				throw new ArgumentNullException("parser");
			if(queue == null)
				throw new ArgumentNullException("queue");
			if(tokenReader == null)
				throw new ArgumentNullException("tokenReader");
			_Parser = parser;
			_Queue = queue;
			_TokenReader = tokenReader;
		}
		/// <summary>
		/// Pairs with RestoreQueue. Only one saved queue is kept, so a second NullOutQueue before
		/// RestoreQueue saves null over the original.
		/// </summary>
		public void NullOutQueue() {
			_SavedQueue = _Queue;
			_Queue = null;
		}
		public void RestoreQueue() {
			_Queue = _SavedQueue;
			_SavedQueue = null;
		}
		public void AddNextTokenQueue() {
			_Parser.AddNextTokenQueue(TokenReader, Queue);
		}
		public void ClearQueue() {
			if(Queue != null)
				Queue.Clear();
		}
		public void Enqueue(Token token) {
			if(Queue != null)
				Queue.Enqueue(token);
		}
		public Token Dequeue() {
			if(Queue != null)
				return Queue.Dequeue();
			return null;
		}
		public void SetContext(LanguageElement context) {
			this.Parser.SetContext(context);
		}
		public void GotoParent() {
			this.Parser.GotoParent(CurrentToken);
		}
		/// <summary>
		/// Passes _NodeList, which is null unless this runs inside HandleQueue(queue, nodeList).
		/// </summary>
		public void HandleQueue() {
			this.Parser.HandleQueue(this, _NodeList);
		}
		public void HandleQueue(TokenQueueBase queue) {
			HandleQueue(queue, _NodeList);
		}
		public void HandleQueue(TokenQueueBase queue, NodeList nodeList) {
			TokenQueueBase tempQueue = _Queue;
			NodeList tempNodeList = _NodeList;
			try {
				_Queue = queue;
				_NodeList = nodeList;
				this.Parser.HandleQueue(this, nodeList);
			}
			finally {
				_Queue = tempQueue;
				_NodeList = tempNodeList;
			}
		}
		public void NextTokenQueue() {
			NextTokenQueue(_Queue);
		}
		public void NextTokenQueue(TokenQueueBase queue) {
			this.Parser.NextTokenQueue(TokenReader, queue);
		}
		public void SkipUpTo(int tokenType, bool include) {
			this.Parser.ElementParser.SkipUpTo(Queue, tokenType, include);
		}
		public string StringUpTo(int tokenType, bool include) {
			return this.Parser.ElementParser.StringUpTo(Queue, tokenType, include, false);
		}
		/// <summary>
		/// unparented is passed through as given; the two-argument overload uses false.
		/// </summary>
		public string StringUpTo(int tokenType, bool include, bool unparented) {
			return this.Parser.ElementParser.StringUpTo(Queue, tokenType, include, unparented);
		}
		public TokenQueueBase QueueUpTo(int tokenType, bool include, bool unparented) {
			return this.Parser.ElementParser.QueueUpTo(Queue, tokenType, include, unparented);
		}
		public SourceTextRange ReadQualifiedIdentifier(LanguageElement element, bool markEnd) {
			return this.Parser.ElementParser.ReadQualifiedIdentifier(this, element, markEnd);
		}
		public string ReadQualifiedIdentifier(LanguageElement element) {
			SourceTextRange result = ReadQualifiedIdentifier(element, false);
			if(result == null)
				return string.Empty;
			return result.Text;
		}
		/// <summary>
		/// Collects the tokens inside a balanced parenthesis group that starts at the current
		/// token, tracking nesting depth. For ( a ( b ) ), parenOpen is the first (, the result
		/// holds a ( b ), and the final ) is left as the current token. Returns null if the current
		/// token is not an opening parenthesis; an unbalanced group stops when the queue runs out.
		/// </summary>
		public TokenQueueBase GetInitializersQueue(out Token parenOpen) {
			parenOpen = null;
			if(Queue == null)
				return null;
			TokenQueueBase queue = Queue;
			int parenCount = 0;
			if(!queue.CurrentTokenMatches(ParenthesisOpenType))
				return null;
			TokenQueueBase resultQueue = new TokenQueueBase();
			parenOpen = queue.Dequeue();
			parenCount++;
			while(queue.Count > 0 && parenCount > 0) {
				Token token = queue.CurrentToken;
				if(token == null)
					break;
				if(token.Type == ParenthesisOpenType)
					parenCount++;
				else
					if(token.Type == ParenthesisCloseType)
						parenCount--;
				if(parenCount > 0) {
					resultQueue.Enqueue(token);
					queue.Dequeue();
				}
			}
			return resultQueue;
		}
		public bool CurrentTokenMatches(int type) {
			if(Queue == null)
				return false;
			return Queue.CurrentTokenMatches(type);
		}
		/// <summary>
		/// The new ParseData shares Parser and TokenReader but gets the queue returned by
		/// Queue.Clone().
		/// </summary>
		public ParseData CloneQueue() {
			TokenQueueBase clone = null;
			if(Queue != null)
				clone = Queue.Clone();
			return new ParseData(this.Parser, clone, TokenReader);
		}
		public ParserBase Parser { get { return _Parser; } }
		public TokenQueueBase Queue { get { return _Queue; } }
		public ITokenReader TokenReader { get { return _TokenReader; } }
		public LanguageElement Context { get { return this.Parser.Context; } }
		public int TokenCount {
			get {
				if(Queue == null)
					return 0;
				return Queue.Count;
			}
		}
		public int CurrentTokenType {
			get {
				if(Queue == null)
					return -1;
				Token token = Queue.CurrentToken;
				if(token == null)
					return -1;
				return token.Type;
			}
		}
		public Token CurrentToken {
			get {
				if(Queue == null)
					return null;
				return Queue.CurrentToken;
			}
		}
		public Token LastToken {
			get {
				if(Queue == null)
					return null;
				return Queue.LastToken;
			}
		}
		public Token LastDequeuedToken {
			get {
				if(Queue == null)
					return null;
				return Queue.LastDequeuedToken;
			}
		}
		public string TokenEscapedValue {
			get {
				// Count is checked first, so an empty or null queue yields string.Empty.
				if(Queue == null || Queue.Count == 0)
					return string.Empty;
				return CurrentToken.EscapedValue;
			}
		}
		public SourceRange TokenRange {
			get {
				if(Queue == null || Queue.Count == 0)
					return SourceRange.Empty;
				return CurrentToken.Range;
			}
		}
	}
}
