/*
 * Supplies the callbacks that the signature and custom attribute decoders of
 * System.Reflection.Metadata call, building ITypeInfo objects for one MetaDataScope. Definitions
 * and references go to the scope's own lookups, shapes become BuiltTypeInfo, instantiations become
 * GenericInstanceTypeInfo, and generic parameters come from the GenericContext the decoder passes
 * in. For attribute blobs it also parses serialized type names and finds enum underlying types.
 * When the scope does not define the enum, it opens the enum's own library and caches the answer
 * in a dictionary shared by all instances.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using System.Reflection.Metadata;

namespace DevExpress.ZenmeRix.MetaData
{
	/// <summary>Turns the types that signatures and attribute blobs name into ITypeInfo objects of
	/// one scope.</summary>
	internal sealed class SignatureTypeProvider : ISignatureTypeProvider<ITypeInfo, GenericContext>, ICustomAttributeTypeProvider<ITypeInfo>
	{
		/// <summary>
		/// The decoder's raw type kind bytes for value types and classes, which KindOf maps to the
		/// kind a type reference is created with.
		/// </summary>
		const byte ValueTypeKind = 0x11;
		const byte ClassKind = 0x12;
		/// <summary>
		/// Static and shared by every provider; keyed by type name plus assembly name and guarded
		/// by a lock on itself.
		/// </summary>
		static readonly Dictionary<string, PrimitiveTypeCode> _EnumTypes = new Dictionary<string, PrimitiveTypeCode>();
		readonly MetaDataScope _Scope;

		public SignatureTypeProvider(MetaDataScope scope)
		{
			_Scope = scope;
		}

		static MetaDataTypeKind KindOf(byte rawTypeKind)
		{
			if (rawTypeKind == ValueTypeKind)
				return MetaDataTypeKind.Struct;
			if (rawTypeKind == ClassKind)
				return MetaDataTypeKind.Class;
			return MetaDataTypeKind.Unknown;
		}

		public ITypeInfo GetPrimitiveType(PrimitiveTypeCode typeCode)
		{
			// The codes are named as the System types are (Int32, IntPtr, TypedReference, ...).
			string name = typeCode.ToString();
			// Only String and Object are classes; every other code, Void and TypedReference
			// included, becomes a struct.
			MetaDataTypeKind kind = typeCode == PrimitiveTypeCode.String || typeCode == PrimitiveTypeCode.Object ? MetaDataTypeKind.Class : MetaDataTypeKind.Struct;
			return _Scope.GetCoreType("System", name, kind);
		}

		public ITypeInfo GetTypeFromDefinition(MetadataReader reader, TypeDefinitionHandle handle, byte rawTypeKind)
		{
			return _Scope.GetType(handle);
		}

		public ITypeInfo GetTypeFromReference(MetadataReader reader, TypeReferenceHandle handle, byte rawTypeKind)
		{
			// The raw kind is the only kind hint a reference gets here.
			return _Scope.GetType(handle, KindOf(rawTypeKind));
		}

		public ITypeInfo GetTypeFromSpecification(MetadataReader reader, GenericContext genericContext, TypeSpecificationHandle handle, byte rawTypeKind)
		{
			// A specification is itself a signature, decoded again with this provider and the same
			// context.
			return reader.GetTypeSpecification(handle).DecodeSignature(this, genericContext);
		}

		public ITypeInfo GetSZArrayType(ITypeInfo elementType)
		{
			return new BuiltTypeInfo(elementType, BuiltTypeInfo.SZArray);
		}

		public ITypeInfo GetArrayType(ITypeInfo elementType, ArrayShape shape)
		{
			// The rank is stored as the shape, so a rank-1 general array stays distinct from
			// SZArray, which is 0.
			return new BuiltTypeInfo(elementType, shape.Rank);
		}

		public ITypeInfo GetByReferenceType(ITypeInfo elementType)
		{
			return new BuiltTypeInfo(elementType, BuiltTypeInfo.ByRef);
		}

		public ITypeInfo GetPointerType(ITypeInfo elementType)
		{
			return new BuiltTypeInfo(elementType, BuiltTypeInfo.Pointer);
		}

		/// <summary>A function pointer reads as System.IntPtr, as languages without them see it.</summary>
		public ITypeInfo GetFunctionPointerType(MethodSignature<ITypeInfo> signature)
		{
			return GetPrimitiveType(PrimitiveTypeCode.IntPtr);
		}

		public ITypeInfo GetGenericInstantiation(ITypeInfo genericType, ImmutableArray<ITypeInfo> typeArguments)
		{
			ITypeInfo[] arguments = new ITypeInfo[typeArguments.Length];
			typeArguments.CopyTo(arguments);
			return new GenericInstanceTypeInfo(genericType, arguments);
		}

		public ITypeInfo GetGenericTypeParameter(GenericContext genericContext, int index)
		{
			// Out of range or without a context, a placeholder named in IL notation is built, e.g.
			// !0 for the first type parameter or !!1 for the second method parameter.
			if (genericContext != null && index < genericContext.TypeParameters.Length)
				return genericContext.TypeParameters[index];
			return new ReferencedTypeInfo(string.Empty, "!" + index, null, MetaDataTypeKind.Unknown);
		}

		public ITypeInfo GetGenericMethodParameter(GenericContext genericContext, int index)
		{
			if (genericContext != null && index < genericContext.MethodParameters.Length)
				return genericContext.MethodParameters[index];
			return new ReferencedTypeInfo(string.Empty, "!!" + index, null, MetaDataTypeKind.Unknown);
		}

		/// <summary>Custom modifiers (volatile, const, in) are dropped.</summary>
		public ITypeInfo GetModifiedType(ITypeInfo modifier, ITypeInfo unmodifiedType, bool isRequired)
		{
			return unmodifiedType;
		}

		public ITypeInfo GetPinnedType(ITypeInfo elementType)
		{
			return elementType;
		}

		public ITypeInfo GetSystemType()
		{
			return _Scope.GetCoreType("System", "Type", MetaDataTypeKind.Class);
		}

		public bool IsSystemType(ITypeInfo type)
		{
			return type != null && type.FullName == "System.Type";
		}

		/// <summary>"Ns.Outer+Inner, Assembly, Version=..." as an attribute blob names a type.</summary>
		public ITypeInfo GetTypeFromSerializedName(string name)
		{
			if (name == null)
				return null;
			int comma = name.IndexOf(',');
			string typeName = (comma >= 0 ? name.Substring(0, comma) : name).Trim();
			IAssemblyNameInfo assembly = null;
			if (comma >= 0)
			{
				System.Reflection.AssemblyName assemblyName = new System.Reflection.AssemblyName(name.Substring(comma + 1).Trim());
				assembly = new AssemblyNameInfo(assemblyName.Name, assemblyName.Version, assemblyName.CultureName, assemblyName.GetPublicKeyToken());
			}
			// A name without an assembly is looked up in this scope first; a qualified name never
			// is.
			ITypeInfo own = comma < 0 ? _Scope.FindType(typeName) : null;
			if (own != null)
				return own;
			// E.g. "Ns.Outer+Inner, Lib" splits into Ns.Outer and Inner: the last dot of the first
			// part gives namespace Ns and name Outer, and Inner becomes a nested reference under
			// it with the same assembly.
			string[] parts = typeName.Split('+');
			int dot = parts[0].LastIndexOf('.');
			ITypeInfo type = new ReferencedTypeInfo(dot >= 0 ? parts[0].Substring(0, dot) : string.Empty, parts[0].Substring(dot + 1), assembly, MetaDataTypeKind.Unknown);
			for (int i = 1; i < parts.Length; i++)
				type = new ReferencedTypeInfo(type, parts[i], MetaDataTypeKind.Unknown);
			return type;
		}

		/// <summary>The underlying type of an enum an attribute argument has: read from this scope when
		/// it defines the enum, else from the enum's own library when that is found, else Int32.</summary>
		public PrimitiveTypeCode GetUnderlyingEnumType(ITypeInfo type)
		{
			// A type this scope defines is answered directly and is not cached.
			DefinedTypeInfo defined = type as DefinedTypeInfo;
			if (defined != null)
				return UnderlyingCode(defined);
			string key = type.FullName + ", " + (type.DefiningAssembly != null ? type.DefiningAssembly.FullName : string.Empty);
			lock (_EnumTypes)
			{
				PrimitiveTypeCode code;
				if (_EnumTypes.TryGetValue(key, out code))
					return code;
				// Int32 is the default and is cached too, so a missing library or enum is not
				// searched for again.
				code = PrimitiveTypeCode.Int32;
				string path = type.DefiningAssembly != null ? ScopeManager.GetAssemblyPath(type.DefiningAssembly.FullName) : string.Empty;
				if (!string.IsNullOrEmpty(path))
				{
					// The library is opened from its bytes with no options and closed in finally
					// even if the lookup throws; the lock is held meanwhile, so other callers
					// wait.
					MetaDataScope library = new MetaDataScope(File.ReadAllBytes(path), ScopeOptions.None, path);
					try
					{
						DefinedTypeInfo found = library.FindType(type.FullName) as DefinedTypeInfo;
						if (found != null)
							code = UnderlyingCode(found);
					}
					finally
					{
						library.Close(true);
					}
				}
				_EnumTypes[key] = code;
				return code;
			}
		}

		static PrimitiveTypeCode UnderlyingCode(DefinedTypeInfo type)
		{
			// An enum's value lives in its one instance field, whose type name maps onto a code,
			// e.g. System.Byte gives Byte; AllFields is used so scope filtering cannot hide that
			// field.
			foreach (IFieldInfo field in type.AllFields)
				if (!field.IsStatic)
				{
					PrimitiveTypeCode code;
					if (field.FieldType != null && Enum.TryParse(field.FieldType.Name, out code))
						return code;
				}
			return PrimitiveTypeCode.Int32;
		}
	}
}
