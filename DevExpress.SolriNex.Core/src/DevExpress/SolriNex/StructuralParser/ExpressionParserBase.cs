/*
 * Parses source tokens into expression and type-reference trees by recursive descent over one
 * shared TokenQueueBase. Parse reads a unary operand and passes it to ParseExpressionTail, which
 * builds either an assignment or runs ParseTail's fixed chain of operator levels, from
 * multiplicative to conditional. Each level looks at the current token, dequeues a matching
 * operator, parses the right operand with the next tighter level, builds a node through a Create
 * method and recurses, so repeated operators group to the left. Type references follow their own
 * path: a name, then generic, array, pointer and nullable suffixes, then dot or double-colon
 * qualification. Most token predicates and the operand parsers return false or null here, so a
 * subclass must override them, along with the three abstract hooks, before anything is recognized.
 */
using DevExpress.SolriNex.Diagnostics.Parser;
namespace DevExpress.SolriNex.StructuralParser {
  /// <summary>
  /// An abstract class providing services for parsing expressions.
  /// </summary>
  public abstract class ExpressionParserBase : LanguageElementParserBase {
    public ExpressionParserBase(ParserBase parser) : base(parser) { }

    #region Abstract Methods

    /// <summary>
    /// Creates a type check expression.
    /// </summary>
    /// <param name="left">A <see cref="DevExpress.SolriNex.StructuralParser.Expression">Expression</see> object.</param>
    /// <param name="token">A <see cref="DevExpress.SolriNex.StructuralParser.Token">Token</see> object.</param>
    /// <param name="right">A <see cref="DevExpress.SolriNex.StructuralParser.Expression">Expression</see> object.</param>
    /// <returns>A <see cref="DevExpress.SolriNex.StructuralParser.TypeCheck">TypeCheck</see> object.</returns>
    protected abstract TypeCheck CreateTypeCheckOperator(Expression left, Token token, Expression right);

    /// <summary>
    /// Parses the nullable type modifier. (?)
    /// </summary>
    /// <param name="queue">A <see cref="DevExpress.SolriNex.StructuralParser.TokenQueueBase">TokenQueueBase</see> object.</param>
    /// <returns>A <see cref="DevExpress.SolriNex.StructuralParser.SourceRange">SourceRange</see> structure.</returns>
    protected abstract SourceRange ParseNullableTypeModifier(TokenQueueBase queue);

    /// <summary>
    /// Parses the generic type arguments.
    /// </summary>
    /// <param name="queue">A <see cref="DevExpress.SolriNex.StructuralParser.TokenQueueBase">TokenQueueBase</see> object.</param>
    /// <returns>A <see cref="DevExpress.SolriNex.StructuralParser.TypeReferenceExpressionCollection">TypeReferenceExpressionCollection</see> object.</returns>
    protected abstract TypeReferenceExpressionCollection ParseGenericTypeArguments(TokenQueueBase queue);

    #endregion

    #region ExpressionParserBase Members

    /// <summary>
    /// Parses an expression from the specified TokenQueueBase object.
    /// </summary>
    /// <param name="queue">A <see cref="DevExpress.SolriNex.StructuralParser.TokenQueueBase">TokenQueueBase</see> object.</param>
    /// <returns>An <see cref="DevExpress.SolriNex.StructuralParser.Expression">Expression</see> object.</returns>
    public virtual Expression Parse(TokenQueueBase queue) {
      // Stays null when the descent throws. The exception goes to Log.SendException instead of
      // reaching the caller, so callers see a null result rather than an error.
      Expression result = null;
      try {
        // The operand has to be parsed before the tail, because every tail level uses it as the
        // left side of the first operator it finds.
        result = ParseExpressionTail(queue, ParseUnaryExpression(queue));
      } catch (System.Exception ex) {
        Log.SendException(ex);
      }
      return result;
    }

    /// <summary>
    /// Parses a <see cref="DevExpress.SolriNex.StructuralParser.TokenQueueBase">TokenQueueBase</see> containing all tokens up to the specified token type.
    /// </summary>
    /// <param name="queue">A <see cref="DevExpress.SolriNex.StructuralParser.TokenQueueBase">TokenQueueBase</see> object.</param>
    /// <param name="tokenType">An int representing a value of the Token.Type property.</param>
    /// <returns>An <see cref="DevExpress.SolriNex.StructuralParser.Expression">Expression</see> object.</returns>
    public virtual Expression ParseUpToToken(TokenQueueBase queue, int tokenType) {
      // Only the tokens in the queue that QueueUpTo returns are parsed, so the tail levels stop
      // where that queue ends rather than at the first token they do not recognize.
      TokenQueueBase queueNew = queue.QueueUpTo(tokenType);
      return Parse(queueNew);
    }

    /// <summary>
    /// Parses a <see cref="DevExpress.SolriNex.StructuralParser.ISourceReader">ISourceReader</see> object.
    /// </summary>
    /// <param name="reader">A <see cref="DevExpress.SolriNex.StructuralParser.ISourceReader">ISourceReader</see> object.</param>
    /// <returns>An <see cref="DevExpress.SolriNex.StructuralParser.Expression">Expression</see> object.</returns>
    public virtual Expression Parse(ISourceReader reader) {
      // ToTokenQueue turns the reader into tokens, and the result then goes through the same path
      // as a queue passed in directly.
      return this.Parse(ToTokenQueue(reader));
    }

    /// <summary>
    /// Parses a <see cref="DevExpress.SolriNex.StructuralParser.ExpressionCollection">ExpressionCollection</see> object from the specified TokenQueueBase object.
    /// </summary>
    /// <param name="queue">A <see cref="DevExpress.SolriNex.StructuralParser.TokenQueueBase">TokenQueueBase</see> object.</param>
    /// <returns>An <see cref="DevExpress.SolriNex.StructuralParser.ExpressionCollection">ExpressionCollection</see> object.</returns>
    public virtual ExpressionCollection ParseExpressionList(TokenQueueBase queue) {
      // Never null: an empty queue, or a first expression that parses to null, gives an empty
      // collection.
      ExpressionCollection result = new ExpressionCollection();
      if (queue.Count > 0) {
        Expression arg = this.Parse(queue);
        if (arg != null) {
          result.Add(arg);
          // For "a, b, c", a is parsed, the comma is dequeued and the recursive call returns [b,
          // c], so the result is [a, b, c]. The first token that is not a comma, such as a closing
          // bracket, is left in the queue for the caller.
          while (queue.Count > 0 && queue.CurrentToken.Match(Token.COMMA)) {
            queue.Dequeue();
            result.AddRange(ParseExpressionList(queue));
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Parses a type reference expression.
    /// </summary>
    /// <param name="expression">A <see cref="System.String">String</see> representing the source code of the type expression to parse.</param>
    /// <returns>A <see cref="DevExpress.SolriNex.StructuralParser.TypeReferenceExpression">TypeReferenceExpression</see> object.</returns>
    public virtual TypeReferenceExpression ParseTypeReferenceExpression(string expression) {
      // Returns null for a null or empty string before any reader is created.
      if (expression == null || expression.Length == 0) {
        return null;
      }
      SourceStringReader reader = new SourceStringReader(expression);
      return ParseTypeReferenceExpression(reader);
    }

    /// <summary>
    /// Parses a <see cref="DevExpress.SolriNex.StructuralParser.TypeReferenceExpression">TypeReferenceExpression</see> object.
    /// </summary>
    /// <param name="reader">A <see cref="DevExpress.SolriNex.StructuralParser.ISourceReader">ISourceReader</see> object.</param>
    /// <returns>A <see cref="DevExpress.SolriNex.StructuralParser.TypeReferenceExpression">TypeReferenceExpression</see> object.</returns>
    public virtual TypeReferenceExpression ParseTypeReferenceExpression(ISourceReader reader) {
      if (reader == null) {
        return null;
      }
      // Goes through the public queue overload, so generic, array, pointer and nullable suffixes
      // are parsed.
      return ParseTypeReferenceExpression(ToTokenQueue(reader));
    }

    /// <summary>
    /// Parses a <see cref="DevExpress.SolriNex.StructuralParser.TypeReferenceExpressionCollection">TypeReferenceExpressionCollection</see> from the specified queue.
    /// </summary>
    /// <param name="queue">A <see cref="DevExpress.SolriNex.StructuralParser.TokenQueueBase">TokenQueueBase</see> object.</param>
    /// <returns>A <see cref="DevExpress.SolriNex.StructuralParser.TypeReferenceExpressionCollection">TypeReferenceExpressionCollection</see> object.</returns>
    public virtual TypeReferenceExpressionCollection ParseTypeReferencesList(TokenQueueBase queue) {
      // Never null; a null or empty queue, or a first item that is not a type, gives an empty
      // collection.
      TypeReferenceExpressionCollection result = new TypeReferenceExpressionCollection();
      if (queue == null || queue.Count == 0) {
        return result;
      }
      TypeReferenceExpression expression = ParseTypeReferenceExpression(queue);
      if (expression == null) {
        return result;
      }
      result.Add(expression);
      // For "int, string>" the loop adds int and then string, and stops at ">" with that token
      // still in the queue.
      while (queue.Count > 0 && queue.CurrentTokenMatches(Token.COMMA)) {
        queue.Dequeue();
        expression = ParseTypeReferenceExpression(queue);
        // A comma followed by something that is not a type ends the list, and that comma has
        // already been dequeued.
        if (expression == null) {
          break;
        }
        result.Add(expression);
      }
      return result;
    }

    #endregion

    #region Parser Implementation Methods

    /// <summary>
    /// Parses a method call from the specified TokenQueueBase object.
    /// </summary>
    /// <param name="expression">A base <see cref="DevExpress.SolriNex.StructuralParser.Expression">Expression</see> object representing a reference to a method.</param>
    /// <param name="queue">A <see cref="DevExpress.SolriNex.StructuralParser.TokenQueueBase">TokenQueueBase</see> object.</param>
    /// <returns>An <see cref="DevExpress.SolriNex.StructuralParser.Expression">Expression</see> object.</returns>
    protected virtual Expression ParseMethodCallExpression(Expression expression, TokenQueueBase queue) {
      // Returns the expression unchanged, and consumes nothing, when there is no queue, no token
      // or no callee.
      if (queue == null || queue.Count == 0 || expression == null) {
        return expression;
      }
      // determine sourceRangeOpen token
      Token sourceRangeOpen = queue.Dequeue();
      Token sourceRangeClose = sourceRangeOpen;
      // convert an ElementReferenceExpression into a MethodReferenceExpression 
      if (expression is ElementReferenceExpression) {
        ElementReferenceExpression elementReferenceExpression = expression as ElementReferenceExpression;
        MethodReferenceExpression methodReferenceExpression = new MethodReferenceExpression(
          elementReferenceExpression.Name, elementReferenceExpression.NameRange
        );
        if (elementReferenceExpression.Qualifier != null) {
          methodReferenceExpression.Qualifier = elementReferenceExpression.Qualifier;
          // The qualifier is also added as a child node of the new reference, and
          // OwnedReferencesTransfered is then called on the old one.
          methodReferenceExpression.AddNode(elementReferenceExpression.Qualifier);
        }
        // SetStart and SetEnd both take the element's range, so the method reference covers
        // exactly the same span.
        methodReferenceExpression.SetStart(elementReferenceExpression.Range);
        methodReferenceExpression.SetEnd(elementReferenceExpression.Range);
        methodReferenceExpression.TypeArguments = elementReferenceExpression.TypeArguments;
        elementReferenceExpression.OwnedReferencesTransfered();
        expression = methodReferenceExpression;
      }

      // create a MethodCallExpression object
      MethodCallExpression result = new MethodCallExpression(expression);
      // The callee is added as a regular node and each argument as a detail node, and the
      // arguments are also stored in Arguments.
      result.AddNode(expression);
      result.SetStart(expression.Range);

      // parse and assign the arguments of the method call
      ExpressionCollection arguments = ParseExpressionList(queue);
      for (int i = 0; i < arguments.Count; i++) {
        result.AddDetailNode(arguments[i]);
      }
      result.Arguments = arguments;

      // determine the close paren range
      sourceRangeClose = queue.CurrentToken;
      // The next token is dequeued as the close whatever its type, and the parens range runs from
      // the opening token to it.
      if (queue.Count > 0) {
        Token token = queue.Dequeue();
        result.SetParensRange(sourceRangeOpen, token);
      }

      // determine the end of the method call          
      if (sourceRangeClose == null)
        sourceRangeClose = queue.LastDequeuedToken;
      if (sourceRangeClose != null) {
        result.SetEnd(sourceRangeClose.Range);
      }
      // Passes the call to ParsePrimaryExpressionTail so that any suffix a subclass recognizes can
      // attach to it; the base version returns the call unchanged.
      return ParsePrimaryExpressionTail(queue, result);
    }

    /// <summary>
    /// Recognizes seven token types given as raw numbers rather than named Token constants; every
    /// other type yields false.
    /// </summary>
    protected virtual bool IsLiteral(Token token) {
      switch (token.Type) {
        case 47:
        case 69:
        case 98:
        case 131:
        case 132:
        case 133:
        case 134:
          return true;
        default:
          return false;
      }
    }

    /// <summary>
    /// With this and IsStandardType both false, IsTypeReferenceElement rejects every token, so
    /// type-reference parsing returns null until a subclass overrides one of them.
    /// </summary>
    protected virtual bool IsIdentifier(Token token) {
      return false;
    }

    /// <summary>
    /// PLUS and MINUS are also additive operators. ParseAdditiveTail checks them only after an
    /// operand has been parsed, so which meaning applies depends on where the token appears.
    /// </summary>
    protected virtual bool IsUnaryOperator(Token token) {
      switch (token.Type) {
        case Token.PLUS:
        case Token.MINUS:
          return true;
      }
      return false;
    }

    /// <summary>
    /// BITWISE_AND is checked here as an address-of prefix. IsAndOperator returns false in the
    /// base, so the same token is not treated as a binary operator unless a subclass enables it.
    /// </summary>
    protected virtual bool IsAddressOfOperator(Token token) {
      switch (token.Type) {
        case Token.BITWISE_AND:
          return true;
      }
      return false;
    }

    /// <summary>
    /// ASTERIX is also the suffix that ParsePointerTypeReference looks for. This predicate applies
    /// only inside expressions.
    /// </summary>
    protected virtual bool IsMultiplicativeOperator(Token token) {
      switch (token.Type) {
        case Token.ASTERIX:
        case Token.FORWARD_SLASH:
          return true;
      }
      return false;
    }

    protected virtual bool IsAdditiveOperator(Token token) {
      switch (token.Type) {
        case Token.PLUS:
        case Token.MINUS:
          return true;
      }
      return false;
    }

    /// <summary>
    /// Each shift operator is a single two-character token, so ParseShiftOperator dequeues exactly
    /// one token.
    /// </summary>
    protected virtual bool IsShiftOperator(Token token) {
      switch (token.Type) {
        case Token.DOUBLE_LESS_THAN:
        case Token.DOUBLE_GREATER_THAN:
          return true;
      }
      return false;
    }

    /// <summary>
    /// Checks for an empty queue before reading CurrentToken. ParseRelationalTail uses this
    /// overload.
    /// </summary>
    protected virtual bool IsRelationalOperator(TokenQueueBase queue) {
      if (queue == null || queue.Count == 0) {
        return false;
      }
      return IsRelationalOperator(queue.CurrentToken);
    }

    /// <summary>
    /// Covers only the four ordering comparisons. EQUAL and NOT_EQUAL go through IsEqualityOperator
    /// but are built by the same CreateRelationalOperation.
    /// </summary>
    protected virtual bool IsRelationalOperator(Token token) {
      switch (token.Type) {
        case Token.LESS_THAN:
        case Token.GREATER_THAN:
        case Token.LESS_THAN_OR_EQUAL:
        case Token.GREATER_THAN_OR_EQUAL:
          return true;
      }
      return false;
    }

    /// <summary>
    /// ParseRelationalTail only enters CreateRelationalOperation for tokens that
    /// IsRelationalOperator accepts. A subclass that enables type checks must make both predicates
    /// accept the token.
    /// </summary>
    protected virtual bool IsTypeCheckOperator(Token token) {
      return false;
    }

    /// <summary>
    /// Reaches CreateConditionalTypeCast under the same condition: IsRelationalOperator must also
    /// accept the token.
    /// </summary>
    protected virtual bool IsConditionalTypeCheckOperator(Token token) {
      return false;
    }

    protected virtual bool IsEqualityOperator(Token token) {
      switch (token.Type) {
        case Token.EQUAL:
        case Token.NOT_EQUAL:
          return true;
      }
      return false;
    }

    /// <summary>
    /// This and the reference and direction predicates below all return false in the base and take
    /// effect only when a subclass overrides them.
    /// </summary>
    protected virtual bool IsStandardType(Token token) {
      return false;
    }

    protected virtual bool IsDirectionKeyword(Token token) {
      return false;
    }

    protected virtual bool IsInstanceReference(Token token) {
      return false;
    }

    protected virtual bool IsBaseReference(Token token) {
      return false;
    }

    /// <summary>
    /// Used both by ParseAndTail and by GetLogicalOperatorFromToken. Because it returns false, the
    /// and level never matches in the base.
    /// </summary>
    protected virtual bool IsAndOperator(Token token) {
      return false;
    }

    protected virtual bool IsXorOperator(Token token) {
      return false;
    }

    protected virtual bool IsOrOperator(Token token) {
      return false;
    }

    /// <summary>
    /// With this and IsConditionalOr false, the short-circuit levels in ParseTail pass their input
    /// through unchanged.
    /// </summary>
    protected virtual bool IsConditionalAnd(Token token) {
      return false;
    }

    protected virtual bool IsConditionalOr(Token token) {
      return false;
    }

    /// <summary>
    /// No level of ParseTail checks this. CreateLogicalInversion and CreatePostLogicalInversion
    /// build the nodes for a subclass that does.
    /// </summary>
    protected virtual bool IsLogicalInversion(Token token) {
      return false;
    }

    /// <summary>
    /// ParseExpressionTail uses this overload to choose between an assignment and the operator
    /// chain. It returns false rather than reading an empty queue.
    /// </summary>
    protected virtual bool IsAssignment(TokenQueueBase queue) {
      if (queue == null || queue.Count == 0) {
        return false;
      }
      return IsAssignment(queue.CurrentToken);
    }

    /// <summary>
    /// Because this returns false, ParseExpressionTail always takes the ParseTail path in the base.
    /// </summary>
    protected virtual bool IsAssignment(Token token) {
      return false;
    }

    protected virtual bool IsTypeReferenceElement(Token token) {
      return this.IsIdentifier(token) || this.IsStandardType(token);
    }

    /// <summary>
    /// Delegates to the expression's CanBeStatement; a null argument throws NullReferenceException.
    /// </summary>
    public virtual bool IsStatementExpression(Expression expression) {
      return expression.CanBeStatement;
    }

    /// <summary>
    /// A null token gives false. DOUBLE_QUESTION is the only token type that counts.
    /// </summary>
    protected virtual bool IsNullCoalescingOperator(Token token) {
      if (token == null)
        return false;
      return token.Type == Token.DOUBLE_QUESTION;
    }
    #endregion

    #region Creation Methods

    /// <summary>
    /// Dequeues exactly one token. Both the full range and the name range are that token's range,
    /// and the name is its escaped value.
    /// </summary>
    protected virtual ElementReferenceExpression CreateElementReferenceExpression(TokenQueueBase queue) {
      Token token = queue.DequeueToken();
      ElementReferenceExpression result = new ElementReferenceExpression(token.EscapedValue);
      result.SetRange(token.Range);
      result.NameRange = token.Range;
      return result;
    }

    protected virtual TypeReferenceExpression CreateTypeReferenceExpression(TokenQueueBase queue) {
      Token token = queue.DequeueToken();
      // Unlike ParseTypeReferenceExpression, the name is stored without going through
      // GlobalStringStorage.Intern.
      TypeReferenceExpression result = new TypeReferenceExpression(token.EscapedValue, token.Range);
      result.NameRange = token.Range;
      result.SetRange(token.Range);
      return result;
    }

    /// <summary>
    /// The reference spans exactly its keyword token; SetStart and SetEnd both take that token's
    /// range.
    /// </summary>
    protected virtual ThisReferenceExpression CreateInstanceReference(TokenQueueBase queue) {
      Token token = queue.DequeueToken();
      ThisReferenceExpression result = new ThisReferenceExpression(token.EscapedValue, token.Range);
      result.SetStart(token.Range);
      result.SetEnd(token.Range);
      return result;
    }

    protected virtual BaseReferenceExpression CreateBaseReferenceExpression(TokenQueueBase queue) {
      Token token = queue.DequeueToken();
      BaseReferenceExpression result = new BaseReferenceExpression(token.EscapedValue, token.Range);
      result.SetStart(token.Range);
      result.SetEnd(token.Range);
      return result;
    }

    /// <summary>
    /// Returns None, so binary nodes built in the base carry None as their operator type unless a
    /// subclass maps the token.
    /// </summary>
    protected virtual BinaryOperatorType GetBinaryOperatorType(Token token) {
      return BinaryOperatorType.None;
    }

    /// <summary>
    /// For "a * b" the node starts where a starts and ends where b ends. A null operand leaves that
    /// bound as the constructor set it.
    /// </summary>
    protected virtual Expression CreateBinaryOperatorExpression(Expression left, Token token, Expression right) {
      BinaryOperatorExpression result = new BinaryOperatorExpression(left, token, right);
      result.BinaryOperator = GetBinaryOperatorType(token);
      if (left != null) {
        result.SetStart(left.Range);
      }
      if (right != null) {
        result.SetEnd(right.Range);
      }
      return result;
    }

    /// <summary>
    /// Sets the range the same way as binary operators, and the operator kind comes from
    /// GetLogicalOperatorFromToken.
    /// </summary>
    protected virtual Expression CreateLogicalOperation(Expression left, Token token, Expression right) {
      LogicalOperation result = new LogicalOperation(left, token, right);
      if (left != null) {
        result.SetStart(left.Range);
      }
      if (right != null) {
        result.SetEnd(right.Range);
      }
      result.LogicalOperator = GetLogicalOperatorFromToken(token);
      return result;
    }

    /// <summary>
    /// The range is built from points. For "x ?? y" it runs from the start of x to the end of y,
    /// and a missing side contributes SourcePoint.Empty.
    /// </summary>
    protected virtual Expression CreateNullCoalescingOperator(Expression left, Token token, Expression right) {
      SourcePoint startPoint = SourcePoint.Empty;
      SourcePoint endPoint = SourcePoint.Empty;
      if (left != null)
        startPoint = left.Range.Start;
      if (right != null)
        endPoint = right.Range.End;
      return new NullCoalescingExpression(left, right, new SourceRange(startPoint, endPoint));
    }

    /// <summary>
    /// Sets no range here; CreateRelationalOperation sets it after this returns.
    /// </summary>
    protected virtual ConditionalTypeCast CreateConditionalTypeCast(Expression left, Token token, Expression right) {
      return new ConditionalTypeCast(left, token, right);
    }

    /// <summary>
    /// Identity in the base. It is called only after the type check's range has been set, so a
    /// replacement expression must set its own range.
    /// </summary>
    protected virtual Expression PatchTypeCheckExpression(TypeCheck typeCheck) {
      return typeCheck;
    }

    /// <summary>
    /// The order of checks decides the kind: a type check first, then a conditional cast, and
    /// otherwise a plain relational or equality node.
    /// </summary>
    protected virtual Expression CreateRelationalOperation(Expression left, Token token, Expression right) {
      Expression result = null;
      if (IsTypeCheckOperator(token)) {
        result = CreateTypeCheckOperator(left, token, right);
      } else if (IsConditionalTypeCheckOperator(token)) {
        result = CreateConditionalTypeCast(left, token, right);
      } else {
        RelationalOperation relationalOperation = new RelationalOperation(left, token, right);
        relationalOperation.RelationalOperator = GetRelationalOperatorFromToken(token);
        result = relationalOperation;
      }
      if (left != null) {
        result.SetStart(left.Range);
      }
      if (right != null) {
        result.SetEnd(right.Range);
      }
      // Tested on the runtime type of whatever node was built, after its range is set.
      if (result is TypeCheck) {
        result = PatchTypeCheckExpression((TypeCheck)result);
      }
      return result;
    }

    /// <summary>
    /// A prefix inversion runs from the operator token to the end of its operand.
    /// </summary>
    protected virtual Expression CreateLogicalInversion(Token token, Expression exp) {
      LogicalInversion result = new LogicalInversion(token, exp);
      if (token != null) {
        result.SetStart(token.Range);
      }
      if (exp != null) {
        result.SetEnd(exp.Range);
      }
      return result;
    }

    /// <summary>
    /// A postfix inversion is built with the constructor's third argument set to true. It runs from
    /// the start of the operand to the end of the token, the reverse of the prefix form.
    /// </summary>
    protected virtual Expression CreatePostLogicalInversion(Token token, Expression exp) {
      LogicalInversion result = new LogicalInversion(token, exp, true);
      if (exp != null) {
        result.SetStart(exp.Range);
      }
      if (token != null) {
        result.SetEnd(token.Range);
      }
      return result;
    }

    /// <summary>
    /// The first predicate that matches wins, in the order and, or, xor, short-circuit and,
    /// short-circuit or. A token that two overridden predicates accept gets the earlier kind.
    /// </summary>
    protected virtual LogicalOperator GetLogicalOperatorFromToken(Token token) {
      if (token == null)
        return LogicalOperator.None;

      if (IsAndOperator(token))
        return LogicalOperator.And;

      if (IsOrOperator(token))
        return LogicalOperator.Or;

      if (IsXorOperator(token))
        return LogicalOperator.ExclusiveOr;

      if (IsConditionalAnd(token))
        return LogicalOperator.ShortCircuitAnd;

      if (IsConditionalOr(token))
        return LogicalOperator.ShortCircuitOr;

      return LogicalOperator.None;
    }

    /// <summary>
    /// Maps both the equality and the ordering tokens. Any other token, such as a type-check
    /// keyword, gives None.
    /// </summary>
    protected virtual RelationalOperator GetRelationalOperatorFromToken(Token token) {
      if (token == null) {
        return RelationalOperator.None;
      }
      switch (token.Type) {
        case Token.EQUAL:
          return RelationalOperator.Equality;
        case Token.NOT_EQUAL:
          return RelationalOperator.Inequality;
        case Token.LESS_THAN:
          return RelationalOperator.LessThan;
        case Token.GREATER_THAN:
          return RelationalOperator.GreaterThan;
        case Token.LESS_THAN_OR_EQUAL:
          return RelationalOperator.LessOrEqual;
        case Token.GREATER_THAN_OR_EQUAL:
          return RelationalOperator.GreaterOrEqual;
      }
      return RelationalOperator.None;
    }

    protected virtual AssignmentOperatorType GetAssignmentOperatorFromToken(Token token) {
      return AssignmentOperatorType.None;
    }

    #endregion

    #region Parsing Methods

    /// <summary>
    /// For "A.B&lt;int&gt;", A is dequeued and its suffixes parsed; the loop then takes the dot,
    /// dequeues B, wraps the earlier result as B's qualifier and parses B's suffixes. Returns null,
    /// consuming nothing, when the first token is not a type element.
    /// </summary>
    protected virtual TypeReferenceExpression ParseTypeReferenceExpression(TokenQueueBase queue, bool parseTypeTail) {
      TypeReferenceExpression result = null;
      if (queue == null || queue.Count == 0) {
        return null;
      }
      Token token = queue.CurrentToken;
      if (!IsTypeReferenceElement(token)) {
        return null;
      }
      string name = token.EscapedValue;
      SourceRange nameRange = token.Range;
      queue.Dequeue();
      // Names are interned through GlobalStringStorage.Intern so that equal names share one
      // string.
      result = new TypeReferenceExpression(GlobalStringStorage.Intern(name), nameRange);
      result.NameRange = nameRange;
      // Suffixes are parsed after every name segment, so a form such as Outer<T>.Inner keeps T on
      // Outer.
      if (parseTypeTail) {
        result = ParseTypeReferenceTail(queue, result);
      }
      while (queue.CurrentTokenMatches(Token.DOT) || queue.CurrentTokenMatches(Token.DOUBLE_COLON)) {
        Token currentToken = queue.Dequeue();
        token = queue.CurrentToken;
        // A separator not followed by a type element ends the loop after the separator has already
        // been dequeued. For example, "A." gives A with the dot consumed.
        if (!IsTypeReferenceElement(token)) {
          break;
        }
        queue.Dequeue();
        QualifiedAliasExpression qualifier = null;
        // A double colon creates an alias qualifier only while the result has no qualifier yet,
        // which means after a single leading name. For "global::System", "global" becomes a
        // QualifiedAliasExpression that qualifies System.
        if (currentToken.Match(Token.DOUBLE_COLON) && result.Qualifier == null) {
          qualifier = new QualifiedAliasExpression(result.Name);
          qualifier.SetRange(result.Range);
        }
        name = token.EscapedValue;
        SourceRange range = token.Range;
        if (qualifier == null) {
          result = new TypeReferenceExpression(GlobalStringStorage.Intern(name), range, result);
          result.NameRange = range;
          // The range runs from the first name's range to the current name's range. Suffix parsing
          // on the next line can move the end further.
          result.SetRange(SourceRange.Union(nameRange, range));
        } else {
          result = new TypeReferenceExpression(GlobalStringStorage.Intern(name), range);
          result.NameRange = range;
          result.SetRange(SourceRange.Union(nameRange, range));
          result.Qualifier = qualifier;
          result.AddDetailNode(qualifier);
        }
        if (parseTypeTail) {
          result = ParseTypeReferenceTail(queue, result);
        }
      }
      return result;
    }

    /// <summary>
    /// The public entry point, which always parses suffixes.
    /// </summary>
    public virtual TypeReferenceExpression ParseTypeReferenceExpression(TokenQueueBase queue) {
      return ParseTypeReferenceExpression(queue, true);
    }

    /// <summary>
    /// Tries generic, then array, then pointer, then nullable suffixes. The array and pointer steps
    /// call back into this method, so "int[][]" gives an array of arrays.
    /// </summary>
    protected virtual TypeReferenceExpression ParseTypeReferenceTail(TokenQueueBase queue, TypeReferenceExpression expression) {
      TypeReferenceExpression result = expression;
      if (queue.Count > 0) {
        result = ParseGenericTypeReference(queue, result);
        result = ParseArrayTypeReference(queue, result);
        result = ParsePointerTypeReference(queue, result);
        result = ParseNullableTypeReference(queue, result);
      }
      return result;
    }

    /// <summary>
    /// Parses array-rank specifiers
    /// </summary>
    protected virtual TypeReferenceExpression ParseArrayTypeReference(TokenQueueBase queue, TypeReferenceExpression expression) {
      // Square brackets are the default array delimiters, and bounds are not parsed.
      return ParseArrayTypeReference(queue, expression, Token.OPEN_BRACKET, Token.CLOSE_BRACKET);
    }

    protected virtual TypeReferenceExpression ParseArrayTypeReference(TokenQueueBase queue, TypeReferenceExpression expression, int arrayOpen, int arrayClose) {
      return ParseArrayTypeReference(queue, expression, arrayOpen, arrayClose, false);
    }

    protected virtual TypeReferenceExpression ParseArrayTypeReference(TokenQueueBase queue, TypeReferenceExpression expression, int arrayOpen, int arrayClose, bool parseBounds) {
      TypeReferenceExpression result = expression;
      if (queue.Count > 0) {
        Token token = queue.CurrentToken;
        Token nextToken = queue.LookUpToken(1);
        Token sourceRangeOpen = null;
        Token sourceRangeClose = null;
        // Without parseBounds only "[]" and "[," qualify, so "[5]" is left for expression parsing.
        // With parseBounds any token after the opener qualifies.
        if (nextToken != null && token.Type == arrayOpen) {
          if (nextToken.Type == Token.COMMA || nextToken.Type == arrayClose || parseBounds && nextToken.Type != arrayClose) {
            sourceRangeOpen = queue.Dequeue();
            // The rank is one plus the number of commas, so "[,,]" has rank 3.
            int count = 1;
            token = queue.CurrentToken;
            ExpressionCollection expressions = null;
            Token lastToken = token;
            while (
              queue.Count > 0 &&
              token.Type != arrayClose
            ) {
              if (token.Type == Token.COMMA) {
                count++;
                queue.Dequeue();
                token = queue.CurrentToken;
              } else if (parseBounds) {
                // With bounds, the list parser consumes the commas too. For "[3, 4]" the rank
                // becomes expressions.Count, which is 2.
                expressions = ParseExpressionList(queue);
              }
              if (queue.Count > 0) {
                token = queue.CurrentToken;
              }
              // Stops when an iteration did not move the current token. Without bounds, "[,x]"
              // stops at x.
              if (object.ReferenceEquals(lastToken, token)) {
                break;
              }
              lastToken = token;
            }
            if (queue.Count > 0) {
              // Whatever token is current here is dequeued as the closing one, whatever its type.
              sourceRangeClose = queue.Dequeue();
            }
            if (sourceRangeClose == null)
              sourceRangeClose = queue.LastDequeuedToken;
            if (expressions != null && expressions.Count > 0) {
              result = new TypeReferenceExpression(result, expressions.Count, expressions);
            } else {
              result = new TypeReferenceExpression(result, count);
            }
            // The array type starts at its element type and ends at the closing token.
            result.SetStart(expression.Range);
            result.SetEnd(sourceRangeClose.Range);
            // NameRange covers the bracket pair. If the queue ran out before "]", it ends at the
            // last dequeued token.
            result.NameRange = new SourceRange(sourceRangeOpen.Range.Start, sourceRangeClose.Range.End);
            // Recursion lets further suffixes stack on the array type, for example another rank or
            // a pointer.
            result = ParseTypeReferenceTail(queue, result);
          }
        }
      }
      return result;
    }

    protected virtual TypeReferenceExpression ParsePointerTypeReference(TokenQueueBase queue, TypeReferenceExpression expression) {
      TypeReferenceExpression result = expression;
      if (queue.Count > 0) {
        Token token = queue.CurrentToken;
        // Each asterisk adds one pointer level, and recursion handles the next one, so "int**"
        // nests twice. The name range is the asterisk.
        if (token.Type == Token.ASTERIX) {
          queue.Dequeue();
          result = new TypeReferenceExpression(result);
          result.SetStart(expression.Range);
          result.SetEnd(token.Range);
          result.NameRange = token.Range;
          result = ParseTypeReferenceTail(queue, result);
        }
      }
      return result;
    }

    /// <summary>
    /// Returns the input unchanged when there is no expression, no token or no Parser.
    /// </summary>
    protected virtual TypeReferenceExpression ParseNullableTypeReference(TokenQueueBase queue, TypeReferenceExpression expression) {
      TypeReferenceExpression result = expression;
      if (expression == null || queue == null || queue.Count == 0 || Parser == null) {
        return result;
      }
      // The abstract hook returns the modifier's range, or an empty range when there is none.
      SourceRange nullable = ParseNullableTypeModifier(queue);
      if (!nullable.IsEmpty) {
        // Wraps the type with the nullable flag set, spanning from the type's start to the end of
        // the modifier. It does not recurse into ParseTypeReferenceTail, so it is the last suffix
        // taken in a tail pass.
        result = new TypeReferenceExpression(expression, true);
        result.SetStart(expression.Range.Start);
        result.SetEnd(nullable.End);
        result.NameRange = nullable;
      }
      return result;
    }

    protected virtual bool IsUnboundGenericTypeReference(TokenQueueBase queue) {
      if (queue == null || queue.Count == 0) {
        return false;
      }
      bool hasLessThanToken = queue.CurrentTokenMatches(Token.LESS_THAN);
      Token nextToken = queue.NextToken;
      // Matches "<>" and "<,", the opening of a generic name with no type arguments.
      return hasLessThanToken && (nextToken != null && (nextToken.Type == Token.GREATER_THAN || nextToken.Type == Token.COMMA));
    }

    protected virtual int ParseUnboundGenericTypeReferenceArity(TokenQueueBase queue) {
      if (queue == null || queue.Count == 0) {
        return 0;
      }
      // Dequeue opening angle bracket.
      queue.Dequeue();
      // The arity is one plus the number of commas, so "<,,>" has arity 3. The closing ">" is
      // dequeued only if it is there.
      int arity = 1;
      while (queue.Count > 0 && queue.CurrentTokenMatches(Token.COMMA)) {
        queue.Dequeue();
        arity++;
      }
      if (queue.CurrentTokenMatches(Token.GREATER_THAN)) {
        queue.Dequeue();
      }
      return arity;
    }

    protected virtual TypeReferenceExpression ParseGenericTypeReference(TokenQueueBase queue, TypeReferenceExpression expression) {
      TypeReferenceExpression result = expression;
      if (expression == null || queue == null || queue.Count == 0) {
        return result;
      }
      if (Parser == null) {
        return result;
      }
      if (IsUnboundGenericTypeReference(queue)) {
        int arity = ParseUnboundGenericTypeReferenceArity(queue);
        // The unbound form changes the same object in place rather than wrapping it.
        result.IsUnbound = true;
        result.TypeArity = arity;
      } else {
        TypeReferenceExpressionCollection typeArguments = ParseGenericTypeArguments(queue);
        // An empty argument list leaves TypeArguments as it was.
        if (typeArguments != null && typeArguments.Count > 0) {
          result.TypeArguments = typeArguments;
        }
      }
      // The end always moves to the last dequeued token. When neither branch consumed anything,
      // that token is typically the name just read, so the end stays where it was.
      result.SetEnd(queue.LastDequeuedToken.Range);
      return result;
    }

    /// <summary>
    /// Parses a brace list such as "{1, {2, 3}}", recursing for nested braces. Returns null if the
    /// current token is not an opening brace.
    /// </summary>
    protected virtual ArrayInitializerExpression ParseArrayInitializer(TokenQueueBase queue) {
      ArrayInitializerExpression result = null;
      if (queue.Count > 0) {
        Token token = queue.CurrentToken;
        if (token.Match(Token.OPEN_BRACE)) {
          result = new ArrayInitializerExpression();
          result.SetStart(token.Range);
          queue.Dequeue();
          while (queue.Count > 0 && !queue.CurrentToken.Match(Token.CLOSE_BRACE)) {
            token = queue.CurrentToken;
            Expression expression = null;
            if (token.Match(Token.OPEN_BRACE)) {
              expression = ParseArrayInitializer(queue);
            } else {
              expression = Parse(queue);
            }
            if (expression == null) {
              // A single element that parses to null discards the whole initializer; tokens
              // already dequeued stay consumed.
              return null;
            }
            result.Initializers.Add(expression);
            result.AddDetailNode(expression);
            // Breaks when parsing the element did not advance the queue, so the loop cannot repeat
            // on the same token.
            if (object.ReferenceEquals(token, queue.CurrentToken)) {
              break;
            }
            // The comma is optional, so "{1 2}" also gives two elements.
            if (queue.Count > 0 && queue.CurrentToken.Match(Token.COMMA)) {
              queue.Dequeue();
            }
          }
          if (queue.Count > 0) {
            // Dequeues the closing brace, or whatever token ended the loop, and ends the range
            // there. If the queue is empty, the end is the last token examined.
            token = queue.DequeueToken();
          }
          if (result != null && token != null) {
            result.SetEnd(token.Range);
          }
        }
      }
      return result;
    }

    protected virtual Expression ParseExpressionTail(TokenQueueBase queue, Expression expression) {
      Expression result = expression;
      // An empty queue returns the operand unchanged.
      if (queue.Count > 0) {
        if (IsAssignment(queue)) {
          result = ParseAssignmentExpression(queue, expression);
        } else {
          result = ParseTail(queue, expression);
        }
      }
      return result;
    }

    /// <summary>
    /// Levels run from tightest to loosest. For "a + b * c" the additive level parses its right
    /// side with ParseMultiplicativeExpression, which takes b * c, so the result is a + (b * c).
    /// </summary>
    protected virtual Expression ParseTail(TokenQueueBase queue, Expression expression) {
      Expression result = expression;
      result = (Expression)ParseMultiplicativeTail(queue, result);
      result = (Expression)ParseAdditiveTail(queue, result);
      result = (Expression)ParseShiftTail(queue, result);
      result = (Expression)ParseRelationalTail(queue, result);
      result = (Expression)ParseEqualityTail(queue, result);
      result = (Expression)ParseAndTail(queue, result);
      result = (Expression)ParseXorTail(queue, result);
      result = (Expression)ParseOrTail(queue, result);
      result = (Expression)ParseConditionalAndTail(queue, result);
      result = (Expression)ParseConditionalOrTail(queue, result);
      result = (Expression)ParseNullCoalescingExpressionTail(queue, result);
      result = (Expression)ParseConditionalTail(queue, result);
      return result;
    }

    /// <summary>
    /// Dequeues the token only when IsAssignment accepts it; otherwise nothing is consumed and null
    /// is returned.
    /// </summary>
    protected virtual Token ParseAssignmentOperator(TokenQueueBase queue) {
      if (queue == null || queue.Count == 0) {
        return null;
      }
      Token token = queue.CurrentToken;
      if (IsAssignment(token)) {
        queue.Dequeue();
        return token;
      }
      return null;
    }

    protected virtual Expression ParseAssignmentExpression(TokenQueueBase queue, Expression expression) {
      Expression result = expression;
      if (queue.Count > 0 && expression != null) {
        Token op = ParseAssignmentOperator(queue);
        if (op != null) {
          // The assignment target is marked as modified.
          if (expression is ElementReferenceExpression)
            (expression as ElementReferenceExpression).IsModified = true;

          // The right side is parsed with the full Parse, so "a = b = c" groups as a = (b = c). A
          // failure there is logged and gives null.
          Expression rightExpression = Parse(queue);
          AssignmentExpression assignmentOperation = new AssignmentExpression(expression, op, rightExpression);
          assignmentOperation.AssignmentOperator = GetAssignmentOperatorFromToken(op);
          assignmentOperation.SetStart(expression.Range);
          // The end is first set to the left side, so a null right side leaves the node covering
          // only its target.
          assignmentOperation.SetEnd(expression.Range);
          if (rightExpression != null) {
            assignmentOperation.SetEnd(rightExpression.Range);
          }
          result = assignmentOperation;
        }
      }
      return result;
    }

    /// <summary>
    /// Returns null here, so every operand level yields null until a subclass overrides it. The
    /// Create methods accept null operands and skip that range bound.
    /// </summary>
    protected virtual Expression ParseUnaryExpression(TokenQueueBase queue) {
      return null;
    }

    protected virtual Expression ParsePrimaryExpression(TokenQueueBase queue) {
      return null;
    }

    /// <summary>
    /// The extension point that ParseMethodCallExpression calls after building a call; it returns
    /// the expression unchanged here.
    /// </summary>
    protected virtual Expression ParsePrimaryExpressionTail(TokenQueueBase queue, Expression expression) {
      return expression;
    }

    protected virtual Expression ParseMultiplicativeExpression(TokenQueueBase queue) {
      Expression result = null;
      if (queue.Count > 0) {
        result = ParseMultiplicativeTail(queue, ParseUnaryExpression(queue));
      }
      return result;
    }

    /// <summary>
    /// Recursing with the new node as its left side groups to the left: "a / b / c" becomes (a / b)
    /// / c. The right operand comes from ParseUnaryExpression, so only unary operators bind
    /// tighter.
    /// </summary>
    protected virtual Expression ParseMultiplicativeTail(TokenQueueBase queue, Expression expression) {
      Expression result = expression;
      if (queue.Count > 0) {
        Token token = queue.CurrentToken;
        if (IsMultiplicativeOperator(token)) {
          queue.Dequeue();
          result = CreateBinaryOperatorExpression(expression, token, ParseUnaryExpression(queue));
          result = ParseMultiplicativeTail(queue, result);
        }
      }
      return result;
    }

    protected virtual Expression ParseAdditiveExpression(TokenQueueBase queue) {
      Expression result = null;
      if (queue.Count > 0) {
        result = ParseAdditiveTail(queue, ParseMultiplicativeExpression(queue));
      }
      return result;
    }

    /// <summary>
    /// "a - b * c" takes b * c as its right operand through ParseMultiplicativeExpression, and "a -
    /// b - c" groups as (a - b) - c.
    /// </summary>
    protected virtual Expression ParseAdditiveTail(TokenQueueBase queue, Expression expression) {
      Expression result = expression;
      if (queue.Count > 0) {
        Token token = queue.CurrentToken;
        if (IsAdditiveOperator(token)) {
          queue.Dequeue();
          result = CreateBinaryOperatorExpression(expression, token, ParseMultiplicativeExpression(queue));
          result = ParseAdditiveTail(queue, result);
        }
      }
      return result;
    }

    protected virtual Expression ParseShiftExpression(TokenQueueBase queue) {
      Expression result = null;
      if (queue.Count > 0) {
        result = ParseShiftTail(queue, ParseAdditiveExpression(queue));
      }
      return result;
    }

    /// <summary>
    /// Recognizing the operator is kept apart from the tail so that a subclass can override which
    /// tokens count and how many are consumed.
    /// </summary>
    protected virtual Token ParseShiftOperator(TokenQueueBase queue) {
      if (queue == null || queue.Count == 0) {
        return null;
      }
      Token token = queue.CurrentToken;
      if (IsShiftOperator(token)) {
        queue.Dequeue();
        return token;
      }
      return null;
    }

    /// <summary>
    /// The right operand is an additive expression, so "a &lt;&lt; b + c" becomes a &lt;&lt; (b +
    /// c).
    /// </summary>
    protected virtual Expression ParseShiftTail(TokenQueueBase queue, Expression expression) {
      Expression result = expression;
      if (queue.Count > 0) {
        Token token = ParseShiftOperator(queue);
        if (token != null) {
          result = CreateBinaryOperatorExpression(expression, token, ParseAdditiveExpression(queue));
          result = ParseShiftTail(queue, result);
        }
      }
      return result;
    }

    protected virtual Expression ParseRelationalExpression(TokenQueueBase queue) {
      Expression result = null;
      if (queue.Count > 0) {
        result = ParseRelationalTail(queue, ParseShiftExpression(queue));
      }
      return result;
    }

    /// <summary>
    /// "a &lt; b &lt; c" gives (a &lt; b) &lt; c. The right operand is a shift expression.
    /// </summary>
    protected virtual Expression ParseRelationalTail(TokenQueueBase queue, Expression expression) {
      Expression result = expression;
      if (queue.Count > 0 && IsRelationalOperator(queue)) {
        Token token = queue.CurrentToken;
        queue.Dequeue();
        result = CreateRelationalOperation(expression, token, ParseShiftExpression(queue));
        result = ParseRelationalTail(queue, result);
      }
      return result;
    }

    protected virtual Expression ParseEqualityExpression(TokenQueueBase queue) {
      Expression result = null;
      if (queue.Count > 0) {
        result = ParseEqualityTail(queue, ParseRelationalExpression(queue));
      }
      return result;
    }

    /// <summary>
    /// Equality binds looser than relational, so "a == b &lt; c" becomes a == (b &lt; c). Both
    /// kinds are built by CreateRelationalOperation.
    /// </summary>
    protected virtual Expression ParseEqualityTail(TokenQueueBase queue, Expression expression) {
      Expression result = expression;
      if (queue.Count > 0) {
        Token token = queue.CurrentToken;
        if (IsEqualityOperator(token)) {
          queue.Dequeue();
          result = CreateRelationalOperation(expression, token, ParseRelationalExpression(queue));
          result = ParseEqualityTail(queue, result);
        }
      }
      return result;
    }

    protected virtual Expression ParseAndExpression(TokenQueueBase queue) {
      Expression result = null;
      if (queue.Count > 0) {
        result = ParseAndTail(queue, ParseEqualityExpression(queue));
      }
      return result;
    }

    /// <summary>
    /// The bitwise and, xor and or levels follow the same pattern, with and binding tightest. All
    /// three pass through unchanged in the base because their predicates return false.
    /// </summary>
    protected virtual Expression ParseAndTail(TokenQueueBase queue, Expression expression) {
      Expression result = expression;
      if (queue.Count > 0) {
        Token token = queue.CurrentToken;
        if (IsAndOperator(token)) {
          queue.Dequeue();
          result = CreateLogicalOperation(expression, token, ParseEqualityExpression(queue));
          result = ParseAndTail(queue, result);
        }
      }
      return result;
    }

    protected virtual Expression ParseXorExpression(TokenQueueBase queue) {
      Expression result = null;
      if (queue.Count > 0) {
        result = ParseXorTail(queue, ParseAndExpression(queue));
      }
      return result;
    }

    protected virtual Expression ParseXorTail(TokenQueueBase queue, Expression expression) {
      Expression result = expression;
      if (queue.Count > 0) {
        Token token = queue.CurrentToken;
        if (IsXorOperator(token)) {
          queue.Dequeue();
          result = CreateLogicalOperation(expression, token, ParseAndExpression(queue));
          result = ParseXorTail(queue, result);
        }
      }
      return result;
    }

    protected virtual Expression ParseOrExpression(TokenQueueBase queue) {
      Expression result = null;
      if (queue.Count > 0) {
        result = ParseOrTail(queue, ParseXorExpression(queue));
      }
      return result;
    }

    protected virtual Expression ParseOrTail(TokenQueueBase queue, Expression expression) {
      Expression result = expression;
      if (queue.Count > 0) {
        Token token = queue.CurrentToken;
        if (IsOrOperator(token)) {
          queue.Dequeue();
          result = CreateLogicalOperation(expression, token, ParseXorExpression(queue));
          result = ParseOrTail(queue, result);
        }
      }
      return result;
    }

    protected virtual Expression ParseConditionalAndExpression(TokenQueueBase queue) {
      Expression result = null;
      if (queue.Count > 0) {
        result = ParseConditionalAndTail(queue, ParseOrExpression(queue));
      }
      return result;
    }

    /// <summary>
    /// The short-circuit levels take their right operands from the level just below: or-expressions
    /// for and, and-expressions for or.
    /// </summary>
    protected virtual Expression ParseConditionalAndTail(TokenQueueBase queue, Expression expression) {
      Expression result = expression;
      if (queue.Count > 0) {
        Token token = queue.CurrentToken;
        if (IsConditionalAnd(token)) {
          queue.Dequeue();
          result = CreateLogicalOperation(expression, token, ParseOrExpression(queue));
          result = ParseConditionalAndTail(queue, result);
        }
      }
      return result;
    }

    protected virtual Expression ParseConditionalOrExpression(TokenQueueBase queue) {
      Expression result = null;
      if (queue.Count > 0) {
        result = ParseConditionalOrTail(queue, ParseConditionalAndExpression(queue));
      }
      return result;
    }

    protected virtual Expression ParseConditionalOrTail(TokenQueueBase queue, Expression expression) {
      Expression result = expression;
      if (queue.Count > 0) {
        Token token = queue.CurrentToken;
        if (IsConditionalOr(token)) {
          queue.Dequeue();
          result = CreateLogicalOperation(expression, token, ParseConditionalAndExpression(queue));
          result = ParseConditionalOrTail(queue, result);
        }
      }
      return result;
    }

    protected virtual Expression ParseNullCoalescingExpression(TokenQueueBase queue) {
      Expression result = null;
      if (queue.Count > 0) {
        result = ParseNullCoalescingExpressionTail(queue, ParseConditionalOrExpression(queue));
      }
      return result;
    }

    /// <summary>
    /// Recursing with the new node as the left side makes "a ?? b ?? c" become (a ?? b) ?? c. Each
    /// right operand is a conditional-or expression.
    /// </summary>
    protected virtual Expression ParseNullCoalescingExpressionTail(TokenQueueBase queue, Expression expression) {
      Expression result = expression;
      if (queue.Count > 0) {
        Token token = queue.CurrentToken;
        if (IsNullCoalescingOperator(token)) {
          queue.Dequeue();
          result = CreateNullCoalescingOperator(expression, token, ParseConditionalOrExpression(queue));
          result = ParseNullCoalescingExpressionTail(queue, result);
        }
      }
      return result;
    }

    /// <summary>
    /// The last level in ParseTail; it returns the expression unchanged here.
    /// </summary>
    protected virtual Expression ParseConditionalTail(TokenQueueBase queue, Expression expression) {
      return expression;
    }

    #endregion
  }
}
