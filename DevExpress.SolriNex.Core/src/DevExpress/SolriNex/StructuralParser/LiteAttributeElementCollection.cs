/*
 * NodeList exposed as IAttributeElementCollection; the typed indexer casts with "as", so an item
 * of another type reads back as null rather than throwing.
 */
using System;

namespace DevExpress.SolriNex.StructuralParser
{
	[Serializable()]
	class LiteAttributeElementCollection : NodeList, IAttributeElementCollection
	{
		protected override NodeList CreateInstance()
		{
			return new LiteAttributeElementCollection();
		}
		int IAttributeElementCollection.IndexOf(IAttributeElement e)
		{
			return IndexOf(e);
		}
		IAttributeElement IAttributeElementCollection.this[int index]
		{
			get { return this[index] as IAttributeElement; }
		}
	}
}
