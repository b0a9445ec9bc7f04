/*
 * Translates a query whose only clause is an aggregate into an expression built from a nested
 * sub-query. CreateQualifier rebuilds the aggregate's in expressions and query operators as a
 * fresh QueryExpression and runs a new QueryExpressionTranslator over it with select
 * simplification turned on; both translate paths start from that result. Execute chooses the
 * single-target path for zero or one into targets and the multi-target path otherwise, and each
 * path registers an iterator from the in expressions with the translator's binder.
 * AggregateOperatorRule overrides both virtual translate methods and reuses CreateQualifier.
 */
namespace DevExpress.SolriNex.StructuralParser.Query {
    using System;

    public class AggregateQueryRule : QueryTranslationRule {

        public AggregateQueryRule(QueryExpressionTranslator translator) : base(translator) {
        }
        /// <summary>
        /// For a QueryIdent target, the name comes from its bound expression; otherwise it comes
        /// from the target itself. A null target, or a QueryIdent with no expression, yields an
        /// empty string.
        /// </summary>
        string GetAggregateFunctionName(LanguageElement intoTarget) {
            if (intoTarget == null) return string.Empty;
            if (intoTarget is QueryIdent) {
                Expression expr = ((QueryIdent)intoTarget).Expression;
                if (expr == null) return string.Empty;
                return expr.Name;
            }
            return intoTarget.Name;
        }
        /// <summary>
        /// Returns the target when it is a method call, or the method call bound in a QueryIdent
        /// target; anything else, including a QueryIdent bound to a non-call expression, gives
        /// null.
        /// </summary>
        MethodCallExpression GetAggregateFunction(LanguageElement intoTarget) {
            if (intoTarget == null) return null;
            if (intoTarget is MethodCallExpression) return (MethodCallExpression)intoTarget;
            if (intoTarget is QueryIdent)
                return ((QueryIdent)intoTarget).Expression as MethodCallExpression;
            return null;
        }
        /// <summary>
        /// Copies every entry of the aggregate's in-expression list that is an InExpression into
        /// one new from clause; entries of other types are skipped.
        /// </summary>
        FromExpression CreateFromExpression(AggregateExpression aggrExpr) {
            FromExpression from = new FromExpression();
            for (int i = aggrExpr.InExpressions.Count, j = 0; j < i; j++) {
                InExpression ie = aggrExpr.InExpressions[j] as InExpression;
                if (ie != null) from.AddInExpression(ie);
            }
            return from;
        }
        /// <summary>
        /// Wraps the translated sub-query in an implicit variable named tempVar, or returns null
        /// when CreateQualifier yields no Expression; the multi-target path checks for that null.
        /// </summary>
        ImplicitVariable GetTemporaryVariable(AggregateExpression aggrExpr) {
            Expression query = CreateQualifier(aggrExpr);
            if (query == null) return null;
            ImplicitVariable tempVar = new ImplicitVariable("tempVar", query);
            AddDetailNodeIfNeeded(tempVar, query);
            return tempVar;
        }
        /// <summary>
        /// The from clause goes first and the aggregate's query operators follow in their original
        /// order. A separate translator instance handles the sub-query, and its result is cast with
        /// as, so a translation that is not an Expression comes back as null.
        /// </summary>
        protected Expression CreateQualifier(AggregateExpression aggrExpr) {
            QueryExpression query = new QueryExpression();
            query.AddDetailNode(CreateFromExpression(aggrExpr));
            if (aggrExpr.QueryOperators != null) {
                for (int i = 0; i < aggrExpr.QueryOperators.Count; i++)
                    query.AddDetailNode(aggrExpr.QueryOperators[i]);
            }
            QueryExpressionTranslator translator = new QueryExpressionTranslator();
            translator.SimplifySelectExpressions = true;
            return translator.Translate(query) as Expression;
        }
        protected virtual LanguageElement TranslateWithSingleIntoTarget(TransparentIdentifierBinder binder, AggregateExpression aggrExpr) {
            Expression aggregateExpr = CreateQualifier(aggrExpr);
            SourceRange nameRange;
            TypeReferenceExpression itType;
            string itName = binder.RegisterIterator(aggrExpr.InExpressions, out itType, out nameRange);
            // Only the first into target is used; with none, null is passed on as the target.
            LanguageElement intoTarget = aggrExpr.IntoElements != null && aggrExpr.IntoElements.Count > 0 ? aggrExpr.IntoElements[0] : null;
            return CreateInitializerFromTarget(aggregateExpr, itType, itName, nameRange, intoTarget, true);
        }
        /// <summary>
        /// With several targets, the temporary variable's expression is parenthesized.
        /// FormAnonymousTypeIfNeeded then combines it with the registered iterator and all into
        /// targets; if no temporary variable was made, the qualifier stays null.
        /// </summary>
        protected virtual LanguageElement TranslateWithMultiIntoTargets(TransparentIdentifierBinder binder, AggregateExpression aggrExpr) {
            ImplicitVariable tmpVar = GetTemporaryVariable(aggrExpr);
            Expression qualifier = null;
            if (tmpVar != null)
                qualifier = new ParenthesizedExpression(tmpVar.Expression);
            SourceRange nameRange;
            TypeReferenceExpression itType;
            string itName = binder.RegisterIterator(aggrExpr.InExpressions, out itType, out nameRange);
            return FormAnonymousTypeIfNeeded(qualifier, itType, itName, nameRange, aggrExpr.IntoElements);
        }
        /// <summary>
        /// Accepts only a QueryExpression with exactly one detail node that is an
        /// AggregateExpression, which is why Execute can read DetailNodes[0] without further
        /// checks.
        /// </summary>
        public override bool Supports(LanguageElement element) {
            QueryExpression expr = element as QueryExpression;
            if (expr == null) return false;
            if (expr.DetailNodeCount != 1) return false;
            AggregateExpression aggr = expr.DetailNodes[0] as AggregateExpression;
            return aggr != null;
        }
        public override LanguageElement Execute(LanguageElement element) {
            QueryExpression expr = element as QueryExpression;
            if (expr == null) return element;
            AggregateExpression aggrExpr = expr.DetailNodes[0] as AggregateExpression;
            // A null or empty into list, or a list of one, takes the single-target path.
            if (aggrExpr.IntoElements == null || aggrExpr.IntoElements.Count <= 1) {
                return TranslateWithSingleIntoTarget(this.Translator.IteratorBinder, aggrExpr);
            }
            else {
                return TranslateWithMultiIntoTargets(this.Translator.IteratorBinder, aggrExpr);
            }
        }
    }
}
