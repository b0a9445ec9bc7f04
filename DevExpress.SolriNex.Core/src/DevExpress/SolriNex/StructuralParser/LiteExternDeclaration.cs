/*
 * Models an extern declaration as a partial element holding a bracket flag, a name and a lazily
 * created list of child elements. The child list is the only thing that is visited, enumerated or
 * searched by ReplaceChild. CodeChildren exposes that list and falls back to a shared empty
 * collection when no child was ever added. Cloning copies the flag and the name and deep-clones
 * the children, parenting them to the copy.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace DevExpress.SolriNex.StructuralParser
{
	[Serializable]
	internal class LiteExternDeclaration : LitePartialElement, IExternDeclaration
	{
		private string _Name;
		private bool _HasBrackets;
		private IElementCollection _ChildrenList;

		/// <summary>
		/// This constructor is public, unlike the protected parameterless constructors of the type
		/// elements, so instances start empty and are filled through AddChild.
		/// </summary>
		public LiteExternDeclaration()
			: base()
		{
		}

		protected override void Accept(IElementVisitor visitor)
		{
			// Children
			if (_ChildrenList != null)
				LiteModelUtils.VisitNodeList(_ChildrenList, visitor);
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			if (_ChildrenList != null)
				foreach(IElement child in _ChildrenList)
					yield return child;
		}
		public bool HasBrackets
		{
			get { return _HasBrackets; }
			set { _HasBrackets = value; }
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteExternDeclaration result = new LiteExternDeclaration();
			result.CloneDataFrom(this, options);
			return result;
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			// Precondidion:
			if (source == null)
				return;

			// First clone basic data
			base.CloneDataFrom(source, options);

			// Precondition: valid cast to LiteExternDeclaration
			if (!(source is LiteExternDeclaration))
				return;

			// Only extern sources get past this point; other sources keep just the base data.
			LiteExternDeclaration typedElement = source as LiteExternDeclaration;
			if (typedElement == null)
				return;

			// Data
			_Name = typedElement._Name;
			_HasBrackets = typedElement._HasBrackets;
            
            // Children
			if (typedElement._ChildrenList != null)
			{
				_ChildrenList = typedElement._ChildrenList.DeepClone(options);
				SetParent(_ChildrenList);
			}
		}
		/// <summary>
		/// Replacements only happen inside the child list, and the base class is not called.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (LiteElementHelper.Contains(_ChildrenList, oldElement))
				LiteElementHelper.Replace(_ChildrenList, oldElement, newElement);
		}
        public override void AddChild(LiteElement element)
        {
			// Precondidion:
			if (element == null)
				return;

            // ChildrenList creates the collection on the first add, so CodeChildren stays on the
            // shared empty instance until then.
            LiteElementHelper.AddElement(this, ChildrenList, element);
        }

		private IElementCollection ChildrenList
		{
			get
			{
				if (_ChildrenList == null)
					_ChildrenList = new IElementCollection();
				return _ChildrenList;
			}
		}
		public override IElementCollection CodeChildren
		{
			get
			{
				if (_ChildrenList == null)
					return EmptyLiteElements.EmptyIElementCollection;

				return _ChildrenList;
			}
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.ExternDeclaration; }
		}

		public override int ImageIndex
		{
			get { return (int)ElementIcon.Extern; }
		}
	}
}
