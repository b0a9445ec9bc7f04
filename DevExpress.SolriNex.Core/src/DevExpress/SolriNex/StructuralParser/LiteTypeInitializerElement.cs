/*
 * Method element for a type initializer, reporting itself as both a type initializer and a
 * constructor, so code that checks either flag treats it the same way.
 */
using System;
using System.ComponentModel;

namespace DevExpress.SolriNex.StructuralParser
{
	[Serializable]
	class LiteTypeInitializerElement : LiteMethodElement
	{
		protected LiteTypeInitializerElement()
		{
		}

		public LiteTypeInitializerElement(string name)
			: base(name)
		{
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteTypeInitializerElement result = new LiteTypeInitializerElement();
			result.CloneDataFrom(this, options);
			return result;
		}

		public override bool IsTypeInitializer
		{
			get { return true; }
		}
		public override bool IsConstructor
		{
			get { return true; }
		}
	}
}
