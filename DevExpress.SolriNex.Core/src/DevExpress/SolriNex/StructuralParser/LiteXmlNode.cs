/*
 * Serves as the abstract base for XML nodes: Resolve, which derived types may override, passes the
 * node to the resolver as an IXmlNode or returns null without a resolver, and ElementType defaults
 * to XmlDocElement.
 */
using System;

namespace DevExpress.SolriNex.StructuralParser {
	[Serializable]
	abstract class LiteXmlNode : LiteSolidElement, IXmlNode {
		#region Constructors
		protected LiteXmlNode() { }
		#endregion
		#region ILiteExpression implementation
		public virtual IElement Resolve(ISourceTreeResolver resolver) {
			if(resolver == null)
				return null;
			else
				return resolver.Resolve((IXmlNode)this);
		}
		#endregion
		#region Required LiteExpression overrides

		public override LanguageElementType ElementType {
			get { return LanguageElementType.XmlDocElement; }
		}
		#endregion
	}
}
