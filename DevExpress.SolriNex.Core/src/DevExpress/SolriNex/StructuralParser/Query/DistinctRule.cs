/*
 * Folds a distinct clause that directly follows the query's from clause into a Distinct extension
 * call on the source of the from clause's first range variable. After the distinct node is
 * removed, a query that still has clauses beyond the from keeps going with the call as its new
 * source. Otherwise the bare call replaces the whole query.
 */
namespace DevExpress.SolriNex.StructuralParser.Query {
    public class DistinctRule : QueryTranslationRule {
        public DistinctRule(QueryExpressionTranslator translator) : base(translator) {
        }
        public override bool Supports(LanguageElement element) {
            QueryExpression expr = element as QueryExpression;
            if (expr == null || expr.DetailNodeCount < 2) return false;
            FromExpression from = expr.DetailNodes[0] as FromExpression;
            DistinctExpression distinct = expr.DetailNodes[1] as DistinctExpression;
            return FromExpressionIsValid(from) && distinct != null;
        }
        public override LanguageElement Execute(LanguageElement element) {
            QueryExpression expr = element as QueryExpression;
            if (expr == null || expr.DetailNodeCount < 2) return element;
            FromExpression fromExpr = expr.DetailNodes[0] as FromExpression;
            DistinctExpression distinct = expr.DetailNodes[1] as DistinctExpression;
            // Returns the query unchanged when the from clause has no range variables, since there
            // is then no source to call Distinct on.
            if (fromExpr.InExpressions == null || fromExpr.InExpressions.Count == 0)
                return element;
            InExpression ie = fromExpr.InExpressions[0] as InExpression;
            MethodCallExpression termExpr = CreateExtensionMethodCallExpression(ie.Expression, "Distinct", SourceRange.Empty, new TypeReferenceExpression[] { });
            expr.RemoveDetailNode(distinct);
            // A count above one means clauses remain besides the from. For example, from,
            // distinct, select leaves from and select, so the source is replaced and the query is
            // returned for further rules.
            if (expr.DetailNodeCount > 1) {
                ie.Expression = termExpr;
                return expr;
            }
            else
                return termExpr;
        }
    }
}
