/*
 * Models a property as a member element that owns up to three children: a type reference and
 * optional get and set accessor methods, each reparented to this element when assigned. Two
 * boolean attributes are packed into one flags byte. Visiting, enumeration and cloning handle the
 * base member parts first, then the type, getter and setter. The indexed subclass overrides
 * IsIndexed and Parameters.
 */
using System;
using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser
{
	[Serializable()]
	class LitePropertyElement : LiteMemberElement, IPropertyElement
	{
		LiteTypeReferenceExpression _Type;
		LiteMethodElement _GetMethod;
		LiteMethodElement _SetMethod;
		/// <summary>
		/// Bit 0 holds IsExplicitInterfaceMember and bit 1 holds IsAutoImplemented; the byte is
		/// copied whole when cloning.
		/// </summary>
		byte _Flags;
		protected LitePropertyElement() { }
		public LitePropertyElement(string name, LiteTypeReferenceExpression type)
			: base(name)
		{
			SetType(type);
		}
		protected override void Accept(IElementVisitor visitor)
		{
			base.Accept(visitor);
			if (_Type != null)
				visitor.Visit(_Type);
			if (_GetMethod != null)
				visitor.Visit(_GetMethod);
			if (_SetMethod != null)
				visitor.Visit(_SetMethod);

		}
		IEnumerable<IElement> GetBaseAllChildren()
		{
			return base.GetAllChildren();
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			foreach (IElement element in GetBaseAllChildren())
				yield return element;
			if (_Type != null)
				yield return _Type;
			if (_GetMethod != null)
				yield return _GetMethod;
			if (_SetMethod != null)
				yield return _SetMethod;
		}
		/// <summary>
		/// Assigning null clears the accessor; a non-null method gets this property as its parent.
		/// </summary>
		protected void SetGetMethod(LiteMethodElement method)
		{
			_GetMethod = method;
			if (_GetMethod != null)
				_GetMethod.SetParent(this);
		}
		protected void SetSetMethod(LiteMethodElement method)
		{
			_SetMethod = method;
			if (_SetMethod != null)
				_SetMethod.SetParent(this);
		}
		protected void SetType(LiteTypeReferenceExpression type)
		{
			_Type = type;
			if (_Type != null)
				_Type.SetParent(this);
		}

		/// <summary>
		/// Each child present in the source is cloned with the same options and reparented through
		/// its setter; a source that is not a property contributes only base data.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is LitePropertyElement))
				return;
			LitePropertyElement litePropertyElement = (LitePropertyElement)source;
			if (litePropertyElement._Type != null)
				SetType(litePropertyElement._Type.Clone(options) as LiteTypeReferenceExpression);
			if (litePropertyElement._GetMethod != null)
				SetGetMethod(litePropertyElement._GetMethod.Clone(options) as LiteMethodElement);
			if (litePropertyElement._SetMethod != null)
				SetSetMethod(litePropertyElement._SetMethod.Clone(options) as LiteMethodElement);
			_Flags = litePropertyElement._Flags;
		}
		/// <summary>
		/// Matches by reference against the type, then the getter, then the setter; a replacement
		/// of the wrong kind becomes null through the as cast and clears that slot.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (_Type == oldElement)
				SetType(newElement as LiteTypeReferenceExpression);
			else
				if (_GetMethod == oldElement)
					SetGetMethod(newElement as LiteMethodElement);
				else
					if (_SetMethod == oldElement)
						SetSetMethod(newElement as LiteMethodElement);
					else
						base.ReplaceChild(oldElement, newElement);
		}
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LitePropertyElement result = new LitePropertyElement();
			result.CloneDataFrom(this, options);
			return result;
		}
		public virtual bool IsIndexed { get { return false; } }
		public override bool IsExplicitInterfaceMember
		{
			get { return LiteElementHelper.BitIsSet(_Flags, 0); }
			set { LiteElementHelper.ChangeBit(ref _Flags, 0, value); }
		}
		public bool IsAutoImplemented
		{
			get { return LiteElementHelper.BitIsSet(_Flags, 1); }
			set { LiteElementHelper.ChangeBit(ref _Flags, 1, value); }
		}
		public ITypeReferenceExpression Type { get { return _Type; } }
		public IMethodElement GetMethod { get { return _GetMethod; } set { SetGetMethod(value as LiteMethodElement); } }
		public IMethodElement SetMethod { get { return _SetMethod; } set { SetSetMethod(value as LiteMethodElement); } }
		/// <summary>
		/// A non-indexed property has no parameters: the getter returns the shared empty collection
		/// and the setter discards its value.
		/// </summary>
		public virtual IParameterElementCollection Parameters { get { return EmptyLiteElements.EmptyIParameterElementCollection; } set { } }
		public override LanguageElementType ElementType { get { return LanguageElementType.Property; } }
		public override int ImageIndex { get { return 34; } }
	}
}
