/*
 * Represents an XML node with no child elements and no data beyond what its base holds, so
 * visiting, child enumeration and child replacement do nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace DevExpress.SolriNex.StructuralParser {
	[Serializable]
	class LiteBaseXmlNode : LiteXmlNode, IBaseXmlNode {
		#region Constructors
		public LiteBaseXmlNode() { }
		#endregion
		#region Overrides
		protected override void Accept(IElementVisitor visitor) { }
		protected override IEnumerable<IElement> GetAllChildren() {
			//Empty
			yield break;
		}
		#endregion
		#region Protected
		/// <summary>
		/// A null source leaves this node untouched; otherwise only the base data is copied,
		/// because this type adds no fields of its own.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if(source == null)
				return;

			base.CloneDataFrom(source, options);
		}
		#endregion
		#region ICloneable implementation
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteBaseXmlNode result = new LiteBaseXmlNode();
			result.CloneDataFrom(this, options);
			return result;
		}
		#endregion

		#region ILiteElement implementation
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) { }
		#endregion

		#region Required LiteExpression overrides

		public override int ImageIndex {
			get { return 58; }
		}

		/// <summary>
		/// Returns XmlNodeType.Default; derived types can override it to report a more specific
		/// node kind.
		/// </summary>
		public virtual XmlNodeType XmlNodeType {
			get { return XmlNodeType.Default; }
		}
		#endregion
	}
}
