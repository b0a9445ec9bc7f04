/*
 * Finds references to a namespace. A reference expression with a matching name is resolved by its
 * full signature. If that does not yield a namespace element, the resolver's element-declaration
 * lookup is tried before the declarations are compared.
 */
namespace DevExpress.SolriNex.StructuralParser
{
    public class NamespaceSearcher : SearcherBase
    {
        public NamespaceSearcher(ISourceTreeResolver resolver)
            : base(resolver)
        {
        }
        #region SeachForFields
        protected override bool CheckElement(IElement element, IElement declaration)
        {
            if(declaration == null || element == null)
                return false;
            // There are only basic checks for the namespace element
            if(!(element is IReferenceExpression))
                return false;

            if(!NamesMatch(element, declaration))
                return false;
            string fullSignature = string.Empty;
            if(element is IReferenceExpression)
            {
                fullSignature = ((IReferenceExpression)element).FullSignature;
            }

            if((fullSignature == null) || (fullSignature.Length == 0))
                return false;

            // The fallback covers names whose full-signature lookup lands on something other than
            // a namespace; if neither lookup finds one, the element is not a reference.
            IElement resolved = Resolver.ResolveFirst(element, fullSignature);
            if(!(resolved is INamespaceElement))
            {
                resolved = Resolver.FindFirstElementDeclaration(element);
                if(!(resolved is INamespaceElement))
                    return false;
            }
            return DeclarationsMatch(declaration, resolved);
        }
        #endregion SeachForFields
        public override bool Supports(IElement declaration)
        {
            return (declaration is INamespaceElement);
        }
    }
}
