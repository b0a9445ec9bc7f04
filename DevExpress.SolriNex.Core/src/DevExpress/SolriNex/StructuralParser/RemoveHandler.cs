/*
 * Models a RemoveHandler statement as a HandlerStatement that also implements
 * IRemoveHandlerStatement, passing both expressions to the base class.
 */
namespace DevExpress.SolriNex.StructuralParser {
    public class RemoveHandler : HandlerStatement, IRemoveHandlerStatement {
        public RemoveHandler() {
        }
        public RemoveHandler(Expression expression, Expression address)
            : base(expression, address) {
        }
        public override string ToString() {
            return "RemoveHandler";
        }
        public override BaseElement Clone(ElementCloneOptions options) {
            // Cloning builds an empty instance with the parameterless constructor, then copies
            // state through CloneDataFrom.
            RemoveHandler result = new RemoveHandler();
            result.CloneDataFrom(this, options);
            return result;
        }
        public override LanguageElementType ElementType {
            get { return LanguageElementType.RemoveHandler; }
        }
    }
}
