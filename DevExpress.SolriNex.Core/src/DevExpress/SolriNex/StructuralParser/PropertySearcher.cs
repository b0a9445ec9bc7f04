/*
 * Decides whether an expression refers to a given property. Calls with arguments, as for indexed
 * properties, go to the base searcher's parameter-matching check. A plain name is resolved to its
 * first declaration and rejected when the resolver treats it as a type reference.
 */
namespace DevExpress.SolriNex.StructuralParser
{
    public class PropertySearcher : MemberWithParametersSearcher
    {
        public PropertySearcher(ISourceTreeResolver resolver)
            : base(resolver)
        {
        }

        protected override bool CheckElement(IElement element, IElement declaration)
        {
            if(!IsValidReference(element))
                return false;

            IExpression methodName = GetElementReference(element, declaration);
            if(methodName == null)
                return false;

            IExpressionCollection parameterList = GetArguments(element);
            if((parameterList != null) && parameterList.Count > 0)
                return base.CheckElement(element, declaration);

            methodName = element as IExpression;
            if(methodName == null)
                // if there are no parameters, then the element is identical to its methodName
                return false;

            IElement resolved = Resolver.FindFirstDeclaration(methodName);
            if(resolved == null)
                return false;

            //In Cs an type reference is equal to classes type property
            if(Resolver.IsTypeReference(resolved, methodName))
                return false;

            return DeclarationsMatch(declaration, resolved);
        }

        public override bool Supports(IElement declaration)
        {
            return ElementFilters.IsProperty(declaration);
        }
    }
}
