/*
 * NodeList exposed as ISourceFileCollection; IndexOf and the typed indexer defer to NodeList, and
 * non-ISourceFile items read back as null.
 */
using System;

namespace DevExpress.SolriNex.StructuralParser
{
	[Serializable()]
	class LiteSourceFileCollection : NodeList, ISourceFileCollection
	{
		protected override NodeList CreateInstance()
		{
			return new LiteSourceFileCollection();
		}
		int ISourceFileCollection.IndexOf(ISourceFile f)
		{
			return IndexOf(f);
		}
		ISourceFile ISourceFileCollection.this[int index]
		{
			get { return this[index] as ISourceFile; }
		}
	}
}
