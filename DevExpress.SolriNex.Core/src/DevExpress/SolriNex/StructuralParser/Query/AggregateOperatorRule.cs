/*
 * Rewrites an aggregate clause that sits among other clauses of a query into let and select nodes
 * that the rest of the query translation can keep working on. Supports accepts any
 * AggregateExpression except one that is the sole detail node of its parent query, which is the
 * exact shape AggregateQueryRule.Supports accepts. Execute picks a path by the number of into
 * targets. With at most one target, the base result is wrapped in a let declaration named after
 * that target. With more, a let binds the translated sub-query to the name Group, and a select
 * returns the enclosing query's control variables followed by the processed into targets.
 */
namespace DevExpress.SolriNex.StructuralParser.Query {
    using System;
    using System.Collections;

    public class AggregateOperatorRule : AggregateQueryRule {
        public AggregateOperatorRule(QueryExpressionTranslator translator) : base(translator) {
        }
        /// <summary>
        /// Walks the nearest enclosing QueryExpression with a ControlVariableFilter built from the
        /// aggregate's start position. It collects each matching QueryIdent's name into the result
        /// and its name range into the out list at the same index. Both lists stay empty when the
        /// aggregate is null or has no enclosing query.
        /// </summary>
        ArrayList GetControlVariablesFromSource(AggregateExpression aggrExpr, out ArrayList nameRanges) {
            nameRanges = new ArrayList();
            ArrayList result = new ArrayList();
            if (aggrExpr == null) return result;
            QueryExpression query = aggrExpr.GetParent(LanguageElementType.QueryExpression) as QueryExpression;
            if (query == null) return result;

            IElementFilter cvFilter = new ControlVariableFilter(aggrExpr.Range.Start);
            foreach (QueryIdent ident in new ElementEnumerable(query, cvFilter, true)) {
                nameRanges.Add(ident.NameRange);
                result.Add(ident.Name);
            }
            return result;
        }
        /// <summary>
        /// Builds the select for the multi-target path: first a reference to each control variable
        /// found in the enclosing query, then the elements ProcessIntoTargets derives from the into
        /// targets. ProcessIntoTargets is given the temporary name and the registered iterator, so
        /// the control variables always come before the into results.
        /// </summary>
        SelectExpression GetSelectExpr(AggregateExpression aggrExpr, string tmpVarName, TypeReferenceExpression itType, string itName, SourceRange itNameRange) {
            SelectExpression selectExpr = new SelectExpression();
            ArrayList nameRanges;
            ArrayList variables = GetControlVariablesFromSource(aggrExpr, out nameRanges);
            if (variables != null && variables.Count > 0) {
                for (int i = 0; i < variables.Count; i++) {
                    string name = (string)variables[i];
                    // nameRanges is filled in step with variables, so the same index gives the
                    // range for this name.
                    SourceRange nameRange = (SourceRange)nameRanges[i];
                    selectExpr.AddReturnedElement(new ElementReferenceExpression(name, nameRange));
                }
            }
            LanguageElement[] intoSelectorTargets = ProcessIntoTargets(tmpVarName, itType, itName, itNameRange, aggrExpr.IntoElements);
            if (intoSelectorTargets != null && intoSelectorTargets.Length > 0) {
                for (int i = 0; i < intoSelectorTargets.Length; i++)
                    selectExpr.AddReturnedElement(intoSelectorTargets[i]);
            }
            return selectExpr;
        }
        /// <summary>
        /// Wraps the translated sub-query from CreateQualifier in a let holding one declaration of
        /// the given name and type; the multi-target path passes no type, the name Group and an
        /// empty range.
        /// </summary>
        LetExpression CreateLetExpression(AggregateExpression aggrExpr, TypeReferenceExpression type, string name, SourceRange nameRange) {
            Expression query = CreateQualifier(aggrExpr);
            LetExpression let = new LetExpression();
            QueryIdent declaration = CreateDeclaration(type, name, nameRange, query);
            let.AddDeclaration(declaration);
            return let;
        }
        /// <summary>
        /// Binds the base single-target translation in a let under the into target's name, or under
        /// an empty name when there is no target. The base result is cast with as, so a result that
        /// is not an Expression becomes null in the declaration.
        /// </summary>
        protected override LanguageElement TranslateWithSingleIntoTarget(TransparentIdentifierBinder binder, AggregateExpression aggrExpr) {
            Expression aggregateExpr = base.TranslateWithSingleIntoTarget(binder, aggrExpr) as Expression;
            LanguageElement target = aggrExpr.IntoElements.Count > 0 ? aggrExpr.IntoElements[0] : null;
            string targetName = target != null ? target.Name : string.Empty;
            LetExpression let = new LetExpression();
            QueryIdent declaration = new QueryIdent(targetName);
            declaration.Expression = aggregateExpr;
            AddDetailNodeIfNeeded(declaration, aggregateExpr);
            let.AddDeclaration(declaration);
            return let;
        }
        /// <summary>
        /// Returns a two-node list, the let and then the select, which stands in for the aggregate.
        /// The iterator is registered from the aggregate's in expressions before the select is
        /// built, because its type, name and range are passed through GetSelectExpr into
        /// ProcessIntoTargets.
        /// </summary>
        protected override LanguageElement TranslateWithMultiIntoTargets(TransparentIdentifierBinder binder, AggregateExpression aggrExpr) {
            ElementList result = new ElementList();
            string tmpVarName = "Group";
            LetExpression let = CreateLetExpression(aggrExpr, null, tmpVarName, SourceRange.Empty);
            SourceRange nameRange;
            TypeReferenceExpression itType;
            string itName = binder.RegisterIterator(aggrExpr.InExpressions, out itType, out nameRange);
            SelectExpression select = GetSelectExpr(aggrExpr, tmpVarName, itType, itName, nameRange);
            result.AddNode(let);
            result.AddNode(select);
            return result;
        }
        /// <summary>
        /// Declines an aggregate that is the only detail node of its parent query and leaves that
        /// shape to AggregateQueryRule. Any other aggregate is accepted, including one whose parent
        /// is not a QueryExpression.
        /// </summary>
        public override bool Supports(LanguageElement element) {
            AggregateExpression aggrExpr = element as AggregateExpression;
            if (aggrExpr == null) return false;
            QueryExpression query = aggrExpr.Parent as QueryExpression;
            if (query != null && query.DetailNodeCount == 1 && query.DetailNodes[0] == aggrExpr) {
                return false;
            }
            return true;
        }
        public override LanguageElement Execute(LanguageElement element) {
            AggregateExpression aggrExpr = element as AggregateExpression;
            if (aggrExpr == null) return element;
            // Zero or one into target takes the single-target path; for example, an aggregate with
            // two into targets goes to TranslateWithMultiIntoTargets.
            if (aggrExpr.IntoElements.Count <= 1) {
                return TranslateWithSingleIntoTarget(this.Translator.IteratorBinder, aggrExpr);
            }
            else {
                return TranslateWithMultiIntoTargets(this.Translator.IteratorBinder, aggrExpr);
            }
        }
    }
}
