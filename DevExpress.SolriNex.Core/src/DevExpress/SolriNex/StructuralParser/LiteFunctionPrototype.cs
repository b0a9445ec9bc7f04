/*
 * Marks a function element as a method prototype by its element type; Clone is overridden so a
 * copy keeps this runtime type, while MethodType stays Function from the base.
 */
using System;

namespace DevExpress.SolriNex.StructuralParser
{
	[Serializable()]
	class LiteFunctionPrototype : LiteFunctionElement, IMethodPrototypeElement
	{
		protected LiteFunctionPrototype() { }
		public LiteFunctionPrototype(string name, LiteTypeReferenceExpression type)
			: base(name, type)
		{
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.MethodPrototype; } }
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteFunctionPrototype result = new LiteFunctionPrototype();
			result.CloneDataFrom(this, options);
			return result;
		}
	}
}
