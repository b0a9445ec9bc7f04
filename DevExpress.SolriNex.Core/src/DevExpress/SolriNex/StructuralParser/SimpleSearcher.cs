/*
 * Base for searchers of plain named references. A candidate must pass the reference test, be an
 * expression and match the declaration's name. It is then resolved to its first declaration, and a
 * handler compares that declaration with the searched one. Subclasses change the test or pass
 * their own handler.
 */
using DevExpress.ZenmeRix.CodeParser;
using DevExpress.ZenmeRix.LanguageService;

namespace DevExpress.SolriNex.StructuralParser{
    public abstract class SimpleSearcher : SearcherBase{
        public delegate bool CheckElementHandler(IElement element, IElement declaration);

        public SimpleSearcher(ISourceTreeResolver resolver) : base(resolver){            
        }

        /// <summary>
        /// Overridable gate for candidates; FieldSearcher replaces it with a field-reference test.
        /// </summary>
        protected virtual bool IsValidElement(IElement element){
            return DeclarationTester.IsElementReference(element);
        }

        protected virtual bool CheckPreConditions(IElement element, IElement declaration){
            if (element == null || declaration == null)
                return false;

            if (!IsValidElement(element))
                return false;

            // Ignore elements like 'node.Attributes.Add(new AttributeSection(new AttributeList)).^AttributeList.Add(null);'
            if (!(element is IExpression))
                return false;

            if (!NamesMatch(element, declaration))
                return false;

            return true;
        }

        /// <summary>
        /// Resolutions that count as type references are rejected, so a type named like the
        /// declaration is not reported. The handler receives the searched declaration first and the
        /// resolved one second.
        /// </summary>
        protected virtual bool CheckSimpleElement(IElement element, IElement declaration, CheckElementHandler handler){
            if (!CheckPreConditions(element, declaration))
                return false;

            IExpression expression = (IExpression) element;

            // This will return variable itself. If the expression element was assigned
            // to something, we should check the target variable.
            IElement elementDeclaration = Resolver.FindFirstDeclaration(expression);
            if (elementDeclaration == null)
                return false;

            if (Resolver.IsTypeReference(elementDeclaration, expression))
                return false;

            return handler(declaration, elementDeclaration);
        }

        protected override bool CheckElement(IElement element, IElement declaration){
            return CheckSimpleElement(element, declaration, new CheckElementHandler(DeclarationsMatch));
        }
    }
}
