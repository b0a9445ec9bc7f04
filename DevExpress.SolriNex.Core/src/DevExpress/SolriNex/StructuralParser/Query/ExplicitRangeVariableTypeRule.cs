/*
 * Turns an explicitly typed range variable into an untyped one whose source is wrapped in a Cast
 * call carrying that type, so that from int x in xs becomes from x in xs.Cast<int>().
 */
namespace DevExpress.SolriNex.StructuralParser.Query {
    public class ExplicitRangeVariableTypeRule : QueryTranslationRule {

        public ExplicitRangeVariableTypeRule(QueryExpressionTranslator translator)  : base(translator) {
        }
        public override bool Supports(LanguageElement element) {
            InExpression inExpr = element as InExpression;
            if (inExpr == null) return false;
            QueryIdent ident = inExpr.QueryIdent;
            return ident != null && ident.MemberTypeReference != null;
        }
        public override LanguageElement Execute(LanguageElement element) {
            InExpression inExpr = element as InExpression;
            if (inExpr == null) return element;
            QueryIdent ident = inExpr.QueryIdent;
            TypeReferenceExpression varType = ident.MemberTypeReference;
            // The type node is detached from the ident and its member type cleared before the node
            // is reused as Cast's type argument, so the type no longer appears on the variable.
            ident.RemoveDetailNode(varType);
            ident.MemberType = null;
            inExpr.Expression = CreateExtensionMethodCallExpression(inExpr.Expression, "Cast", SourceRange.Empty, new TypeReferenceExpression[] { varType });
            return inExpr;
        }
    }
}
