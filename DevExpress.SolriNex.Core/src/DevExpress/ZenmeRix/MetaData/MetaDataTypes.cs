/*
 * Represents types read from an assembly's metadata as ITypeInfo objects, in five shapes: types
 * the scope defines, types known only by a reference name, arrays, by-refs and pointers built over
 * an element type, generic instances, and generic parameters. TypeInfoBase gives every property a
 * neutral answer, so each shape overrides only what it knows. DefinedTypeInfo keeps its
 * MetaDataScope and handle and reads everything else lazily through the scope's reader, caching
 * each list on first use. Members are filtered through the scope's Keeps check by visibility. The
 * GenericContext built from a type's own parameters lets base types, interfaces and constraints
 * resolve !n references back to those parameters.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Metadata;
using System.Reflection.Metadata.Ecma335;

namespace DevExpress.ZenmeRix.MetaData
{
	/// <summary>What every kind of type answers when it has nothing to tell.</summary>
	internal abstract class TypeInfoBase : ITypeInfo
	{
		/// <summary>
		/// Shared empty array returned by the defaults; the member arrays below are made fresh on
		/// each call instead.
		/// </summary>
		protected static readonly ITypeInfo[] NoTypes = new ITypeInfo[0];

		public abstract string Name { get; }
		public abstract string Namespace { get; }
		public abstract string FullName { get; }
		public virtual MetaDataTypeKind Kind { get { return MetaDataTypeKind.Unknown; } }
		public virtual MetaDataVisibility Visibility { get { return MetaDataVisibility.Public; } }
		public virtual bool IsAbstract { get { return false; } }
		public virtual bool IsSealed { get { return false; } }
		/// <summary>
		/// Derived from the flags and never overridden: a static class is marked abstract and
		/// sealed, and interfaces are kept out so only non-interface types with both flags count as
		/// static.
		/// </summary>
		public bool IsStatic { get { return IsAbstract && IsSealed && Kind != MetaDataTypeKind.Interface; } }
		public virtual bool IsDefinition { get { return false; } }
		public virtual IAssemblyNameInfo DefiningAssembly { get { return null; } }
		public virtual ITypeInfo ParentType { get { return null; } }
		public bool IsNested { get { return ParentType != null; } }
		public virtual ITypeInfo ElementType { get { return null; } }
		public bool HasElementType { get { return ElementType != null; } }
		public virtual bool IsArray { get { return false; } }
		public virtual int ArrayRank { get { return 0; } }
		public virtual bool IsByRef { get { return false; } }
		public virtual bool IsPointer { get { return false; } }
		/// <summary>
		/// True whenever any argument or parameter is listed, so a generic definition whose
		/// GenericArguments returns its own parameters counts as generic too.
		/// </summary>
		public virtual bool IsGenericType { get { return GenericArguments.Length > 0; } }
		public virtual bool IsGenericTypeDefinition { get { return false; } }
		public virtual ITypeInfo GenericTypeDefinition { get { return null; } }
		public virtual ITypeInfo[] GenericArguments { get { return NoTypes; } }
		public virtual bool IsGenericParameter { get { return false; } }
		public virtual int GenericParameterPosition { get { return -1; } }
		public virtual IMethodInfo DeclaringMethod { get { return null; } }
		public virtual ITypeInfo[] GenericParameterConstraints { get { return NoTypes; } }
		public virtual bool HasReferenceTypeConstraint { get { return false; } }
		public virtual bool HasValueTypeConstraint { get { return false; } }
		public virtual bool HasDefaultConstructorConstraint { get { return false; } }
		public virtual bool IsCovariant { get { return false; } }
		public virtual bool IsContravariant { get { return false; } }
		public virtual ITypeInfo BaseType { get { return null; } }
		public virtual ITypeInfo[] Interfaces { get { return NoTypes; } }
		public virtual ITypeInfo[] NestedTypes { get { return NoTypes; } }
		public virtual IMethodInfo[] Constructors { get { return new IMethodInfo[0]; } }
		public virtual IMethodInfo[] Methods { get { return new IMethodInfo[0]; } }
		public virtual IFieldInfo[] Fields { get { return new IFieldInfo[0]; } }
		public virtual IPropertyInfo[] Properties { get { return new IPropertyInfo[0]; } }
		public virtual IEventInfo[] Events { get { return new IEventInfo[0]; } }
		public virtual IAttributeInfo[] Attributes { get { return new IAttributeInfo[0]; } }

		/// <summary>
		/// Gives the full name, so debugger views and string joins show, for example,
		/// System.Int32[] for an array.
		/// </summary>
		public override string ToString()
		{
			return FullName;
		}
	}

	/// <summary>A type the scope defines.</summary>
	internal sealed class DefinedTypeInfo : TypeInfoBase
	{
		/// <summary>
		/// Only the scope, the handle and the name-related columns are set in the constructor;
		/// every other field is a lazy cache that stays null (or Unknown) until first asked for.
		/// </summary>
		readonly MetaDataScope _Scope;
		readonly TypeDefinitionHandle _Handle;
		readonly TypeAttributes _Attributes;
		readonly string _Name;
		readonly string _OwnNamespace;
		readonly TypeDefinitionHandle _Parent;
		MetaDataTypeKind _Kind = MetaDataTypeKind.Unknown;
		ITypeInfo[] _GenericParameters;
		GenericContext _Context;
		ITypeInfo _BaseType;
		bool _BaseTypeRead;
		ITypeInfo[] _Interfaces;
		ITypeInfo[] _NestedTypes;
		IMethodInfo[] _Constructors;
		IMethodInfo[] _Methods;
		IFieldInfo[] _Fields;
		IFieldInfo[] _AllFields;
		IPropertyInfo[] _Properties;
		IEventInfo[] _Events;
		IAttributeInfo[] _AttributeList;

		public DefinedTypeInfo(MetaDataScope scope, TypeDefinitionHandle handle)
		{
			_Scope = scope;
			_Handle = handle;
			// The row is read here for the cheap columns only; later members get it again through
			// Definition rather than storing it.
			TypeDefinition definition = scope.Reader.GetTypeDefinition(handle);
			_Attributes = definition.Attributes;
			_Name = scope.Reader.GetString(definition.Name);
			_OwnNamespace = scope.Reader.GetString(definition.Namespace);
			// Nil for a top-level type; ParentType, Namespace and FullName all branch on this.
			_Parent = definition.GetDeclaringType();
		}

		TypeDefinition Definition { get { return _Scope.Reader.GetTypeDefinition(_Handle); } }
		internal MetaDataScope Scope { get { return _Scope; } }

		/// <summary>The module's own global type, the first row of the table.</summary>
		public bool IsGlobalType { get { return MetadataTokens.GetRowNumber(_Handle) == 1; } }

		public override string Name { get { return _Name; } }
		/// <summary>
		/// A nested type takes its namespace from the enclosing type, recursing until a top-level
		/// type gives its own; a nested type's own namespace column is not used.
		/// </summary>
		public override string Namespace { get { return _Parent.IsNil ? _OwnNamespace : ParentType.Namespace; } }
		public override string FullName
		{
			get
			{
				// Nested names join with '+', e.g. Outer in namespace Ns with nested Inner gives
				// Ns.Outer+Inner; a top-level type with an empty namespace gives just its name.
				if (!_Parent.IsNil)
					return ParentType.FullName + "+" + _Name;
				return _OwnNamespace.Length > 0 ? _OwnNamespace + "." + _Name : _Name;
			}
		}
		public override bool IsDefinition { get { return true; } }
		public override IAssemblyNameInfo DefiningAssembly { get { return _Scope.Assembly; } }
		/// <summary>
		/// Resolved through the scope on every call, not cached here.
		/// </summary>
		public override ITypeInfo ParentType { get { return _Parent.IsNil ? null : _Scope.GetType(_Parent); } }
		public override bool IsAbstract { get { return (_Attributes & TypeAttributes.Abstract) != 0; } }
		public override bool IsSealed { get { return (_Attributes & TypeAttributes.Sealed) != 0; } }

		public override MetaDataVisibility Visibility
		{
			get
			{
				// Only the visibility bits are compared; top-level NotPublic and NestedAssembly
				// match no case and fall through to Internal.
				switch (_Attributes & TypeAttributes.VisibilityMask)
				{
					case TypeAttributes.Public:
					case TypeAttributes.NestedPublic: return MetaDataVisibility.Public;
					case TypeAttributes.NestedFamily: return MetaDataVisibility.Protected;
					case TypeAttributes.NestedFamORAssem: return MetaDataVisibility.ProtectedInternal;
					case TypeAttributes.NestedFamANDAssem: return MetaDataVisibility.PrivateProtected;
					case TypeAttributes.NestedPrivate: return MetaDataVisibility.Private;
				}
				return MetaDataVisibility.Internal;
			}
		}

		public override MetaDataTypeKind Kind
		{
			get
			{
				// Unknown doubles as the not-yet-read marker; ReadKind never returns it, so the
				// kind is computed once.
				if (_Kind == MetaDataTypeKind.Unknown)
					_Kind = ReadKind();
				return _Kind;
			}
		}

		MetaDataTypeKind ReadKind()
		{
			// Tested first, before any base type is looked at.
			if ((_Attributes & TypeAttributes.Interface) != 0)
				return MetaDataTypeKind.Interface;
			// Reading BaseType and Attributes here resolves them through the scope, so asking for
			// Kind can fill both caches.
			string baseName = BaseType != null ? BaseType.FullName : null;
			string fullName = FullName;
			if (baseName == "System.Enum")
				return MetaDataTypeKind.Enum;
			// System.Enum itself derives from System.ValueType yet is a class, so it is excluded
			// here and ends as Class.
			if (baseName == "System.ValueType" && fullName != "System.Enum")
				return MetaDataTypeKind.Struct;
			if (baseName == "System.MulticastDelegate")
				return MetaDataTypeKind.Delegate;
			// The attribute check runs only after every base-type check has failed, so enums,
			// structs and delegates never become Module.
			foreach (IAttributeInfo attribute in Attributes)
				if (attribute.AttributeType.FullName == "Microsoft.VisualBasic.CompilerServices.StandardModuleAttribute")
					return MetaDataTypeKind.Module;
			return MetaDataTypeKind.Class;
		}

		public override ITypeInfo[] GenericArguments
		{
			get
			{
				// A definition's arguments are its own generic parameters, owned by this type with
				// no method; for List`1 this gives one parameter T, so IsGenericTypeDefinition is
				// true.
				if (_GenericParameters == null)
					_GenericParameters = GenericParameterTypeInfo.Read(_Scope, Definition.GetGenericParameters(), this, null);
				return _GenericParameters;
			}
		}
		public override bool IsGenericTypeDefinition { get { return GenericArguments.Length > 0; } }
		public override ITypeInfo GenericTypeDefinition { get { return IsGenericTypeDefinition ? this : null; } }

		internal GenericContext Context
		{
			get
			{
				// The context carries the type's parameters only, so !0 in base type, interface
				// and constraint signatures resolves to the first of them.
				if (_Context == null)
					_Context = new GenericContext(GenericArguments, null);
				return _Context;
			}
		}

		public override ITypeInfo BaseType
		{
			get
			{
				// A flag instead of a null test, so a null base type is cached and not looked up
				// again on every call.
				if (!_BaseTypeRead)
				{
					_BaseType = _Scope.GetType(Definition.BaseType, Context);
					_BaseTypeRead = true;
				}
				return _BaseType;
			}
		}

		public override ITypeInfo[] Interfaces
		{
			get
			{
				if (_Interfaces == null)
				{
					List<ITypeInfo> list = new List<ITypeInfo>();
					// Interfaces are decoded in the type's context, so IComparable<T> on Foo<T>
					// gets Foo's own T parameter as its argument.
					foreach (InterfaceImplementationHandle handle in Definition.GetInterfaceImplementations())
						list.Add(_Scope.GetType(_Scope.Reader.GetInterfaceImplementation(handle).Interface, Context));
					_Interfaces = list.ToArray();
				}
				return _Interfaces;
			}
		}

		public override ITypeInfo[] NestedTypes
		{
			get
			{
				if (_NestedTypes == null)
				{
					List<ITypeInfo> list = new List<ITypeInfo>();
					foreach (TypeDefinitionHandle handle in Definition.GetNestedTypes())
					{
						DefinedTypeInfo nested = _Scope.GetType(handle);
						// Nested types are the scope's own instances; the scope decides by
						// visibility and owner whether each is kept.
						if (_Scope.Keeps(nested.Visibility, this))
							list.Add(nested);
					}
					_NestedTypes = list.ToArray();
				}
				return _NestedTypes;
			}
		}

		/// <summary>
		/// One pass fills both the constructor and the method arrays, so whichever getter runs
		/// first fills the other too; methods that Keeps rejects go into neither.
		/// </summary>
		void ReadMethods()
		{
			List<IMethodInfo> constructors = new List<IMethodInfo>();
			List<IMethodInfo> methods = new List<IMethodInfo>();
			foreach (MethodDefinitionHandle handle in Definition.GetMethods())
			{
				DefinedMethodInfo method = _Scope.GetMethod(handle);
				if (!_Scope.Keeps(method.Visibility, this))
					continue;
				if (method.IsConstructor)
					constructors.Add(method);
				else
					methods.Add(method);
			}
			_Constructors = constructors.ToArray();
			_Methods = methods.ToArray();
		}

		public override IMethodInfo[] Constructors
		{
			get
			{
				// Null means not read yet; ReadMethods sets both fields, so the other getter then
				// finds its array ready.
				if (_Constructors == null)
					ReadMethods();
				return _Constructors;
			}
		}

		public override IMethodInfo[] Methods
		{
			get
			{
				if (_Methods == null)
					ReadMethods();
				return _Methods;
			}
		}

		/// <summary>Every field, whatever the scope options.</summary>
		internal IFieldInfo[] AllFields
		{
			get
			{
				if (_AllFields == null)
				{
					// Field objects are created here, one per row, and Fields filters these same
					// objects, so each is built only once.
					List<IFieldInfo> list = new List<IFieldInfo>();
					foreach (FieldDefinitionHandle handle in Definition.GetFields())
						list.Add(new DefinedFieldInfo(this, handle));
					_AllFields = list.ToArray();
				}
				return _AllFields;
			}
		}

		public override IFieldInfo[] Fields
		{
			get
			{
				if (_Fields == null)
				{
					List<IFieldInfo> list = new List<IFieldInfo>();
					// Filters the cached AllFields rather than re-reading rows, so Fields holds a
					// subset of the AllFields objects.
					foreach (IFieldInfo field in AllFields)
						if (_Scope.Keeps(field.Visibility, this))
							list.Add(field);
					_Fields = list.ToArray();
				}
				return _Fields;
			}
		}

		public override IPropertyInfo[] Properties
		{
			get
			{
				if (_Properties == null)
				{
					List<IPropertyInfo> list = new List<IPropertyInfo>();
					foreach (PropertyDefinitionHandle handle in Definition.GetProperties())
					{
						// Properties and events are constructed before filtering because their
						// visibility is only known from the object.
						DefinedPropertyInfo property = new DefinedPropertyInfo(this, handle);
						if (_Scope.Keeps(property.Visibility, this))
							list.Add(property);
					}
					_Properties = list.ToArray();
				}
				return _Properties;
			}
		}

		public override IEventInfo[] Events
		{
			get
			{
				if (_Events == null)
				{
					List<IEventInfo> list = new List<IEventInfo>();
					foreach (EventDefinitionHandle handle in Definition.GetEvents())
					{
						DefinedEventInfo e = new DefinedEventInfo(this, handle);
						if (_Scope.Keeps(e.Visibility, this))
							list.Add(e);
					}
					_Events = list.ToArray();
				}
				return _Events;
			}
		}

		public override IAttributeInfo[] Attributes
		{
			get
			{
				// Attributes are decoded by the scope with this type as owner; ReadKind also reads
				// them when it looks for StandardModuleAttribute.
				if (_AttributeList == null)
					_AttributeList = _Scope.GetAttributes(Definition.GetCustomAttributes(), this);
				return _AttributeList;
			}
		}
	}

	/// <summary>A type that another assembly (or module) defines, known by name only.</summary>
	internal sealed class ReferencedTypeInfo : TypeInfoBase
	{
		/// <summary>
		/// All values come from the referencing name and nothing is looked up, so Kind is only what
		/// the creator passed or what SetKind set later.
		/// </summary>
		readonly string _Namespace;
		readonly string _Name;
		readonly ITypeInfo _Parent;
		readonly IAssemblyNameInfo _Assembly;
		MetaDataTypeKind _Kind;

		public ReferencedTypeInfo(string ns, string name, IAssemblyNameInfo assembly, MetaDataTypeKind kind)
		{
			// A null namespace becomes empty so the Length test in FullName works.
			_Namespace = ns ?? string.Empty;
			_Name = name;
			_Assembly = assembly;
			_Kind = kind;
		}

		/// <summary>
		/// A nested reference shares its parent's namespace and assembly; only the name is its own.
		/// </summary>
		public ReferencedTypeInfo(ITypeInfo parent, string name, MetaDataTypeKind kind)
			: this(parent.Namespace, name, parent.DefiningAssembly, kind)
		{
			_Parent = parent;
		}

		/// <summary>
		/// The kind is the only value that can change after construction.
		/// </summary>
		internal void SetKind(MetaDataTypeKind kind)
		{
			_Kind = kind;
		}

		public override string Name { get { return _Name; } }
		public override string Namespace { get { return _Namespace; } }
		public override string FullName
		{
			get
			{
				// Same naming as DefinedTypeInfo: parent Ns.Outer with name Inner gives
				// Ns.Outer+Inner.
				if (_Parent != null)
					return _Parent.FullName + "+" + _Name;
				return _Namespace.Length > 0 ? _Namespace + "." + _Name : _Name;
			}
		}
		public override MetaDataTypeKind Kind { get { return _Kind; } }
		public override ITypeInfo ParentType { get { return _Parent; } }
		public override IAssemblyNameInfo DefiningAssembly { get { return _Assembly; } }
		/// <summary>A reference names the generic arity in its name only ("List`1").</summary>
		public override bool IsGenericType { get { return _Name.IndexOf('`') > 0; } }
		/// <summary>
		/// A reference carries no parameters, so a backtick name counts as the open definition:
		/// "List`1" has its backtick at index 4 and is both, while a name starting with a backtick
		/// gives index 0 and is neither.
		/// </summary>
		public override bool IsGenericTypeDefinition { get { return IsGenericType; } }
	}

	/// <summary>An array, by-ref or pointer type over an element type.</summary>
	internal sealed class BuiltTypeInfo : TypeInfoBase
	{
		/// <summary>
		/// Shape codes: zero and the negatives are markers, and positive values are the ranks of a
		/// general array.
		/// </summary>
		internal const int SZArray = 0;
		internal const int ByRef = -1;
		internal const int Pointer = -2;
		readonly ITypeInfo _Element;
		/// <summary>The array rank, or one of SZArray, ByRef and Pointer.</summary>
		readonly int _Shape;

		public BuiltTypeInfo(ITypeInfo element, int shape)
		{
			_Element = element;
			_Shape = shape;
		}

		string Suffix
		{
			get
			{
				switch (_Shape)
				{
					case SZArray: return "[]";
					case ByRef: return "&";
					case Pointer: return "*";
					// A rank-one general array differs from a plain SZArray and prints as [*].
					case 1: return "[*]";
				}
				// Rank n prints n minus one commas, so rank 3 gives [,,].
				return "[" + new string(',', _Shape - 1) + "]";
			}
		}

		/// <summary>
		/// Suffix is appended to both names, so System.Int32 with SZArray gives the name Int32[]
		/// and the full name System.Int32[].
		/// </summary>
		public override string Name { get { return _Element.Name + Suffix; } }
		public override string Namespace { get { return _Element.Namespace; } }
		public override string FullName { get { return _Element.FullName + Suffix; } }
		/// <summary>
		/// Arrays count as classes; by-refs and pointers have no kind.
		/// </summary>
		public override MetaDataTypeKind Kind { get { return IsArray ? MetaDataTypeKind.Class : MetaDataTypeKind.Unknown; } }
		public override IAssemblyNameInfo DefiningAssembly { get { return _Element.DefiningAssembly; } }
		public override ITypeInfo ElementType { get { return _Element; } }
		public override bool IsArray { get { return _Shape >= 0; } }
		/// <summary>
		/// SZArray reports rank 1, a general array its own rank, and by-ref and pointer 0.
		/// </summary>
		public override int ArrayRank { get { return _Shape > 0 ? _Shape : (_Shape == SZArray ? 1 : 0); } }
		public override bool IsByRef { get { return _Shape == ByRef; } }
		public override bool IsPointer { get { return _Shape == Pointer; } }
	}

	/// <summary>A generic type with its arguments, "List`1[System.Int32]".</summary>
	internal sealed class GenericInstanceTypeInfo : TypeInfoBase
	{
		/// <summary>
		/// Holds the open definition and the argument array as given; everything except the full
		/// name and the arguments is forwarded to the definition.
		/// </summary>
		readonly ITypeInfo _Definition;
		readonly ITypeInfo[] _Arguments;

		public GenericInstanceTypeInfo(ITypeInfo definition, ITypeInfo[] arguments)
		{
			_Definition = definition;
			_Arguments = arguments;
		}

		public override string Name { get { return _Definition.Name; } }
		public override string Namespace { get { return _Definition.Namespace; } }
		public override string FullName
		{
			get
			{
				// Arguments are listed by full name without assembly, so Dictionary`2 over String
				// and Int32 gives
				// System.Collections.Generic.Dictionary`2[System.String,System.Int32].
				string[] names = new string[_Arguments.Length];
				for (int i = 0; i < names.Length; i++)
					names[i] = _Arguments[i].FullName;
				return _Definition.FullName + "[" + string.Join(",", names) + "]";
			}
		}
		public override MetaDataTypeKind Kind { get { return _Definition.Kind; } }
		public override MetaDataVisibility Visibility { get { return _Definition.Visibility; } }
		public override IAssemblyNameInfo DefiningAssembly { get { return _Definition.DefiningAssembly; } }
		public override ITypeInfo ParentType { get { return _Definition.ParentType; } }
		/// <summary>
		/// True without counting arguments, while IsGenericTypeDefinition keeps the base answer
		/// false.
		/// </summary>
		public override bool IsGenericType { get { return true; } }
		public override ITypeInfo GenericTypeDefinition { get { return _Definition; } }
		public override ITypeInfo[] GenericArguments { get { return _Arguments; } }
	}

	/// <summary>A generic parameter of a type or a method.</summary>
	internal sealed class GenericParameterTypeInfo : TypeInfoBase
	{
		/// <summary>
		/// Name, position and flags are read once in the constructor; only the constraints are
		/// lazy.
		/// </summary>
		readonly MetaDataScope _Scope;
		readonly GenericParameterHandle _Handle;
		readonly string _Name;
		readonly int _Position;
		readonly GenericParameterAttributes _Attributes;
		readonly DefinedTypeInfo _Type;
		readonly DefinedMethodInfo _Method;
		ITypeInfo[] _Constraints;

		GenericParameterTypeInfo(MetaDataScope scope, GenericParameterHandle handle, DefinedTypeInfo type, DefinedMethodInfo method)
		{
			_Scope = scope;
			_Handle = handle;
			GenericParameter parameter = scope.Reader.GetGenericParameter(handle);
			_Name = scope.Reader.GetString(parameter.Name);
			_Position = parameter.Index;
			_Attributes = parameter.Attributes;
			_Type = type;
			_Method = method;
		}

		internal static ITypeInfo[] Read(MetaDataScope scope, GenericParameterHandleCollection handles, DefinedTypeInfo type, DefinedMethodInfo method)
		{
			// The array follows the handle collection's order, and each object keeps the metadata
			// Index as its position.
			ITypeInfo[] list = new ITypeInfo[handles.Count];
			int i = 0;
			foreach (GenericParameterHandle handle in handles)
				list[i++] = new GenericParameterTypeInfo(scope, handle, type, method);
			return list;
		}

		public override string Name { get { return _Name; } }
		public override string Namespace { get { return string.Empty; } }
		/// <summary>The parameter's own name; reflection has none for it.</summary>
		public override string FullName { get { return _Name; } }
		public override bool IsGenericParameter { get { return true; } }
		public override int GenericParameterPosition { get { return _Position; } }
		public override IMethodInfo DeclaringMethod { get { return _Method; } }
		public override IAssemblyNameInfo DefiningAssembly { get { return _Scope.Assembly; } }
		public override bool HasReferenceTypeConstraint { get { return (_Attributes & GenericParameterAttributes.ReferenceTypeConstraint) != 0; } }
		/// <summary>
		/// NotNullableValueTypeConstraint is the flag a struct constraint sets.
		/// </summary>
		public override bool HasValueTypeConstraint { get { return (_Attributes & GenericParameterAttributes.NotNullableValueTypeConstraint) != 0; } }
		public override bool HasDefaultConstructorConstraint { get { return (_Attributes & GenericParameterAttributes.DefaultConstructorConstraint) != 0; } }
		/// <summary>
		/// Variance is a two-bit field, so it is masked and compared as a whole rather than tested
		/// bit by bit.
		/// </summary>
		public override bool IsCovariant { get { return (_Attributes & GenericParameterAttributes.VarianceMask) == GenericParameterAttributes.Covariant; } }
		public override bool IsContravariant { get { return (_Attributes & GenericParameterAttributes.VarianceMask) == GenericParameterAttributes.Contravariant; } }

		public override ITypeInfo[] GenericParameterConstraints
		{
			get
			{
				if (_Constraints == null)
				{
					// A method's parameter resolves constraints in the method's context, else the
					// declaring type's, so in where T : IComparable<T> the inner T maps back to a
					// parameter of that owner.
					GenericContext context = _Method != null ? _Method.Context : _Type.Context;
					List<ITypeInfo> list = new List<ITypeInfo>();
					foreach (GenericParameterConstraintHandle handle in _Scope.Reader.GetGenericParameter(_Handle).GetConstraints())
						list.Add(_Scope.GetType(_Scope.Reader.GetGenericParameterConstraint(handle).Type, context));
					_Constraints = list.ToArray();
				}
				return _Constraints;
			}
		}
	}
}
