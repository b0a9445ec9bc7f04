/*
 * Finds variables whose field prototypes match the searched field declaration. A candidate
 * variable must carry the declaration's name in its signature part, and at least one prototype the
 * resolver finds for it must match the declaration.
 */
namespace DevExpress.SolriNex.StructuralParser{
    public class FieldImplementationSearcher : SearcherBase{
        public FieldImplementationSearcher(ISourceTreeResolver resolver) : base(resolver){
        }

        protected override bool CheckElement(IElement element, IElement declaration){
            if (element == null || declaration == null)
                return false;

            IBaseVariable variable = element as IBaseVariable;
            if (variable == null)
                return false;

            string signature = LiteModelUtils.GetSignaturePart(element, true, false);

            if (!NamesMatch(declaration, signature))
                return false;

            // A variable for which the resolver finds no prototypes cannot match, whatever its
            // name.
            IFieldElement[] prototypes = Resolver.FindPrototypes(variable);
            if (prototypes == null || prototypes.Length == 0)
                return false;

            return DeclarationsMatch(declaration, prototypes);
        }

        public override bool Supports(IElement declaration){            
            return declaration is IFieldElement;
        }
    }
}
