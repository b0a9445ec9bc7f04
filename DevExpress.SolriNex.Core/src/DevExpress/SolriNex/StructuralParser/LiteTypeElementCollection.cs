/*
 * NodeList exposed as ITypeElementCollection; CreateInstance yields this same type, and
 * non-ITypeElement items read back as null through the typed indexer.
 */
using System;

namespace DevExpress.SolriNex.StructuralParser
{
	[Serializable()]
	class LiteTypeElementCollection : NodeList, ITypeElementCollection
	{
		protected override NodeList CreateInstance()
		{
			return new LiteTypeElementCollection();
		}
		int ITypeElementCollection.IndexOf(ITypeElement t)
		{
			return IndexOf(t);
		}
		ITypeElement ITypeElementCollection.this[int index]
		{
			get { return this[index] as ITypeElement; }
		}
	}
}
