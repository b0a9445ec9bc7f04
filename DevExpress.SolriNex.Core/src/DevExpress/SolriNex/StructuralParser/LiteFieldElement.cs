/*
 * Models a field declaration in the lightweight structural tree. It extends the member base with a
 * type reference and a modifier collection, and each is parented to the field when set. Both tree
 * walks, Accept and GetAllChildren, yield the base member's children first, then the type
 * reference, then the modifiers. The type reference is left out when the field is flagged as an
 * object-creation initializer. Clone builds an empty instance and fills it through CloneDataFrom.
 * Several interface properties return fixed values, such as IsField true and IsLocal false.
 */
using System;
using DevExpress.SolriNex.Core;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections;

namespace DevExpress.SolriNex.StructuralParser {
	#region class LiteFieldElement
	[Serializable]
	internal class LiteFieldElement : LiteMemberElement, IFieldElement {
		LiteTypeReferenceExpression _Type;
		IElementCollection _Modifiers;
		bool _IsTypeDef, _IsObjectCreationInit, _IsFixedSizeBuffer;

		#region Constructors
		protected LiteFieldElement() : base() { }
		public LiteFieldElement(string name, LiteTypeReferenceExpression type) : base(name) {
			SetType(type);
		}
		#endregion

		protected override void Accept(IElementVisitor visitor) {
			base.Accept(visitor);
			// The type is skipped for object-creation initializers, and GetAllChildren uses the
			// same test so both traversals report the same children.
			if (_Type != null && !IsObjectCreationInit)
				visitor.Visit(_Type);
			if (_Modifiers != null)
				LiteModelUtils.VisitNodeList(_Modifiers, visitor);
		}
		/// <summary>
		/// Exposes the base class's child sequence as an ordinary method, so the iterator below can
		/// enumerate it first.
		/// </summary>
		IEnumerable<IElement> GetBaseAllChildren() { return base.GetAllChildren(); }
		protected override IEnumerable<IElement> GetAllChildren() {
			foreach (IElement child in GetBaseAllChildren())
				yield return child;
			if (_Type != null && !IsObjectCreationInit)
				yield return _Type;
			if (_Modifiers != null)
				foreach (IElement child in _Modifiers)
					yield return child;
		}
		#region Property Accessor Implementation
		/// <summary>
		/// Assigning null clears the type without error; a non-null type is re-parented to this
		/// field so later ReplaceChild calls reach it.
		/// </summary>
		protected void SetType(LiteTypeReferenceExpression type) {
			_Type = type;
			if (_Type != null)
				_Type.SetParent(this);
		}
		#endregion
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if (source == null) return;
			base.CloneDataFrom(source, options);
			LiteFieldElement sourceField = source as LiteFieldElement;
			if (sourceField == null) return;
			// The cloned type is cast with as, so a clone that is not a
			// LiteTypeReferenceExpression leaves this field without a type.
			if (sourceField._Type != null)
				SetType(sourceField._Type.Clone(options) as LiteTypeReferenceExpression);
			// Empty modifier lists are not copied, so the clone's _Modifiers stays null until
			// something reads Modifiers.
			if (sourceField._Modifiers != null && sourceField._Modifiers.Count > 0)
				SetModifiers(sourceField._Modifiers.DeepClone());
			_IsTypeDef = sourceField._IsTypeDef;
			_IsObjectCreationInit = sourceField._IsObjectCreationInit;
			_IsFixedSizeBuffer = sourceField._IsFixedSizeBuffer;
		}
		#region IElement implementation
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
			// Matching is by reference and goes in order: type, then modifiers, then the member
			// base's lists. A replacement that is not a type reference clears the type.
			if (_Type == oldElement) {
				SetType(newElement as LiteTypeReferenceExpression);
				return;
			}
			if (LiteElementHelper.Contains(_Modifiers, oldElement)) {
				LiteElementHelper.Replace(_Modifiers, oldElement, newElement);
				return;
			}
			base.ReplaceChild(oldElement, newElement);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			// The protected constructor leaves name and type unset, so every value in the copy
			// comes from CloneDataFrom.
			LiteFieldElement result = new LiteFieldElement();
			result.CloneDataFrom(this, options);
			return result;
		}
		#endregion
		public ITypeReferenceExpression Type { get { return _Type; } }
		/// <summary>
		/// Adds the given elements to the existing modifiers through the lazily created collection.
		/// It does not clear earlier entries.
		/// </summary>
		public void SetModifiers(IElementCollection modifiers) {
			if (modifiers == null)
				return;
			LiteElementHelper.AddElements(this, Modifiers, modifiers);
		}
		public void AddModifier(LiteElement element) {
			if (element == null)
				return;
			LiteElementHelper.AddElement(this, Modifiers, element);
		}
		/// <summary>
		/// Reading this property allocates an empty collection on first use. For that reason the
		/// traversals test _Modifiers directly.
		/// </summary>
		public IElementCollection Modifiers {
			get {
				if (_Modifiers == null)
					_Modifiers = new LiteElementCollection();
				return _Modifiers;
			}
		}
		/// <summary>
		/// Returns the raw field, which is null when no modifier was ever added. The public
		/// Modifiers property creates the collection instead.
		/// </summary>
		ICollection IHasArrayNameModifier.Modifiers { get { return _Modifiers; } }
		public override bool IsConst { get { return false; } }
		public virtual IExpression Expression { get { return null; } }
		public override LanguageElementType ElementType { get { return LanguageElementType.Variable; } }
		public override int ImageIndex { get { return 19; } }
		public bool IsLocal { get { return false; } }
		public bool IsField { get { return true; } }
		public bool IsParameter { get { return false; } }
		public bool IsTypeDef {
			get { return _IsTypeDef; }
			set { _IsTypeDef = value; }
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual bool IsAspxTag {
			get { return false; }
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual bool IsRunAtServer {
			get { return false; }
			set { }
		}
		public bool IsObjectCreationInit {
			get { return _IsObjectCreationInit; }
			set { _IsObjectCreationInit = value; }
		}
		public bool IsFixedSizeBuffer {
			get { return _IsFixedSizeBuffer; }
			set { _IsFixedSizeBuffer = value; }
		}
		public virtual bool IsBitField { get { return false; } }
		public virtual IExpression BitFieldSize { get { return null; } }
		public override bool IsVolatile { get { return false; } }
		public virtual IElement NodeLink {
			get { return null; }
			set { }
		}
		/// <summary>
		/// Depends on the virtual NodeLink, which is null here, so this is false unless a subclass
		/// overrides NodeLink.
		/// </summary>
		public bool HasNodeLink { get { return NodeLink != null; } }
	}
	#endregion
}
