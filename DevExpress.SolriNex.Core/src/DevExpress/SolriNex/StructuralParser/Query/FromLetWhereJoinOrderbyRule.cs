/*
 * Dispatches a query element to the first nested rule that supports it, trying the rules in the
 * order the constructor adds them. Supports first requires a QueryExpressionBase and then asks
 * each nested rule. Execute repeats that search and runs the rule it finds, returning the element
 * unchanged when none applies. Because the first match wins, the aggregate-operator and select
 * rules are tried before the from, let, distinct, take, skip, where, join, order-by and group-by
 * rules.
 */
namespace DevExpress.SolriNex.StructuralParser.Query {
    public class FromLetWhereJoinOrderbyRule : QueryTranslationRule {
        /// <summary>
        /// Nested rules, all built with this rule's Translator; their order in the collection is
        /// the order of precedence.
        /// </summary>
        QueryTranslationRuleCollection _Rules;
        public FromLetWhereJoinOrderbyRule(QueryExpressionTranslator translator) : base(translator) {
            _Rules = new QueryTranslationRuleCollection();
            _Rules.Add(new AggregateOperatorRule(this.Translator));
            _Rules.Add(new SelectRule(this.Translator));
            _Rules.Add(new FromRule(this.Translator));
            _Rules.Add(new LetRule(this.Translator));
            _Rules.Add(new DistinctRule(this.Translator));
            _Rules.Add(new TakeRule(this.Translator));
            _Rules.Add(new TakeWhileRule(this.Translator));
            _Rules.Add(new SkipRule(this.Translator));
            _Rules.Add(new SkipWhileRule(this.Translator));
            _Rules.Add(new WhereRule(this.Translator));
            _Rules.Add(new JoinRule(this.Translator));
            _Rules.Add(new OrderByRule(this.Translator));
            _Rules.Add(new GroupByRule(this.Translator));
        }
        /// <summary>
        /// Returns the first rule whose Supports accepts the element, or null for a null
        /// collection, a null element or no match.
        /// </summary>
        QueryTranslationRule FindRule(QueryTranslationRuleCollection rules, LanguageElement element) {
            if (rules == null || element == null)
                return null;
            foreach (QueryTranslationRule rule in rules) {
                if (rule.Supports(element)) {
                    return rule;
                }
            }
            return null;
        }
        public override bool Supports(LanguageElement element) {
            QueryExpressionBase expr = element as QueryExpressionBase;
            if (expr == null) return false;
            QueryTranslationRule rule = FindRule(_Rules, element);
            return rule != null;
        }
        /// <summary>
        /// The element type is not checked here, so the search runs on whatever element is passed
        /// in.
        /// </summary>
        public override LanguageElement Execute(LanguageElement element) {
            QueryTranslationRule rule = FindRule(_Rules, element);
            if (rule != null)
                return rule.Execute(element);
            else
                return element;
        }
    }
}
