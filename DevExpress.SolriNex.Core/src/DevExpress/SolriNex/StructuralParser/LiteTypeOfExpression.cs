/*
 * Represents a typeof expression whose single child is an optional type reference.
 * SetTypeReference stores that reference and makes this expression its parent, and the
 * constructor, cloning and ReplaceChild all use it. Visiting and child enumeration yield the
 * reference only when it is set, and Resolve hands the node to the resolver as an
 * ITypeOfExpression, or returns null when no resolver is given.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace DevExpress.SolriNex.StructuralParser {
	[Serializable]
	class LiteTypeOfExpression : LiteExpression, ITypeOfExpression {
		LiteTypeReferenceExpression _TypeReference;
		#region Constructors
		protected LiteTypeOfExpression() { }
		public LiteTypeOfExpression(LiteTypeReferenceExpression typeReference) {
			SetTypeReference(typeReference);
		}
		#endregion
		#region Overrides
		protected override void Accept(IElementVisitor visitor) {
			if(_TypeReference != null)
				visitor.Visit(_TypeReference);
		}
		protected override IEnumerable<IElement> GetAllChildren() {
			if(_TypeReference != null)
				yield return _TypeReference;
		}
		#endregion
		#region Protected
		/// <summary>
		/// A null reference clears the field without touching the parent of the reference it
		/// replaces.
		/// </summary>
		protected void SetTypeReference(LiteTypeReferenceExpression typeReference) {
			_TypeReference = typeReference;
			if(_TypeReference == null)
				return;
			_TypeReference.SetParent(this);
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if(source == null)
				return;

			base.CloneDataFrom(source, options);
			// Only base data is copied from a source of another type; otherwise the type reference
			// is cloned with the same options, so the copy gets its own reference.
			if(!(source is LiteTypeOfExpression))
				return;

			LiteTypeOfExpression sourceAsTypeOf = (LiteTypeOfExpression)source;
			if(sourceAsTypeOf._TypeReference != null)
				SetTypeReference(sourceAsTypeOf._TypeReference.Clone(options) as LiteTypeReferenceExpression);
		}
		#endregion
		#region ILiteElement implementation
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
			// Elements other than the current type reference are ignored; a replacement that is
			// not a LiteTypeReferenceExpression leaves the slot null.
			if(_TypeReference == oldElement)
				SetTypeReference(newElement as LiteTypeReferenceExpression);
		}
		#endregion
		#region ICloneable implementation
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteTypeOfExpression result = new LiteTypeOfExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		#endregion
		#region ILiteExpression implementation
		public override IElement Resolve(ISourceTreeResolver resolver) {
			if(resolver == null)
				return null;
			else
				return resolver.Resolve((ITypeOfExpression)this);
		}
		#endregion
		#region Required LiteExpression overrides

		public override LanguageElementType ElementType {
			get { return LanguageElementType.TypeOfExpression; }
		}

		public override int ImageIndex {
			get { return 90; }
		}
		#endregion
		#region Public properties
		public ITypeReferenceExpression TypeReference { get { return _TypeReference; } }
		#endregion
	}
}
