/*
 * Rewrites a query whose first clause is from and whose second is where into a Where extension
 * call on the from source. The where condition is wrapped in a lambda over the range variable, and
 * the where clause is then removed. If other clauses remain, the call becomes the new from source
 * and the query is returned for further rules. Otherwise the call replaces the whole query.
 */
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.StructuralParser.Query {
	public class WhereRule : QueryTranslationRule {

		public WhereRule(QueryExpressionTranslator translator)
			: base(translator) {
		}

		#region Private methods

		private void AddArgumentsIntoExtensionMethodCall(MethodCallExpression extensionMethodCall, WhereExpression whereExpr, InExpression inExpr) {
			QueryIdent qryIdent = inExpr.QueryIdent;
			if (qryIdent == null) {
				return;
			}
			LambdaExpression lambdaExpr = CreateLambdaExpression(qryIdent.MemberTypeReference, qryIdent.Name, qryIdent.NameRange, whereExpr.WhereClause);
			extensionMethodCall.AddArgument(lambdaExpr);
		}

		#endregion

		public override bool Supports(LanguageElement element) {

			QueryExpression query = element as QueryExpression;
			if (query == null || query.DetailNodeCount < 2) {
				return false;
			}

			FromExpression fromExpr = query.DetailNodes[0] as FromExpression;
			WhereExpression whereExpr = query.DetailNodes[1] as WhereExpression;
			return FromExpressionIsValid(fromExpr) && (whereExpr != null);
		}

		public override LanguageElement Execute(LanguageElement element) {

			QueryExpression query = element as QueryExpression;
			if (query == null || query.DetailNodeCount < 2) {
				return element;
			}

			FromExpression fromExpr = query.DetailNodes[0] as FromExpression;
			WhereExpression whereExpr = query.DetailNodes[1] as WhereExpression;
			if (fromExpr.InExpressions == null || fromExpr.InExpressions.Count == 0) {
				return element;
			}

			// Only the first in-expression of the from clause is used as the call's source and as
			// the lambda's range variable.
			InExpression inExpr = fromExpr.InExpressions[0] as InExpression;
			MethodCallExpression methodCallExpr = CreateExtensionMethodCallExpression(inExpr.Expression, "Where", SourceRange.Empty, new TypeReferenceExpression[0]);
			AddArgumentsIntoExtensionMethodCall(methodCallExpr, whereExpr, inExpr);

			query.RemoveDetailNode(whereExpr);
			// With more than one detail node left, the query keeps its from clause, which now
			// reads from the Where call.
			if (query.DetailNodeCount > 1) {
				inExpr.Expression = methodCallExpr;
				return query;
			}
			return methodCallExpr;
		}
	}
}
