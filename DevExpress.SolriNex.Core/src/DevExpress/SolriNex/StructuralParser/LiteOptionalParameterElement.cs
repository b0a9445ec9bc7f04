/*
 * Extends a parameter with an optional default-value expression, which becomes an extra child
 * after the inherited attributes and type. Cloning, child replacement and the DefaultValue setter
 * all set the default through SetExpression, so the expression is parented to this parameter.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace DevExpress.SolriNex.StructuralParser
{
	[Serializable]
	class LiteOptionalParameterElement : LiteParameterElement
	{
		private LiteExpression _DefaultValue;

		protected LiteOptionalParameterElement()
		{
		}
		public LiteOptionalParameterElement(string name, LiteTypeReferenceExpression type)
			: base(name, type)
		{
		}
		protected override void Accept(IElementVisitor visitor)
		{
			base.Accept(visitor);
			if (_DefaultValue != null)
				visitor.Visit(_DefaultValue);
		}
		/// <summary>
		/// Keeps the base call in an ordinary method, so the iterator below can enumerate inherited
		/// children without a base access inside its own body.
		/// </summary>
		private IEnumerable<IElement> GetBaseAllChildren()
		{
			return base.GetAllChildren();
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			foreach (IElement element in GetBaseAllChildren())
				yield return element;
			if (_DefaultValue != null)
				yield return _DefaultValue;
		}

		protected void SetExpression(LiteExpression expression)
		{
			_DefaultValue = expression;
			if (_DefaultValue != null)
				_DefaultValue.SetParent(this);
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is LiteOptionalParameterElement))
				return;
			LiteOptionalParameterElement typedSource = (LiteOptionalParameterElement)source;
			// This runs after the base has copied the name, attributes, type, direction and flags,
			// so the cloned default is added to a fully copied parameter.
			if (typedSource._DefaultValue != null)
				SetExpression(typedSource._DefaultValue.Clone(options) as LiteExpression);
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			// The default value is checked first; anything else, such as the type or an attribute,
			// is handed to the base.
			if (_DefaultValue == oldElement)
				SetExpression(newElement as LiteExpression);
			else
				base.ReplaceChild(oldElement, newElement);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteOptionalParameterElement result = new LiteOptionalParameterElement();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.Parameter; }
		}
		public override bool IsOptional
		{
			get { return true; }
		}
		public IExpression DefaultValue
		{
			get { return _DefaultValue; }
			// Values that are not LiteExpression instances are stored as null, which removes the
			// default.
			set { SetExpression(value as LiteExpression); }
		}
	}
}
