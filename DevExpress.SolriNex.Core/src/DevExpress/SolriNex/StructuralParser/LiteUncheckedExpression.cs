/*
 * Represents an unchecked expression wrapping one optional inner expression. SetExpression stores
 * the inner expression and makes this node its parent, and the constructor, cloning and
 * ReplaceChild all route through it. Visiting and child enumeration yield the inner expression
 * only when it is set, and Resolve passes the node to the resolver as an IUncheckedExpression, or
 * returns null when the resolver is null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace DevExpress.SolriNex.StructuralParser {
	[Serializable]
	class LiteUncheckedExpression : LiteExpression, IUncheckedExpression {
		LiteExpression _Expression;
		#region Constructors
		/// <summary>
		/// This constructor leaves the inner expression null, which every member of this class
		/// tolerates.
		/// </summary>
		public LiteUncheckedExpression() { }
		public LiteUncheckedExpression(LiteExpression expression) {
			SetExpression(expression);
		}
		#endregion
		#region Overrides
		protected override void Accept(IElementVisitor visitor) {
			if(_Expression != null)
				visitor.Visit(_Expression);
		}
		protected override IEnumerable<IElement> GetAllChildren() {
			if(_Expression != null)
				yield return _Expression;
		}
		#endregion
		#region Protected
		protected void SetExpression(LiteExpression expression) {
			_Expression = expression;
			if(_Expression == null)
				return;
			_Expression.SetParent(this);
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if(source == null)
				return;

			base.CloneDataFrom(source, options);
			// From a source of another type only base data is copied; an inner expression is
			// cloned with the same options and parented to the copy.
			if(!(source is LiteUncheckedExpression))
				return;

			LiteUncheckedExpression sourceAsUnchecked = (LiteUncheckedExpression)source;
			if(sourceAsUnchecked._Expression != null)
				SetExpression(sourceAsUnchecked._Expression.Clone(options) as LiteExpression);
		}
		#endregion
		#region ILiteElement implementation
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
			// Only the current inner expression can be replaced; a replacement that is not a
			// LiteExpression clears it to null.
			if(_Expression == oldElement)
				SetExpression(newElement as LiteExpression);
		}
		#endregion
		#region ICloneable implementation
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteUncheckedExpression result = new LiteUncheckedExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		#endregion
		#region ILiteExpression implementation
		public override IElement Resolve(ISourceTreeResolver resolver) {
			if(resolver == null)
				return null;
			else
				return resolver.Resolve((IUncheckedExpression)this);
		}
		#endregion
		#region Required LiteExpression overrides

		public override LanguageElementType ElementType {
			get { return LanguageElementType.UncheckedExpression; }
		}

		public override int ImageIndex {
			get { return 106; }
		}
		#endregion
		#region Public properties
		public IExpression Expression { get { return _Expression; } }
		#endregion
	}
}
