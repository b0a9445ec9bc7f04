/*
 * Models an indexed property as a property element that also owns a parameter list. The list is
 * created lazily on first write and stays null while no parameters were added. Until then, readers
 * get a shared empty collection, so reading never allocates. Adding, replacement, visiting and
 * child enumeration each extend the base property behavior with the parameters.
 */
using System;
using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser
{
	[Serializable()]
	class LiteIndexerPropertyElement : LitePropertyElement
	{
		LiteParameterElementCollection _ParametersList;
		protected LiteIndexerPropertyElement() { }
		public LiteIndexerPropertyElement(string name, LiteTypeReferenceExpression type)
			: base(name, type)
		{
		}
		/// <summary>
		/// Creates the list on first use; write paths go through here, while readers use the field
		/// directly to avoid allocating.
		/// </summary>
		LiteParameterElementCollection ParametersList { get { if (_ParametersList == null) _ParametersList = new LiteParameterElementCollection(); return _ParametersList; } }
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is LiteIndexerPropertyElement))
				return;
			LiteIndexerPropertyElement liteProperty = (LiteIndexerPropertyElement)source;
			// Parameters are deep-cloned with the same options, and the new list is passed to this
			// element's SetParent.
			if (liteProperty._ParametersList != null)
			{
				_ParametersList = liteProperty._ParametersList.DeepClone(options) as LiteParameterElementCollection;
				SetParent((NodeList)_ParametersList);
			}
		}
		protected override void Accept(IElementVisitor visitor)
		{
			base.Accept(visitor);
			if (_ParametersList != null)
				LiteModelUtils.VisitNodeList(_ParametersList, visitor);
		}
		IEnumerable<IElement> GetBaseAllChildren()
		{
			return base.GetAllChildren();
		}
		/// <summary>
		/// The base property children, including its type and accessors, come before the
		/// parameters.
		/// </summary>
		protected override IEnumerable<IElement> GetAllChildren()
		{
			foreach (IElement element in GetBaseAllChildren())
				yield return element;
			if (_ParametersList != null)
				foreach (IElement element in _ParametersList)
					yield return element;
		}
		public void AddParameter(LiteParameterElement parameter)
		{
			if (parameter == null)
				return;
			LiteElementHelper.AddElement(this, ParametersList, parameter);
		}
		public void AddParameters(LiteParameterElementCollection parameters)
		{
			if (parameters == null)
				return;
			LiteElementHelper.AddElements(this, ParametersList, parameters);
		}
		/// <summary>
		/// Passing null, or giving the Parameters setter any collection that is not a
		/// LiteParameterElementCollection, just empties the list.
		/// </summary>
		public void SetParameters(LiteParameterElementCollection parameters)
		{
			ParametersList.Clear();
			AddParameters(parameters);
		}
		public void RemoveParameter(LiteParameterElement parameter)
		{
			LiteElementHelper.RemoveElement(_ParametersList, parameter);
		}
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteIndexerPropertyElement result = new LiteIndexerPropertyElement();
			result.CloneDataFrom(this, options);
			return result;
		}

		/// <summary>
		/// Parameters are checked first, before the base property's type and accessors.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (LiteElementHelper.Contains(_ParametersList, oldElement))
				LiteElementHelper.Replace(_ParametersList, oldElement, newElement);
			else
				base.ReplaceChild(oldElement, newElement);
		}
		public override bool IsIndexed { get { return true; } }
		public override IParameterElementCollection Parameters
		{
			get { return (_ParametersList == null) ? EmptyLiteElements.EmptyIParameterElementCollection : _ParametersList; }
			set { SetParameters(value as LiteParameterElementCollection); }
		}
	}
}
