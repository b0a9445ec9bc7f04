/*
 * NodeList exposed as IXmlContentParticleCollection; IndexOf defers to NodeList, and the typed
 * indexer returns null for non-IXmlContentParticle items.
 */
using System;

namespace DevExpress.SolriNex.StructuralParser
{
	[Serializable()]
	class LiteXmlContentParticleCollection : NodeList, IXmlContentParticleCollection
	{
		protected override NodeList CreateInstance()
		{
			return new LiteXmlContentParticleCollection();
		}
		int IXmlContentParticleCollection.IndexOf(IXmlContentParticle e)
		{
			return IndexOf(e);
		}
		IXmlContentParticle IXmlContentParticleCollection.this[int index]
		{
			get { return this[index] as IXmlContentParticle; }
		}
	}
}
