/*
 * NodeList exposed as IMemberElementCollection, adding a lazy IElement sequence; the typed indexer
 * returns null for non-IMemberElement items.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser
{
	[Serializable()]
	class LiteMemberElementCollection : NodeList, IMemberElementCollection
	{
		protected override NodeList CreateInstance()
		{
			return new LiteMemberElementCollection();
		}
		IEnumerable<IElement> IMemberElementCollection.GetEnumerable()
		{
			// Each item is cast to IElement as the loop reaches it, so a non-IElement item throws
			// at that point.
			foreach (IElement e in this)
				yield return e;
		}
		int IMemberElementCollection.IndexOf(IMemberElement m)
		{
			return IndexOf(m);
		}
		IMemberElement IMemberElementCollection.this[int index]
		{
			get { return this[index] as IMemberElement; }
		}
	}
}
