/*
 * NodeList exposed as INamespaceElementCollection; CreateInstance yields this same type, and the
 * typed indexer returns null for items that are not INamespaceElement.
 */
using System;

namespace DevExpress.SolriNex.StructuralParser
{
	[Serializable()]
	class LiteNamespaceElementCollection : NodeList, INamespaceElementCollection
	{
		protected override NodeList CreateInstance()
		{
			return new LiteNamespaceElementCollection();
		}
		int INamespaceElementCollection.IndexOf(INamespaceElement e)
		{
			return IndexOf(e);
		}
		INamespaceElement INamespaceElementCollection.this[int index]
		{
			get { return this[index] as INamespaceElement; }
		}
	}
}
