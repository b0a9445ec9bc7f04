/*
 * Models an HTML attribute that can hold one inline expression as a child, on top of the string
 * value from the XML attribute base. SetInlineExpression is the single point that stores that
 * expression and makes this attribute its parent, and the constructors, cloning and child
 * replacement all go through it. Visiting and child enumeration handle the base first and then the
 * inline expression, when one is present.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace DevExpress.SolriNex.StructuralParser {
	[Serializable]
	class LiteHtmlAttribute : LiteXmlAttribute, IHtmlAttribute {
		#region ILiteElement implementation
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
			// Only the inline expression slot is handled here; any other element goes to the base,
			// which for an XML attribute does nothing. A replacement that is not a LiteExpression
			// leaves the slot null.
			if(_InlineExpression == oldElement) {
				SetInlineExpression(newElement as LiteExpression);
				return;
			}
			base.ReplaceChild(oldElement, newElement);
		}
		#endregion

		#region Private fields
		LiteExpression _InlineExpression;
		#endregion
		#region Overrides
		protected override void Accept(IElementVisitor visitor) {
			base.Accept(visitor);
			if(_InlineExpression != null)
				visitor.Visit(_InlineExpression);
		}
		private IEnumerable<IElement> GetBaseAllChildren() {
			return base.GetAllChildren();
		}
		protected override IEnumerable<IElement> GetAllChildren() {
			foreach(IElement child in GetBaseAllChildren()) {
				yield return child;
			}
			if(_InlineExpression != null)
				yield return _InlineExpression;
		}
		#endregion
		#region Protected
		/// <summary>
		/// A null argument just clears the field, and the replaced expression keeps whatever parent
		/// it had.
		/// </summary>
		protected void SetInlineExpression(LiteExpression inlineExpression) {
			_InlineExpression = inlineExpression;
			if(_InlineExpression == null)
				return;
			_InlineExpression.SetParent(this);
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if(source == null)
				return;

			base.CloneDataFrom(source, options);
			// For a source of another type only the base data is copied; for an HTML attribute the
			// inline expression is cloned with the same options and parented to the copy, not
			// shared with the source.
			if(!(source is LiteHtmlAttribute))
				return;

			LiteHtmlAttribute sourceAsHtmlAttribute = (LiteHtmlAttribute)source;
			if(sourceAsHtmlAttribute._InlineExpression != null)
				SetInlineExpression(sourceAsHtmlAttribute._InlineExpression.Clone(options) as LiteExpression);
		}
		#endregion
		#region ICloneable implementation
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteHtmlAttribute result = new LiteHtmlAttribute();
			result.CloneDataFrom(this, options);
			return result;
		}
		#endregion
		#region ILiteExpression implementation
		public override IElement Resolve(ISourceTreeResolver resolver) {
			if(resolver == null)
				return null;
			else
				return resolver.Resolve((IXmlNode)this);
		}
		#endregion
		#region Required LiteExpression overrides

		public override LanguageElementType ElementType {
			get { return LanguageElementType.HtmlAttribute; }
		}

		public override int ImageIndex {
			get { return 71; }
		}
		#endregion
		#region Public properties
		public IExpression InlineExpression { get { return _InlineExpression; } }
		#endregion
		protected LiteHtmlAttribute() : base(string.Empty) { }
		public LiteHtmlAttribute(LiteExpression inlineExpression)
			: this(inlineExpression, string.Empty) {
			SetInlineExpression(inlineExpression);
		}
		public LiteHtmlAttribute(LiteExpression inlineExpression, string value) : base(value) {
			SetInlineExpression(inlineExpression);
		}
	}
}
