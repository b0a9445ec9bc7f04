/*
 * Two typed list wrappers over NodeList. Each returns its own type when NodeList asks for a new
 * instance. Each exposes an interface indexer that casts the stored item, giving null when the
 * item is not of the expected statement type.
 */
using System;

namespace DevExpress.SolriNex.StructuralParser
{
	[Serializable]
	class LiteCaseStatementCollection : NodeList, ICaseStatementCollection
	{
		protected override NodeList CreateInstance()
		{
			return new LiteCaseStatementCollection();
		}
		ICaseStatement ICaseStatementCollection.this[int index]
		{
			get { return this[index] as ICaseStatement; }
		}
	}
	[Serializable]
	class LiteVariableDeclarationStatementCollection : NodeList, IVariableDeclarationStatementCollection
	{
		protected override NodeList CreateInstance()
		{
			return new LiteVariableDeclarationStatementCollection();
		}
		IVariableDeclarationStatement IVariableDeclarationStatementCollection.this[int index]
		{
			get { return this[index] as IVariableDeclarationStatement; }
		}
	}
}
