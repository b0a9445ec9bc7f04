/*
 * Holds the ordered list of member initializers for an object initializer. The list is created
 * lazily on the first AddInitializer, and until then readers get a shared empty collection, so an
 * initializer with no entries allocates nothing. Cloning deep-copies the list, visiting and child
 * enumeration walk its entries in order, and Resolve always returns null.
 */
using System;
using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser
{
	[Serializable]
	class LiteObjectInitializerExpression : LiteExpression, IObjectInitializerExpression
	{
		private LiteExpressionCollection _InitializersList;

		public LiteObjectInitializerExpression()
		{ }

		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is LiteObjectInitializerExpression))
				return;
			LiteObjectInitializerExpression typedSource = (LiteObjectInitializerExpression)source;
			if (typedSource._InitializersList != null)
			{
				// The copy gets its own collection from DeepClone, with the clone options
				// forwarded, instead of sharing the source's list.
				_InitializersList = typedSource._InitializersList.DeepClone(options) as LiteExpressionCollection;
				SetParent(_InitializersList);
			}
		}

		protected override void Accept(IElementVisitor visitor)
		{
			if (_InitializersList != null)
				LiteModelUtils.VisitNodeList(_InitializersList, visitor);
		}

		protected override IEnumerable<IElement> GetAllChildren()
		{ 
			if (_InitializersList != null)
				foreach (IElement child in _InitializersList)
					yield return child;
		}

		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (LiteElementHelper.Contains(_InitializersList, oldElement))
				LiteElementHelper.Replace(_InitializersList, oldElement, newElement);
		}

		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			// No type or declaration is resolved for an object initializer, whatever resolver is
			// given.
			return null;
		}

		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteObjectInitializerExpression result = new LiteObjectInitializerExpression();
			result.CloneDataFrom(this, options);
			return result;
		} 

		public void AddInitializer(LiteExpression initializer)
		{
			// Null initializers are dropped; otherwise the lazy property makes sure a list exists
			// before the helper adds to it.
			if (initializer == null)
				return;
			LiteElementHelper.AddElement(this, InitializersList, initializer);
		}

		private LiteExpressionCollection InitializersList
		{
			get
			{
				if (_InitializersList == null)
					_InitializersList = new LiteExpressionCollection();
				return _InitializersList;
			}
		}

		#region IObjectInitializerExpression implementation

		public IExpressionCollection Initializers
		{
			// Returns the shared empty collection while nothing has been added, so callers never
			// see null and reading never allocates.
			get { return _InitializersList ?? EmptyLiteElements.EmptyIExpressionCollection; }
		}

		#endregion

		public override LanguageElementType ElementType { get { return LanguageElementType.ObjectInitializerExpression; } }

		#region LiteExpression Members

		public override int ImageIndex { get { return 18; } }

		#endregion
	}
}
