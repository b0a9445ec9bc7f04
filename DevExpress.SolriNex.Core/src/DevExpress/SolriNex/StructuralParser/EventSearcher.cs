/*
 * Finds references to events, using SimpleSearcher's default name check, resolution and
 * declaration match for each candidate.
 */
namespace DevExpress.SolriNex.StructuralParser{
    public class EventSearcher : SimpleSearcher{
        public EventSearcher(ISourceTreeResolver resolver) : base(resolver){
        }

        public override bool Supports(IElement declaration){            
            return ElementFilters.IsEvent(declaration);
        }
    }
}
