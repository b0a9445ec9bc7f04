/*
 * Represents a method parameter, made up of its name, type reference, passing direction and
 * attributes, plus two boolean flags packed into one flags field. The attributes and type are its
 * children, visited and enumerated with the attributes first and the type last. They are kept
 * parented to this parameter when set, added, replaced or cloned. The attribute list is created
 * only when something is added, and readers get a shared empty collection until then. Several
 * queries return fixed answers that mark the element as a local parameter rather than a field or a
 * type definition.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace DevExpress.SolriNex.StructuralParser
{
	[Serializable]
	class LiteParameterElement : LiteSolidElement, IParameterElement, IParameterModifier
	{
		private string _Name;
		private ITypeReferenceExpression _Type;
		private ArgumentDirection _Direction;
		private LiteAttributeElementCollection _AttributeList;
		private LocalDeclarationFlags _Flags;

		protected LiteParameterElement()
		{
		}

		public LiteParameterElement(string name, LiteTypeReferenceExpression type)
		{
			_Name = name;
			SetType(type);
		}

		protected override void Accept(IElementVisitor visitor)
		{
			if (_AttributeList != null)
				LiteModelUtils.VisitNodeList(_AttributeList, visitor);
			if (_Type != null)
				visitor.Visit(_Type);
		}

		protected override IEnumerable<IElement> GetAllChildren()
		{
			if (_AttributeList != null)
				foreach (IElement child in _AttributeList)
					yield return child;
			if (_Type != null)
				yield return _Type;
		}

		/// <summary>
		/// The type is parented only when it implements IElementModifier; other implementations are
		/// stored as they are.
		/// </summary>
		protected void SetType(ITypeReferenceExpression type)
		{
			_Type = type;
			IElementModifier modifier = _Type as IElementModifier;
			if (modifier != null)
				modifier.SetParent(this);
		}

		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is LiteParameterElement))
				return;
			LiteParameterElement typedSource = (LiteParameterElement)source;
			_Name = typedSource._Name;
			if (typedSource._AttributeList != null)
			{
				// Attributes and type are cloned rather than shared, while name, direction and
				// flags are copied by value, so the copy matches the source without sharing its
				// child nodes.
				_AttributeList = typedSource._AttributeList.DeepClone(options) as LiteAttributeElementCollection;
				SetParent(_AttributeList);
			}
			if (typedSource._Type != null)
				SetType(typedSource._Type.Clone(options) as ITypeReferenceExpression);
			_Direction = typedSource._Direction;
			_Flags = typedSource._Flags;
		}

		public void AddAttribute(LiteAttributeElement attr) 
		{
			if (attr == null) 
				return;
			LiteElementHelper.AddElement(this, AttributeList, attr);
		}
		
		public void AddAttributes(LiteAttributeElementCollection attributes) 
		{
			if (attributes == null)
				return;
			LiteElementHelper.AddElements(this, AttributeList, attributes);
		}
		
		/// <summary>
		/// Clearing goes through the lazy property, so an attribute list is allocated even if none
		/// existed; a null argument leaves the parameter with no attributes.
		/// </summary>
		public void SetAttributes(LiteAttributeElementCollection attributes)
		{
			AttributeList.Clear();
			AddAttributes(attributes);
		}

		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			// The type is matched first; if the old element is neither the type nor an attribute,
			// nothing changes.
			if (_Type == oldElement)
				SetType(newElement as ITypeReferenceExpression);
			else if (LiteElementHelper.Contains(_AttributeList, oldElement))
				LiteElementHelper.Replace(_AttributeList, oldElement, newElement);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteParameterElement result = new LiteParameterElement();
			result.CloneDataFrom(this, options);
			return result;
		}

		private LiteAttributeElementCollection AttributeList
		{
			get
			{
				if (_AttributeList == null)
					_AttributeList = new LiteAttributeElementCollection();
				return _AttributeList;
			}
		}
		public override string Name
		{
			get { return _Name; }
			set { _Name = value; }
		}
		public ITypeReferenceExpression Type
		{
			get { return _Type; }
		}
		public ArgumentDirection Direction
		{
			get { return _Direction; }
			set { _Direction = value; }
		}
		public virtual bool IsOptional
		{
			get { return false; }
		}
		public bool IsParamArray
		{
			// A params array is encoded as a direction, not as a flag.
			get { return Direction == ArgumentDirection.ParamArray; }
		}
		public bool IsImplicit 
		{ 
			// The flags form a bit set: when Implicit is on, setting IsReturnedValue adds its own
			// bit and leaves Implicit unchanged, and clearing either bit keeps the other.
			get { return (_Flags & LocalDeclarationFlags.Implicit) == LocalDeclarationFlags.Implicit; }
			set
			{
				if (value)
					_Flags |= LocalDeclarationFlags.Implicit;
				else
					_Flags &= ~LocalDeclarationFlags.Implicit;
			}
		}
		public bool IsReturnedValue
		{
			get { return (_Flags & LocalDeclarationFlags.ReturnedValue) == LocalDeclarationFlags.ReturnedValue; }
			set
			{
				if (value)
					_Flags |= LocalDeclarationFlags.ReturnedValue;
				else
					_Flags &= ~LocalDeclarationFlags.ReturnedValue;
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool IsAspxTag
		{
			get { return false; }
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool IsRunAtServer
		{
			get { return false; }
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.Parameter; } }
		public override int ImageIndex { get { return 66; } }

		#region ILocalDeclaration Members

		public bool IsLocal { get { return true; } }

		public bool IsField { get { return false; } }

		public bool IsParameter { get { return true; } }

		public bool IsTypeDef { get { return false; } }

		public IExpression NameQualifier { get { return null; } }

		#endregion

		#region IHasAttributes Members

		public IAttributeElementCollection Attributes
		{
			get { return _AttributeList ?? EmptyLiteElements.EmptyIAttributeElementCollection; }
			// A collection that is not a LiteAttributeElementCollection becomes null here, so
			// assigning one clears all attributes.
			set { SetAttributes(value as LiteAttributeElementCollection); }
		}

		#endregion

		/// <summary>
		/// Explicit interface implementation that lets holders of IParameterModifier replace the
		/// type through the same parenting path.
		/// </summary>
		void IParameterModifier.SetType(ITypeReferenceExpression type)
		{
			SetType(type);
		}
	}
}
