/*
 * Intermediate base for metadata expressions; it leaves Resolve abstract and reports every such
 * expression as not a statement.
 */
using System;

namespace DevExpress.SolriNex.StructuralParser {
	[Serializable]
	abstract class LiteMetaDataExpression : LiteMetaDataElement, IExpression {
		public LiteMetaDataExpression() {
		}
		public abstract IElement Resolve(ISourceTreeResolver resolver);
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if(source == null)
				return;
			base.CloneDataFrom (source, options);
		}
		public bool IsStatement { get { return false; } }
	}
}
