/*
 * Models an unsafe statement owning a single child statement, with a fixed image index, display
 * text and maintenance-complexity weight.
 */
namespace DevExpress.SolriNex.StructuralParser {
    public class UnsafeStatement : ParentToSingleStatement {
        /// <summary>
        /// Weight of 3 that ThisMaintenanceComplexity returns for this element alone.
        /// </summary>
        private const int INT_MaintainanceComplexity = 3;
        public UnsafeStatement() {
        }
        public override void Parse(ParseData data) {
            // Removes one queued item first, so ParentToSingleStatement.Parse begins after it.
            data.Dequeue();
            base.Parse(data);
        }
        public override int GetImageIndex() {
            return 86;
        }
        public override string ToString() {
            return "unsafe";
        }
        public override BaseElement Clone(ElementCloneOptions options) {
            UnsafeStatement result = new UnsafeStatement();
            result.CloneDataFrom(this, options);
            return result;
        }
        protected override int ThisMaintenanceComplexity {
            get { return UnsafeStatement.INT_MaintainanceComplexity; }
        }
        public override LanguageElementType ElementType {
            get { return LanguageElementType.UnsafeStatement; }
        }
    }
}
