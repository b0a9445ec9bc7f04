/*
 * Method element that adds nothing beyond its two constructors and a Clone that returns the same
 * concrete type.
 */
using System;
using System.ComponentModel;

namespace DevExpress.SolriNex.StructuralParser
{
	[Serializable]
	class LiteProcedureElement : LiteMethodElement
	{
		protected LiteProcedureElement()
		{
		}

		public LiteProcedureElement(string name)
			: base(name)
		{
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteProcedureElement result = new LiteProcedureElement();
			result.CloneDataFrom(this, options);
			return result;
		}
	}
}
