/*
 * Public, non-serializable list with the same IMemberElementCollection behaviour as the lite
 * member list; its typed indexer returns null for non-IMemberElement items.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser
{
	public class MemberElementCollection : NodeList, IMemberElementCollection
	{
		protected override NodeList CreateInstance()
		{
			return new MemberElementCollection();
		}
		IEnumerable<IElement> IMemberElementCollection.GetEnumerable()
		{
			// Each item is cast to IElement when reached, so a non-IElement item makes enumeration
			// throw there.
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
