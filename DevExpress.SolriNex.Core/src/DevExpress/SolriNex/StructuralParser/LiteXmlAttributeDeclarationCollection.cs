/*
 * NodeList exposed as IXmlAttributeDeclarationCollection; CreateInstance yields this same type,
 * and the typed indexer returns null for items that are not IXmlAttributeDeclaration.
 */
using System;

namespace DevExpress.SolriNex.StructuralParser
{
	[Serializable()]
	class LiteXmlAttributeDeclarationCollection : NodeList, IXmlAttributeDeclarationCollection
	{
		protected override NodeList CreateInstance()
		{
			return new LiteXmlAttributeDeclarationCollection();
		}
		int IXmlAttributeDeclarationCollection.IndexOf(IXmlAttributeDeclaration e)
		{
			return IndexOf(e);
		}
		IXmlAttributeDeclaration IXmlAttributeDeclarationCollection.this[int index]
		{
			get { return this[index] as IXmlAttributeDeclaration; }
		}
	}
}
