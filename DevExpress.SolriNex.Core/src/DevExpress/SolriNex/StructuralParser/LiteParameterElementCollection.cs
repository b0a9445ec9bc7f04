/*
 * NodeList exposed as IParameterElementCollection; IndexOf defers to NodeList, and the typed
 * indexer returns null for any item that is not an IParameterElement.
 */
using System;

namespace DevExpress.SolriNex.StructuralParser
{
	[Serializable()]
	class LiteParameterElementCollection : NodeList, IParameterElementCollection
	{
		protected override NodeList CreateInstance()
		{
			return new LiteParameterElementCollection();
		}
		int IParameterElementCollection.IndexOf(IParameterElement e)
		{
			return IndexOf(e);
		}
		IParameterElement IParameterElementCollection.this[int index]
		{
			get { return this[index] as IParameterElement; }
		}
	}
}
