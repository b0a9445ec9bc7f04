/*
 * Builds C# expression trees from a shared token queue; the overrides tell the base parser which
 * tokens are C# operators and literals, and they build the operands the base combines.
 * ParseUnaryExpression handles prefix operators, casts, ref/out and await, then passes control to
 * ParsePrimaryExpression for the operand and to ParsePrimaryExpressionTail for member access,
 * calls, indexers and postfix ++/--. Every routine consumes tokens as it goes, and At sets a
 * node's range from its first token to the last dequeued one. Because of that, a node must be
 * complete before its range is set. Queries, creation expressions and lambdas have their own
 * recursive routines, and lambda and anonymous method blocks are passed to the owning
 * CSharpParser. A missing required operand or a malformed query clause throws FormatException.
 */
using System;
using System.Globalization;
using System.Text;
using DevExpress.SolriNex.StructuralParser.Query;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// C# expressions on ExpressionParserBase: the base reads the binary operators, assignments
	/// and type names; this class adds the C# operands (literals, names, calls, member access,
	/// indexers, creation, casts, typeof/default/sizeof, lambdas, anonymous methods and queries) and the
	/// C# operator tokens.
	/// </summary>
	public class CSharpExpressionParser : ExpressionParserBase
	{
		public CSharpExpressionParser(ParserBase parser) : base(parser)
		{
		}

		/// <summary>
		/// This is null when the parser given to the constructor is not a CSharpParser; the block
		/// bodies of anonymous methods and lambdas are parsed through it.
		/// </summary>
		CSharpParser CSharp { get { return Parser as CSharpParser; } }

		#region Public helpers
		/// <summary>
		/// Public entry to ParseArrayInitializer, so code outside this class can parse a "{ ... }"
		/// initializer.
		/// </summary>
		public ArrayInitializerExpression ParseArrayInitializerExpression(TokenQueueBase queue)
		{
			return ParseArrayInitializer(queue);
		}
		/// <summary>
		/// "&lt;A, B&gt;" at the current token.
		/// </summary>
		public TypeReferenceExpressionCollection ParseTypeArguments(TokenQueueBase queue)
		{
			return ParseGenericTypeArguments(queue);
		}
		/// <summary>
		/// Arguments up to ')' or ']': a name before ':' (a named argument) is passed over.
		/// </summary>
		public override ExpressionCollection ParseExpressionList(TokenQueueBase queue)
		{
			ExpressionCollection result = new ExpressionCollection();
			// Stopping at either ')' or ']' lets one loop serve call arguments, indexer arguments
			// and array dimensions; the caller consumes the closer.
			while (queue.Count > 0 && !queue.CurrentTokenMatches(Token.CLOSE_PAREN) && !queue.CurrentTokenMatches(Token.CLOSE_BRACKET))
			{
				// For "name: value" both the name and the colon are dropped, so a named argument
				// comes back as a plain positional expression and its name is lost.
				if (queue.CurrentTokenMatches(Token.IDENTIFIER) && queue.NextToken != null && queue.NextToken.Type == Token.COLON)
				{
					queue.Dequeue();
					queue.Dequeue();
				}
				// Remembering the current token lets the loop stop when Parse consumed nothing,
				// which would otherwise repeat forever on a token no expression can start with.
				Token before = queue.CurrentToken;
				Expression argument = Parse(queue);
				if (argument == null || queue.CurrentToken == before)
					break;
				result.Add(argument);
				// Any token other than ',' after an argument ends the list; for example, "(a, b
				// c)" yields [a, b] and leaves 'c' current.
				if (!queue.CurrentTokenMatches(Token.COMMA))
					break;
				queue.Dequeue();
			}
			return result;
		}
		#endregion

		#region Token kinds
		protected override bool IsLiteral(Token token)
		{
			// true, false and null arrive as keyword tokens but count as literals, so
			// ParsePrimaryExpression builds them through CreateLiteral before it looks at
			// keywords.
			return token.Type == Token.NUMBER || token.Type == Token.STRING || token.Type == Token.CHAR
				|| CSharpParser.IsKeyword(token, "true") || CSharpParser.IsKeyword(token, "false") || CSharpParser.IsKeyword(token, "null");
		}
		protected override bool IsIdentifier(Token token)
		{
			// Unlike the other tests, this one accepts null, because callers pass look-ahead
			// tokens that may lie past the end of the queue.
			return token != null && token.Type == Token.IDENTIFIER;
		}
		protected override bool IsStandardType(Token token)
		{
			return CSharpParser.IsStandardType(token);
		}
		protected override bool IsMultiplicativeOperator(Token token)
		{
			// '%' has a C#-specific token type, so it is added to whatever the base already treats
			// as multiplicative.
			return base.IsMultiplicativeOperator(token) || token.Type == CSharpParser.PERCENT;
		}
		protected override bool IsAndOperator(Token token)
		{
			// '&' is the same token type as prefix address-of; ParseUnaryExpression claims it when
			// it comes first, so only the binary use reaches this test.
			return token.Type == Token.BITWISE_AND;
		}
		protected override bool IsOrOperator(Token token)
		{
			return token.Type == CSharpParser.PIPE;
		}
		protected override bool IsXorOperator(Token token)
		{
			return token.Type == CSharpParser.CARET;
		}
		protected override bool IsConditionalAnd(Token token)
		{
			return token.Type == CSharpParser.AND_AND;
		}
		protected override bool IsConditionalOr(Token token)
		{
			return token.Type == CSharpParser.OR_OR;
		}
		protected override bool IsLogicalInversion(Token token)
		{
			return token.Type == CSharpParser.NOT;
		}
		protected override bool IsInstanceReference(Token token)
		{
			return CSharpParser.IsKeyword(token, "this");
		}
		protected override bool IsBaseReference(Token token)
		{
			return CSharpParser.IsKeyword(token, "base");
		}
		protected override bool IsTypeCheckOperator(Token token)
		{
			return CSharpParser.IsKeyword(token, "is");
		}
		protected override bool IsConditionalTypeCheckOperator(Token token)
		{
			return CSharpParser.IsKeyword(token, "as");
		}
		protected override bool IsAssignment(Token token)
		{
			// All compound assignments share one token type; GetAssignmentOperatorFromToken tells
			// them apart by their text.
			return token.Type == Token.ASSIGN || token.Type == CSharpParser.COMPOUND_ASSIGN;
		}
		protected override AssignmentOperatorType GetAssignmentOperatorFromToken(Token token)
		{
			// Matching on the text maps each compound assignment to its own operator; text not
			// listed yields None.
			switch (token.Value)
			{
				case "=": return AssignmentOperatorType.Assignment;
				case "+=": return AssignmentOperatorType.PlusEquals;
				case "-=": return AssignmentOperatorType.MinusEquals;
				case "*=": return AssignmentOperatorType.StarEquals;
				case "/=": return AssignmentOperatorType.SlashEquals;
				case "%=": return AssignmentOperatorType.PercentEquals;
				case "&=": return AssignmentOperatorType.BitAndEquals;
				case "|=": return AssignmentOperatorType.BitOrEquals;
				case "^=": return AssignmentOperatorType.XorEquals;
				case "<<=": return AssignmentOperatorType.ShiftLeftEquals;
				case ">>=": return AssignmentOperatorType.ShiftRightEquals;
			}
			return AssignmentOperatorType.None;
		}
		protected override BinaryOperatorType GetBinaryOperatorType(Token token)
		{
			// Only arithmetic and shift operators are mapped here; any other text yields None.
			switch (token.Value)
			{
				case "+": return BinaryOperatorType.Add;
				case "-": return BinaryOperatorType.Subtract;
				case "*": return BinaryOperatorType.Multiply;
				case "/": return BinaryOperatorType.Divide;
				case "%": return BinaryOperatorType.Modulus;
				case "<<": return BinaryOperatorType.ShiftLeft;
				case ">>": return BinaryOperatorType.ShiftRight;
			}
			return BinaryOperatorType.None;
		}
		/// <summary>
		/// An operator without its operand ("1 +") does not parse.
		/// </summary>
		static void Require(Expression left, Expression right)
		{
			if (left == null || right == null)
				throw new FormatException("An operand is expected.");
		}
		protected override Expression CreateBinaryOperatorExpression(Expression left, Token token, Expression right)
		{
			Require(left, right);
			return base.CreateBinaryOperatorExpression(left, token, right);
		}
		protected override Expression CreateNullCoalescingOperator(Expression left, Token token, Expression right)
		{
			Require(left, right);
			return base.CreateNullCoalescingOperator(left, token, right);
		}
		protected override Expression ParseAssignmentExpression(TokenQueueBase queue, Expression expression)
		{
			Expression result = base.ParseAssignmentExpression(queue, expression);
			// Both sides are checked only when the base actually built an assignment, so "x ="
			// with nothing after it throws, while an expression with no assignment passes through
			// unchanged.
			if (result is AssignmentExpression)
				Require(expression, ((AssignmentExpression)result).RightSide);
			return result;
		}
		protected override Expression CreateLogicalOperation(Expression left, Token token, Expression right)
		{
			Require(left, right);
			LogicalOperation result = (LogicalOperation)base.CreateLogicalOperation(left, token, right);
			// BinaryOperator is derived from LogicalOperator, so the node reports its operator
			// through both properties.
			result.BinaryOperator = LogicalOperation.GetBinaryOperatorType(result.LogicalOperator);
			return result;
		}
		protected override Expression CreateRelationalOperation(Expression left, Token token, Expression right)
		{
			Require(left, right);
			Expression result = base.CreateRelationalOperation(left, token, right);
			// The base result is not assumed to be a RelationalOperation; BinaryOperator is filled
			// in only when the cast succeeds.
			RelationalOperation relation = result as RelationalOperation;
			if (relation != null)
				relation.BinaryOperator = RelationalOperation.GetBinaryOperatorType(relation.RelationalOperator);
			return result;
		}
		protected override TypeCheck CreateTypeCheckOperator(Expression left, Token token, Expression right)
		{
			// Every type check built here reports BinaryOperatorType.Is, whatever the token was.
			TypeCheck result = new TypeCheck(left, token, right);
			result.BinaryOperator = BinaryOperatorType.Is;
			return result;
		}
		/// <summary>
		/// "&gt;&gt;" is two '&gt;' tokens (so that "List&lt;List&lt;int&gt;&gt;" closes twice); as an
		/// operator they must touch.
		/// </summary>
		protected override Token ParseShiftOperator(TokenQueueBase queue)
		{
			Token token = queue.CurrentToken;
			if (token == null)
				return null;
			// '<<' arrives as a single token, so only '>>' has to be joined from two tokens.
			if (token.Type == Token.DOUBLE_LESS_THAN)
				return queue.Dequeue();
			Token next = queue.NextToken;
			// Requiring the first token's end to equal the second's start rejects "> >", so two
			// '>' with a space between them never form a shift.
			if (token.Type == Token.GREATER_THAN && next != null && next.Type == Token.GREATER_THAN && token.Range.End == next.Range.Start)
			{
				queue.Dequeue();
				queue.Dequeue();
				// The new token spans from the first '>' to the second, so ranges built from it
				// cover both characters.
				return new Token(token.StartPosition, next.EndPosition, token.Line, token.Column, next.EndLine, next.EndColumn, Token.DOUBLE_GREATER_THAN, ">>");
			}
			// Null tells the caller that no shift operator is present; nothing has been consumed.
			return null;
		}
		/// <summary>
		/// "is" and "as" take a type on their right.
		/// </summary>
		protected override Expression ParseRelationalTail(TokenQueueBase queue, Expression expression)
		{
			Token token = queue.CurrentToken;
			if (token != null && (IsTypeCheckOperator(token) || IsConditionalTypeCheckOperator(token)))
			{
				queue.Dequeue();
				// The right operand is parsed as a type rather than an expression, so in "x is
				// List<int>" the '<' and '>' are not read as comparisons.
				TypeReferenceExpression type = ParseTypeReferenceExpression(queue);
				// Recursing on the new node lets a chain such as "a is T as U" fold from left to
				// right.
				return ParseRelationalTail(queue, CreateRelationalOperation(expression, token, type));
			}
			return base.ParseRelationalTail(queue, expression);
		}
		protected override Expression ParseConditionalTail(TokenQueueBase queue, Expression expression)
		{
			// Without a '?' the expression passes through untouched; a null left side also returns
			// here, so no conditional is built without a condition.
			if (expression == null || !queue.CurrentTokenMatches(Token.QUESTION))
				return expression;
			queue.Dequeue();
			ConditionalExpression result = new ConditionalExpression();
			result.Condition = expression;
			// Both branches are parsed as full expressions through Parse.
			result.TrueExpression = Parse(queue);
			// A missing ':' is passed over without error; the Require below throws only when a
			// branch came back null.
			if (queue.CurrentTokenMatches(Token.COLON))
				queue.Dequeue();
			result.FalseExpression = Parse(queue);
			Require(result.TrueExpression, result.FalseExpression);
			// The range runs from the start of the condition to the last token consumed by the
			// false branch.
			result.SetStart(expression.Range);
			result.SetEnd(queue.LastDequeuedToken);
			return result;
		}
		protected override SourceRange ParseNullableTypeModifier(TokenQueueBase queue)
		{
			// Returns SourceRange.Empty when no '?' follows; otherwise it consumes the '?' and
			// returns its range.
			if (!queue.CurrentTokenMatches(Token.QUESTION))
				return SourceRange.Empty;
			return queue.Dequeue().Range.Clone();
		}
		protected override TypeReferenceExpressionCollection ParseGenericTypeArguments(TokenQueueBase queue)
		{
			// Null, rather than an empty collection, means no '<' was present, so callers can tell
			// "M" apart from "M<>", which yields an empty collection.
			if (!queue.CurrentTokenMatches(Token.LESS_THAN))
				return null;
			queue.Dequeue();
			TypeReferenceExpressionCollection result = new TypeReferenceExpressionCollection();
			// Each argument is a full type reference, so nested generics recurse; the inner '>' of
			// "List<List<int>>" closes the inner list because '>>' is two tokens.
			while (queue.Count > 0 && !queue.CurrentTokenMatches(Token.GREATER_THAN))
			{
				TypeReferenceExpression argument = ParseTypeReferenceExpression(queue);
				if (argument == null)
					break;
				result.Add(argument);
				if (!queue.CurrentTokenMatches(Token.COMMA))
					break;
				queue.Dequeue();
			}
			// A missing '>' is not reported; the collection holds whatever arguments parsed.
			if (queue.CurrentTokenMatches(Token.GREATER_THAN))
				queue.Dequeue();
			return result;
		}
		#endregion

		#region Operands
		/// <summary>
		/// Both overloads set the start from the given token or range and the end from the last
		/// dequeued token, so they must be called after the element's last token is consumed.
		/// </summary>
		static T At<T>(T element, Token start, TokenQueueBase queue) where T : LanguageElement
		{
			element.SetStart(start);
			element.SetEnd(queue.LastDequeuedToken);
			return element;
		}
		static T At<T>(T element, SourceRange start, TokenQueueBase queue) where T : LanguageElement
		{
			element.SetStart(start);
			element.SetEnd(queue.LastDequeuedToken);
			return element;
		}
		/// <summary>
		/// Turns a null from Parse into FormatException where the grammar demands an expression,
		/// such as inside parentheses or in a query clause.
		/// </summary>
		Expression ParseRequired(TokenQueueBase queue)
		{
			Expression result = Parse(queue);
			if (result == null)
				throw new FormatException("An expression is expected.");
			return result;
		}
		protected override Expression ParseUnaryExpression(TokenQueueBase queue)
		{
			Token token = queue.CurrentToken;
			if (token == null)
				return null;
			switch (token.Type)
			{
				case CSharpParser.NOT:
					queue.Dequeue();
					// Prefix operators recurse into ParseUnaryExpression, so "!!x" and "-(int)y"
					// nest from right to left.
					return CreateLogicalInversion(token, ParseUnaryExpression(queue));
				case Token.PLUS:
				case Token.MINUS:
				case CSharpParser.TILDE:
				case Token.ASTERIX:
				case Token.BITWISE_AND:
					{
						queue.Dequeue();
						Expression operand = ParseUnaryExpression(queue);
						// '&' in prefix position is address-of and gets its own node; the other
						// four operators share UnaryOperatorExpression.
						if (token.Type == Token.BITWISE_AND)
						{
							AddressOfExpression address = new AddressOfExpression();
							address.Expression = operand;
							return At(address, token, queue);
						}
						UnaryOperatorExpression result = new UnaryOperatorExpression();
						// A token that reaches this point and is not '+', '-' or '*' can only be
						// '~', so BitwiseNot is the last choice.
						result.Operator = token.Type == Token.PLUS ? UnaryOperatorType.Plus : token.Type == Token.MINUS ? UnaryOperatorType.Minus : token.Type == Token.ASTERIX ? UnaryOperatorType.Indirection : UnaryOperatorType.BitwiseNot;
						result.Name = token.Value;
						result.Expression = operand;
						return At(result, token, queue);
					}
				case CSharpParser.INCREMENT:
				case CSharpParser.DECREMENT:
					{
						queue.Dequeue();
						Expression operand = ParseUnaryExpression(queue);
						if (token.Type == CSharpParser.INCREMENT)
						{
							UnaryIncrement increment = new UnaryIncrement();
							increment.Expression = operand;
							return At(increment, token, queue);
						}
						UnaryDecrement decrement = new UnaryDecrement();
						decrement.Expression = operand;
						return At(decrement, token, queue);
					}
				case CSharpParser.KEYWORD:
					// ref and out wrap the operand that follows, as in the call argument "ref x";
					// any other keyword falls through to ParsePrimaryExpression.
					if (token.Value == "ref" || token.Value == "out")
					{
						queue.Dequeue();
						ArgumentDirectionExpression argument = new ArgumentDirectionExpression();
						argument.Direction = token.Value == "ref" ? ArgumentDirection.Ref : ArgumentDirection.Out;
						argument.Expression = ParseUnaryExpression(queue);
						return At(argument, token, queue);
					}
					break;
				case Token.IDENTIFIER:
					// await is an identifier token and counts only when a name, keyword or '('
					// follows; the word is dropped and only its operand is returned, so the tree
					// has no await node.
					if (token.Value == "await" && queue.NextToken != null && (queue.NextToken.Type == Token.IDENTIFIER || queue.NextToken.Type == CSharpParser.KEYWORD || queue.NextToken.Type == Token.OPEN_PAREN))
					{
						queue.Dequeue();
						return ParseUnaryExpression(queue);
					}
					break;
				case Token.OPEN_PAREN:
					// Only a parenthesis that IsCast accepts becomes a cast; any other parenthesis
					// falls through to ParsePrimaryExpression as a grouping or a lambda head.
					if (IsCast(queue))
					{
						queue.Dequeue();
						TypeCastExpression cast = new TypeCastExpression();
						cast.TypeReference = ParseTypeReferenceExpression(queue);
						// Consumes the ')' that IsCast found after the type.
						queue.Dequeue();
						cast.Target = ParseUnaryExpression(queue);
						return At(cast, token, queue);
					}
					break;
			}
			// Every operand that is not a prefix form goes through the primary parser and then
			// through its tail of '.', calls, indexers and postfix operators.
			return ParsePrimaryExpressionTail(queue, ParsePrimaryExpression(queue));
		}
		/// <summary>
		/// "(T)x": a type in parentheses followed by an operand.
		/// </summary>
		bool IsCast(TokenQueueBase queue)
		{
			// The result of ScanType is used as the index just past the type that starts after
			// '('; for a cast, that token must be ')'.
			int end = CSharpParser.ScanType(queue, 1);
			if (end < 0 || queue.LookUpToken(end) == null || queue.LookUpToken(end).Type != Token.CLOSE_PAREN)
				return false;
			Token next = queue.LookUpToken(end + 1);
			if (next == null)
				return false;
			// A single built-in type such as "(int)" is a cast unless '.', ')', ';' or ','
			// follows, so "(int)-1" is a cast, while "(x)-1" is a subtraction because '-' is not
			// in the list below.
			if (end == 2 && CSharpParser.IsStandardType(queue.LookUpToken(1)))
				return next.Type != Token.DOT && next.Type != Token.CLOSE_PAREN && next.Type != Token.SEMICOLON && next.Type != Token.COMMA;
			// For any other type, the next token must clearly start an operand; for example,
			// "(a)(b)" is a cast because '(' follows, but "(a) + b" is not.
			switch (next.Type)
			{
				case Token.IDENTIFIER: case Token.NUMBER: case Token.STRING: case Token.CHAR: case Token.OPEN_PAREN:
				case CSharpParser.NOT: case CSharpParser.TILDE:
					return true;
				case CSharpParser.KEYWORD:
					// Keywords that can begin an operand count, and so do built-in type names.
					return Array.IndexOf(new string[] { "this", "base", "new", "typeof", "true", "false", "null", "default", "checked", "unchecked", "sizeof", "delegate" }, next.Value) >= 0
						|| CSharpParser.IsStandardType(next);
			}
			return false;
		}
		protected override Expression ParsePrimaryExpression(TokenQueueBase queue)
		{
			Token token = queue.CurrentToken;
			if (token == null)
				return null;
			// Literals are tested before the keyword branch because true, false and null are
			// keyword tokens.
			if (IsLiteral(token))
			{
				queue.Dequeue();
				return CreateLiteral(token);
			}
			switch (token.Type)
			{
				case Token.IDENTIFIER:
					{
						// An identifier followed directly by '=>' is a one-parameter lambda, such
						// as "x => x + 1".
						if (queue.NextToken != null && queue.NextToken.Type == CSharpParser.LAMBDA)
							return ParseLambda(queue);
						// from is contextual: it starts a query only when QueryAhead sees "from x
						// in" or "from T x in", so a variable named from stays an ordinary name.
						if (token.Value == "from" && QueryAhead(queue))
							return ParseQuery(queue);
						// async is consumed only when LambdaAhead finds a lambda right after it,
						// and the modifier is not recorded on the lambda.
						if (token.Value == "async" && queue.NextToken != null && (queue.NextToken.Type == Token.OPEN_PAREN || queue.NextToken.Type == Token.IDENTIFIER) && LambdaAhead(queue, 1))
						{
							queue.Dequeue();
							return ParseLambda(queue);
						}
						queue.Dequeue();
						ElementReferenceExpression reference = new ElementReferenceExpression(token.EscapedValue, token.Range.Clone());
						reference.SetRange(token.Range.Clone());
						// A following '<' is taken as type arguments only when
						// ParseMethodTypeArguments finds '(' or '.' after the closing '>', so "a <
						// b" stays a comparison.
						ParseMethodTypeArguments(queue, reference);
						return reference;
					}
				case Token.OPEN_PAREN:
					{
						// LambdaAhead scans to the matching ')' and checks for '=>'; if there is
						// none, the parenthesis is a grouping and its content is required.
						if (LambdaAhead(queue, 0))
							return ParseLambda(queue);
						queue.Dequeue();
						ParenthesizedExpression result = new ParenthesizedExpression(ParseRequired(queue));
						// A missing ')' is not reported.
						if (queue.CurrentTokenMatches(Token.CLOSE_PAREN))
							queue.Dequeue();
						return At(result, token, queue);
					}
				case CSharpParser.KEYWORD:
					break;
				default:
					return null;
			}
			// Built-in type keywords such as int or string become type references, so a member
			// access like "int.Parse" is added by the tail parser.
			if (CSharpParser.IsStandardType(token))
			{
				queue.Dequeue();
				TypeReferenceExpression type = new TypeReferenceExpression(token.Value, token.Range);
				type.NameRange = token.Range.Clone();
				return type;
			}
			switch (token.Value)
			{
				case "this":
					queue.Dequeue();
					return new ThisReferenceExpression(token.Value, token.Range);
				case "base":
					queue.Dequeue();
					return new BaseReferenceExpression(token.Value, token.Range);
				case "new":
					// ParseCreation consumes the 'new' itself.
					return ParseCreation(queue);
				case "typeof":
				case "sizeof":
				case "default":
					{
						queue.Dequeue();
						if (!queue.CurrentTokenMatches(Token.OPEN_PAREN))
							return null;
						queue.Dequeue();
						TypeReferenceExpression type = ParseTypeReferenceExpression(queue);
						if (queue.CurrentTokenMatches(Token.CLOSE_PAREN))
							queue.Dequeue();
						// All three keywords share the "(type)" parse; only the node that is built
						// differs.
						if (token.Value == "typeof")
						{
							TypeOfExpression result = new TypeOfExpression();
							result.TypeReference = type;
							return At(result, token, queue);
						}
						if (token.Value == "sizeof")
						{
							SizeOfExpression result = new SizeOfExpression();
							result.TypeReference = type;
							return At(result, token, queue);
						}
						DefaultValueExpression value = new DefaultValueExpression();
						value.TypeReference = type;
						return At(value, token, queue);
					}
				case "checked":
				case "unchecked":
					{
						queue.Dequeue();
						if (!queue.CurrentTokenMatches(Token.OPEN_PAREN))
							return null;
						queue.Dequeue();
						// checked and unchecked wrap a required expression rather than a type.
						Expression inner = ParseRequired(queue);
						if (queue.CurrentTokenMatches(Token.CLOSE_PAREN))
							queue.Dequeue();
						if (token.Value == "checked")
						{
							CheckedExpression result = new CheckedExpression();
							result.Expression = inner;
							return At(result, token, queue);
						}
						UncheckedExpression other = new UncheckedExpression();
						other.Expression = inner;
						return At(other, token, queue);
					}
				case "delegate":
					{
						queue.Dequeue();
						AnonymousMethodExpression method = new AnonymousMethodExpression();
						if (queue.CurrentTokenMatches(Token.OPEN_PAREN))
							ParseLambdaParameters(queue, method, true);
						// The body is parsed by the owning CSharpParser; only the start of the
						// node is set here.
						CSharp.ParseBlock(method, queue);
						method.SetStart(token);
						return method;
					}
			}
			// Any other keyword is not an operand here, and null is returned without consuming it.
			return null;
		}
		/// <summary>
		/// "M&lt;T&gt;(" : type arguments of a generic method call.
		/// </summary>
		void ParseMethodTypeArguments(TokenQueueBase queue, ReferenceExpressionBase reference)
		{
			if (!queue.CurrentTokenMatches(Token.LESS_THAN))
				return;
			// ScanTypeArguments only looks ahead; the arguments are parsed only when '(' or '.'
			// follows them, as in "M<int>(x)" or "List<int>.Empty", so "a < b > c" stays
			// relational.
			int end = CSharpParser.ScanTypeArguments(queue, 0);
			if (end < 0 || queue.LookUpToken(end) == null || queue.LookUpToken(end).Type != Token.OPEN_PAREN && queue.LookUpToken(end).Type != Token.DOT)
				return;
			reference.TypeArguments = ParseGenericTypeArguments(queue);
			// The reference's range is widened to cover the closing '>'.
			reference.SetEnd(queue.LastDequeuedToken);
		}
		protected override Expression ParsePrimaryExpressionTail(TokenQueueBase queue, Expression expression)
		{
			// The loop builds chains such as "a.b[0]++" from left to right, with each step
			// wrapping the expression built so far.
			while (expression != null && queue.Count > 0)
			{
				Token token = queue.CurrentToken;
				switch (token.Type)
				{
					case Token.DOT:
					case Token.DOUBLE_COLON:
					case CSharpParser.POINTER_ARROW:
						{
							queue.Dequeue();
							Token name = queue.CurrentToken;
							// A keyword is accepted as the member name as well as an identifier.
							if (name == null || name.Type != Token.IDENTIFIER && name.Type != CSharpParser.KEYWORD)
								return expression;
							queue.Dequeue();
							// For "alias::Name" with an unqualified left side, the left name
							// becomes a QualifiedAliasExpression, and the alias "global" is
							// flagged with IsGlobal.
							if (token.Type == Token.DOUBLE_COLON && expression is ElementReferenceExpression && ((ElementReferenceExpression)expression).Qualifier == null)
							{
								QualifiedAliasExpression alias = new QualifiedAliasExpression(expression.Name);
								alias.IsGlobal = expression.Name == "global";
								alias.NameRange = expression.NameRange;
								alias.SetRange(expression.Range);
								expression = alias;
							}
							// '.', '::' and '->' all produce the same QualifiedElementReference;
							// which of the three operators was used is not kept.
							ElementReferenceExpression reference = new QualifiedElementReference(expression, name.EscapedValue, name.Range.Clone());
							reference.AddNode(expression);
							reference.SetStart(expression.Range);
							reference.SetEnd(name);
							ParseMethodTypeArguments(queue, reference);
							expression = reference;
							continue;
						}
					case Token.OPEN_PAREN:
						// The result of ParseMethodCallExpression is returned directly, so this
						// loop does not continue past the call.
						return ParseMethodCallExpression(expression, queue);
					case Token.OPEN_BRACKET:
						{
							queue.Dequeue();
							IndexerExpression indexer = new IndexerExpression();
							indexer.Qualifier = expression;
							// Indexer arguments reuse ParseExpressionList, which stops at ']'.
							foreach (Expression argument in ParseExpressionList(queue))
								indexer.AddArgument(argument);
							if (queue.CurrentTokenMatches(Token.CLOSE_BRACKET))
								queue.Dequeue();
							expression = At(indexer, expression.Range, queue);
							continue;
						}
					case CSharpParser.INCREMENT:
						{
							queue.Dequeue();
							UnaryIncrement increment = new UnaryIncrement();
							// Postfix ++ and -- reuse the prefix node types, with IsPostOperator
							// set.
							increment.IsPostOperator = true;
							increment.Expression = expression;
							expression = At(increment, expression.Range, queue);
							continue;
						}
					case CSharpParser.DECREMENT:
						{
							queue.Dequeue();
							UnaryDecrement decrement = new UnaryDecrement();
							decrement.IsPostOperator = true;
							decrement.Expression = expression;
							expression = At(decrement, expression.Range, queue);
							continue;
						}
				}
				// Any other token ends the tail.
				break;
			}
			return expression;
		}
		static PrimitiveExpression CreateLiteral(Token token)
		{
			PrimitiveExpression result;
			string text = token.Value;
			switch (token.Type)
			{
				case Token.STRING:
					result = new PrimitiveExpression(UnquoteString(text), PrimitiveType.String);
					break;
				case Token.CHAR:
					{
						// A char token keeps its quotes; the text between them is unescaped and
						// its first character taken, so "'\t'" gives a tab and an empty "''" gives
						// '\0'.
						string value = Unescape(text.Length >= 2 ? text.Substring(1, text.Length - 2) : String.Empty);
						result = new PrimitiveExpression(value.Length > 0 ? value[0] : '\0', PrimitiveType.Char);
						break;
					}
				case Token.NUMBER:
					result = CreateNumber(text);
					break;
				default:
					// Only true, false and null reach this point, as IsLiteral allows.
					if (text == "null")
						result = new PrimitiveExpression(null, PrimitiveType.Object);
					else
						result = new PrimitiveExpression(text == "true", PrimitiveType.Boolean);
					break;
			}
			// The source spelling is kept as Name next to the parsed value.
			result.Name = text;
			result.NameRange = token.Range.Clone();
			result.SetRange(token.Range.Clone());
			return result;
		}
		static PrimitiveExpression CreateNumber(string text)
		{
			// Lowercasing means the 0x prefix and the suffixes are matched only once, and '_'
			// separators are removed first; for example, "1_000UL" becomes "1000ul".
			string lower = text.ToLowerInvariant().Replace("_", "");
			try
			{
				if (lower.StartsWith("0x"))
				{
					// Any mix of u and l suffix letters is trimmed before the hex digits are
					// parsed.
					string digits = lower.Substring(2).TrimEnd('u', 'l');
					ulong hex = UInt64.Parse(digits, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
					// Hex literals take the smallest of int, uint and long that holds the value;
					// 0xFFFFFFFF is 4294967295, which is above Int32.MaxValue but within UInt32,
					// so it becomes uint.
					if (lower.EndsWith("l") || hex > UInt32.MaxValue)
						return new PrimitiveExpression((long)hex, PrimitiveType.Int64);
					return hex > Int32.MaxValue ? new PrimitiveExpression((uint)hex, PrimitiveType.UInt32) : new PrimitiveExpression((int)hex, PrimitiveType.Int32);
				}
				// Suffixes are checked in the order m, f, d; a '.' or 'e' without a suffix means
				// double, so "1e3" becomes 1000.0.
				if (lower.EndsWith("m"))
					return new PrimitiveExpression(Decimal.Parse(lower.TrimEnd('m'), NumberStyles.Float, CultureInfo.InvariantCulture), PrimitiveType.Decimal);
				if (lower.EndsWith("f"))
					return new PrimitiveExpression(Single.Parse(lower.TrimEnd('f'), NumberStyles.Float, CultureInfo.InvariantCulture), PrimitiveType.Single);
				if (lower.EndsWith("d") || lower.IndexOf('.') >= 0 || lower.IndexOf('e') >= 0)
					return new PrimitiveExpression(Double.Parse(lower.TrimEnd('d'), NumberStyles.Float, CultureInfo.InvariantCulture), PrimitiveType.Double);
				string integer = lower.TrimEnd('u', 'l');
				ulong number = UInt64.Parse(integer, CultureInfo.InvariantCulture);
				// ul or lu gives ulong, l gives long, and u gives uint; without a suffix the size
				// decides, so 3000000000 exceeds Int32.MaxValue and becomes uint.
				if (lower.EndsWith("ul") || lower.EndsWith("lu"))
					return new PrimitiveExpression(number, PrimitiveType.UInt64);
				if (lower.EndsWith("l") || number > UInt32.MaxValue)
					return new PrimitiveExpression((long)number, PrimitiveType.Int64);
				if (lower.EndsWith("u") || number > Int32.MaxValue)
					return new PrimitiveExpression((uint)number, PrimitiveType.UInt32);
				return new PrimitiveExpression((int)number, PrimitiveType.Int32);
			}
			catch (FormatException)
			{
				// Text that fails to parse or overflows comes back as PrimitiveType.Unknown with
				// its original spelling instead of throwing.
				return new PrimitiveExpression(text, PrimitiveType.Unknown);
			}
			catch (OverflowException)
			{
				return new PrimitiveExpression(text, PrimitiveType.Unknown);
			}
		}
		static string UnquoteString(string text)
		{
			// Everything before the first '"' is prefix; an '@' there marks a verbatim string,
			// where only doubled quotes are undone, so @"a""b" becomes a"b.
			int quote = text.IndexOf('"');
			bool verbatim = text.Substring(0, Math.Max(quote, 0)).IndexOf('@') >= 0;
			// The body drops the opening quote and the final character; text too short for that
			// gives an empty string.
			string body = text.Length - quote >= 2 ? text.Substring(quote + 1, text.Length - quote - 2) : String.Empty;
			return verbatim ? body.Replace("\"\"", "\"") : Unescape(body);
		}
		static string Unescape(string text)
		{
			// Text without a backslash is returned as it is, without building a new string.
			if (text.IndexOf('\\') < 0)
				return text;
			StringBuilder result = new StringBuilder();
			for (int i = 0; i < text.Length; i++)
			{
				char ch = text[i];
				// A lone backslash at the very end is kept as a plain character.
				if (ch != '\\' || i + 1 >= text.Length)
				{
					result.Append(ch);
					continue;
				}
				ch = text[++i];
				switch (ch)
				{
					case 'n': result.Append('\n'); break;
					case 'r': result.Append('\r'); break;
					case 't': result.Append('\t'); break;
					case '0': result.Append('\0'); break;
					case 'a': result.Append('\a'); break;
					case 'b': result.Append('\b'); break;
					case 'f': result.Append('\f'); break;
					case 'v': result.Append('\v'); break;
					case 'u':
					case 'x':
						{
							int length = 0;
							while (length < 4 && i + 1 + length < text.Length && Uri.IsHexDigit(text[i + 1 + length]))
								length++;
							if (length == 0)
							{
								result.Append(ch);
								break;
							}
							result.Append((char)Convert.ToInt32(text.Substring(i + 1, length), 16));
							i += length;
							break;
						}
					// Any other escaped character stands for itself, which covers \\, \' and \".
					default: result.Append(ch); break;
				}
			}
			return result.ToString();
		}
		#endregion

		#region Queries
		/// <summary>
		/// "from x in" or "from T x in" at the current token.
		/// </summary>
		bool QueryAhead(TokenQueueBase queue)
		{
			// Two shapes count: a single token after from followed by in ("from x in", where end
			// is 2), or a type followed by an identifier and in ("from int x in"); anything else
			// leaves from as a name.
			int end = CSharpParser.ScanType(queue, 1);
			return end == 2 && CSharpParser.IsKeyword(queue.LookUpToken(2), "in")
				|| end > 1 && IsIdentifier(queue.LookUpToken(end)) && CSharpParser.IsKeyword(queue.LookUpToken(end + 1), "in");
		}
		static void ExpectWord(TokenQueueBase queue, string word)
		{
			// Contextual words such as on, equals and by are matched with IsWord and consumed;
			// when one is missing, FormatException names it.
			if (!CSharpParser.IsWord(queue.CurrentToken, word))
				throw new FormatException("'" + word + "' is expected.");
			queue.Dequeue();
		}
		QueryIdent ParseQueryIdent(TokenQueueBase queue)
		{
			Token name = queue.CurrentToken;
			if (!IsIdentifier(name))
				throw new FormatException("A range variable is expected.");
			queue.Dequeue();
			QueryIdent ident = new QueryIdent(name.Value);
			ident.NameRange = name.Range.Clone();
			ident.SetRange(name.Range.Clone());
			return ident;
		}
		/// <summary>
		/// "[T] x in source".
		/// </summary>
		InExpression ParseIn(TokenQueueBase queue)
		{
			Token first = queue.CurrentToken;
			// When in follows the very next token, the current token is the range variable and no
			// type is parsed; otherwise a type comes first, as in "from int x in".
			TypeReferenceExpression type = CSharpParser.IsKeyword(queue.NextToken, "in") ? null : ParseTypeReferenceExpression(queue);
			QueryIdent ident = ParseQueryIdent(queue);
			if (type != null)
				ident.MemberTypeReference = type;
			if (!CSharpParser.IsKeyword(queue.CurrentToken, "in"))
				throw new FormatException("'in' is expected.");
			queue.Dequeue();
			InExpression result = new InExpression();
			result.QueryIdent = ident;
			result.Expression = ParseRequired(queue);
			return At(result, first, queue);
		}
		/// <summary>
		/// A query: its clauses (from, let, where, join ... on ... equals ... [into], orderby,
		/// select [into] and group ... by ... [into]; it ends at a select or group without "into") as
		/// detail nodes, and, when a language service gives the translation's language rules, the
		/// calls QueryExpressionTranslator rewrites a copy of it into as its Translation.
		/// </summary>
		Expression ParseQuery(TokenQueueBase queue)
		{
			Token start = queue.CurrentToken;
			QueryExpression query = new QueryExpression();
			// ended becomes true after a select or group that is not followed by into; every other
			// clause keeps the loop going.
			bool ended = false;
			while (!ended)
			{
				Token token = queue.CurrentToken;
				Expression clause;
				if (CSharpParser.IsWord(token, "from"))
				{
					queue.Dequeue();
					FromExpression from = new FromExpression();
					from.AddInExpression(ParseIn(queue));
					clause = from;
				}
				else if (CSharpParser.IsWord(token, "let"))
				{
					queue.Dequeue();
					LetExpression let = new LetExpression();
					QueryIdent ident = ParseQueryIdent(queue);
					if (!queue.CurrentTokenMatches(Token.ASSIGN))
						throw new FormatException("'=' is expected.");
					queue.Dequeue();
					ident.Expression = ParseRequired(queue);
					let.AddDeclaration(At(ident, ident.Range, queue));
					clause = let;
				}
				else if (CSharpParser.IsWord(token, "where"))
				{
					queue.Dequeue();
					WhereExpression where = new WhereExpression();
					where.WhereClause = ParseRequired(queue);
					clause = where;
				}
				else if (CSharpParser.IsWord(token, "join"))
				{
					queue.Dequeue();
					InExpression inExpr = ParseIn(queue);
					ExpectWord(queue, "on");
					Expression outerKey = ParseRequired(queue);
					ExpectWord(queue, "equals");
					EqualsExpression equals = new EqualsExpression(outerKey, ParseRequired(queue));
					At(equals, outerKey.Range, queue);
					// Whether into follows the equals keys decides between JoinIntoExpression and
					// JoinExpression.
					JoinExpressionBase join = CSharpParser.IsWord(queue.CurrentToken, "into") ? (JoinExpressionBase)new JoinIntoExpression() : new JoinExpression();
					join.InExpression = inExpr;
					join.AddEqualsExpression(equals);
					if (join is JoinIntoExpression)
					{
						queue.Dequeue();
						((JoinIntoExpression)join).AddIntoElement(ParseQueryIdent(queue));
					}
					clause = join;
				}
				else if (CSharpParser.IsWord(token, "orderby"))
				{
					queue.Dequeue();
					OrderByExpression orderBy = new OrderByExpression();
					// Orderings repeat while a ',' follows; the Dequeue in the loop condition
					// returns that comma, so it serves only to advance.
					do
					{
						Token first = queue.CurrentToken;
						OrderingExpression ordering = new OrderingExpression();
						ordering.Ordering = ParseRequired(queue);
						// Without ascending or descending, the ordering keeps its default Order.
						if (CSharpParser.IsWord(queue.CurrentToken, "ascending") || CSharpParser.IsWord(queue.CurrentToken, "descending"))
							ordering.Order = queue.Dequeue().Value == "descending" ? OrderingDirection.Descending : OrderingDirection.Ascending;
						orderBy.AddOrdering(At(ordering, first, queue));
					}
					while (queue.CurrentTokenMatches(Token.COMMA) && queue.Dequeue() != null);
					clause = orderBy;
				}
				else if (CSharpParser.IsWord(token, "select"))
				{
					queue.Dequeue();
					SelectExpression select = new SelectExpression();
					select.AddReturnedElement(ParseRequired(queue));
					clause = select;
					// A select followed by into does not end the query; the next pass reads the
					// into as a continuation.
					ended = !CSharpParser.IsWord(queue.CurrentToken, "into");
				}
				else if (CSharpParser.IsWord(token, "into") && query.DetailNodes[query.DetailNodeCount - 1] is SelectExpression)
				{
					// into is read as a continuation here only directly after a select; group and
					// join read their own into inside their branches.
					queue.Dequeue();
					IntoExpression continuation = new IntoExpression();
					continuation.IntoTarget = ParseQueryIdent(queue);
					clause = continuation;
				}
				else if (CSharpParser.IsWord(token, "group"))
				{
					queue.Dequeue();
					GroupByExpression group = new GroupByExpression();
					group.AddGroupElement(ParseRequired(queue));
					ExpectWord(queue, "by");
					group.AddByElement(ParseRequired(queue));
					ended = !CSharpParser.IsWord(queue.CurrentToken, "into");
					if (!ended)
					{
						queue.Dequeue();
						group.AddIntoElement(ParseQueryIdent(queue));
					}
					clause = group;
				}
				else
					throw new FormatException("A query clause is expected.");
				// Each clause's range runs from its first word to the last token it consumed.
				query.AddDetailNode(At(clause, token, queue));
			}
			At(query, start, queue);
			// Translate receives query.Clone() rather than query itself, and its result is kept
			// only if it is an Expression.
			if (ParserServices.HasLanguageService)
				query.Translation = new QueryExpressionTranslator().Translate((LanguageElement)query.Clone()) as Expression;
			return query;
		}
		#endregion

		#region Creation
		/// <summary>
		/// "new T(args) { init }", "new T[n] { ... }", "new[] { ... }", "new { A = 1 }".
		/// </summary>
		Expression ParseCreation(TokenQueueBase queue)
		{
			// Consumes 'new'; the next token picks the form: '{' means an anonymous type, '[' an
			// implicitly typed array, and anything else a named type.
			Token start = queue.Dequeue();
			if (queue.CurrentTokenMatches(Token.OPEN_BRACE))
			{
				ObjectCreationExpression anonymous = new ObjectCreationExpression();
				anonymous.ObjectInitializer = ParseObjectInitializer(queue);
				return At(anonymous, start, queue);
			}
			if (queue.CurrentTokenMatches(Token.OPEN_BRACKET))
			{
				ArrayCreateExpression implicitArray = new ArrayCreateExpression();
				implicitArray.BaseType = new TypeReferenceExpression((TypeReferenceExpression)null, 1);
				// Everything between new and '{', such as "[]" or "[,]", is skipped without being
				// read.
				while (queue.Count > 0 && !queue.CurrentTokenMatches(Token.OPEN_BRACE))
					queue.Dequeue();
				implicitArray.Initializer = ParseArrayInitializer(queue);
				return At(implicitArray, start, queue);
			}
			TypeReferenceExpression type = ParseTypeReferenceExpression(queue);
			if (type == null)
				return null;
			// Array creation is chosen when '[' follows the type or the parsed type is already an
			// array type, as in "new int[] { 1 }".
			if (queue.CurrentTokenMatches(Token.OPEN_BRACKET) || type.IsArrayType)
			{
				ArrayCreateExpression array = new ArrayCreateExpression();
				array.BaseType = type;
				if (queue.CurrentTokenMatches(Token.OPEN_BRACKET))
				{
					queue.Dequeue();
					// Sizes in the first brackets become dimensions; for example, "new int[2, 3]"
					// gives 2 and 3.
					foreach (Expression dimension in ParseExpressionList(queue))
						array.AddDimension(dimension);
					if (queue.CurrentTokenMatches(Token.CLOSE_BRACKET))
						queue.Dequeue();
					// Further bracket groups, as in "new int[2][]", are skipped token by token up
					// to each ']'.
					while (queue.CurrentTokenMatches(Token.OPEN_BRACKET))
						while (queue.Count > 0 && queue.Dequeue().Type != Token.CLOSE_BRACKET)
						{
						}
				}
				if (queue.CurrentTokenMatches(Token.OPEN_BRACE))
					array.Initializer = ParseArrayInitializer(queue);
				return At(array, start, queue);
			}
			ObjectCreationExpression creation = new ObjectCreationExpression();
			creation.ObjectType = type;
			// The creation node takes the type's name and name range.
			creation.Name = type.Name;
			creation.NameRange = type.NameRange.Clone();
			// Arguments and an object initializer are both optional, which covers "new T()", "new
			// T { A = 1 }" and "new T(x) { ... }".
			if (queue.CurrentTokenMatches(Token.OPEN_PAREN))
			{
				queue.Dequeue();
				foreach (Expression argument in ParseExpressionList(queue))
					creation.AddArgument(argument);
				if (queue.CurrentTokenMatches(Token.CLOSE_PAREN))
					queue.Dequeue();
			}
			if (queue.CurrentTokenMatches(Token.OPEN_BRACE))
				creation.ObjectInitializer = ParseObjectInitializer(queue);
			return At(creation, start, queue);
		}
		/// <summary>
		/// "{ A = 1, B = { ... }, item, { k, v } }".
		/// </summary>
		ObjectInitializerExpression ParseObjectInitializer(TokenQueueBase queue)
		{
			ObjectInitializerExpression result = new ObjectInitializerExpression();
			// Consumes the '{'; callers check that it is there before calling.
			Token start = queue.Dequeue();
			while (queue.Count > 0 && !queue.CurrentTokenMatches(Token.CLOSE_BRACE))
			{
				Token token = queue.CurrentToken;
				Expression item;
				// "name =" is a member assignment whose value may be a nested "{ ... }"
				// initializer; any other bare '{' starts a collection element such as "{ k, v }"
				// and is parsed as an array initializer.
				if (token.Type == Token.IDENTIFIER && queue.NextToken != null && queue.NextToken.Type == Token.ASSIGN)
				{
					queue.Dequeue();
					queue.Dequeue();
					MemberInitializerExpression member = new MemberInitializerExpression();
					member.Name = token.Value;
					member.NameRange = token.Range.Clone();
					member.Value = queue.CurrentTokenMatches(Token.OPEN_BRACE) ? (Expression)ParseObjectInitializer(queue) : Parse(queue);
					item = At(member, token, queue);
				}
				else if (token.Type == Token.OPEN_BRACE)
					item = ParseArrayInitializer(queue);
				else
					item = Parse(queue);
				// As in ParseExpressionList, the loop stops when nothing was consumed or when no
				// item came back.
				if (item == null || queue.CurrentToken == token)
					break;
				result.AddInitializer(item);
				if (!queue.CurrentTokenMatches(Token.COMMA))
					break;
				queue.Dequeue();
			}
			if (queue.CurrentTokenMatches(Token.CLOSE_BRACE))
				queue.Dequeue();
			return At(result, start, queue);
		}
		/// <summary>
		/// Whether "( ... ) =&gt;" or "x =&gt;" starts at index.
		/// </summary>
		static bool LambdaAhead(TokenQueueBase queue, int index)
		{
			Token token = queue.LookUpToken(index);
			if (token == null)
				return false;
			if (token.Type == Token.IDENTIFIER)
				return queue.LookUpToken(index + 1) != null && queue.LookUpToken(index + 1).Type == CSharpParser.LAMBDA;
			if (token.Type != Token.OPEN_PAREN)
				return false;
			// Counts parentheses from the '(' at index to its match and then looks for '=>'; a ';'
			// or '{' reached first means no lambda, so "(a, b) => a" qualifies and "(a + b) * c"
			// does not.
			int depth = 0;
			for (int i = index; queue.LookUpToken(i) != null; i++)
			{
				int type = queue.LookUpToken(i).Type;
				if (type == Token.OPEN_PAREN)
					depth++;
				else if (type == Token.CLOSE_PAREN && --depth == 0)
					return queue.LookUpToken(i + 1) != null && queue.LookUpToken(i + 1).Type == CSharpParser.LAMBDA;
				else if (type == Token.SEMICOLON || type == Token.OPEN_BRACE)
					return false;
			}
			return false;
		}
		Expression ParseLambda(TokenQueueBase queue)
		{
			Token start = queue.CurrentToken;
			LambdaExpression lambda = new LambdaExpression();
			// A bare identifier is the single, untyped parameter of "x => ...".
			if (start.Type == Token.IDENTIFIER)
			{
				queue.Dequeue();
				Param parameter = new LambdaImplicitlyTypedParam(start.Value);
				parameter.NameRange = start.Range.Clone();
				parameter.SetRange(start.Range.Clone());
				lambda.AddParameter(parameter);
			}
			else
				ParseLambdaParameters(queue, lambda, false);
			// Consumes the '=>' that the caller's look-ahead found.
			queue.Dequeue();
			lambda.SetStart(start);
			// A '{' body is parsed by the owning CSharpParser's block parser; otherwise the body
			// is one required expression, and its range sets the lambda's end.
			if (queue.CurrentTokenMatches(Token.OPEN_BRACE))
				CSharp.ParseBlock(lambda, queue);
			else
			{
				Expression body = ParseRequired(queue);
				lambda.AddNode(body);
				lambda.SetEnd(body.Range);
			}
			return lambda;
		}
		/// <summary>
		/// "(a, b)" or "(int a, ref T b)" into the lambda's or anonymous method's parameters.
		/// </summary>
		void ParseLambdaParameters(TokenQueueBase queue, Expression owner, bool typed)
		{
			// Consumes '('.
			queue.Dequeue();
			while (queue.Count > 0 && !queue.CurrentTokenMatches(Token.CLOSE_PAREN))
			{
				Token first = queue.CurrentToken;
				ArgumentDirection direction = ArgumentDirection.In;
				if (CSharpParser.IsKeyword(first, "ref") || CSharpParser.IsKeyword(first, "out"))
				{
					queue.Dequeue();
					direction = first.Value == "ref" ? ArgumentDirection.Ref : ArgumentDirection.Out;
				}
				TypeReferenceExpression type = null;
				// For lambdas, a type is parsed only when the parameter has more than one token,
				// so "(a, b)" gives untyped names and "(int a, b)" types only a; anonymous methods
				// always parse a type.
				if (typed || !(queue.NextToken != null && (queue.NextToken.Type == Token.COMMA || queue.NextToken.Type == Token.CLOSE_PAREN)))
					type = ParseTypeReferenceExpression(queue);
				Token name = queue.CurrentToken;
				if (name == null || name.Type != Token.IDENTIFIER)
					throw new FormatException("A parameter name is expected.");
				queue.Dequeue();
				// A lambda parameter without a type becomes LambdaImplicitlyTypedParam, and
				// HasType false records the missing type on either kind of parameter.
				Param parameter = type == null && owner is LambdaExpression ? new LambdaImplicitlyTypedParam(name.Value) : new Param(name.Value);
				parameter.Direction = direction;
				parameter.NameRange = name.Range.Clone();
				if (type != null)
					parameter.MemberTypeReference = type;
				else
					parameter.HasType = false;
				// The parameter's range starts at ref or out when one is present.
				At(parameter, first, queue);
				if (owner is LambdaExpression)
					((LambdaExpression)owner).AddParameter(parameter);
				else
					((AnonymousMethodExpression)owner).AddParameter(parameter);
				if (!queue.CurrentTokenMatches(Token.COMMA))
					break;
				queue.Dequeue();
			}
			if (queue.CurrentTokenMatches(Token.CLOSE_PAREN))
				queue.Dequeue();
		}
		#endregion
	}
}
