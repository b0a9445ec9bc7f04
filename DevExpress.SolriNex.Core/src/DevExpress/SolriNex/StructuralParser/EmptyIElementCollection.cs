/*
 * A read-only IElementCollection: its indexer reads through the base collection, while the indexer
 * setter, Add, Insert and Remove each throw a plain Exception instead of changing the contents.
 */
using System;

namespace DevExpress.SolriNex.StructuralParser
{
	[Serializable()]
	class EmptyIElementCollection : IElementCollection
	{
		public IElement this[int index]
		{
			get { return base[index]; }
			set { throw new Exception("Can not modify EmptyIElementCollection object."); }
		}
		public override int Add(IElement element)
		{
			throw new Exception("Can not modify EmptyIElementCollection object.");
		}
		public override void Insert(int index, IElement element)
		{
			throw new Exception("Can not modify EmptyIElementCollection object.");
		}
		public override void Remove(IElement element)
		{
			throw new Exception("Can not modify EmptyIElementCollection object.");
		}
	}
}
