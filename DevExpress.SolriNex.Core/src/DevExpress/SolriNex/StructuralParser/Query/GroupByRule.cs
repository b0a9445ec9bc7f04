/*
 * Translates a from clause followed directly by a group-by clause into a GroupBy call on the from
 * clause's first source. The call gets up to three lambdas, in this order: a key selector over the
 * by list, an element selector over the group list, and, when there are into targets, a result
 * selector taking the key and the group. If other clauses remain after the group-by is removed,
 * the first range variable is renamed to a newly registered iterator for the result declarations
 * and its source becomes the GroupBy call. Otherwise the call replaces the query.
 */
namespace DevExpress.SolriNex.StructuralParser.Query {
    using System;

    public class GroupByRule : QueryTranslationRule {
        public GroupByRule(QueryExpressionTranslator translator) : base(translator) {
        }
        /// <summary>
        /// Adds one single-parameter lambda whose body is the given declarations, or nothing for a
        /// null or empty list. When skipEqualIterators is set and the only declaration has the same
        /// name as the parameter, the lambda would just return its argument, so none is added.
        /// Names compare case-insensitively when the language is not case-sensitive.
        /// </summary>
        void AddSelector(MethodCallExpression extensionMethodCall, TypeReferenceExpression lambdaParamType, string lambdaParamName, SourceRange lambdaParamNameRange, LanguageElementCollection declarations, bool skipEqualIterators) {
            if (declarations == null || declarations.Count == 0) return;
            if (skipEqualIterators && declarations.Count == 1) {
                LanguageElement decl = declarations[0];
                bool identical = String.Compare(decl.Name, lambdaParamName, !ParserServices.LanguageService.IsCaseSensitive) == 0;
                if (identical) return; // someting from or something into are ignored as redundant
            }
            LambdaExpression lambda = CreateLambdaExpression(
                new TypeReferenceExpression[] {lambdaParamType},
                new string[] { lambdaParamName },
                new SourceRange[] { lambdaParamNameRange },
                declarations);
            extensionMethodCall.AddArgument(lambda);
        }
        /// <summary>
        /// Passes false, so the key lambda is added even when the key is the range variable itself.
        /// </summary>
        void AddKeySelector(MethodCallExpression extensionMethodCall, TypeReferenceExpression lambdaParamType, string lambdaParamName, SourceRange lambdaParamNameRange, GroupByExpression groupExpr) {
            AddSelector(extensionMethodCall, lambdaParamType, lambdaParamName, lambdaParamNameRange, groupExpr.ByList, false);
        }
        /// <summary>
        /// Passes true, so grouping the range variable itself, as in group x by k for range
        /// variable x, adds no element selector.
        /// </summary>
        void AddElementSelector(MethodCallExpression extensionMethodCall, TypeReferenceExpression lambdaParamType, string lambdaParamName, SourceRange lambdaParamNameRange, GroupByExpression groupExpr) {
            AddSelector(extensionMethodCall, lambdaParamType, lambdaParamName, lambdaParamNameRange, groupExpr.GroupList, true);
        }
        void CollectDeclarations(LanguageElementCollection list, LanguageElement[] declarations) {
            if (declarations == null) return;
            for (int i = declarations.Length, j = 0; j < i; j++)
                list.Add(declarations[j]);
        }
        /// <summary>
        /// A single key is used by name as the result lambda's first parameter; any other count
        /// takes the Key rewrite.
        /// </summary>
        bool NeedInterpretKeySelector(LanguageElementCollection keyElements) {
            return keyElements.Count != 1;
        }
        /// <summary>
        /// Only a lone plain element reference can serve directly as the group parameter; any other
        /// shape or count of into targets is rewritten.
        /// </summary>
        bool NeedInterpretIntoSelector(LanguageElementCollection intoElements) {
           return !(intoElements.Count == 1 && intoElements[0] is ElementReferenceExpression);
        }
        /// <summary>
        /// Turns each key element into a declaration of the same name bound to qualifier.name. For
        /// example, keys A and B with qualifier Key become A = Key.A and B = Key.B. A null list
        /// yields an empty array.
        /// </summary>
        LanguageElement[] ProcessKeyElements(LanguageElementCollection elements, string qualifier) {
            if (elements == null) return new LanguageElement[] { };
            LanguageElementCollection resultElements = new LanguageElementCollection();
            for (int i = elements.Count, j = 0; j < i; j++) {
                LanguageElement element = elements[j];
                string name = element.Name;
                SourceRange nameRange = element.NameRange;
                Expression qualifiedExpr = new QualifiedElementReference(new ElementReferenceExpression(qualifier), name, SourceRange.Empty);
                QueryIdent declaration = CreateDeclaration(null, name, nameRange, qualifiedExpr);
                resultElements.Add(declaration);
            }
            return (LanguageElement[])resultElements.ToArray(typeof(LanguageElement));
        }
        /// <summary>
        /// Builds the result lambda (key, group) =&gt; declarations and fills resultDeclarations
        /// with the same declarations, so Execute can register an iterator for them. With no into
        /// targets, no lambda is added and the list stays empty.
        /// </summary>
        void AddResultSelector(MethodCallExpression extensionMethodCall, ExpressionCollection sourceDeclarations, GroupByExpression groupExpr, out LanguageElementCollection resultDeclarations) {
            resultDeclarations = new LanguageElementCollection();
            if (groupExpr.IntoElements == null || groupExpr.IntoElements.Count == 0) return;

            LanguageElementCollection keyElements = groupExpr.ByList;
            // Requires a non-empty by list, since its first element is read before any count
            // check.
            string keyName = keyElements[0].Name;
            SourceRange keyNameRange = keyElements[0].NameRange;
            // For several keys, the parameter becomes Key and each key is reached through it. For
            // one key, its own name is the parameter and the result just refers to it.
            if (NeedInterpretKeySelector(keyElements)) {
                keyName = "Key";
                keyNameRange = SourceRange.Empty;
                LanguageElement[] keyDecls = ProcessKeyElements(keyElements, keyName);
                CollectDeclarations(resultDeclarations, keyDecls);
            }
            else
                resultDeclarations.Add(new ElementReferenceExpression(keyName));

            LanguageElementCollection intoElements = groupExpr.IntoElements;
            string intoName = intoElements[0].Name;
            SourceRange intoNameRange = intoElements[0].NameRange;
            // For an into shape that needs rewriting, the parameter becomes Group, and
            // ProcessIntoTargets derives the declarations from an iterator over the group list.
            // When there is no group list, that iterator is built over the from clause's range
            // variables instead.
            if (NeedInterpretIntoSelector(intoElements)) {
                intoName = "Group";
                intoNameRange = SourceRange.Empty;
                string tmpItName = String.Empty;
                TypeReferenceExpression tmpItType;
                SourceRange tmpItRange;
                if (groupExpr.GroupList != null && groupExpr.GroupList.Count > 0) {
                    tmpItName = Translator.IteratorBinder.RegisterIterator(groupExpr.GroupList, out tmpItType, out tmpItRange);
                } else {
                    tmpItName = Translator.IteratorBinder.RegisterIterator(sourceDeclarations, out tmpItType, out tmpItRange);
                }
                LanguageElement[] intoDecls = ProcessIntoTargets(intoName, tmpItType, tmpItName, tmpItRange, intoElements);
                CollectDeclarations(resultDeclarations, intoDecls);
            }
            else
                resultDeclarations.Add(new ElementReferenceExpression(intoName));

            // Both lambda parameters are left untyped.
            LambdaExpression lambda = CreateLambdaExpression(
                    new TypeReferenceExpression[] { null, null },
                    new string[] { keyName, intoName },
                    new SourceRange[] { keyNameRange, intoNameRange },
                    resultDeclarations);
            extensionMethodCall.AddArgument(lambda);
        }
        public override bool Supports(LanguageElement element) {
            QueryExpression expr = element as QueryExpression;
            if (expr == null || expr.DetailNodeCount < 2) return false;
            FromExpression fromExpr = expr.DetailNodes[0] as FromExpression;
            GroupByExpression groupExpr = expr.DetailNodes[1] as GroupByExpression;
            return FromExpressionIsValid(fromExpr) && groupExpr != null;
        }
        public override LanguageElement Execute(LanguageElement element) {
            QueryExpression expr = element as QueryExpression;
            if (expr == null || expr.DetailNodeCount < 2) return element;

            FromExpression fromExpr = expr.DetailNodes[0] as FromExpression;
            GroupByExpression groupExpr = expr.DetailNodes[1] as GroupByExpression;

            // With no range variable there is no source for GroupBy, so the query is returned
            // unchanged.
            if (fromExpr.InExpressions == null || fromExpr.InExpressions.Count == 0) return element;

            InExpression ie = fromExpr.InExpressions[0] as InExpression;
            string lambdaArgsName = ie.QueryIdent.Name;
            TypeReferenceExpression lambdaArgsType = ie.QueryIdent.MemberTypeReference;
            SourceRange lambdaArgsNameRange = ie.QueryIdent.NameRange;
            MethodCallExpression extensionMethodCall = CreateExtensionMethodCallExpression(ie.Expression, "GroupBy", SourceRange.Empty, new TypeReferenceExpression[] { });
            // Arguments are added in the order key, element, result, matching the parameter order
            // of GroupBy's selectors.
            AddKeySelector(extensionMethodCall, lambdaArgsType, lambdaArgsName, lambdaArgsNameRange, groupExpr);
            AddElementSelector(extensionMethodCall, lambdaArgsType, lambdaArgsName, lambdaArgsNameRange, groupExpr);
            LanguageElementCollection extSelDecl;
            AddResultSelector(extensionMethodCall, fromExpr.InExpressions, groupExpr, out extSelDecl);
            expr.RemoveDetailNode(groupExpr);
            // More than one node left means the from clause plus later clauses. The from is reused
            // by renaming its variable to the new iterator, so later rules see the grouped
            // results; with no into targets, extSelDecl is empty and the iterator is registered
            // from an empty list.
            if (expr.DetailNodeCount > 1) {
                SourceRange iteratorNameRange;
                TypeReferenceExpression iteratorType;
                string iteratorName = Translator.IteratorBinder.RegisterIterator(extSelDecl, out iteratorType, out iteratorNameRange);
                ie.QueryIdent.Name = iteratorName;
                ie.QueryIdent.NameRange = iteratorNameRange;
                ie.QueryIdent.MemberTypeReference = iteratorType;
                ie.Expression = extensionMethodCall;
                return expr;
            }
            else
                return extensionMethodCall;
        }
    }
}
