/*
 * Rewrites a query made of exactly one from clause followed by one select into a single Select
 * extension call on the source of the from clause's first range variable. The call's argument is a
 * lambda whose parameter is that range variable, with its type reference and name range, and whose
 * body is the select's returned elements. For example, from x in xs select x.A becomes a Select
 * call on xs with a lambda from x to x.A.
 */
namespace DevExpress.SolriNex.StructuralParser.Query {
    public class DegenerateRule : QueryTranslationRule {
        public DegenerateRule(QueryExpressionTranslator translator) : base(translator) {
        }
        public override bool Supports(LanguageElement element) {
            QueryExpression expr = element as QueryExpression;
            if (expr == null) return false;
            NodeList queryComponents = expr.DetailNodes;
            int cnt = queryComponents.Count;
            // Exactly two detail nodes are required, so a query with any further clause, such as a
            // where, is left to other rules.
            if (cnt != 2) return false;
            FromExpression from = queryComponents[0] as FromExpression;
            // Besides the type test, the element type must be FromExpression itself, and the
            // in-list must not be empty because Execute reads its first entry.
            if (from == null || from.ElementType != LanguageElementType.FromExpression || from.InExpressions.Count == 0)
                return false;
            SelectExpression select = queryComponents[1] as SelectExpression;
            if (select == null) return false;
            return true;
        }
        public override LanguageElement Execute(LanguageElement element) {
            QueryExpression expr = element as QueryExpression;
            if (expr == null) return element;
            NodeList queryComponents = expr.DetailNodes;
            FromExpression from = queryComponents[0] as FromExpression;
            SelectExpression select = queryComponents[1] as SelectExpression;
            // Only the first range variable of the from clause is used; Supports checks
            // that one exists.
            InExpression ie = from.InExpressions[0] as InExpression;
            // The Select call carries no type arguments, and the lambda added below is its only
            // argument.
            MethodCallExpression termExpr = CreateExtensionMethodCallExpression(ie.Expression, "Select", SourceRange.Empty, new TypeReferenceExpression[] { });
            LambdaExpression lambda = CreateLambdaExpression(new TypeReferenceExpression[] { ie.QueryIdent.MemberTypeReference },
                                                           new string[] { ie.QueryIdent.Name },
                                                           new SourceRange[] { ie.QueryIdent.NameRange },
                                                           select.ReturnedElements);
            termExpr.AddArgument(lambda);
            return termExpr;
        }
    }
}
