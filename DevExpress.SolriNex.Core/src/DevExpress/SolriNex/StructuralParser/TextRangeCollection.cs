/*
 * NodeList of text ranges exposed as ITextRangeCollection.
 */
using System;

namespace DevExpress.SolriNex.StructuralParser
{
	[Serializable()]
	class TextRangeCollection : NodeList, ITextRangeCollection
	{
		protected override NodeList CreateInstance()
		{
			return new TextRangeCollection();
		}
		int ITextRangeCollection.IndexOf(TextRange r)
		{
			return IndexOf(r);
		}
		TextRange ITextRangeCollection.this[int index]
		{
			get {
				object val = this[index];
                // A stored SourceRange goes through SourceRange's own conversion to TextRange; any
                // other item must already be a TextRange, or the cast throws.
                if (val is SourceRange)
                    return (TextRange)(SourceRange)val;
                else
				    return (TextRange)val;
			}
		}
	}
}
