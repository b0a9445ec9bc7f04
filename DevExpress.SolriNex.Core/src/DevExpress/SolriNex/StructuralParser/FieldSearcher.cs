/*
 * Finds references to field-like variables and enum members. Each candidate expression is resolved
 * through SimpleSearcher. The searched declaration is then compared with the resolved one, and
 * when only one side is an extern prototype the other side is first mapped to its prototype, so a
 * prototype and its definition count as the same field.
 */
using DevExpress.ZenmeRix.CodeParser;

namespace DevExpress.SolriNex.StructuralParser{
    public class FieldSearcher : SimpleSearcher{
        public FieldSearcher(ISourceTreeResolver resolver) : base(resolver){
        }

        private bool IsFieldPrototype(IElement element){
            IFieldElement field = element as IFieldElement;
            return field != null && field.IsExtern;
        }

        /// <summary>
        /// first is the searched declaration and second is the resolved one, following the order of
        /// CheckSimpleElement's handler call. If the prototype lookup on the other side fails,
        /// control falls through to the plain comparison at the end.
        /// </summary>
        private bool CompareDeclarations(IElement first, IElement second){
            if (first == null || second == null)
                return false;

            if (IsFieldPrototype(first) && IsFieldPrototype(second))
                return DeclarationsMatch(first, second);

            if (IsFieldPrototype(first)){
                IFieldElement secondPrototype = Resolver.FindPrototype((IBaseVariable) second);
                if (secondPrototype != null)
                    return DeclarationsMatch(first, secondPrototype);
            }

            // Matching to body
            if (IsFieldPrototype(second)){
                IFieldElement firstPrototype = Resolver.FindPrototype((IBaseVariable) first);
                if (firstPrototype != null)
                    return DeclarationsMatch(firstPrototype, second);
            }

            return DeclarationsMatch(first, second);
        }

        protected override bool IsValidElement(IElement element){
            return DeclarationTester.IsSuitableForFieldReference(element);
        }

        protected override bool CheckElement(IElement element, IElement declaration){
            return CheckSimpleElement(element, declaration, new CheckElementHandler(CompareDeclarations));
        }

        public override bool Supports(IElement declaration){
            if (declaration is IBaseVariable){
                IBaseVariable var = (IBaseVariable) declaration;

                // Locals, parameters and typedefs are excluded, and every other variable is
                // treated as a field.
                bool isFieldLike = !var.IsLocal && !var.IsParameter && !var.IsTypeDef;
                if (isFieldLike)
                    return true;
            }

            return declaration is IEnumElement;
        }
    }
}
