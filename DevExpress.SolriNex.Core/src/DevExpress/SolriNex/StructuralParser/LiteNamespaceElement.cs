/*
 * Models a namespace that keeps its children in one ordered ChildrenList and also files each child
 * added through the Add methods in a typed list for types, nested namespaces or globals. The Add
 * and Remove methods update both lists together through LiteElementHelper, which also sets or
 * clears the child's parent. Private list properties create their lists on first write. The public
 * accessors return shared empty collections when a list was never created, so reading never
 * allocates. Cloning deep-copies ChildrenList and rebuilds the typed lists from the copies.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.Diagnostics;
using DevExpress.Xml;
using DevExpress.Xml.Serialization;
using DevExpress.ZenmeRix.MetaData.SolriNex.LanguageElements.CSharp;

namespace DevExpress.SolriNex.StructuralParser
{
	[Serializable]
	class LiteNamespaceElement : LitePartialElement, INamespaceElement
	{
		private string _Name;
		private IElementCollection _ChildrenList;
		private LiteTypeElementCollection _TypesList;
		private LiteNamespaceElementCollection _NamespacesList;
		private IElementCollection _GlobalsList;

		protected LiteNamespaceElement() {}
		public LiteNamespaceElement(string name)
		{
			_Name = name;
		}
		protected override void Accept(IElementVisitor visitor)
		{
			// Only ChildrenList is visited, and a namespace with no list visits nothing.
			if (_ChildrenList != null)
				LiteModelUtils.VisitNodeList(_ChildrenList, visitor);
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			if (_ChildrenList != null)
				foreach (IElement child in _ChildrenList)
					yield return child;
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is LiteNamespaceElement))
				return;
			LiteNamespaceElement src = (LiteNamespaceElement)source;
			_Name = src._Name;
			// ChildrenList is cloned once and the typed lists are filled from those copies, so the
			// clone's children and its typed lists hold the same objects.
			if (src._ChildrenList != null)
			{
				_ChildrenList = src._ChildrenList.DeepClone(options);
				SetParent(_ChildrenList);
				// Copies and originals are paired by index, so this relies on DeepClone returning
				// the children in the same order. Each copy goes into the typed list that held its
				// original, and a child found in none of them stays only in ChildrenList.
				for (int i = 0; i < _ChildrenList.Count; i++)
				{
					LiteElement child = _ChildrenList[i] as LiteElement;
					LiteElement srcChild = src._ChildrenList[i] as LiteElement;
					if (child == null || srcChild == null)
						continue;
					if (LiteElementHelper.Contains(src._TypesList, srcChild))
						LiteElementHelper.AddElement(this, TypesList, child);
					else if (LiteElementHelper.Contains(src._NamespacesList, srcChild))
						LiteElementHelper.AddElement(this, NamespacesList, child);
					else if (LiteElementHelper.Contains(src._GlobalsList, srcChild))
						LiteElementHelper.AddElement(this, GlobalsList, child);
				}
			}
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			// ChildrenList is updated first, then at most one typed list, checked in the order
			// types, namespaces, globals.
			if (LiteElementHelper.Contains(_ChildrenList, oldElement))
				LiteElementHelper.Replace(_ChildrenList, oldElement, newElement);
			if (LiteElementHelper.Contains(_TypesList, oldElement))
			{
				LiteElementHelper.Replace(_TypesList, oldElement, newElement);
				return;
			}
			if (LiteElementHelper.Contains(_NamespacesList, oldElement))
			{
				LiteElementHelper.Replace(_NamespacesList, oldElement, newElement);
				return;
			}
			if (LiteElementHelper.Contains(_GlobalsList, oldElement))
				LiteElementHelper.Replace(_GlobalsList, oldElement, newElement);
		}
		public void AddType(ITypeElement type)
		{
			if (type == null)
				return;
			// A type that is not a LiteElement is dropped and added to neither list.
			LiteElement type_element = type as LiteElement;
			if (type_element != null)
			{
				LiteElementHelper.AddElement(this, TypesList, type_element);
				LiteElementHelper.AddElement(this, ChildrenList, type_element);
			}
		}
		public void RemoveType(ITypeElement type)
		{
			LiteElement type_element = type as LiteElement;
			if (type_element != null)
			{
				// Uses the backing fields, so a removal never creates an empty list. Null input is
				// ignored by the helper.
				LiteElementHelper.RemoveElement(_TypesList, type_element);
				LiteElementHelper.RemoveElement(_ChildrenList, type_element);
			}
		}
		/// <summary>
		/// Works like AddType: the namespace gets this element as its parent and is listed in
		/// NamespacesList and ChildrenList. The helper adds without checking for duplicates, so
		/// adding one twice lists it twice.
		/// </summary>
		public void AddNamespace(LiteNamespaceElement aNamespace)
		{
			if (aNamespace == null)
				return;
			LiteElementHelper.AddElement(this, NamespacesList, aNamespace);
			LiteElementHelper.AddElement(this, ChildrenList, aNamespace);
		}
		public void RemoveNamespace(LiteNamespaceElement aNamespace)
		{
			LiteElementHelper.RemoveElement(_NamespacesList, aNamespace);
			LiteElementHelper.RemoveElement(_ChildrenList, aNamespace);
		}
		public void AddGlobal(LiteElement global)
		{
			if (global == null)
				return;
			LiteElementHelper.AddElement(this, GlobalsList, global);
			LiteElementHelper.AddElement(this, ChildrenList, global);
		}
		public void RemoveGlobal(LiteElement global)
		{
			LiteElementHelper.RemoveElement(_GlobalsList, global);
			LiteElementHelper.RemoveElement(_ChildrenList, global);
		}
		public override void AddChild(LiteElement element)
		{
			// LiteNamespaceElement is checked before ITypeElement and IMemberElement, so an
			// element matching several is filed by the first match. Anything else, including null,
			// is ignored.
			if (element is LiteNamespaceElement)
				AddNamespace((LiteNamespaceElement)element);
			else if (element is ITypeElement)
				AddType((ITypeElement)element);
			else if (element is IMemberElement)
				AddGlobal(element);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteNamespaceElement clone = new LiteNamespaceElement();
			clone.CloneDataFrom(this, options);
			return clone;
		}

		private IElementCollection ChildrenList
		{
			get
			{
				// Created on first use by the Add methods, so a namespace with no children holds
				// no list objects.
				if (_ChildrenList == null)
					_ChildrenList = new IElementCollection();
				return _ChildrenList;
			}
		}
		private LiteTypeElementCollection TypesList
		{
			get
			{
				if (_TypesList == null)
					_TypesList = new LiteTypeElementCollection();
				return _TypesList;
			}
		}
		private LiteNamespaceElementCollection NamespacesList
		{
			get
			{
				if (_NamespacesList == null)
					_NamespacesList = new LiteNamespaceElementCollection();
				return _NamespacesList;
			}
		}
		private IElementCollection GlobalsList
		{
			get
			{
				if (_GlobalsList == null)
					_GlobalsList = new IElementCollection();
				return _GlobalsList;
			}
		}
		public override IElementCollection CodeChildren
		{
			get
			{
				// Returns the live list, so changes made through the Add and Remove methods show
				// up in it.
				if (_ChildrenList == null)
					return EmptyLiteElements.EmptyIElementCollection;
				return _ChildrenList;
			}
		}
		public override string Name
		{
			get { return _Name; }
			set { _Name = value; }
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.Namespace; }
		}
		public override int ImageIndex
		{
			get { return 32; }
		}
		public INamespaceElementCollection Namespaces
		{
			get
			{
				if (_NamespacesList == null)
					return EmptyLiteElements.EmptyINamespaceElementCollection;
				return _NamespacesList;
			}
		}
		public ITypeElementCollection Types
		{
			get
			{
				if (_TypesList == null)
					return EmptyLiteElements.EmptyITypeElementCollection;
				return _TypesList;
			}
		}
		public IEnumerable<IElement> AllNamespaces
		{
			get
			{
				// Iterated lazily; a namespace with no nested namespaces yields nothing.
				if (_NamespacesList != null)
					foreach (IElement aNamespace in _NamespacesList)
						yield return aNamespace;
			}
		}
		public IEnumerable<IElement> AllTypes
		{
			get
			{
				if (_TypesList != null)
					foreach (IElement type in _TypesList)
						yield return type;
			}
		}
		public IElementCollection Globals
		{
			get
			{
				// Null means no global was ever added, and the shared empty collection is returned
				// instead.
				if (_GlobalsList == null)
					return EmptyLiteElements.EmptyIElementCollection;
				return _GlobalsList;
			}
		}
	}
}
