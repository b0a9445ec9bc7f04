/*
 * Defines library members that carry one type reference. Properties, fields and events get it
 * through a shared typed-member base, and functions and their prototypes through a method base.
 * Each keeps the type as a child whose parent is set to the member, and visiting, listing
 * children, cloning, replacing and binary storage all handle the base data first and the type
 * second. Serialization writes base data then the type, and reading must follow that same order.
 * Accessors, initializers and modifiers that a library member lacks are reported as null, false or
 * empty.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A library member with a type (property, field, event): the type is its child and is
	/// stored after the member's own data.
	/// </summary>
	[Serializable]
	internal abstract class LiteMetaDataTypedMemberElement : LiteMetaDataMemberElement
	{
		/// <summary>
		/// The member's type; null when none was given or read.
		/// </summary>
		LiteMetaDataTypeReferenceExpression _Type;

		protected LiteMetaDataTypedMemberElement()
		{
		}
		protected LiteMetaDataTypedMemberElement(string name, LiteMetaDataTypeReferenceExpression type) : base(name)
		{
			SetType(type);
		}
		/// <summary>
		/// Every assignment of the type goes through here, so the new type's parent points back to
		/// this member. A null type clears the field and sets no parent.
		/// </summary>
		protected void SetType(LiteMetaDataTypeReferenceExpression type)
		{
			_Type = type;
			if (type != null)
				type.SetParent(this);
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
		/// Yields the base children first and the type last, matching the order Accept visits them.
		/// The base call sits in a separate helper outside the iterator.
		/// </summary>
		protected override IEnumerable<IElement> GetAllChildren()
		{
			foreach (IElement element in GetBaseAllChildren())
				yield return element;
			if (_Type != null)
				yield return _Type;
		}
		/// <summary>
		/// A source that is not a typed member gives only base data. A source with no type leaves
		/// this element's current type unchanged. Otherwise the type is cloned with the same
		/// options and reparented to this member.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteMetaDataTypedMemberElement member = source as LiteMetaDataTypedMemberElement;
			if (member != null && member._Type != null)
				SetType(member._Type.Clone(options) as LiteMetaDataTypeReferenceExpression);
		}
		/// <summary>
		/// When the old child is the type, the new element replaces it, and a new element that is
		/// not a type reference leaves the type null. Any other child goes to the base.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (oldElement != null && oldElement == _Type)
			{
				SetType(newElement as LiteMetaDataTypeReferenceExpression);
				return;
			}
			base.ReplaceChild(oldElement, newElement);
		}
		/// <summary>
		/// The type goes after the base data, so ReadData must read base data first and then the
		/// type.
		/// </summary>
		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
			LiteMetaDataElement.Write(writer, _Type);
		}
		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
			SetType(LiteMetaDataElement.Read(reader) as LiteMetaDataTypeReferenceExpression);
		}
		/// <summary>
		/// Type and MemberType return the same field.
		/// </summary>
		public ITypeReferenceExpression Type { get { return _Type; } }
		public ITypeReferenceExpression MemberType { get { return _Type; } }
	}

	[Serializable]
	internal class LiteMetaDataPropertyElement : LiteMetaDataTypedMemberElement, IPropertyElement
	{
		public LiteMetaDataPropertyElement()
		{
		}
		public LiteMetaDataPropertyElement(string name, LiteMetaDataTypeReferenceExpression type) : base(name, type)
		{
		}
		public override LiteElement Clone(ElementCloneOptions options)
		{
			// Creating an instance of the runtime type, through a non-public constructor if
			// needed, lets a subclass clone as itself rather than as a plain property.
			LiteMetaDataPropertyElement result = (LiteMetaDataPropertyElement)Activator.CreateInstance(GetType(), true);
			result.CloneDataFrom(this, options);
			return result;
		}
		/// <summary>
		/// Library properties keep no accessor bodies.
		/// </summary>
		public IMethodElement GetMethod { get { return null; } }
		public IMethodElement SetMethod { get { return null; } }
		/// <summary>
		/// Both this and Parameters are virtual, so a subclass can report an indexed property and
		/// its parameters. The Parameters setter ignores the value.
		/// </summary>
		public virtual bool IsIndexed { get { return false; } }
		public virtual IParameterElementCollection Parameters { get { return EmptyLiteElements.EmptyIParameterElementCollection; } set { } }
		public override LanguageElementType ElementType { get { return LanguageElementType.Property; } }
		public override int ImageIndex { get { return 11; } }
	}

	[Serializable]
	internal class LiteMetaDataFieldElement : LiteMetaDataTypedMemberElement, IFieldElement
	{
		public LiteMetaDataFieldElement()
		{
		}
		public LiteMetaDataFieldElement(string name, LiteMetaDataTypeReferenceExpression type) : base(name, type)
		{
		}
		public override LiteElement Clone(ElementCloneOptions options)
		{
			// Creates a plain field, so the clone is always a LiteMetaDataFieldElement.
			LiteMetaDataFieldElement result = new LiteMetaDataFieldElement();
			result.CloneDataFrom(this, options);
			return result;
		}
		/// <summary>
		/// A library field keeps no initializer, modifiers or link to a declaration.
		/// </summary>
		public IExpression Expression { get { return null; } }
		public bool IsFixedSizeBuffer { get { return false; } }
		public bool IsTypeDef { get { return false; } }
		public IElement NodeLink { get { return null; } }
		public System.Collections.ICollection Modifiers { get { return EmptyLiteElements.EmptyIElementCollection; } }
		public bool IsField { get { return true; } }
		public bool IsLocal { get { return false; } }
		public bool IsParameter { get { return false; } }
		public bool IsAspxTag { get { return false; } }
		public bool IsRunAtServer { get { return false; } }
		public override LanguageElementType ElementType { get { return LanguageElementType.Variable; } }
		public override int ImageIndex { get { return 6; } }
	}

	[Serializable]
	internal class LiteMetaDataEventElement : LiteMetaDataTypedMemberElement, IEventElement
	{
		public LiteMetaDataEventElement()
		{
		}
		public LiteMetaDataEventElement(string name, LiteMetaDataTypeReferenceExpression type) : base(name, type)
		{
		}
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteMetaDataEventElement result = new LiteMetaDataEventElement();
			result.CloneDataFrom(this, options);
			return result;
		}
		/// <summary>
		/// A library event keeps no initializer.
		/// </summary>
		public IElement Initializer { get { return null; } }
		public override LanguageElementType ElementType { get { return LanguageElementType.Event; } }
		public override int ImageIndex { get { return 3; } }
	}

	/// <summary>
	/// A library method with a return type; the type is stored after the method's data.
	/// </summary>
	[Serializable]
	internal class LiteMetaDataFunctionElement : LiteMetaDataMethodElement, IHasType
	{
		/// <summary>
		/// The return type; null when none was given or read.
		/// </summary>
		LiteMetaDataTypeReferenceExpression _Type;

		public LiteMetaDataFunctionElement()
		{
		}
		public LiteMetaDataFunctionElement(string name, LiteMetaDataTypeReferenceExpression type) : base(name)
		{
			SetType(type);
		}
		/// <summary>
		/// Keeps the return type's parent pointing at this function; a null type clears the field.
		/// </summary>
		protected void SetType(LiteMetaDataTypeReferenceExpression type)
		{
			_Type = type;
			if (type != null)
				type.SetParent(this);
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
		protected override IEnumerable<IElement> GetAllChildren()
		{
			foreach (IElement element in GetBaseAllChildren())
				yield return element;
			if (_Type != null)
				yield return _Type;
		}
		/// <summary>
		/// Follows the same rule as typed members. Only a function source supplies a type, and a
		/// source with no type leaves this one's type as it is.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteMetaDataFunctionElement function = source as LiteMetaDataFunctionElement;
			if (function != null && function._Type != null)
				SetType(function._Type.Clone(options) as LiteMetaDataTypeReferenceExpression);
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (oldElement != null && oldElement == _Type)
			{
				SetType(newElement as LiteMetaDataTypeReferenceExpression);
				return;
			}
			base.ReplaceChild(oldElement, newElement);
		}
		public override LiteElement Clone(ElementCloneOptions options)
		{
			// Using the runtime type makes a prototype clone into a prototype, because prototypes
			// share this method.
			LiteMetaDataFunctionElement result = (LiteMetaDataFunctionElement)Activator.CreateInstance(GetType(), true);
			result.CloneDataFrom(this, options);
			return result;
		}
		/// <summary>
		/// Writes the method data from the base and then the return type; ReadData reads them in
		/// the same order.
		/// </summary>
		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
			LiteMetaDataElement.Write(writer, _Type);
		}
		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
			SetType(LiteMetaDataElement.Read(reader) as LiteMetaDataTypeReferenceExpression);
		}
		public ITypeReferenceExpression Type { get { return _Type; } }
		public override LanguageElementType ElementType { get { return LanguageElementType.Method; } }
		public override int ImageIndex { get { return 8; } }
	}

	/// <summary>
	/// Differs from a function only in ElementType. Cloning, storage and the return type all come
	/// from the function class.
	/// </summary>
	[Serializable]
	internal class LiteMetaDataFunctionPrototype : LiteMetaDataFunctionElement, IMethodPrototypeElement
	{
		public LiteMetaDataFunctionPrototype()
		{
		}
		public LiteMetaDataFunctionPrototype(string name, LiteMetaDataTypeReferenceExpression type) : base(name, type)
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.MethodPrototype; } }
	}
}
