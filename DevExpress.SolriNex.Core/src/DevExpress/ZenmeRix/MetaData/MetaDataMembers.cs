/*
 * Wraps the metadata rows of one loaded image's methods, parameters, fields, properties, events
 * and custom attributes behind the IMethodInfo-style interfaces. Each object holds its handle plus
 * the owning DefinedTypeInfo or MetaDataScope, and re-reads its row from the scope's Reader when
 * needed. Signatures, attributes and constants are decoded only on first access and then cached.
 * Signatures go through the scope's Provider with a GenericContext, so generic parameter indexes
 * resolve to the declaring type's and the method's own generic arguments. Property and event
 * accessors come from MetaDataScope.GetMethod, so they are the same objects as the type's methods.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Reflection;
using System.Reflection.Metadata;

namespace DevExpress.ZenmeRix.MetaData
{
	/// <summary>
	/// One method definition row: its name and attribute flags are read in the constructor, while
	/// its signature, generic parameters and attributes are read on first use.
	/// </summary>
	internal sealed class DefinedMethodInfo : IMethodInfo
	{
		readonly DefinedTypeInfo _Type;
		readonly MethodDefinitionHandle _Handle;
		readonly MethodAttributes _Attributes;
		readonly MethodImplAttributes _ImplAttributes;
		readonly string _Name;
		ITypeInfo[] _GenericParameters;
		GenericContext _Context;
		ITypeInfo _ReturnType;
		IParameterInfo[] _Parameters;
		IAttributeInfo[] _AttributeList;

		public DefinedMethodInfo(DefinedTypeInfo type, MethodDefinitionHandle handle)
		{
			_Type = type;
			_Handle = handle;
			MethodDefinition definition = type.Scope.Reader.GetMethodDefinition(handle);
			_Attributes = definition.Attributes;
			_ImplAttributes = definition.ImplAttributes;
			_Name = type.Scope.Reader.GetString(definition.Name);
		}

		/// <summary>
		/// Re-reads the row on each access instead of storing it, so the object holds only the
		/// handle and the type.
		/// </summary>
		MethodDefinition Definition { get { return _Type.Scope.Reader.GetMethodDefinition(_Handle); } }

		public string Name { get { return _Name; } }
		public ITypeInfo DeclaringType { get { return _Type; } }
		public MetaDataVisibility Visibility { get { return MetaDataScope.VisibilityOf(_Attributes); } }
		public bool IsStatic { get { return (_Attributes & MethodAttributes.Static) != 0; } }
		public bool IsSpecialName { get { return (_Attributes & MethodAttributes.SpecialName) != 0; } }
		/// <summary>
		/// Needs both the runtime-special-name flag and one of the two constructor names, so a
		/// method named .ctor without the flag is not counted.
		/// </summary>
		public bool IsConstructor { get { return (_Attributes & MethodAttributes.RTSpecialName) != 0 && (_Name == ".ctor" || _Name == ".cctor"); } }
		public bool IsAbstract { get { return (_Attributes & MethodAttributes.Abstract) != 0; } }
		public bool IsVirtual { get { return (_Attributes & MethodAttributes.Virtual) != 0; } }
		/// <summary>
		/// A virtual method declared with NewSlot starts a new slot and so is not an override;
		/// without NewSlot it reuses an inherited slot.
		/// </summary>
		public bool IsOverride { get { return IsVirtual && (_Attributes & MethodAttributes.NewSlot) == 0; } }
		public bool IsFinal { get { return (_Attributes & MethodAttributes.Final) != 0; } }
		/// <summary>
		/// Both platform-invoke methods and methods the runtime implements as internal calls count
		/// as extern.
		/// </summary>
		public bool IsExtern { get { return (_Attributes & MethodAttributes.PinvokeImpl) != 0 || (_ImplAttributes & MethodImplAttributes.InternalCall) != 0; } }

		public ITypeInfo[] GenericArguments
		{
			get
			{
				if (_GenericParameters == null)
					_GenericParameters = GenericParameterTypeInfo.Read(_Type.Scope, Definition.GetGenericParameters(), _Type, this);
				return _GenericParameters;
			}
		}
		/// <summary>
		/// Only the method's own generic parameters count, so a non-generic method of a generic
		/// type is not a generic method definition.
		/// </summary>
		public bool IsGenericMethodDefinition { get { return GenericArguments.Length > 0; } }

		internal GenericContext Context
		{
			get
			{
				// Pairs the declaring type's generic arguments with the method's own, so
				// type-level and method-level parameter indexes in a signature each resolve
				// against the right list.
				if (_Context == null)
					_Context = new GenericContext(_Type.GenericArguments, GenericArguments);
				return _Context;
			}
		}

		void ReadSignature()
		{
			MetaDataScope scope = _Type.Scope;
			MethodSignature<ITypeInfo> signature = Definition.DecodeSignature(scope.Provider, Context);
			_ReturnType = signature.ReturnType;
			ParameterHandle[] rows = new ParameterHandle[signature.ParameterTypes.Length];
			// Rows are placed by sequence number, so a parameter with no row leaves a nil slot at
			// its position instead of shifting the later ones. Sequence 0 is the return value's
			// row and is skipped, as are numbers past the signature's count. For example, a
			// two-parameter method with rows for sequences 0 and 2 gives [nil, row 2].
			foreach (ParameterHandle handle in Definition.GetParameters())
			{
				int sequence = scope.Reader.GetParameter(handle).SequenceNumber;
				if (sequence > 0 && sequence <= rows.Length)
					rows[sequence - 1] = handle;
			}
			_Parameters = DefinedParameterInfo.Read(scope, signature.ParameterTypes, rows);
		}

		public ITypeInfo ReturnType
		{
			get
			{
				// ReadSignature fills both the return type and the parameters, so a null
				// _Parameters alone shows that it has not run yet.
				if (_Parameters == null)
					ReadSignature();
				return _ReturnType;
			}
		}

		public IParameterInfo[] Parameters
		{
			get
			{
				if (_Parameters == null)
					ReadSignature();
				return _Parameters;
			}
		}

		public IAttributeInfo[] Attributes
		{
			get
			{
				// Read with the declaring type as context and cached, an empty result included.
				if (_AttributeList == null)
					_AttributeList = _Type.Scope.GetAttributes(Definition.GetCustomAttributes(), _Type);
				return _AttributeList;
			}
		}

		public override string ToString()
		{
			return _Type.FullName + "." + _Name;
		}
	}

	/// <summary>
	/// A parameter at a zero-based position, typed from the decoded signature; its row may be nil,
	/// and then it has no stored name, flags, attributes or default value.
	/// </summary>
	internal sealed class DefinedParameterInfo : IParameterInfo
	{
		readonly MetaDataScope _Scope;
		readonly ParameterHandle _Handle;
		readonly string _Name;
		readonly int _Position;
		readonly ITypeInfo _Type;
		readonly ParameterAttributes _Attributes;
		IAttributeInfo[] _AttributeList;

		DefinedParameterInfo(MetaDataScope scope, ParameterHandle handle, int position, ITypeInfo type)
		{
			_Scope = scope;
			_Handle = handle;
			_Position = position;
			_Type = type;
			// With a nil handle the flags stay zero, so IsIn, IsOptional and HasDefaultValue are
			// all false.
			if (!handle.IsNil)
			{
				Parameter parameter = scope.Reader.GetParameter(handle);
				_Name = scope.Reader.GetString(parameter.Name);
				_Attributes = parameter.Attributes;
			}
			// A parameter without a row (or without a name) is named by its position.
			if (string.IsNullOrEmpty(_Name))
				_Name = "p" + position;
		}

		/// <summary>The parameters of a signature with their rows (a nil handle where there is none).</summary>
		internal static IParameterInfo[] Read(MetaDataScope scope, ImmutableArray<ITypeInfo> types, ParameterHandle[] rows)
		{
			IParameterInfo[] list = new IParameterInfo[types.Length];
			for (int i = 0; i < list.Length; i++)
				list[i] = new DefinedParameterInfo(scope, i < rows.Length ? rows[i] : default(ParameterHandle), i, types[i]);
			return list;
		}

		public string Name { get { return _Name; } }
		public int Position { get { return _Position; } }
		public ITypeInfo ParameterType { get { return _Type; } }
		public bool IsIn { get { return (_Attributes & ParameterAttributes.In) != 0; } }
		/// <summary>
		/// Out only when the type is by-ref, the Out flag is set and the In flag is not, so a
		/// by-ref parameter flagged both In and Out counts as ref alone.
		/// </summary>
		public bool IsOut { get { return IsRef && (_Attributes & ParameterAttributes.Out) != 0 && !IsIn; } }
		/// <summary>
		/// By-ref comes from the signature type, not from the row's flags.
		/// </summary>
		public bool IsRef { get { return _Type != null && _Type.IsByRef; } }
		public bool IsOptional { get { return (_Attributes & ParameterAttributes.Optional) != 0; } }
		public bool HasDefaultValue { get { return (_Attributes & ParameterAttributes.HasDefault) != 0; } }
		/// <summary>
		/// Reads the constant row on each call; HasDefaultValue is false for a nil handle, so a nil
		/// handle never reaches GetParameter here.
		/// </summary>
		public object DefaultValue { get { return HasDefaultValue ? _Scope.ReadConstant(_Scope.Reader.GetParameter(_Handle).GetDefaultValue()) : null; } }

		public bool IsParams
		{
			get
			{
				// Matched by the attribute type's full name; this reads the parameter's attributes
				// on first use.
				foreach (IAttributeInfo attribute in Attributes)
					if (attribute.AttributeType.FullName == "System.ParamArrayAttribute")
						return true;
				return false;
			}
		}

		public IAttributeInfo[] Attributes
		{
			get
			{
				if (_AttributeList == null)
					_AttributeList = _Handle.IsNil ? new IAttributeInfo[0] : _Scope.GetAttributes(_Scope.Reader.GetParameter(_Handle).GetCustomAttributes(), null);
				return _AttributeList;
			}
		}

		public override string ToString()
		{
			return _Type + " " + _Name;
		}
	}

	/// <summary>
	/// A field definition row whose type is decoded with the declaring type's generic context on
	/// first use.
	/// </summary>
	internal sealed class DefinedFieldInfo : IFieldInfo
	{
		readonly DefinedTypeInfo _Type;
		readonly FieldDefinitionHandle _Handle;
		readonly FieldAttributes _Attributes;
		readonly string _Name;
		ITypeInfo _FieldType;
		IAttributeInfo[] _AttributeList;

		public DefinedFieldInfo(DefinedTypeInfo type, FieldDefinitionHandle handle)
		{
			_Type = type;
			_Handle = handle;
			FieldDefinition definition = type.Scope.Reader.GetFieldDefinition(handle);
			_Attributes = definition.Attributes;
			_Name = type.Scope.Reader.GetString(definition.Name);
		}

		FieldDefinition Definition { get { return _Type.Scope.Reader.GetFieldDefinition(_Handle); } }

		public string Name { get { return _Name; } }
		public ITypeInfo DeclaringType { get { return _Type; } }
		public MetaDataVisibility Visibility { get { return MetaDataScope.VisibilityOf(_Attributes); } }
		public bool IsStatic { get { return (_Attributes & FieldAttributes.Static) != 0; } }
		public bool IsSpecialName { get { return (_Attributes & FieldAttributes.SpecialName) != 0; } }
		public bool IsLiteral { get { return (_Attributes & FieldAttributes.Literal) != 0; } }
		public bool IsInitOnly { get { return (_Attributes & FieldAttributes.InitOnly) != 0; } }
		public bool HasConstant { get { return (_Attributes & FieldAttributes.HasDefault) != 0; } }
		/// <summary>
		/// Reads the constant row on each call; ReadConstant gives null for a nil handle.
		/// </summary>
		public object ConstantValue { get { return HasConstant ? _Type.Scope.ReadConstant(Definition.GetDefaultValue()) : null; } }

		public ITypeInfo FieldType
		{
			get
			{
				if (_FieldType == null)
					_FieldType = Definition.DecodeSignature(_Type.Scope.Provider, _Type.Context);
				return _FieldType;
			}
		}

		public IAttributeInfo[] Attributes
		{
			get
			{
				if (_AttributeList == null)
					_AttributeList = _Type.Scope.GetAttributes(Definition.GetCustomAttributes(), _Type);
				return _AttributeList;
			}
		}
	}

	/// <summary>A property or an event: its visibility and staticness are its accessors'.</summary>
	internal abstract class AccessedMemberInfo
	{
		protected readonly DefinedTypeInfo _Type;
		protected readonly string _Name;
		readonly bool _IsSpecialName;
		IAttributeInfo[] _AttributeList;

		protected AccessedMemberInfo(DefinedTypeInfo type, string name, bool isSpecialName)
		{
			_Type = type;
			_Name = name;
			_IsSpecialName = isSpecialName;
		}

		/// <summary>
		/// Properties give getter and setter, events give adder, remover and raiser; an accessor
		/// that is not there is a nil handle.
		/// </summary>
		protected abstract MethodDefinitionHandle[] AccessorHandles { get; }
		protected abstract CustomAttributeHandleCollection AttributeHandles { get; }

		/// <summary>
		/// A nil handle gives null, so every caller must allow for a missing accessor.
		/// </summary>
		protected IMethodInfo Accessor(MethodDefinitionHandle handle)
		{
			return handle.IsNil ? null : _Type.Scope.GetMethod(handle);
		}

		public string Name { get { return _Name; } }
		public ITypeInfo DeclaringType { get { return _Type; } }
		public bool IsSpecialName { get { return _IsSpecialName; } }

		/// <summary>The most visible accessor's.</summary>
		public MetaDataVisibility Visibility
		{
			get
			{
				// Starts from Private and takes any accessor whose visibility compares greater, so
				// the result follows the numeric order of MetaDataVisibility; with no accessors it
				// stays Private.
				MetaDataVisibility result = MetaDataVisibility.Private;
				foreach (MethodDefinitionHandle handle in AccessorHandles)
				{
					IMethodInfo accessor = Accessor(handle);
					if (accessor != null && accessor.Visibility > result)
						result = accessor.Visibility;
				}
				return result;
			}
		}

		public bool IsStatic
		{
			get
			{
				// The first accessor that is there decides, in AccessorHandles order; a member
				// with no accessors counts as an instance member.
				foreach (MethodDefinitionHandle handle in AccessorHandles)
				{
					IMethodInfo accessor = Accessor(handle);
					if (accessor != null)
						return accessor.IsStatic;
				}
				return false;
			}
		}

		public IAttributeInfo[] Attributes
		{
			get
			{
				if (_AttributeList == null)
					_AttributeList = _Type.Scope.GetAttributes(AttributeHandles, _Type);
				return _AttributeList;
			}
		}

		public override string ToString()
		{
			return _Type.FullName + "." + _Name;
		}
	}

	internal sealed class DefinedPropertyInfo : AccessedMemberInfo, IPropertyInfo
	{
		readonly PropertyDefinitionHandle _Handle;
		ITypeInfo _PropertyType;
		IParameterInfo[] _Parameters;

		public DefinedPropertyInfo(DefinedTypeInfo type, PropertyDefinitionHandle handle)
			: base(type, type.Scope.Reader.GetString(type.Scope.Reader.GetPropertyDefinition(handle).Name),
				(type.Scope.Reader.GetPropertyDefinition(handle).Attributes & PropertyAttributes.SpecialName) != 0)
		{
			_Handle = handle;
		}

		PropertyDefinition Definition { get { return _Type.Scope.Reader.GetPropertyDefinition(_Handle); } }
		protected override MethodDefinitionHandle[] AccessorHandles
		{
			get
			{
				PropertyAccessors accessors = Definition.GetAccessors();
				// Getter comes first, so when both exist IsStatic takes the getter's flag.
				return new MethodDefinitionHandle[] { accessors.Getter, accessors.Setter };
			}
		}
		protected override CustomAttributeHandleCollection AttributeHandles { get { return Definition.GetCustomAttributes(); } }

		public IMethodInfo GetMethod { get { return Accessor(Definition.GetAccessors().Getter); } }
		public IMethodInfo SetMethod { get { return Accessor(Definition.GetAccessors().Setter); } }

		void ReadSignature()
		{
			// The property signature holds the property type and any indexer parameter types,
			// decoded with the declaring type's context.
			MethodSignature<ITypeInfo> signature = Definition.DecodeSignature(_Type.Scope.Provider, _Type.Context);
			_PropertyType = signature.ReturnType;
			// An indexer's parameter names are its getter's (or its setter's, less the value).
			IMethodInfo accessor = GetMethod ?? SetMethod;
			IParameterInfo[] names = accessor != null ? accessor.Parameters : new IParameterInfo[0];
			// For an indexer Item[int] whose only accessor is set_Item(int, T), the signature has
			// one parameter, so only the first is copied and the value parameter is left out. When
			// the accessor has fewer parameters than the signature, names are made from positions
			// with no rows instead.
			if (names.Length >= signature.ParameterTypes.Length)
			{
				_Parameters = new IParameterInfo[signature.ParameterTypes.Length];
				// The copied entries are the accessor's own parameter objects, shared with it
				// rather than new ones.
				Array.Copy(names, _Parameters, _Parameters.Length);
			}
			else
				_Parameters = DefinedParameterInfo.Read(_Type.Scope, signature.ParameterTypes, new ParameterHandle[0]);
		}

		public ITypeInfo PropertyType
		{
			get
			{
				if (_Parameters == null)
					ReadSignature();
				return _PropertyType;
			}
		}

		public IParameterInfo[] Parameters
		{
			get
			{
				if (_Parameters == null)
					ReadSignature();
				return _Parameters;
			}
		}
	}

	/// <summary>
	/// An event row; its three accessors feed the shared visibility and static logic of the base
	/// class.
	/// </summary>
	internal sealed class DefinedEventInfo : AccessedMemberInfo, IEventInfo
	{
		readonly EventDefinitionHandle _Handle;

		public DefinedEventInfo(DefinedTypeInfo type, EventDefinitionHandle handle)
			: base(type, type.Scope.Reader.GetString(type.Scope.Reader.GetEventDefinition(handle).Name),
				(type.Scope.Reader.GetEventDefinition(handle).Attributes & EventAttributes.SpecialName) != 0)
		{
			_Handle = handle;
		}

		EventDefinition Definition { get { return _Type.Scope.Reader.GetEventDefinition(_Handle); } }
		protected override MethodDefinitionHandle[] AccessorHandles
		{
			get
			{
				EventAccessors accessors = Definition.GetAccessors();
				return new MethodDefinitionHandle[] { accessors.Adder, accessors.Remover, accessors.Raiser };
			}
		}
		protected override CustomAttributeHandleCollection AttributeHandles { get { return Definition.GetCustomAttributes(); } }

		/// <summary>
		/// The event type handle may be a definition, reference or specification, and is resolved
		/// with the declaring type's context on every call.
		/// </summary>
		public ITypeInfo EventType { get { return _Type.Scope.GetType(Definition.Type, _Type.Context); } }
		public IMethodInfo AddMethod { get { return Accessor(Definition.GetAccessors().Adder); } }
		public IMethodInfo RemoveMethod { get { return Accessor(Definition.GetAccessors().Remover); } }
		public IMethodInfo RaiseMethod { get { return Accessor(Definition.GetAccessors().Raiser); } }
	}

	/// <summary>
	/// One custom attribute: the scope resolves its type up front, and its arguments are decoded on
	/// first use.
	/// </summary>
	internal sealed class AttributeInfo : IAttributeInfo
	{
		readonly MetaDataScope _Scope;
		readonly CustomAttribute _Attribute;
		readonly ITypeInfo _Type;
		IAttributeArgumentInfo[] _Arguments;

		public AttributeInfo(MetaDataScope scope, CustomAttribute attribute, ITypeInfo type)
		{
			_Scope = scope;
			_Attribute = attribute;
			_Type = type;
		}

		public ITypeInfo AttributeType { get { return _Type; } }

		/// <summary>A blob that can't be decoded (an enum whose size is not found, a bad image) gives
		/// no arguments.</summary>
		public IAttributeArgumentInfo[] Arguments
		{
			get
			{
				if (_Arguments == null)
				{
					List<IAttributeArgumentInfo> list = new List<IAttributeArgumentInfo>();
					try
					{
						CustomAttributeValue<ITypeInfo> value = _Attribute.DecodeValue(_Scope.Provider);
						// Constructor arguments come first, in order and without names, then named
						// arguments with whether each sets a field or a property.
						foreach (CustomAttributeTypedArgument<ITypeInfo> argument in value.FixedArguments)
							list.Add(new AttributeArgumentInfo(null, false, argument.Type, argument.Value));
						foreach (CustomAttributeNamedArgument<ITypeInfo> argument in value.NamedArguments)
							list.Add(new AttributeArgumentInfo(argument.Name, argument.Kind == CustomAttributeNamedArgumentKind.Field, argument.Type, argument.Value));
					}
					catch (BadImageFormatException)
					{
						// Arguments added before the failure are dropped, and the empty result is
						// cached, so decoding is not tried again.
						list.Clear();
					}
					_Arguments = list.ToArray();
				}
				return _Arguments;
			}
		}

		public override string ToString()
		{
			return _Type.FullName;
		}
	}

	/// <summary>
	/// One attribute argument; a null name marks a constructor argument.
	/// </summary>
	internal sealed class AttributeArgumentInfo : IAttributeArgumentInfo
	{
		readonly string _Name;
		readonly bool _IsField;
		readonly ITypeInfo _Type;
		readonly object _Value;

		public AttributeArgumentInfo(string name, bool isField, ITypeInfo type, object value)
		{
			_Name = name;
			_IsField = isField;
			_Type = type;
			_Value = Plain(value);
		}

		/// <summary>An array argument comes as typed arguments; its values are kept as object[].</summary>
		static object Plain(object value)
		{
			// Values that are not arrays, null included, are kept as decoded.
			if (!(value is ImmutableArray<CustomAttributeTypedArgument<ITypeInfo>>))
				return value;
			ImmutableArray<CustomAttributeTypedArgument<ITypeInfo>> items = (ImmutableArray<CustomAttributeTypedArgument<ITypeInfo>>)value;
			object[] result = new object[items.Length];
			for (int i = 0; i < result.Length; i++)
				result[i] = Plain(items[i].Value);
			return result;
		}

		public string Name { get { return _Name; } }
		public bool IsField { get { return _IsField; } }
		public ITypeInfo Type { get { return _Type; } }
		public object Value { get { return _Value; } }
	}
}
