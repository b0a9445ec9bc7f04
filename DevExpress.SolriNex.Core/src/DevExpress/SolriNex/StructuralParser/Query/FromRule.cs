/*
 * Merges the first two from clauses of a query into one SelectMany call on the first clause's
 * source, taking along a select or let that comes third. If nothing remains once those clauses are
 * removed, the call replaces the query. Otherwise a new from clause is inserted at the front with
 * the call as its source. Its range variable is an iterator registered with the translator's
 * binder for the combined variables, so later rules again see a query that starts with one from.
 * Only the first range variable of each from clause is used.
 */
namespace DevExpress.SolriNex.StructuralParser.Query {
    using System;

    public class FromRule : QueryTranslationRule {

        public FromRule(QueryExpressionTranslator translator) : base(translator) {
        }
        /// <summary>
        /// The first lambda maps the outer variable to the inner source; the second maps both
        /// variables to the result. With no select, the result is both range variables plus the
        /// first let declaration, if there is a let.
        /// </summary>
        void AddArguments(MethodCallExpression call, InExpression firstInExpr, InExpression secondInExpr, LetExpression letExpr, LanguageElementCollection returnDeclarations) {
            // Each lambda takes the range variables as parameters, so with either of them missing
            // the call gets no arguments.
            if (firstInExpr == null || secondInExpr == null) return;
            LambdaExpression firstLambda = new LambdaExpression();
            string firstArg = firstInExpr.QueryIdent.Name;
            string secondArg = secondInExpr.QueryIdent.Name;
            // A select's returned elements take precedence over the default result set built
            // below.
            LanguageElementCollection elementsForResSel = returnDeclarations;
            if (elementsForResSel == null) {
                elementsForResSel = new LanguageElementCollection();
                elementsForResSel.Add(firstInExpr);
                elementsForResSel.Add(secondInExpr);
                if (letExpr != null && letExpr.Declarations.Count > 0)
                    elementsForResSel.Add(letExpr.Declarations[0]);
            }
            // The first lambda's body is the second clause's source, so that source may refer to
            // the outer range variable.
            call.AddArgument(CreateLambdaExpression(firstInExpr.QueryIdent.MemberTypeReference, firstArg, firstInExpr.QueryIdent.NameRange, secondInExpr.Expression));
            call.AddArgument(CreateLambdaExpression(
                new TypeReferenceExpression[] { firstInExpr.QueryIdent.MemberTypeReference, secondInExpr.QueryIdent.MemberTypeReference },
                new string[] { firstArg, secondArg },
                new SourceRange[] { firstInExpr.QueryIdent.NameRange, secondInExpr.QueryIdent.NameRange },
                elementsForResSel));
        }
        /// <summary>
        /// Chooses which elements the new iterator stands for. With a select, only the second range
        /// variable is passed. Without one, both range variables and the first let declaration are
        /// passed, the same set AddArguments uses as the default result.
        /// </summary>
        string RegisterIterator(TransparentIdentifierBinder binder, InExpression firstInExpr, InExpression secondInExpr, LetExpression letExpr, bool hasSelectDeclarations, out TypeReferenceExpression itType, out SourceRange nameRange) {
            LanguageElementCollection elements = new LanguageElementCollection();
            if (hasSelectDeclarations) {
                elements.Add(secondInExpr);
            }
            else {
                elements.Add(firstInExpr);
                elements.Add(secondInExpr);
                if (letExpr != null && letExpr.Declarations.Count > 0)
                    elements.Add(letExpr.Declarations[0]);
            }
            // Explicit typing of the iterator is requested when the language service reports
            // Basic.
            bool explicitType = ParserServices.LanguageService.IsBasic;
            return binder.RegisterIterator(
                elements,
                explicitType,
                out itType,
                out nameRange);
        }
        public override bool Supports(LanguageElement element) {
            QueryExpression expr = element as QueryExpression;
            if (expr == null) return false;
            NodeList queryComponents = expr.DetailNodes;
            if (queryComponents.Count < 2) return false;
            FromExpression from1 = queryComponents[0] as FromExpression;
            FromExpression from2 = queryComponents[1] as FromExpression;
            // Only the first two clauses are checked; both must be valid from clauses, and what
            // follows is left for Execute to inspect.
            return FromExpressionIsValid(from1) && FromExpressionIsValid(from2);
        }
        public override LanguageElement Execute(LanguageElement element) {
            QueryExpression expr = element as QueryExpression;
            if (expr == null || expr.DetailNodeCount < 2) return element;
            NodeList queryComponents = expr.DetailNodes;
            FromExpression from1 = queryComponents[0] as FromExpression;
            FromExpression from2 = queryComponents[1] as FromExpression;
            // The third node, if any, is taken as either a select or a let; any other clause there
            // stays in the query untouched.
            SelectExpression select = queryComponents.Count > 2 ? queryComponents[2] as SelectExpression : null;
            LetExpression letExpr = queryComponents.Count > 2 ? queryComponents[2] as LetExpression : null;
            LanguageElementCollection elementsForResSel = select != null ? select.ReturnedElements : null;

            InExpression firstInExpr = from1.InExpressions.Count > 0 ? from1.InExpressions[0] as InExpression : null;
            InExpression secondInExpr = from2.InExpressions.Count > 0 ? from2.InExpressions[0] as InExpression : null;
            MethodCallExpression snExpr = CreateExtensionMethodCallExpression(firstInExpr.Expression, "SelectMany", SourceRange.Empty, new TypeReferenceExpression[] { });
            AddArguments(snExpr, firstInExpr, secondInExpr, letExpr, elementsForResSel);
            // All consumed clauses are removed before checking what remains. For example, from,
            // from, select leaves an empty query and the bare call is returned, while from, from,
            // where keeps the where behind a new from.
            expr.RemoveDetailNode(from1);
            expr.RemoveDetailNode(from2);
            if (select != null) expr.RemoveDetailNode(select);
            if (letExpr != null) expr.RemoveDetailNode(letExpr);

            if (expr.DetailNodeCount == 0) return snExpr;
            FromExpression newFrom = new FromExpression();
            SourceRange itNameRange;
            TypeReferenceExpression itType;
            // The iterator is registered only when clauses remain, and whether a select existed
            // decides which elements it covers.
            string itName = RegisterIterator(this.Translator.IteratorBinder, firstInExpr, secondInExpr, letExpr, (elementsForResSel != null), out itType, out itNameRange );
            QueryIdent newNode = CreateDeclaration(itType, itName, itNameRange, null);
            InExpression newIn = CreateInExpression(newNode, snExpr);
            newFrom.AddInExpression(newIn);
            // Inserting at index zero keeps the from-first shape that the Supports checks of the
            // distinct, group-by and degenerate rules look for.
            expr.InsertDetailNode(0, newFrom);
            return expr;
        }
    }
}
