/*
 * Element filter that accepts elements whose first range lies inside the given range, provided
 * they are BaseVariable instances or element or method references without a Source. SkipChildren
 * always returns false, so the filter never prunes a subtree.
 */
namespace DevExpress.SolriNex.StructuralParser {
    using System;

    using EnvDTE;


    #region LocalNameFilter
    public class LocalNameFilter : IElementFilter {
        private SourceRange _Range;

        public LocalNameFilter(SourceRange range) {
            _Range = range;
        }

        public bool Apply(IElement element) {
            if (element == null)
                return false;
            if (!_Range.Contains(element.FirstRange))
                return false;
            if (element is BaseVariable)
                return true;
            if (element.ElementType != LanguageElementType.ElementReferenceExpression && element.ElementType != LanguageElementType.MethodReferenceExpression)
                return false;

            IReferenceExpression reference = (IReferenceExpression)element;
            // A null Source means the reference has no qualifier; for example, x is accepted but
            // obj.x is not.
            return reference.Source == null;
        }

        public bool SkipChildren(IElement element) {
            return false;
        }
    }
    #endregion
}
