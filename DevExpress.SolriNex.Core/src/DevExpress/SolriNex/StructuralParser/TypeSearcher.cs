/*
 * Finds references to declarations accepted by the type declaration filter. A candidate passes
 * when its name matches the type's name, full name or root-namespace full name, with fallbacks for
 * built-in types and attribute-form names. It must also be a type reference, and its resolved
 * declaration must match the searched type. A constructor resolution is lifted to its type, so an
 * object creation counts as a use of that type.
 */
using DevExpress.ZenmeRix.CodeParser;
using DevExpress.ZenmeRix.LanguageService;
using DevExpress.ZenmeRix.IDEService;

namespace DevExpress.SolriNex.StructuralParser{
    public class TypeSearcher : SearcherBase{
        private TypeDeclarationFilter _TypeDeclarationFilter;

        public TypeSearcher(ISourceTreeResolver resolver) : base(resolver){
            _TypeDeclarationFilter = new TypeDeclarationFilter();
        }

        /// <summary>
        /// Tries the short name, then the full name, then the root-namespace full name, and a match
        /// on any of them is enough.
        /// </summary>
        private bool DefaultNameMatch(IElement element, IElement declaration){
            return NamesMatch(element, declaration) ||
                NamesMatch(element, declaration.FullName) ||
                NamesMatch(element, declaration.RootNamespaceFullName);
        }

        /// <summary>
        /// Built-in type spellings are compared by their simple names through the project, so such
        /// a spelling and the declared type can still match. The element's own project is used when
        /// no project is active.
        /// </summary>
        private bool TypeNamesMatch(IElement element, IElement declaration){
            IProjectElement project = ActiveProject;
            if (project == null)
                project = element.Project;

            bool result = DefaultNameMatch(element, declaration);
            if (result)
                return true;

            if (project == null || !project.IsBuiltInType(element, element.Name))
                return false;

            // element is built-in type (string, short, double, etc.)
            string name = LiteModelUtils.GetSimpleName(project, element);
            string otherName = LiteModelUtils.GetSimpleName(project, declaration);

            return LiteModelUtils.NamesMatch(name, otherName, project.IsCaseSensitive(element));
        }

        /// <summary>
        /// When the language service supports root members, method reference expressions also count
        /// as type references.
        /// </summary>
        private bool IsTypeReference(IElement element){
            if (element == null)
                return false;

            bool result = DeclarationTester.IsTypeReference(element);

            ILanguageService service = ParserServices.LanguageService;
            if (service.SupportsRootMembers())
                return result || element is IMethodReferenceExpression;

            return result;
        }

        /// <summary>
        /// Rejects a reference whose source is something other than a reference expression, such as
        /// a call result. Unqualified references pass.
        /// </summary>
        private bool IsValidTypeReference(IReferenceExpression reference){
            /// Sample 1: if (Validator.TestIdentifier(origId)). 
            ///
            /// Each element has been resolved as type reference, but Validator.TestIdentifier
            /// element's resolution would be correct and suit to processing by
            /// TypeSearcher, if the source is valid, otherwise - no.
            ///
            /// But this searcher could produce a false positive 
            /// answer if we are looking for Validator declaration - we should
            /// do some additional checking.

            /// Sample 2: if (A.B.C.D.E.IdGen.GenerateId()); 



            if (reference == null)
                return false;

            return reference.Source == null || reference.Source is IReferenceExpression;
        }

        protected override bool CheckElement(IElement element, IElement declaration){
            if (element == null || declaration == null)
                return false;

            // Check common type names.
            if (!TypeNamesMatch(element, declaration)){
                // An attribute usage whose plain name does not match gets a second chance,
                // comparing its attribute-form name with the declaration.
                if (element is IAttributeElement){
                    string attributeName = SourceTreeResolver.FormAttributeName((IAttributeElement) element);
                    if (!NamesMatch(declaration, attributeName))
                        return false;
                }else
                    return false;
            }

            // Check if attribute usage match. As far as we don't keep attribute usage name
            // as reference expression, we should performit here.
            if (!IsTypeReference(element))
                return false;

            // Attributes skip the expression checks below and are resolved to their first element
            // declaration.
            if (element is IAttributeElement){
                IElement attributeDeclaration = Resolver.FindFirstElementDeclaration(element);
                if (attributeDeclaration == null)
                    return false;

                return DeclarationsMatch(declaration, attributeDeclaration);
            }

            // Check C++ specific syntax.
            if (!(element is IExpression))
                return false;

            IExpression expression = (IExpression) element;
            // Assignments to attribute members are rejected as type uses.
            if (Resolver.IsAttributeMemberAssignment(expression))
                return false;

            // Ok, this expression is right... Check resolution.
            IElement elementDeclaration = null;

            if (expression is ITypeReferenceExpression){
                elementDeclaration = expression.Resolve(Resolver);
            }else if (expression is IReferenceExpression){

                IReferenceExpression reference = (IReferenceExpression) expression;

                if (!IsValidTypeReference(reference))
                    return false;

                // A local declaration found for the expression takes precedence, so the reference
                // is not counted as a type use.
                IElement localDeclaration = Resolver.FindLocalDeclaration(expression);
                if (localDeclaration != null)
                    return false;

                // Resolution by the full signature comes first, and the first element declaration
                // is the fallback.
                elementDeclaration = Resolver.ResolveType(expression, reference.FullSignature);
                if (elementDeclaration == null)
                    elementDeclaration = Resolver.FindFirstElementDeclaration(expression);

            }

            if (elementDeclaration == null)
                return false;

            if (!Resolver.IsTypeReference(elementDeclaration, expression))
                return false;

            // A constructor resolution, as from an object creation, is replaced by its parent type
            // before the final match.
            if (DeclarationTester.IsConstructor(elementDeclaration))
                elementDeclaration = elementDeclaration.ParentType;

            return DeclarationsMatch(declaration, elementDeclaration);
        }

        public override bool Supports(IElement declaration){
            return _TypeDeclarationFilter.Apply(declaration);
        }
    }
}
