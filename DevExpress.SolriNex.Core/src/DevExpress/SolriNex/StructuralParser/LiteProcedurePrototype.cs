/*
 * Procedure that declares only a signature: it reports the method-prototype element kind and
 * clones into its own type, inheriting everything else.
 */
using System;
using System.ComponentModel;

namespace DevExpress.SolriNex.StructuralParser
{
	[Serializable]
	class LiteProcedurePrototype : LiteProcedureElement, IMethodPrototypeElement
	{
		protected LiteProcedurePrototype()
		{ }
		public LiteProcedurePrototype(string name)
			: base(name)
		{ }
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			// Constructing the concrete type here keeps the prototype element kind on the copy.
			LiteProcedurePrototype result = new LiteProcedurePrototype();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.MethodPrototype; }
		}
	}
}
