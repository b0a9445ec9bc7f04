/*
 * Represents an XML name node in the lightweight element tree. It reports XmlNodeType.Name and
 * adds no data of its own, so a clone is a blank LiteXmlName filled only with what the base
 * CloneDataFrom copies.
 */
namespace DevExpress.SolriNex.StructuralParser {
	using System;
	using DevExpress.SolriNex.Common;
	using System.Windows.Forms;
	using DevExpress.SolriNex.StructuralParser;
	using DevExpress.SolriNex.Diagnostics;

	[Serializable]
	class LiteXmlName : LiteBaseXmlNode, IXmlName {
		#region ILiteElement Members
		[global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteXmlName it = new LiteXmlName();
			it.CloneDataFrom(this, options);
			return it;
		}
		#endregion
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is LiteXmlName))
				return;
			LiteXmlName it = (LiteXmlName)source;
		}
		public override XmlNodeType XmlNodeType { get { return XmlNodeType.Name; } }
	}
}
