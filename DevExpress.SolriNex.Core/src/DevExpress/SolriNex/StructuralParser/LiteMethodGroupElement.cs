/*
 * Groups several member elements under one entry of the method element type, holding them in a
 * lazily created collection. The collection is created on the first add or set, and readers of
 * Elements get a shared empty collection until then. Visiting and child enumeration append the
 * grouped members after the base member's own parts, and cloning deep-copies the collection with
 * the given options.
 */
using System;
using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser
{
	[Serializable()]
	class LiteMethodGroupElement : LiteMemberElement, IMethodGroupElement
	{
		LiteMemberElementCollection _ElementsList;
		public LiteMethodGroupElement() { }
		protected override void Accept(IElementVisitor visitor)
		{
			base.Accept(visitor);
			if (_ElementsList != null)
				LiteModelUtils.VisitNodeList(_ElementsList, visitor);
		}
		IEnumerable<IElement> GetBaseAllChildren()
		{
			return base.GetAllChildren();
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			foreach (IElement element in GetBaseAllChildren())
				yield return element;
			if (_ElementsList != null)
				foreach (IElement element in _ElementsList)
					yield return element;
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is LiteMethodGroupElement))
				return;
			LiteMethodGroupElement liteMethodGroupElement = (LiteMethodGroupElement)source;
			if (liteMethodGroupElement._ElementsList != null)
				_ElementsList = liteMethodGroupElement._ElementsList.DeepClone(options) as LiteMemberElementCollection;
		}

		public void AddElement(IMemberElement element)
		{
			if (element == null)
				return;
			ElementsList.Add(element);
		}
		public void AddElements(LiteMemberElementCollection elements)
		{
			if (elements == null)
				return;
			if (elements == null)
				return;
			foreach (IMemberElement element in elements)
				AddElement(element);
		}
		/// <summary>
		/// Accepts any element collection but keeps only the items that are member elements; other
		/// items are skipped without error.
		/// </summary>
		public void AddElements(IElementCollection elements)
		{
			if (elements == null)
				return;
			foreach (IElement element in elements)
			{
				IMemberElement memberElement = element as IMemberElement;
				if (memberElement != null)
					AddElement(memberElement);
			}
		}

		/// <summary>
		/// Clears the group and then refills it; a null argument, or an Elements value that is not
		/// a LiteMemberElementCollection, leaves the group empty.
		/// </summary>
		public void SetElements(LiteMemberElementCollection elements)
		{
			ElementsList.Clear();
			AddElements(elements);
		}
		/// <summary>
		/// Does nothing while the collection has never been created.
		/// </summary>
		public void RemoveElement(IMemberElement element)
		{
			if (_ElementsList == null)
				return;
			_ElementsList.Remove(element);
		}
		/// <summary>
		/// Lazily creates the collection; the add and set paths use this property, while reads and
		/// removal go through the field.
		/// </summary>
		LiteMemberElementCollection ElementsList
		{
			get
			{
				if (_ElementsList == null)
					_ElementsList = new LiteMemberElementCollection();
				return _ElementsList;
			}
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.Method; } }
		public override int ImageIndex { get { return 30; } }
		public IMemberElementCollection Elements { get { return (_ElementsList == null) ? EmptyLiteElements.EmptyIMemberElementCollection : _ElementsList; } set { SetElements(value as LiteMemberElementCollection); } }
	}
}
