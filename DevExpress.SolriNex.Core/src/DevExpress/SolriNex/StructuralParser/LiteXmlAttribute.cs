/*
 * Represents an XML attribute as a leaf element carrying a string value, with no children to
 * visit, enumerate or replace; Resolve hands it to the resolver as an IXmlNode.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace DevExpress.SolriNex.StructuralParser {
	[Serializable]
	class LiteXmlAttribute : LiteXmlNode, IXmlAttribute {
		#region Overrides
		protected override void Accept(IElementVisitor visitor) { }
		protected override IEnumerable<IElement> GetAllChildren() {
			//Empty
			yield break;
		}
		#endregion
		#region ILiteElement implementation
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) { }
		#endregion
		#region ICloneable implementation
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteXmlAttribute result = new LiteXmlAttribute();
			result.CloneDataFrom(this, options);
			return result;
		}
		#endregion

		#region Private fields
		string _Value;
		#endregion
		/// <summary>
		/// Chaining to the string constructor with String.Empty means Value starts empty rather
		/// than null.
		/// </summary>
		public LiteXmlAttribute() : this(String.Empty) { }
		public LiteXmlAttribute(string value) {
			_Value = value;
		}
		#region ILiteExpression implementation
		public override IElement Resolve(ISourceTreeResolver resolver) {
			if(resolver == null)
				return null;
			else
				return resolver.Resolve((IXmlNode)this);
		}
		#endregion
		#region Required LiteExpression overrides

		/// <summary>
		/// Overrides the XmlDocElement type reported by LiteXmlNode, so attributes are reported as
		/// a different element type from elements.
		/// </summary>
		public override LanguageElementType ElementType {
			get { return LanguageElementType.XmlDocAttribute; }
		}

		public override int ImageIndex {
			get { return 71; }
		}
		#endregion
		#region Public properties
		public string Value { get { return _Value; } }
		#endregion
	}
}
