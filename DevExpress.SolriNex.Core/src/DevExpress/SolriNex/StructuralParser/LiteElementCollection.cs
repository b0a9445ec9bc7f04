/*
 * Typed list of LiteElement nodes: each member forwards to the base list, and CreateInstance makes
 * new lists of this same type.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// The list a lite node keeps its own children in.
	/// </summary>
	[Serializable]
	internal class LiteElementCollection : IElementCollection
	{
		public LiteElementCollection()
		{
		}
		protected override NodeList CreateInstance()
		{
			return new LiteElementCollection();
		}
		public new LiteElement this[int index]
		{
			get { return (LiteElement)base[index]; }
			set { base[index] = value; }
		}
		public int Add(LiteElement element)
		{
			return base.Add(element);
		}
		public void Insert(int index, LiteElement element)
		{
			base.Insert(index, element);
		}
		public void Remove(LiteElement element)
		{
			base.Remove(element);
		}
		public int IndexOf(LiteElement element)
		{
			return base.IndexOf(element);
		}
		/// <summary>
		/// Reads by index through the casting indexer and checks Count again at each step, so an
		/// item that is not a LiteElement throws InvalidCastException.
		/// </summary>
		public IEnumerable<LiteElement> GetEnumerable()
		{
			for (int i = 0; i < Count; i++)
				yield return this[i];
		}
	}
}
