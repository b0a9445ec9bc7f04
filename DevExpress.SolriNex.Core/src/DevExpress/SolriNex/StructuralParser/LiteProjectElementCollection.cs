/*
 * NodeList exposed as IProjectElementCollection; the typed indexer casts with "as", so an item
 * that is not an IProjectElement reads back as null.
 */
using System;

namespace DevExpress.SolriNex.StructuralParser
{
	[Serializable()]
	class LiteProjectElementCollection : NodeList, IProjectElementCollection
	{
		protected override NodeList CreateInstance()
		{
			return new LiteProjectElementCollection();
		}
		int IProjectElementCollection.IndexOf(IProjectElement e)
		{
			return IndexOf(e);
		}
		IProjectElement IProjectElementCollection.this[int index]
		{
			get { return this[index] as IProjectElement; }
		}
	}
}
