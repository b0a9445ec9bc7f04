/*
 * Models a function as a method element that also holds a return type reference, owned as a child
 * whose parent is set to this element. The type takes part in visiting, child enumeration, cloning
 * and child replacement, on top of the base method behavior.
 */
using System;
using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser
{
	[Serializable()]
	class LiteFunctionElement : LiteMethodElement, IHasType
	{
		LiteTypeReferenceExpression _Type;
		protected LiteFunctionElement() { }
		public LiteFunctionElement(string name, LiteTypeReferenceExpression type)
			: base(name)
		{
			SetType(type);
		}
		protected override void Accept(IElementVisitor visitor)
		{
			base.Accept(visitor);
			if (_Type != null)
				visitor.Visit(_Type);
		}
		IEnumerable<IElement> GetBaseAllChildren()
		{
			return base.GetAllChildren();
		}
		/// <summary>
		/// Yields the return type before the base children, whereas Accept visits it after them, so
		/// the two orders differ.
		/// </summary>
		protected override IEnumerable<IElement> GetAllChildren()
		{
			if (_Type != null)
				yield return _Type;
			foreach (IElement element in GetBaseAllChildren())
				yield return element;
		}
		protected void SetType(LiteTypeReferenceExpression type)
		{
			_Type = type;
			if (_Type != null)
				_Type.SetParent(this);
		}

		/// <summary>
		/// Base data is copied even when the source is not a function; only then is the type cloned
		/// with the same options and reparented through SetType.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is LiteFunctionElement))
				return;
			LiteFunctionElement liteFunctionElement = (LiteFunctionElement)source;
			if (liteFunctionElement._Type != null)
				SetType(liteFunctionElement._Type.Clone(options) as LiteTypeReferenceExpression);
		}
		/// <summary>
		/// A replacement that is not a type reference becomes null through the as cast, which
		/// leaves the return type null.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (_Type == oldElement)
				SetType(newElement as LiteTypeReferenceExpression);
			else
				base.ReplaceChild(oldElement, newElement);
		}

		public override ITypeReferenceExpression Type { get { return _Type; } }
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteFunctionElement result = new LiteFunctionElement();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override MethodTypeEnum MethodType { get { return MethodTypeEnum.Function; } }
	}
}
