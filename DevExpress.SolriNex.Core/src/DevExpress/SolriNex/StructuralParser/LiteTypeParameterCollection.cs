/*
 * NodeList exposed as ITypeParameterCollection, with typed indexing and lookup by name.
 */
using System;

namespace DevExpress.SolriNex.StructuralParser
{
	[Serializable()]
	class LiteTypeParameterCollection : NodeList, ITypeParameterCollection
	{
		protected override NodeList CreateInstance()
		{
			return new LiteTypeParameterCollection();
		}
		int ITypeParameterCollection.IndexOf(ITypeParameter t)
		{
			return IndexOf(t);
		}
		/// <summary>
		/// Returns the first ITypeParameter in list order whose Name equals name (ordinal ==);
		/// non-ITypeParameter items are skipped, and no match gives null.
		/// </summary>
		ITypeParameter ITypeParameterCollection.Find(string name)
		{
			int i, n = Count;
			for (i = 0; i < n; ++i)
			{
				ITypeParameter tp = this[i] as ITypeParameter;
				if (tp != null && tp.Name == name)
					return tp;
			}
			return null;
		}
		ITypeParameter ITypeParameterCollection.this[int index]
		{
			get { return this[index] as ITypeParameter; }
		}
	}
}
