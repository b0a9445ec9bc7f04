/*
 * Supports answers false for every element, and Execute returns null whatever it is given, without
 * reading its argument.
 */
namespace DevExpress.SolriNex.StructuralParser.Query {
    public class GroupRule : QueryTranslationRule {
        public GroupRule(QueryExpressionTranslator translator) : base(translator) {
        }
        public override bool Supports(LanguageElement element) {
            return false;
        }
        public override LanguageElement Execute(LanguageElement element) {
            return null;
        }
    }
}
