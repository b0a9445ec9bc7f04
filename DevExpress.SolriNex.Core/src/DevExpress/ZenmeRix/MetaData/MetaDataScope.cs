/*
 * Opens a PE image from a byte array, checks that it has metadata, and hands out one object per
 * type, method and reference handle. Dictionaries cache these objects so repeated lookups give the
 * same instance. Member objects read back through Reader and Provider, so every read goes through
 * the one MetadataReader. Close with releaseData drops the reader and the caches, after which
 * Reader throws. The type list follows the ScopeOptions visibility filter while FindType sees
 * every definition, and the file also holds GenericContext and the assembly-name classes that
 * format names and derive public key tokens.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using System.Reflection;
using System.Reflection.Metadata;
using System.Reflection.PortableExecutable;
using System.Security.Cryptography;
using System.Text;

namespace DevExpress.ZenmeRix.MetaData
{
	/// <summary>A library image read with System.Reflection.Metadata. Every type and member object
	/// is made once per handle, on first use.</summary>
	internal sealed class MetaDataScope : IMetaDataScope, IModuleInfo
	{
		PEReader _PEReader;
		MetadataReader _Reader;
		readonly ScopeOptions _Options;
		readonly string _Location;
		readonly SignatureTypeProvider _Provider;
		AssemblyInfo _Assembly;
		ITypeInfo[] _Types;
		Dictionary<string, DefinedTypeInfo> _TypesByName;
		/// <summary>
		/// Each handle yields one object for the life of the scope, until Close releases the
		/// caches.
		/// </summary>
		readonly Dictionary<TypeDefinitionHandle, DefinedTypeInfo> _Definitions = new Dictionary<TypeDefinitionHandle, DefinedTypeInfo>();
		readonly Dictionary<TypeReferenceHandle, ReferencedTypeInfo> _References = new Dictionary<TypeReferenceHandle, ReferencedTypeInfo>();
		readonly Dictionary<MethodDefinitionHandle, DefinedMethodInfo> _Methods = new Dictionary<MethodDefinitionHandle, DefinedMethodInfo>();
		/// <summary>
		/// Core-library types asked for by name; only references are cached here, never the
		/// module's own definitions.
		/// </summary>
		readonly Dictionary<string, ReferencedTypeInfo> _NamedReferences = new Dictionary<string, ReferencedTypeInfo>();
		IAssemblyNameInfo[] _ReferencedAssemblies;

		internal long FileSize;
		internal DateTime FileTime;

		public MetaDataScope(byte[] image, ScopeOptions options, string location)
		{
			_PEReader = new PEReader(ImmutableArray.Create(image));
			// An image with no CLI metadata is rejected here rather than at its first read.
			if (!_PEReader.HasMetadata)
				throw new BadImageFormatException("The file holds no .NET metadata.", location);
			_Reader = _PEReader.GetMetadataReader();
			_Options = options;
			_Location = location;
			_Provider = new SignatureTypeProvider(this);
		}

		internal MetadataReader Reader
		{
			get
			{
				if (_Reader == null)
					throw new ObjectDisposedException("IMetaDataScope", "The scope was closed.");
				return _Reader;
			}
		}
		internal SignatureTypeProvider Provider { get { return _Provider; } }

		public void Close(bool releaseData)
		{
			// Unregisters in either case, but only releaseData frees the reader; a second release
			// returns early because _PEReader is already null.
			ScopeManager.Unregister(this);
			if (!releaseData || _PEReader == null)
				return;
			_PEReader.Dispose();
			_PEReader = null;
			_Reader = null;
			_Types = null;
			_TypesByName = null;
			_Definitions.Clear();
			_References.Clear();
			_Methods.Clear();
			_NamedReferences.Clear();
		}

		public bool IsClosed { get { return _Reader == null; } }
		public IModuleInfo Module { get { return this; } }
		public string Location { get { return _Location; } }
		public ScopeOptions Options { get { return _Options; } }

		public IAssemblyInfo Assembly
		{
			get
			{
				// A module without an assembly row gives null, and the check runs again on each
				// call.
				if (_Assembly == null && Reader.IsAssembly)
					_Assembly = new AssemblyInfo(this, Reader.GetAssemblyDefinition());
				return _Assembly;
			}
		}

		internal IAssemblyNameInfo[] ReferencedAssemblies
		{
			get
			{
				if (_ReferencedAssemblies == null)
				{
					List<IAssemblyNameInfo> list = new List<IAssemblyNameInfo>();
					foreach (AssemblyReferenceHandle handle in Reader.AssemblyReferences)
						list.Add(GetAssemblyReference(handle));
					_ReferencedAssemblies = list.ToArray();
				}
				return _ReferencedAssemblies;
			}
		}

		internal IAssemblyNameInfo GetAssemblyReference(AssemblyReferenceHandle handle)
		{
			System.Reflection.Metadata.AssemblyReference reference = Reader.GetAssemblyReference(handle);
			byte[] key = Reader.GetBlobBytes(reference.PublicKeyOrToken);
			// A reference stores either a full public key, which has the flag and is reduced to
			// its token here, or the token itself.
			if ((reference.Flags & AssemblyFlags.PublicKey) != 0)
				key = AssemblyNameInfo.TokenOf(key);
			return new AssemblyNameInfo(Reader.GetString(reference.Name), reference.Version, Reader.GetString(reference.Culture), key);
		}

		string IModuleInfo.Name { get { return Reader.GetString(Reader.GetModuleDefinition().Name); } }
		Guid IModuleInfo.Mvid { get { return Reader.GetGuid(Reader.GetModuleDefinition().Mvid); } }

		ITypeInfo[] IModuleInfo.Types
		{
			get
			{
				if (_Types == null)
				{
					List<ITypeInfo> list = new List<ITypeInfo>();
					foreach (TypeDefinitionHandle handle in Reader.TypeDefinitions)
					{
						DefinedTypeInfo type = GetType(handle);
						// Leaves out the global type and any type the options filter away; the
						// list is built once and kept.
						if (!type.IsGlobalType && KeepsType(type))
							list.Add(type);
					}
					_Types = list.ToArray();
				}
				return _Types;
			}
		}

		public ITypeInfo FindType(string fullName)
		{
			if (_TypesByName == null)
			{
				// Built over every definition, filtered or not; when two definitions share a full
				// name, the first in table order wins.
				Dictionary<string, DefinedTypeInfo> byName = new Dictionary<string, DefinedTypeInfo>();
				foreach (TypeDefinitionHandle handle in Reader.TypeDefinitions)
				{
					DefinedTypeInfo type = GetType(handle);
					if (!byName.ContainsKey(type.FullName))
						byName.Add(type.FullName, type);
				}
				_TypesByName = byName;
			}
			DefinedTypeInfo found;
			// A null name gives null instead of reaching TryGetValue.
			return fullName != null && _TypesByName.TryGetValue(fullName, out found) ? found : null;
		}

		/// <summary>Whether the options keep an element of this visibility declared in the given type
		/// (null for a top-level type).</summary>
		internal bool Keeps(MetaDataVisibility visibility, ITypeInfo declaringType)
		{
			// None keeps everything; under any other option public, protected and protected
			// internal elements always stay, while internal, private and private protected ones
			// stay only under NoNonPublicElementsExceptInInner and only when declared in a type
			// that is itself nested.
			if (_Options == ScopeOptions.None)
				return true;
			if (visibility == MetaDataVisibility.Public || visibility == MetaDataVisibility.Protected || visibility == MetaDataVisibility.ProtectedInternal)
				return true;
			return (_Options & ScopeOptions.NoNonPublicElementsExceptInInner) != 0 && declaringType != null && declaringType.IsNested;
		}

		internal bool KeepsType(ITypeInfo type)
		{
			ITypeInfo parent = type.ParentType;
			if (parent == null)
				return Keeps(type.Visibility, null);
			// A nested type is kept only when every enclosing type is kept too; for example, a
			// public type inside an internal top-level type is dropped whenever the options drop
			// that internal type.
			return KeepsType(parent) && Keeps(type.Visibility, parent);
		}

		internal DefinedTypeInfo GetType(TypeDefinitionHandle handle)
		{
			DefinedTypeInfo type;
			if (!_Definitions.TryGetValue(handle, out type))
			{
				type = new DefinedTypeInfo(this, handle);
				_Definitions.Add(handle, type);
			}
			return type;
		}

		internal ITypeInfo GetType(TypeReferenceHandle handle, MetaDataTypeKind kind)
		{
			ReferencedTypeInfo type;
			if (!_References.TryGetValue(handle, out type))
			{
				System.Reflection.Metadata.TypeReference reference = Reader.GetTypeReference(handle);
				EntityHandle scope = reference.ResolutionScope;
				string name = Reader.GetString(reference.Name);
				// A nested reference is scoped by its enclosing type's reference, which is
				// resolved first with an unknown kind.
				if (scope.Kind == HandleKind.TypeReference)
					type = new ReferencedTypeInfo(GetType((TypeReferenceHandle)scope, MetaDataTypeKind.Unknown), name, kind);
				else
				{
					string ns = Reader.GetString(reference.Namespace);
					if (scope.Kind == HandleKind.ModuleDefinition)
					{
						// A reference into this very module names one of its own definitions.
						ITypeInfo own = FindType(ns.Length > 0 ? ns + "." + name : name);
						// An own definition found this way is returned without entering
						// _References, so the lookup repeats on each call.
						if (own != null)
							return own;
					}
					// Any scope other than an assembly reference, such as a module reference or
					// this module when no definition matched, is tied to this assembly, which is
					// null for a module without an assembly row.
					IAssemblyNameInfo assembly = scope.Kind == HandleKind.AssemblyReference ? GetAssemblyReference((AssemblyReferenceHandle)scope) : Assembly;
					type = new ReferencedTypeInfo(ns, name, assembly, kind);
				}
				_References.Add(handle, type);
			}
			// A reference first made with an unknown kind takes the kind of the first later
			// request that knows it; a known kind is never changed.
			if (type.Kind == MetaDataTypeKind.Unknown && kind != MetaDataTypeKind.Unknown)
				type.SetKind(kind);
			return type;
		}

		/// <summary>A type of the core library named by its namespace and name: this module's own
		/// definition when it is the core library, otherwise a reference to the core library.</summary>
		internal ITypeInfo GetCoreType(string ns, string name, MetaDataTypeKind kind)
		{
			string fullName = ns + "." + name;
			ReferencedTypeInfo type;
			if (_NamedReferences.TryGetValue(fullName, out type))
				return type;
			// A module that defines System.Object is taken as the core library itself, so its own
			// definition is returned and not cached; GetCoreType("System", "Int32", kind) then
			// gives the module's own System.Int32.
			if (FindType("System.Object") != null)
			{
				ITypeInfo own = FindType(fullName);
				if (own != null)
					return own;
			}
			IAssemblyNameInfo core = null;
			// The first reference bearing one of the core library names wins; when none matches,
			// the reference has a null assembly.
			foreach (IAssemblyNameInfo reference in ReferencedAssemblies)
				if (reference.Name == "mscorlib" || reference.Name == "System.Runtime" || reference.Name == "netstandard" || reference.Name == "System.Private.CoreLib")
				{
					core = reference;
					break;
				}
			type = new ReferencedTypeInfo(ns, name, core, kind);
			_NamedReferences.Add(fullName, type);
			return type;
		}

		internal DefinedMethodInfo GetMethod(MethodDefinitionHandle handle)
		{
			DefinedMethodInfo method;
			if (!_Methods.TryGetValue(handle, out method))
			{
				MethodDefinition definition = Reader.GetMethodDefinition(handle);
				// The declaring type object is made or found first, so the method shares it with
				// the type's other members.
				method = new DefinedMethodInfo(GetType(definition.GetDeclaringType()), handle);
				_Methods.Add(handle, method);
			}
			return method;
		}

		/// <summary>A type named by a TypeDef, TypeRef or TypeSpec handle outside a signature.</summary>
		internal ITypeInfo GetType(EntityHandle handle, GenericContext context)
		{
			if (handle.IsNil)
				return null;
			switch (handle.Kind)
			{
				case HandleKind.TypeDefinition:
					return GetType((TypeDefinitionHandle)handle);
				case HandleKind.TypeReference:
					return GetType((TypeReferenceHandle)handle, MetaDataTypeKind.Unknown);
				case HandleKind.TypeSpecification:
					// Type specifications are decoded afresh on every call with the given context,
					// not cached.
					return Reader.GetTypeSpecification((TypeSpecificationHandle)handle).DecodeSignature(_Provider, context);
			}
			// Any other handle kind gives null.
			return null;
		}

		internal IAttributeInfo[] GetAttributes(CustomAttributeHandleCollection handles, ITypeInfo declaringType)
		{
			List<IAttributeInfo> list = new List<IAttributeInfo>();
			foreach (CustomAttributeHandle handle in handles)
			{
				CustomAttribute attribute = Reader.GetCustomAttribute(handle);
				ITypeInfo type = null;
				// The attribute type is the constructor's declaring type: a definition in this
				// module, or the parent of a member reference decoded with an empty context.
				// Constructors of any other kind cause the attribute to be skipped.
				if (attribute.Constructor.Kind == HandleKind.MethodDefinition)
					type = GetType(Reader.GetMethodDefinition((MethodDefinitionHandle)attribute.Constructor).GetDeclaringType());
				else if (attribute.Constructor.Kind == HandleKind.MemberReference)
					type = GetType(Reader.GetMemberReference((MemberReferenceHandle)attribute.Constructor).Parent, GenericContext.Empty);
				if (type != null)
					list.Add(new AttributeInfo(this, attribute, type));
			}
			return list.ToArray();
		}

		internal object ReadConstant(ConstantHandle handle)
		{
			if (handle.IsNil)
				return null;
			Constant constant = Reader.GetConstant(handle);
			BlobReader blob = Reader.GetBlobReader(constant.Value);
			// The blob is read by the row's type code, giving that code's primitive value, or null
			// for a null-reference constant.
			return blob.ReadConstant(constant.TypeCode);
		}

		internal static MetaDataVisibility VisibilityOf(MethodAttributes attributes)
		{
			// Private and the unnamed private scope both fall through to Private.
			switch (attributes & MethodAttributes.MemberAccessMask)
			{
				case MethodAttributes.Public: return MetaDataVisibility.Public;
				case MethodAttributes.Family: return MetaDataVisibility.Protected;
				case MethodAttributes.FamORAssem: return MetaDataVisibility.ProtectedInternal;
				case MethodAttributes.Assembly: return MetaDataVisibility.Internal;
				case MethodAttributes.FamANDAssem: return MetaDataVisibility.PrivateProtected;
			}
			return MetaDataVisibility.Private;
		}

		internal static MetaDataVisibility VisibilityOf(FieldAttributes attributes)
		{
			// The field access values are the same numbers as the method ones.
			return VisibilityOf((MethodAttributes)(int)(attributes & FieldAttributes.FieldAccessMask));
		}
	}

	/// <summary>What a signature's generic parameter indexes stand for.</summary>
	internal sealed class GenericContext
	{
		/// <summary>
		/// Used where no generic parameters can be in scope, such as the parent of an attribute
		/// constructor.
		/// </summary>
		public static readonly GenericContext Empty = new GenericContext(null, null);
		public readonly ITypeInfo[] TypeParameters;
		public readonly ITypeInfo[] MethodParameters;

		public GenericContext(ITypeInfo[] typeParameters, ITypeInfo[] methodParameters)
		{
			// Null lists become empty arrays, so a context always has two arrays to index.
			TypeParameters = typeParameters ?? new ITypeInfo[0];
			MethodParameters = methodParameters ?? new ITypeInfo[0];
		}
	}

	internal class AssemblyNameInfo : IAssemblyNameInfo
	{
		readonly string _Name;
		readonly Version _Version;
		readonly string _Culture;
		readonly string _Token;

		/// <summary>
		/// The token is kept as lower-case hex, two digits per byte: bytes 0x0A, 0xFF give 0aff,
		/// and a null or empty token gives an empty string.
		/// </summary>
		public AssemblyNameInfo(string name, Version version, string culture, byte[] token)
		{
			_Name = name;
			_Version = version;
			_Culture = culture ?? string.Empty;
			StringBuilder text = new StringBuilder();
			if (token != null)
				foreach (byte b in token)
					text.Append(b.ToString("x2"));
			_Token = text.ToString();
		}

		/// <summary>The token of a public key: the last eight bytes of its SHA-1 hash, reversed.</summary>
		internal static byte[] TokenOf(byte[] publicKey)
		{
			if (publicKey == null || publicKey.Length == 0)
				return new byte[0];
			byte[] hash;
			// SHA-1 gives 20 bytes, so token[0] is hash[19] and token[7] is hash[12].
			using (SHA1 sha = SHA1.Create())
				hash = sha.ComputeHash(publicKey);
			byte[] token = new byte[8];
			for (int i = 0; i < 8; i++)
				token[i] = hash[hash.Length - 1 - i];
			return token;
		}

		public string Name { get { return _Name; } }
		public Version Version { get { return _Version; } }
		public string CultureName { get { return _Culture; } }
		public string PublicKeyToken { get { return _Token; } }
		public string FullName
		{
			get
			{
				// An empty culture prints as neutral and an empty token as null.
				return string.Format("{0}, Version={1}, Culture={2}, PublicKeyToken={3}", _Name, _Version,
					_Culture.Length > 0 ? _Culture : "neutral", _Token.Length > 0 ? _Token : "null");
			}
		}
		public override string ToString()
		{
			return FullName;
		}
	}

	internal sealed class AssemblyInfo : AssemblyNameInfo, IAssemblyInfo
	{
		readonly MetaDataScope _Scope;
		readonly CustomAttributeHandleCollection _AttributeHandles;
		IAttributeInfo[] _Attributes;

		/// <summary>
		/// An assembly row holds the full public key, so it is always reduced to its token here; an
		/// assembly without a key gets an empty token.
		/// </summary>
		public AssemblyInfo(MetaDataScope scope, AssemblyDefinition definition)
			: base(scope.Reader.GetString(definition.Name), definition.Version, scope.Reader.GetString(definition.Culture),
				TokenOf(scope.Reader.GetBlobBytes(definition.PublicKey)))
		{
			_Scope = scope;
			_AttributeHandles = definition.GetCustomAttributes();
		}

		/// <summary>
		/// Shares the scope's list, built on first use.
		/// </summary>
		public IAssemblyNameInfo[] ReferencedAssemblies { get { return _Scope.ReferencedAssemblies; } }

		public IAttributeInfo[] Attributes
		{
			get
			{
				if (_Attributes == null)
					_Attributes = _Scope.GetAttributes(_AttributeHandles, null);
				return _Attributes;
			}
		}
	}
}
