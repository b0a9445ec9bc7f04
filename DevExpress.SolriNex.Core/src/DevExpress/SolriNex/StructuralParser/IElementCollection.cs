using System;
using System.Collections;
using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A list of lite and other IElement nodes. A class despite its name: callers create it and
	/// subclasses override Add, Insert and Remove.
	/// </summary>
	[Serializable]
	public class IElementCollection : NodeList
	{
		public IElementCollection()
		{
		}
		public static IElementCollection Empty { get { return new EmptyIElementCollection(); } }

		protected override NodeList CreateInstance()
		{
			return (NodeList)Activator.CreateInstance(GetType(), true);
		}
		public new IElement this[int i]
		{
			get { return (IElement)base[i]; }
			set { base[i] = value; }
		}
		public virtual int Add(IElement element)
		{
			return base.Add(element);
		}
		public virtual void Insert(int index, IElement element)
		{
			base.Insert(index, element);
		}
		public virtual void Remove(IElement element)
		{
			base.Remove(element);
		}
		public virtual int IndexOf(IElement element)
		{
			return base.IndexOf(element);
		}
		public bool Contains(IElement element)
		{
			return IndexOf(element) >= 0;
		}
		public new IElementCollection DeepClone()
		{
			return DeepClone(ElementCloneOptions.Default);
		}
		/// <summary>
		/// Copies each element through IElement.Clone, so the options reach the lite nodes too.
		/// </summary>
		public new virtual IElementCollection DeepClone(ElementCloneOptions options)
		{
			IElementCollection result = new IElementCollection();
			for (int i = 0; i < Count; i++)
			{
				IElement element = this[i];
				result.InnerList.Add(element == null ? null : element.Clone(options));
			}
			return result;
		}
		public IElement FindElementByFullName(string name, bool caseSensitive)
		{
			StringComparison comparison = caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
			for (int i = 0; i < Count; i++)
			{
				IElement element = this[i];
				if (element != null && String.Equals(element.FullName, name, comparison))
					return element;
			}
			return null;
		}
		public IEnumerable<IElement> GetEnumerable()
		{
			for (int i = 0; i < Count; i++)
				yield return this[i];
		}
		/// <summary>
		/// The index of declaration among types, or -1.
		/// </summary>
		public static int IndexOf(ITypeElement[] types, IElement declaration)
		{
			if (types == null)
				return -1;
			for (int i = 0; i < types.Length; i++)
				if (types[i] == declaration)
					return i;
			return -1;
		}
	}
}
