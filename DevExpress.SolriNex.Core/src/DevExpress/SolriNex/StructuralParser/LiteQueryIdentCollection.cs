/*
 * NodeList exposed as IQueryIdentCollection; IndexOf and the typed indexer defer to NodeList, and
 * non-IQueryIdent items read back as null.
 */
using System;

namespace DevExpress.SolriNex.StructuralParser
{
	[Serializable()]
	class LiteQueryIdentCollection : NodeList, IQueryIdentCollection
	{
		protected override NodeList CreateInstance()
		{
			return new LiteQueryIdentCollection();
		}
		int IQueryIdentCollection.IndexOf(IQueryIdent e)
		{
			return IndexOf(e);
		}
		IQueryIdent IQueryIdentCollection.this[int index]
		{
			get { return this[index] as IQueryIdent; }
		}
	}
}
