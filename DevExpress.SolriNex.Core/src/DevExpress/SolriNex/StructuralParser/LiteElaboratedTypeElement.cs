/*
 * Models an elaborated type reference: an unnamed type element carrying one expression child and
 * an ElaboratedKind. The expression is parented to this element whenever it is set, replaced or
 * cloned. Visiting and enumerating children cover the base class first and the expression last.
 */
using System;
using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser
{
	[Serializable]
	internal class LiteElaboratedTypeElement : LiteTypeElement, IElaboratedTypeElement
	{
		private ElaboratedKind _ElaboratedKind;
		private LiteExpression _Expression;

		protected LiteElaboratedTypeElement()
			: base()
		{
		}
		/// <summary>
		/// The base receives an empty name; the referenced type lives in the expression.
		/// </summary>
		public LiteElaboratedTypeElement(LiteExpression expression, ElaboratedKind kind)
			: base(string.Empty)
		{
			SetExpression(expression);
			_ElaboratedKind = kind;
		}
		/// <summary>
		/// A match on the expression ends the search. A replacement that is not a LiteExpression
		/// leaves the expression null.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (_Expression == oldElement)
			{
				SetExpression(newElement as LiteExpression);
				return;
			}

			// Everything else is controlled by the base class
			base.ReplaceChild(oldElement, newElement);
		}
		protected override void Accept(IElementVisitor visitor)
		{
			base.Accept(visitor);
			if (_Expression != null)
				visitor.Visit(_Expression);
		}
		/// <summary>
		/// A non-iterator wrapper holds the base call, which the iterator below uses.
		/// </summary>
		private IEnumerable<IElement> GetBaseAllChildren()
		{
			return base.GetAllChildren();
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			foreach (IElement element in GetBaseAllChildren())
				yield return element;
			if (_Expression != null)
				yield return _Expression;
		}

		/// <summary>
		/// Null clears the expression without touching any parent link.
		/// </summary>
		protected void SetExpression(LiteExpression expression)
		{
			_Expression = expression;

			if (_Expression != null)
				_Expression.SetParent(this);
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			// Precondidion:
			if (source == null)
				return;

			// First clone basic data
			base.CloneDataFrom(source, options);

			// Precondition: valid cast to LiteElaboratedTypeElement
			if (!(source is LiteElaboratedTypeElement))
				return;

			LiteElaboratedTypeElement typedElement = source as LiteElaboratedTypeElement;

			if (typedElement._Expression != null)
				SetExpression(typedElement._Expression.Clone(options) as LiteExpression);
			// The kind is copied even when the source has no expression, so a clone always keeps
			// it.
			_ElaboratedKind = typedElement._ElaboratedKind;
		}
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteElaboratedTypeElement result = new LiteElaboratedTypeElement();
			result.CloneDataFrom(this, options);
			return result;
		}

		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.ElaboratedTypeReference; }
		}
		public override int ImageIndex
		{
			get { return (int)ElementIcon.ElaboratedType; }
		}
		public ElaboratedKind ElaboratedKind
		{
			get { return _ElaboratedKind; }
		}
		public IExpression Expression
		{
			get { return _Expression; }
		}
	}
}
