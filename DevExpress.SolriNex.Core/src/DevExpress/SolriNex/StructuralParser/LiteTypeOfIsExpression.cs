/*
 * Represents a type-check expression exposed as ITypeOfIsExpression: the checked expression is
 * kept as the base's left side and the type reference as its right side, and this class renames
 * those sides, reports its element type and resolves as this interface.
 */
using System;
using System.ComponentModel;

namespace DevExpress.SolriNex.StructuralParser {
	[Serializable]
	class LiteTypeOfIsExpression : LiteTypeCheckExpression, ITypeOfIsExpression {
		#region Constructors
		protected LiteTypeOfIsExpression() { }
		public LiteTypeOfIsExpression(LiteExpression expression, LiteTypeReferenceExpression typeReference) : base(expression, typeReference) { }
		#endregion
		#region ILiteExpression implementation
		public override IElement Resolve(ISourceTreeResolver resolver) {
			if(resolver == null)
				return null;
			else
				return resolver.Resolve((ITypeOfIsExpression)this);
		}
		#endregion
		#region ILiteElement members
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteTypeOfIsExpression result = new LiteTypeOfIsExpression();
			result.CloneDataFrom(this, options);
			return result;
		}

		#endregion
		public override LanguageElementType ElementType {
			get { return LanguageElementType.TypeOfIsExpression; }
		}
		public IExpression Expression {
			get { return LeftSide; }
		}
		public ITypeReferenceExpression TypeReference {
			// The cast throws InvalidCastException if the right side holds an element that is not
			// an ITypeReferenceExpression; a null right side yields null.
			get { return (ITypeReferenceExpression)RightSide; }
		}
	}
}
