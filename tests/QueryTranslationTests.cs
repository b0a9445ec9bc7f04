/*
 * Checks QueryExpressionTranslator on hand-built query trees. Each test adds clauses to a
 * QueryExpression in source order, translates it, and walks the resulting chain backwards from the
 * outermost call. The last clause becomes the outermost call, and each call's receiver is the
 * qualifier of its qualifier, which Source unwraps. The tests fix how from, where, let, orderby, a
 * second from and select map to Select, Where, OrderBy, ThenByDescending and SelectMany, and how
 * the range variables become lambda parameters. They also check that a from clause without a range
 * variable leaves the query untouched.
 */
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.StructuralParser.Query;
using Xunit;

namespace ZenmeRix.Tests
{
    public class QueryTranslationTests
    {
        /// <summary>
        /// Builds a from clause with a single range variable, as in "from name in source".
        /// </summary>
        static FromExpression From(string name, Expression source)
        {
            InExpression inExpr = new InExpression();
            inExpr.QueryIdent = new QueryIdent(name);
            inExpr.Expression = source;
            FromExpression from = new FromExpression();
            from.AddInExpression(inExpr);
            return from;
        }
        /// <summary>
        /// Asserts that the element is a method call with the given name and returns it, so a test
        /// can keep walking down the chain.
        /// </summary>
        static MethodCallExpression Call(LanguageElement element, string name)
        {
            MethodCallExpression call = Assert.IsType<MethodCallExpression>(element);
            Assert.Equal(name, call.Name);
            return call;
        }
        static Expression Source(MethodCallExpression call)
        {
            // call.Qualifier is the reference the call is made on, such as xs.Where; its own
            // Qualifier is the receiver, xs. A call whose qualifier is not a
            // ReferenceExpressionBase throws here.
            return ((ReferenceExpressionBase)call.Qualifier).Qualifier;
        }

        [Fact]
        public void FromWhereSelectBecomesWhereThenSelect()
        {
            // from x in xs where x > 1 select x
            QueryExpression query = new QueryExpression();
            query.AddDetailNode(From("x", new ElementReferenceExpression("xs")));
            WhereExpression where = new WhereExpression();
            BinaryOperatorExpression condition = new BinaryOperatorExpression(new ElementReferenceExpression("x"), BinaryOperatorType.GreaterThan, new PrimitiveExpression(1, PrimitiveType.Int32));
            where.WhereClause = condition;
            query.AddDetailNode(where);
            SelectExpression select = new SelectExpression();
            select.AddReturnedElement(new ElementReferenceExpression("x"));
            query.AddDetailNode(select);

            // Expected shape: xs.Where(x => x > 1).Select(x => x). The trailing select stays a
            // Select call even though it returns the range variable unchanged.
            MethodCallExpression selectCall = Call(new QueryExpressionTranslator().Translate(query), "Select");
            MethodCallExpression whereCall = Call(Source(selectCall), "Where");
            Assert.Equal("xs", Source(whereCall).Name);
            LambdaExpression predicate = Assert.IsType<LambdaExpression>(whereCall.Arguments[0]);
            Assert.Equal("x", predicate.Parameters[0].Name);
            // The predicate's body is the original condition node itself, not a copy.
            Assert.Same(condition, predicate.Nodes[0]);
            LambdaExpression selector = Assert.IsType<LambdaExpression>(selectCall.Arguments[0]);
            Assert.Equal("x", ((LanguageElement)selector.Nodes[0]).Name);
        }

        [Fact]
        public void LetIsCarriedThroughATransparentIdentifierAndOrderingKeysChain()
        {
            // from x in xs let y = x orderby y, x descending select y
            QueryExpression query = new QueryExpression();
            query.AddDetailNode(From("x", new ElementReferenceExpression("xs")));
            LetExpression let = new LetExpression();
            QueryIdent y = new QueryIdent("y");
            y.Expression = new ElementReferenceExpression("x");
            let.AddDeclaration(y);
            query.AddDetailNode(let);
            OrderByExpression orderBy = new OrderByExpression();
            OrderingExpression first = new OrderingExpression();
            first.Ordering = new ElementReferenceExpression("y");
            orderBy.AddOrdering(first);
            OrderingExpression second = new OrderingExpression();
            second.Ordering = new ElementReferenceExpression("x");
            second.Order = OrderingDirection.Descending;
            orderBy.AddOrdering(second);
            query.AddDetailNode(orderBy);
            SelectExpression select = new SelectExpression();
            select.AddReturnedElement(new ElementReferenceExpression("y"));
            query.AddDetailNode(select);

            // Expected shape: xs.Select(x => new { x, y = x }).OrderBy(h =>
            // h.y).ThenByDescending(h => h.x).Select(h => h.y), where h is the hidden range
            // variable.
            MethodCallExpression selectCall = Call(new QueryExpressionTranslator().Translate(query), "Select");
            MethodCallExpression thenBy = Call(Source(selectCall), "ThenByDescending");
            MethodCallExpression orderByCall = Call(Source(thenBy), "OrderBy");
            MethodCallExpression letCall = Call(Source(orderByCall), "Select");
            Assert.Equal("xs", Source(letCall).Name);
            LambdaExpression letLambda = (LambdaExpression)letCall.Arguments[0];
            ObjectCreationExpression creation = Assert.IsType<ObjectCreationExpression>(letLambda.Nodes[0]);
            // new { x, y = x }: the let keeps its name
            AssignmentExpression named = Assert.IsType<AssignmentExpression>(creation.ObjectInitializer.Initializers[1]);
            // The anonymous object's second initializer is the named let; the first carries x
            // through.
            Assert.Equal("y", named.LeftSide.Name);
            Assert.Equal("x", named.RightSide.Name);
            // the later clauses read y and x as members of the hidden range variable
            LambdaExpression selector = (LambdaExpression)selectCall.Arguments[0];
            string it = selector.Parameters[0].Name;
            // The hidden variable's generated name starts with this prefix. The rest of the name
            // is compared only through the it variable.
            Assert.StartsWith("<<:fictive", it);
            QualifiedElementReference yRef = Assert.IsType<QualifiedElementReference>(selector.Nodes[0]);
            Assert.Equal(it + ".y", yRef.ToString());
            LambdaExpression secondKey = (LambdaExpression)thenBy.Arguments[0];
            // The descending key reads x from the hidden variable as well.
            Assert.Equal(it + ".x", secondKey.Nodes[0].ToString());
        }

        [Fact]
        public void TwoFromsFollowedByWhereSelectManyIntoBothRangeVariables()
        {
            // from x in xs from y in ys where x > y select y
            QueryExpression query = new QueryExpression();
            query.AddDetailNode(From("x", new ElementReferenceExpression("xs")));
            query.AddDetailNode(From("y", new ElementReferenceExpression("ys")));
            WhereExpression where = new WhereExpression();
            where.WhereClause = new BinaryOperatorExpression(new ElementReferenceExpression("x"), BinaryOperatorType.GreaterThan, new ElementReferenceExpression("y"));
            query.AddDetailNode(where);
            SelectExpression select = new SelectExpression();
            select.AddReturnedElement(new ElementReferenceExpression("y"));
            query.AddDetailNode(select);
            // the language service the add-in registers (its language decides the hidden variable's typing)
            ParserServices.RegisterLanguageService(DevExpress.SolriNex.Core.SolriNex.Language);

            // Expected shape: xs.SelectMany(x => ys, (x, y) => new { x, y }).Where(...).Select(h
            // => h.y).
            MethodCallExpression selectCall = Call(new QueryExpressionTranslator().Translate(query), "Select");
            MethodCallExpression whereCall = Call(Source(selectCall), "Where");
            MethodCallExpression selectMany = Call(Source(whereCall), "SelectMany");
            Assert.Equal("xs", Source(selectMany).Name);
            // (x, y) => new { x, y }, and the later clauses read x and y as its members
            LambdaExpression resultSelector = Assert.IsType<LambdaExpression>(selectMany.Arguments[1]);
            ObjectCreationExpression creation = Assert.IsType<ObjectCreationExpression>(resultSelector.Nodes[0]);
            // The result selector's anonymous object carries both range variables, so Where and
            // Select can reach x and y as its members.
            Assert.Equal(2, creation.ObjectInitializer.Initializers.Count);
            LambdaExpression selector = (LambdaExpression)selectCall.Arguments[0];
            Assert.Equal(selector.Parameters[0].Name + ".y", selector.Nodes[0].ToString());
        }

        [Fact]
        public void AFromWithoutARangeVariableIsLeftUntranslated()
        {
            // from select x, as while the from clause is being typed
            QueryExpression query = new QueryExpression();
            // A FromExpression without an InExpression has no range variable.
            query.AddDetailNode(new FromExpression());
            SelectExpression select = new SelectExpression();
            select.AddReturnedElement(new ElementReferenceExpression("x"));
            query.AddDetailNode(select);

            // The translator hands back the very query it was given, not a partial chain.
            Assert.Same(query, new QueryExpressionTranslator().Translate(query));
        }
    }
}
