using System;
using System.Collections;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// How a clone is made. Default gives a fresh set, so a caller may change it freely.
	/// </summary>
	[Serializable]
	public class ElementCloneOptions
	{
		bool _KeepAsseccSpecifierTemplate;

		public static ElementCloneOptions Default { get { return new ElementCloneOptions(); } }
		/// <summary>
		/// Keeps the access-specifier template of the source when a declaration is copied.
		/// </summary>
		public bool KeepAsseccSpecifierTemplate
		{
			get { return _KeepAsseccSpecifierTemplate; }
			set { _KeepAsseccSpecifierTemplate = value; }
		}
	}

	/// <summary>
	/// The list every element keeps its children in. DeepClone copies the elements themselves
	/// (BaseElement.Clone); any other entry is copied as it is.
	/// </summary>
	[Serializable]
	public class NodeList : CollectionBase
	{
		public NodeList()
		{
		}
		public NodeList(ICollection items)
		{
			AddRange(items);
		}

		public static NodeList Empty { get { return new NodeList(); } }

		protected virtual NodeList CreateInstance()
		{
			return new NodeList();
		}

		public virtual object this[int index]
		{
			get { return InnerList[index]; }
			set { InnerList[index] = value; }
		}
		public virtual int Add(object element)
		{
			return InnerList.Add(element);
		}
		public virtual void AddRange(ICollection collection)
		{
			if (collection == null)
				return;
			foreach (object item in collection)
				Add(item);
		}
		public virtual int IndexOf(object element)
		{
			return InnerList.IndexOf(element);
		}
		public virtual bool Contains(object element)
		{
			return IndexOf(element) >= 0;
		}
		public void InsertRange(int index, ICollection items)
		{
			InnerList.InsertRange(index, items);
		}
		public virtual void Insert(int index, object element)
		{
			InnerList.Insert(index, element);
		}
		public virtual void Remove(object element)
		{
			int index = IndexOf(element);
			if (index >= 0)
				InnerList.RemoveAt(index);
		}
		public object[] ToArray()
		{
			return InnerList.ToArray();
		}
		public Array ToArray(Type type)
		{
			return InnerList.ToArray(type);
		}
		public NodeList DeepClone()
		{
			return DeepClone(ElementCloneOptions.Default);
		}
		public virtual NodeList DeepClone(ElementCloneOptions options)
		{
			NodeList result = CreateInstance();
			for (int i = 0; i < Count; i++)
			{
				object item = InnerList[i];
				BaseElement element = item as BaseElement;
				if (element != null)
					item = element.Clone(options);
				else if (item is ICloneable && !(item is string))
					item = ((ICloneable)item).Clone();
				result.InnerList.Add(item);
			}
			return result;
		}
	}

	/// <summary>
	/// Base of the typed element lists.
	/// </summary>
	[Serializable]
	public class LanguageElementCollectionBase : NodeList
	{
		protected override NodeList CreateInstance()
		{
			return (NodeList)Activator.CreateInstance(GetType(), true);
		}
	}

	/// <summary>
	/// A typed list of language elements.
	/// </summary>
	[Serializable]
	public class LanguageElementCollection : LanguageElementCollectionBase
	{
		public LanguageElementCollection()
		{
		}
		public new static LanguageElementCollection Empty { get { return new LanguageElementCollection(); } }
		protected override NodeList CreateInstance()
		{
			return new LanguageElementCollection();
		}
		public new LanguageElement this[int index]
		{
			get { return (LanguageElement)base[index]; }
			set { base[index] = value; }
		}
		public new LanguageElementCollection DeepClone()
		{
			return (LanguageElementCollection)base.DeepClone(ElementCloneOptions.Default);
		}
	}
}
