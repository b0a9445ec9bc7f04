/*
 * Models a delegate declaration on top of LiteTypeElement, adding a return type reference, a
 * lazily created parameter list and a collection of delegate methods. Each of these children is
 * parented to the delegate when it is set, added or cloned. Visiting and child enumeration both
 * start with the base class and then take the type before the parameters. Delegate methods are not
 * walked directly here.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace DevExpress.SolriNex.StructuralParser
{
	[Serializable]
	internal class LiteDelegateElement : LiteTypeElement, IDelegateElement
	{
		private LiteTypeReferenceExpression _Type;
		private LiteParameterElementCollection _ParametersList;
		private IElementCollection _DelegateMethods;

		protected LiteDelegateElement()
			: base()
		{
		}
		public LiteDelegateElement(string name, LiteTypeReferenceExpression type)
			: base(name)
		{
			SetType(type);
		}

		/// <summary>
		/// The delegate's own children are checked before the call falls back to the base. A
		/// replacement type that is not a LiteTypeReferenceExpression is stored as null.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			// Check for type expression
			if(_Type == oldElement)
			{
				SetType(newElement as LiteTypeReferenceExpression);
				return;
			}

			// Else check for parameters
			if(LiteElementHelper.Contains(_ParametersList, oldElement))
			{
				LiteElementHelper.Replace(_ParametersList, oldElement, newElement);
				return;
			}

			// Otherwise, just pass on (needed for Delegate Methods
			base.ReplaceChild(oldElement, newElement);
		}
		protected override void Accept(IElementVisitor visitor)
		{
			base.Accept(visitor);

			// Visit type
			if (_Type != null)
				visitor.Visit(_Type);

			// Visit parameter
			if (_ParametersList != null)
				LiteModelUtils.VisitNodeList(_ParametersList, visitor);
		}
		/// <summary>
		/// A plain method wraps the base call, so the iterator below never uses base access inside
		/// its own body.
		/// </summary>
		private IEnumerable<IElement> GetBaseAllChildren()
		{
			return base.GetAllChildren();
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			// Return baseclass children
			foreach (IElement element in GetBaseAllChildren())
				yield return element;

			// Return type
			if (_Type != null)
				yield return _Type;

			// Return parameters
			if (_ParametersList != null)
				foreach (IElement param in _ParametersList)
					yield return param;
		}

		protected void SetType(LiteTypeReferenceExpression type)
		{
			_Type = type;
			if (_Type != null)
				_Type.SetParent(this);
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			// Precondidion:
			if (source == null)
				return;

			// First clone basic data
			base.CloneDataFrom(source, options);

			// Precondition: valid cast to LiteDelegateElement
			if (!(source is LiteDelegateElement))
				return;

			// The type, the parameters and the delegate methods are each copied through Clone or
			// DeepClone and then parented to this element.
			LiteDelegateElement typedElement = source as LiteDelegateElement;

			// Children
			if (typedElement._Type != null)
				SetType(typedElement._Type.Clone(options) as LiteTypeReferenceExpression);

			if (typedElement._ParametersList != null)
			{
				_ParametersList = typedElement._ParametersList.DeepClone(options) as LiteParameterElementCollection;
				SetParent(_ParametersList);
			}

			if (typedElement._DelegateMethods != null)
			{
				_DelegateMethods = typedElement._DelegateMethods.DeepClone(options);
				SetParent(_DelegateMethods);
			}
		}

		private LiteParameterElementCollection ParametersList
		{
			get
			{
				if(_ParametersList == null)
					_ParametersList = new LiteParameterElementCollection();
				return _ParametersList;
			}
		}
		/// <summary>
		/// Unlike Parameters, reading this property creates the collection if it is missing, so
		/// even a read allocates.
		/// </summary>
		public IElementCollection DelegateMethods
		{
			get
			{
				if (_DelegateMethods == null)
					_DelegateMethods = new IElementCollection();
				return _DelegateMethods;
			}
		}

		public void AddParameter(LiteParameterElement parameter)
		{
			// Precondidion:
			if (parameter == null)
				return;

			LiteElementHelper.AddElement(this, ParametersList, parameter);
		}

		/// <summary>
		/// Parenting is done here directly, while the parameter methods go through
		/// LiteElementHelper.
		/// </summary>
		public void AddDelegateMethod(IElementModifier method)
		{
			if (method == null)
				return;

			DelegateMethods.Add(method);
			method.SetParent(this);
		}

		public void AddParameters(LiteParameterElementCollection parameters)
		{
			// Precondidion:
			if (parameters == null)
				return;

			LiteElementHelper.AddElements(this, ParametersList, parameters);
		}

		/// <summary>
		/// Clearing goes through the lazy property, so a null argument still leaves an empty list
		/// behind rather than none. The new parameters are then appended by AddParameters.
		/// </summary>
		public void SetParameters(LiteParameterElementCollection parameters)
		{
			// Just clear the collection
			ParametersList.Clear();
			AddParameters(parameters);
		}

		public void RemoveParameter(LiteParameterElement parameter)
		{
			// Uses the field, not the lazy property, so no list is created when there are no
			// parameters.
			LiteElementHelper.RemoveElement(_ParametersList, parameter);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteDelegateElement result = new LiteDelegateElement();
			result.CloneDataFrom(this, options);
			return result;
		}

		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.Delegate; }
		}
		public override int ImageIndex
		{
			get { return (int)ElementIcon.Delegate; }
		}
		public ITypeReferenceExpression Type
		{
			get { return _Type; }
		}
		/// <summary>
		/// The getter returns a shared empty collection when no list exists. The setter casts with
		/// as, so a collection of any other type arrives as null and only clears the current
		/// parameters.
		/// </summary>
		public IParameterElementCollection Parameters
		{
			get
			{
				if (_ParametersList == null)
					return EmptyLiteElements.EmptyIParameterElementCollection;

				return _ParametersList;
			}

			set
			{
				SetParameters(value as LiteParameterElementCollection);
			}
		}
	}
}
