/*
 * Models an unchecked block as a parenting statement, parsed, cloned and typed like its siblings.
 */
namespace DevExpress.SolriNex.StructuralParser {
    public class Unchecked : ParentingStatement {
        public Unchecked() {
        }
        public override void Parse(ParseData data) {
            // Drops one item from the parse queue before the base class parses the rest.
            data.Dequeue();
            base.Parse(data);
        }
        public override BaseElement Clone(ElementCloneOptions options) {
            Unchecked result = new Unchecked();
            result.CloneDataFrom(this, options);
            return result;
        }
        public override LanguageElementType ElementType {
            get { return LanguageElementType.Unchecked; }
        }
    }
}
