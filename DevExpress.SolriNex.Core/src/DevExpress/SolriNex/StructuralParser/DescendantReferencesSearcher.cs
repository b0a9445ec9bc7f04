/*
 * Restricts type search to base-type positions. A candidate counts only when its parent type names
 * it as primary or secondary ancestor, and it must then pass TypeSearcher's name and resolution
 * check. The walk enters the children of solutions, projects and elements the type-or-namespace
 * filter accepts, and of nothing else.
 */
namespace DevExpress.SolriNex.StructuralParser{
    public class DescendantReferencesSearcher : TypeSearcher{
        public DescendantReferencesSearcher(ISourceTreeResolver resolver) : base(resolver){
        }

        private bool IsUsedAsBaseType(IElement element){
            return IsUsedAsBaseType(element.ParentType, element);
        }

        /// <summary>
        /// Compares by identity with the primary ancestor first, then with each secondary ancestor.
        /// A null type or element, or a type with no secondary ancestors that was not already
        /// matched, gives false.
        /// </summary>
        private bool IsUsedAsBaseType(ITypeElement type, IElement element){
            if (type == null || element == null)
                return false;

            if (type.PrimaryAncestor == element)
                return true;

            ITypeReferenceExpressionCollection secondary = type.SecondaryAncestors;
            if (secondary == null || secondary.Count == 0)
                return false;

            int count = secondary.Count;
            for (int n = 0; n < count; n++){
                if (secondary[n] == element)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Returning false keeps the walk out of this element's children, so children of other
        /// elements, such as members, are never scanned.
        /// </summary>
        protected override bool CheckChildren(IElement declaration){
            if (declaration is ISolutionElement || declaration is IProjectElement)
                return true;

            return ElementFilters.IsTypeOrNamespace(declaration);
        }

        /// <summary>
        /// The ancestor test filters first, so only elements in base-type positions reach
        /// TypeSearcher's name and resolution check.
        /// </summary>
        protected override bool CheckElement(IElement element, IElement declaration){
            if (element == null || declaration == null)
                return false;

            if (!IsUsedAsBaseType(element))
                return false;

            return base.CheckElement(element, declaration);
        }
    }
}
