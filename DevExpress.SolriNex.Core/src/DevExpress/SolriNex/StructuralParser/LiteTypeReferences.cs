/*
 * Lite type references form a small tree: a simple name, a name qualified by a base type, an array
 * of a base type with its rank and bounds, a pointer or reference to a base type, and a wrapper
 * that stands for an existing element. Each node parents its children through SetParent, lists
 * them in a fixed order to visitors and child enumeration, and deep-clones them through Clone and
 * CloneDataFrom. Clone makes an empty instance and then runs the CloneDataFrom chain from the base
 * class down, with each level copying its own fields. FullSignature builds the written form
 * recursively from the base type outward.
 */
using System;
using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Base of the lite type references: the name qualifier as its child, the arity and the
	/// type flags copied from the full reference by SetTypeProperties. Kinds with a base type,
	/// bounds or type arguments add them.
	/// </summary>
	[Serializable]
	internal abstract class LiteTypeReferenceExpression : LiteExpression, ITypeReferenceExpression, IWithSource
	{
		/// <summary>
		/// Null is kept as is; the Name getter reads it as an empty string.
		/// </summary>
		string _Name;
		/// <summary>
		/// The only child known at this level; subclasses add a base type and array bounds.
		/// </summary>
		LiteExpression _NameQualifier;
		/// <summary>
		/// Declared number of type parameters; it can make IsGeneric true even with no type
		/// arguments attached.
		/// </summary>
		int _TypeArity;
		bool _IsConst;
		bool _IsVolatile;
		bool _IsManaged;
		bool _IsNullable;
		bool _IsUnbound;
		/// <summary>
		/// Set only through SetTypeProperties or cloning; array and pointer kinds override
		/// TypeReferenceType and ignore this field.
		/// </summary>
		TypeReferenceType _TypeReferenceType;

		protected LiteTypeReferenceExpression()
		{
		}
		protected LiteTypeReferenceExpression(string name)
		{
			_Name = name;
		}

		protected override void Accept(IElementVisitor visitor)
		{
			if (_NameQualifier != null)
				visitor.Visit(_NameQualifier);
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			if (_NameQualifier != null)
				yield return _NameQualifier;
		}
		/// <summary>
		/// Runs for every level of the hierarchy, so a source of another lite type still gets the
		/// base element data before the cast fails.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteTypeReferenceExpression reference = source as LiteTypeReferenceExpression;
			if (reference == null)
				return;
			_Name = reference._Name;
			_TypeArity = reference._TypeArity;
			_IsConst = reference._IsConst;
			_IsVolatile = reference._IsVolatile;
			_IsManaged = reference._IsManaged;
			_IsNullable = reference._IsNullable;
			_IsUnbound = reference._IsUnbound;
			_TypeReferenceType = reference._TypeReferenceType;
			// The qualifier is cloned rather than shared, and the setter makes the clone a child
			// of this node.
			if (reference._NameQualifier != null)
				NameQualifier = reference._NameQualifier.Clone(options) as LiteExpression;
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			// Only the qualifier can be replaced here; a new element that is not a LiteExpression
			// leaves the qualifier null.
			if (oldElement != null && oldElement == _NameQualifier)
				NameQualifier = newElement as LiteExpression;
		}
		/// <summary>
		/// Copies the flags of the full reference. A reference of another kind changes nothing.
		/// </summary>
		public void SetTypeProperties(TypeReferenceExpression type)
		{
			// Const, volatile and managed flags are left untouched by this overload.
			if (type == null)
				return;
			_IsNullable = type.IsNullable;
			_IsUnbound = type.IsUnbound;
			// Any kind other than array or pointer, including a reference, is stored as None.
			if (type.IsArrayType)
				_TypeReferenceType = TypeReferenceType.Array;
			else if (type.IsPointerType)
				_TypeReferenceType = TypeReferenceType.Pointer;
			else
				_TypeReferenceType = TypeReferenceType.None;
		}
		/// <summary>
		/// Copies the flags of another lite or library reference.
		/// </summary>
		public void SetTypeProperties(ITypeReferenceExpression type)
		{
			// Unlike the other overload, this one copies const, volatile and managed but leaves
			// IsUnbound unchanged.
			if (type == null)
				return;
			_IsConst = type.IsConst;
			_IsVolatile = type.IsVolatile;
			_IsManaged = type.IsManaged;
			_IsNullable = type.IsNullable;
			_TypeReferenceType = type.TypeReferenceType;
		}
		/// <summary>
		/// The base kinds ignore type arguments; only kinds that override this keep them.
		/// </summary>
		public virtual void AddTypeArgument(ITypeReferenceExpression argument)
		{
		}
		public void AddTypeArguments(ITypeReferenceExpressionCollection args)
		{
			if (args == null)
				return;
			// Null entries are passed on as they are; what happens to them depends on the
			// override.
			for (int i = 0; i < args.Count; i++)
				AddTypeArgument(args[i]);
		}
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			if (resolver == null)
				return null;
			// The cast makes the call bind to the resolver's type-reference overload.
			return resolver.Resolve((ITypeReferenceExpression)this);
		}
		public ITypeReferenceExpression GetElementType()
		{
			// Returns BaseType for every kind, so a qualified name yields its qualifier and a
			// simple name yields null.
			return BaseType;
		}
		/// <summary>
		/// Whether this reference or one below it names a type parameter of generic.
		/// </summary>
		public bool UsesTypeParameters(IGenericElement generic)
		{
			if (generic == null)
				return false;
			ITypeParameterCollection parameters = generic.TypeParameters;
			// A name matches a type parameter only when this reference has no base type, so "X.T"
			// never counts as T.
			if (parameters != null)
				for (int i = 0; i < parameters.Count; i++)
					if (parameters[i] != null && parameters[i].Name == Name && BaseType == null)
						return true;
			if (BaseType != null && BaseType.UsesTypeParameters(generic))
				return true;
			// Example: for "List<T>" with T a parameter of generic, the name List does not match,
			// but the argument T does, so the result is true.
			ITypeReferenceExpressionCollection arguments = TypeArguments;
			for (int i = 0; i < arguments.Count; i++)
				if (arguments[i] != null && arguments[i].UsesTypeParameters(generic))
					return true;
			return false;
		}

		public override string Name
		{
			get { return _Name == null ? String.Empty : _Name; }
			set { _Name = value; }
		}
		/// <summary>
		/// The setter parents the new value but does not detach the previous one.
		/// </summary>
		public LiteExpression NameQualifier
		{
			get { return _NameQualifier; }
			set
			{
				_NameQualifier = value;
				if (value != null)
					value.SetParent(this);
			}
		}
		public int TypeArity { get { return _TypeArity; } set { _TypeArity = value; } }
		public bool IsConst { get { return _IsConst; } set { _IsConst = value; } }
		public bool IsVolatile { get { return _IsVolatile; } set { _IsVolatile = value; } }
		/// <summary>
		/// True only when both flags are set, as in a "const volatile" type.
		/// </summary>
		public bool IsConstVolatile { get { return _IsConst && _IsVolatile; } }
		public bool IsManaged { get { return _IsManaged; } set { _IsManaged = value; } }
		public virtual bool IsNullable { get { return _IsNullable; } }
		public bool IsUnbound { get { return _IsUnbound; } }
		public virtual TypeReferenceType TypeReferenceType { get { return _TypeReferenceType; } }
		public virtual ITypeReferenceExpression BaseType { get { return null; } }
		public virtual int Rank { get { return 0; } }
		public virtual IExpressionCollection ArrayBounds { get { return EmptyLiteElements.EmptyIExpressionCollection; } }
		/// <summary>
		/// Rank is 0 except on arrays, so only array references report true.
		/// </summary>
		public bool IsArrayType { get { return Rank > 0; } }
		public virtual bool IsPointerType { get { return _TypeReferenceType == TypeReferenceType.Pointer; } }
		public bool IsReferenceType { get { return _TypeReferenceType == TypeReferenceType.Reference; } }
		public bool HasElementType { get { return IsArrayType || IsPointerType || IsReferenceType; } }
		/// <summary>
		/// Example: an unbound "Dictionary&lt;,&gt;" with arity 2 and no arguments is still
		/// generic.
		/// </summary>
		public bool IsGeneric { get { return TypeArguments.Count > 0 || _TypeArity > 0; } }
		public virtual IExpression Source { get { return null; } }
		public virtual ITypeReferenceExpressionCollection TypeArguments
		{
			get { return EmptyLiteElements.EmptyITypeReferenceExpressionCollection; }
		}
		/// <summary>
		/// The written form: base type, name and type arguments, with array ranks and pointers.
		/// </summary>
		public virtual string FullSignature
		{
			get
			{
				// The name and type arguments only; subclasses prepend the base type and append
				// array or pointer marks.
				string result = Name;
				ITypeReferenceExpressionCollection arguments = TypeArguments;
				if (arguments.Count > 0)
				{
					string[] names = new string[arguments.Count];
					for (int i = 0; i < arguments.Count; i++)
						names[i] = arguments[i] == null ? String.Empty : arguments[i].FullSignature;
					result += "<" + String.Join(",", names) + ">";
				}
				return result;
			}
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.TypeReferenceExpression; } }
		public override int ImageIndex { get { return -1; } }
		public override string ToString()
		{
			return FullSignature;
		}
	}

	/// <summary>
	/// A type named without qualifier: "T", "int".
	/// </summary>
	[Serializable]
	internal class LiteSimpleTypeReferenceExpression : LiteTypeReferenceExpression
	{
		protected LiteSimpleTypeReferenceExpression()
		{
		}
		public LiteSimpleTypeReferenceExpression(string name) : base(name)
		{
		}
		public override LiteElement Clone(ElementCloneOptions options)
		{
			// Passing true lets Activator use the protected parameterless constructor, and GetType
			// keeps the runtime kind of a subclass.
			LiteSimpleTypeReferenceExpression result = (LiteSimpleTypeReferenceExpression)Activator.CreateInstance(GetType(), true);
			result.CloneDataFrom(this, options);
			return result;
		}
	}

	/// <summary>
	/// A type named after another: "System.String" is String with base type System.
	/// </summary>
	[Serializable]
	internal class LiteQualifiedTypeReferenceExpression : LiteTypeReferenceExpression
	{
		/// <summary>
		/// Owned child; SetBaseType keeps its parent pointing here.
		/// </summary>
		LiteTypeReferenceExpression _BaseType;

		protected LiteQualifiedTypeReferenceExpression()
		{
		}
		public LiteQualifiedTypeReferenceExpression(string name, LiteTypeReferenceExpression baseType) : base(name)
		{
			SetBaseType(baseType);
		}
		void SetBaseType(LiteTypeReferenceExpression baseType)
		{
			_BaseType = baseType;
			if (baseType != null)
				baseType.SetParent(this);
		}
		protected override void Accept(IElementVisitor visitor)
		{
			// The base type is visited before the name qualifier.
			if (_BaseType != null)
				visitor.Visit(_BaseType);
			base.Accept(visitor);
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			if (_BaseType != null)
				yield return _BaseType;
			foreach (IElement child in GetQualifierChildren())
				yield return child;
		}
		/// <summary>
		/// Yields the inherited children, that is the name qualifier, so the iterator above can
		/// follow the base type with them.
		/// </summary>
		IEnumerable<IElement> GetQualifierChildren()
		{
			return base.GetAllChildren();
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteQualifiedTypeReferenceExpression reference = source as LiteQualifiedTypeReferenceExpression;
			// The base type is deep-cloned and re-parented to the new node, not shared with the
			// source.
			if (reference != null && reference._BaseType != null)
				SetBaseType(reference._BaseType.Clone(options) as LiteTypeReferenceExpression);
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			// The base type is checked first; any other element goes on to the qualifier check in
			// the base class.
			if (oldElement != null && oldElement == _BaseType)
			{
				SetBaseType(newElement as LiteTypeReferenceExpression);
				return;
			}
			base.ReplaceChild(oldElement, newElement);
		}
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteQualifiedTypeReferenceExpression result = (LiteQualifiedTypeReferenceExpression)Activator.CreateInstance(GetType(), true);
			result.CloneDataFrom(this, options);
			return result;
		}
		public override ITypeReferenceExpression BaseType { get { return _BaseType; } }
		public override string FullSignature
		{
			// Example: base type System and name String give "System.String"; the chain recurses
			// through each qualifier.
			get { return _BaseType == null ? base.FullSignature : _BaseType.FullSignature + "." + base.FullSignature; }
		}
	}

	/// <summary>
	/// An array of a base type, with its rank and the bounds written in the declaration.
	/// </summary>
	[Serializable]
	internal class LiteArrayTypeReferenceExpression : LiteQualifiedTypeReferenceExpression
	{
		ushort _Rank;
		LiteExpressionCollection _ArrayBounds;

		protected LiteArrayTypeReferenceExpression()
		{
		}
		/// <summary>
		/// The array takes the base type's name, or an empty name when there is no base type.
		/// </summary>
		public LiteArrayTypeReferenceExpression(LiteTypeReferenceExpression baseType, ushort rank) : base(baseType == null ? String.Empty : baseType.Name, baseType)
		{
			_Rank = rank;
		}
		public LiteArrayTypeReferenceExpression(LiteTypeReferenceExpression baseType, ushort rank, LiteExpression[] arrayBounds) : this(baseType, rank)
		{
			// Without bounds the field stays null, and ArrayBounds returns the shared empty
			// collection.
			if (arrayBounds == null)
				return;
			_ArrayBounds = new LiteExpressionCollection();
			for (int i = 0; i < arrayBounds.Length; i++)
			{
				// Null bounds are dropped, so the collection can be shorter than the array passed
				// in.
				if (arrayBounds[i] == null)
					continue;
				_ArrayBounds.Add(arrayBounds[i]);
				arrayBounds[i].SetParent(this);
			}
		}
		protected override void Accept(IElementVisitor visitor)
		{
			// Base type and qualifier come first, then the bounds in their declared order.
			base.Accept(visitor);
			if (_ArrayBounds != null)
				LiteModelUtils.VisitNodeList(_ArrayBounds, visitor);
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			foreach (IElement child in GetBaseChildren())
				yield return child;
			if (_ArrayBounds != null)
				foreach (IElement bound in _ArrayBounds)
					yield return bound;
		}
		IEnumerable<IElement> GetBaseChildren()
		{
			return base.GetAllChildren();
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteArrayTypeReferenceExpression array = source as LiteArrayTypeReferenceExpression;
			if (array == null)
				return;
			_Rank = array._Rank;
			if (array._ArrayBounds != null)
			{
				// The bounds collection is deep-cloned so each clone owns its own bound
				// expressions.
				_ArrayBounds = array._ArrayBounds.DeepClone(options) as LiteExpressionCollection;
				SetParent(_ArrayBounds);
			}
		}
		public override int Rank { get { return _Rank; } }
		/// <summary>
		/// Always Array, whatever SetTypeProperties stored.
		/// </summary>
		public override TypeReferenceType TypeReferenceType { get { return TypeReferenceType.Array; } }
		public override IExpressionCollection ArrayBounds
		{
			get { return _ArrayBounds != null ? (IExpressionCollection)_ArrayBounds : EmptyLiteElements.EmptyIExpressionCollection; }
		}
		public override string FullSignature
		{
			// Rank minus one commas: rank 1 gives "int[]", rank 2 "int[,]", and rank 0 is clamped
			// to "[]".
			get { return (BaseType == null ? Name : BaseType.FullSignature) + "[" + new string(',', Math.Max(0, _Rank - 1)) + "]"; }
		}
	}

	/// <summary>
	/// A pointer to a base type: "T*".
	/// </summary>
	[Serializable]
	internal class LitePointerTypeReferenceExpression : LiteQualifiedTypeReferenceExpression
	{
		protected LitePointerTypeReferenceExpression()
		{
		}
		/// <summary>
		/// Starts as Pointer; setting ReferenceType switches the node to another kind, such as a
		/// reference.
		/// </summary>
		TypeReferenceType _ReferenceType = TypeReferenceType.Pointer;

		public LitePointerTypeReferenceExpression(LiteTypeReferenceExpression baseType) : base(baseType == null ? String.Empty : baseType.Name, baseType)
		{
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (source is LitePointerTypeReferenceExpression)
				_ReferenceType = ((LitePointerTypeReferenceExpression)source)._ReferenceType;
		}
		/// <summary>
		/// A pointer ("T*", "T^") or a reference ("T&amp;", "T%").
		/// </summary>
		public TypeReferenceType ReferenceType { get { return _ReferenceType; } set { _ReferenceType = value; } }
		/// <summary>
		/// The reported kind follows ReferenceType and not the base field, so SetTypeProperties
		/// cannot change it.
		/// </summary>
		public override TypeReferenceType TypeReferenceType { get { return _ReferenceType; } }
		public override bool IsPointerType { get { return _ReferenceType == TypeReferenceType.Pointer; } }
		public override string FullSignature
		{
			// Example: base type int gives "int*".
			get { return (BaseType == null ? Name : BaseType.FullSignature) + "*"; }
		}
	}
}

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A type reference that stands for the element it was made from: resolving it resolves
	/// at that element (a library type used where a source reference is expected).
	/// </summary>
	[Serializable]
	internal class LiteTypeReferenceExpressionWrapper : LiteTypeReferenceExpression, IHasResolvePoint
	{
		/// <summary>
		/// Held by reference and never parented or cloned, since it belongs to another tree.
		/// </summary>
		IElement _ResolvePoint;

		public LiteTypeReferenceExpressionWrapper()
		{
		}
		/// <summary>
		/// The name is taken from the element at construction; a null element leaves the name null.
		/// </summary>
		public LiteTypeReferenceExpressionWrapper(IElement resolvePoint) : base(resolvePoint == null ? null : resolvePoint.Name)
		{
			_ResolvePoint = resolvePoint;
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (source is LiteTypeReferenceExpressionWrapper)
				_ResolvePoint = ((LiteTypeReferenceExpressionWrapper)source)._ResolvePoint;
		}
		public override LiteElement Clone(ElementCloneOptions options)
		{
			// Always builds a plain wrapper and then copies the name, flags and resolve point into
			// it.
			LiteTypeReferenceExpressionWrapper result = new LiteTypeReferenceExpressionWrapper();
			result.CloneDataFrom(this, options);
			return result;
		}
		public IElement ResolvePoint
		{
			get { return _ResolvePoint; }
			set
			{
				_ResolvePoint = value;
				// A null value clears the point but keeps the previous name.
				if (value != null)
					Name = value.Name;
			}
		}
		public override string FullSignature
		{
			// Uses the element's full name, so the wrapper prints as the element it stands for and
			// not as its short name.
			get { return _ResolvePoint == null ? base.FullSignature : _ResolvePoint.FullName; }
		}
	}
}
