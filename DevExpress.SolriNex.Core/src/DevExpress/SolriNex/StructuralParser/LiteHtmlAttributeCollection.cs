/*
 * NodeList exposed as IHtmlAttributeCollection; CreateInstance returns this same type, and the
 * typed indexer yields null for any item that is not an IHtmlAttribute.
 */
using System;

namespace DevExpress.SolriNex.StructuralParser
{
	[Serializable()]
	class LiteHtmlAttributeCollection : NodeList, IHtmlAttributeCollection
	{
		protected override NodeList CreateInstance()
		{
			return new LiteHtmlAttributeCollection();
		}
		int IHtmlAttributeCollection.IndexOf(IHtmlAttribute e)
		{
			return IndexOf(e);
		}
		IHtmlAttribute IHtmlAttributeCollection.this[int index]
		{
			get { return this[index] as IHtmlAttribute; }
		}
	}
}
