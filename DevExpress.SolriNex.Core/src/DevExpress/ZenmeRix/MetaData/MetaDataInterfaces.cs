using System;

namespace DevExpress.ZenmeRix.MetaData
{
	/// <summary>What a scope leaves out of a library. Zero reads everything.</summary>
	[Flags]
	public enum ScopeOptions
	{
		None = 0,
		/// <summary>Types and members that no other assembly can reach (private, internal, private
		/// protected) are left out.</summary>
		NoNonPublicElements = 1,
		/// <summary>As NoNonPublicElements, except for elements declared inside nested (inner)
		/// types, which are all kept.</summary>
		NoNonPublicElementsExceptInInner = 2
	}

	public enum MetaDataTypeKind
	{
		/// <summary>A type named by reference only, whose kind the reference does not tell.</summary>
		Unknown,
		Class,
		Struct,
		Interface,
		Enum,
		Delegate,
		/// <summary>A VB module: a class marked with StandardModuleAttribute.</summary>
		Module
	}

	public enum MetaDataVisibility
	{
		Private,
		PrivateProtected,
		Internal,
		Protected,
		ProtectedInternal,
		Public
	}

	/// <summary>One opened library.</summary>
	public interface IMetaDataScope
	{
		/// <summary>Unregisters the scope from ScopeManager; when releaseData is true the image and
		/// everything read from it are dropped too, and the scope can no longer be read.</summary>
		void Close(bool releaseData);
		IModuleInfo Module { get; }
		/// <summary>Null for a module without an assembly manifest.</summary>
		IAssemblyInfo Assembly { get; }
		string Location { get; }
		ScopeOptions Options { get; }
		bool IsClosed { get; }
	}

	public interface IModuleInfo
	{
		string Name { get; }
		Guid Mvid { get; }
		/// <summary>Every type the module defines that the scope options keep, nested ones included
		/// (IsNested, ParentType); the module's global type is left out.</summary>
		ITypeInfo[] Types { get; }
		/// <summary>A defined type by its full name ("Ns.Outer+Inner"), or null.</summary>
		ITypeInfo FindType(string fullName);
	}

	public interface IAssemblyNameInfo
	{
		string Name { get; }
		Version Version { get; }
		/// <summary>Empty for a neutral culture.</summary>
		string CultureName { get; }
		/// <summary>Lower-case hex, or empty when the assembly is not signed.</summary>
		string PublicKeyToken { get; }
		/// <summary>"Name, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null".</summary>
		string FullName { get; }
	}

	public interface IAssemblyInfo : IAssemblyNameInfo
	{
		IAssemblyNameInfo[] ReferencedAssemblies { get; }
		IAttributeInfo[] Attributes { get; }
	}

	/// <summary>A type as metadata names it: a definition of the scope, a reference to another
	/// assembly's type, or one built from others (array, by-ref, pointer, generic instance), or a
	/// generic parameter. Names follow reflection: "List`1", "Ns.Outer+Inner", "Int32[]", "Int32&amp;".</summary>
	public interface ITypeInfo
	{
		string Name { get; }
		string Namespace { get; }
		string FullName { get; }
		MetaDataTypeKind Kind { get; }
		MetaDataVisibility Visibility { get; }
		bool IsAbstract { get; }
		bool IsSealed { get; }
		/// <summary>Abstract and sealed: a C# static class.</summary>
		bool IsStatic { get; }

		/// <summary>True when the scope defines the type; false for references and built types.</summary>
		bool IsDefinition { get; }
		/// <summary>The assembly that defines the type, as far as the metadata tells; null when unknown.</summary>
		IAssemblyNameInfo DefiningAssembly { get; }

		bool IsNested { get; }
		ITypeInfo ParentType { get; }

		bool HasElementType { get; }
		ITypeInfo ElementType { get; }
		bool IsArray { get; }
		int ArrayRank { get; }
		bool IsByRef { get; }
		bool IsPointer { get; }

		bool IsGenericType { get; }
		bool IsGenericTypeDefinition { get; }
		ITypeInfo GenericTypeDefinition { get; }
		/// <summary>A definition's own generic parameters, or an instance's arguments.</summary>
		ITypeInfo[] GenericArguments { get; }

		bool IsGenericParameter { get; }
		int GenericParameterPosition { get; }
		/// <summary>The generic method that declares this parameter, null for a type's parameter.</summary>
		IMethodInfo DeclaringMethod { get; }
		ITypeInfo[] GenericParameterConstraints { get; }
		bool HasReferenceTypeConstraint { get; }
		bool HasValueTypeConstraint { get; }
		bool HasDefaultConstructorConstraint { get; }
		bool IsCovariant { get; }
		bool IsContravariant { get; }

		ITypeInfo BaseType { get; }
		ITypeInfo[] Interfaces { get; }
		ITypeInfo[] NestedTypes { get; }
		IMethodInfo[] Constructors { get; }
		/// <summary>Methods other than constructors, accessors and operators included (IsSpecialName).</summary>
		IMethodInfo[] Methods { get; }
		IFieldInfo[] Fields { get; }
		IPropertyInfo[] Properties { get; }
		IEventInfo[] Events { get; }
		IAttributeInfo[] Attributes { get; }
	}

	public interface IMemberInfo
	{
		string Name { get; }
		ITypeInfo DeclaringType { get; }
		MetaDataVisibility Visibility { get; }
		bool IsStatic { get; }
		bool IsSpecialName { get; }
		IAttributeInfo[] Attributes { get; }
	}

	public interface IMethodInfo : IMemberInfo
	{
		bool IsConstructor { get; }
		bool IsAbstract { get; }
		bool IsVirtual { get; }
		/// <summary>Virtual and reusing its base's slot.</summary>
		bool IsOverride { get; }
		/// <summary>Sealed: final.</summary>
		bool IsFinal { get; }
		/// <summary>Implemented outside IL (P/Invoke or internal call).</summary>
		bool IsExtern { get; }
		ITypeInfo ReturnType { get; }
		IParameterInfo[] Parameters { get; }
		/// <summary>The method's own generic parameters.</summary>
		ITypeInfo[] GenericArguments { get; }
		bool IsGenericMethodDefinition { get; }
	}

	public interface IFieldInfo : IMemberInfo
	{
		ITypeInfo FieldType { get; }
		/// <summary>A const (or an enum member).</summary>
		bool IsLiteral { get; }
		bool IsInitOnly { get; }
		bool HasConstant { get; }
		object ConstantValue { get; }
	}

	public interface IPropertyInfo : IMemberInfo
	{
		ITypeInfo PropertyType { get; }
		IMethodInfo GetMethod { get; }
		IMethodInfo SetMethod { get; }
		/// <summary>An indexer's parameters, empty for a plain property.</summary>
		IParameterInfo[] Parameters { get; }
	}

	public interface IEventInfo : IMemberInfo
	{
		ITypeInfo EventType { get; }
		IMethodInfo AddMethod { get; }
		IMethodInfo RemoveMethod { get; }
		IMethodInfo RaiseMethod { get; }
	}

	public interface IParameterInfo
	{
		string Name { get; }
		int Position { get; }
		ITypeInfo ParameterType { get; }
		bool IsIn { get; }
		/// <summary>By reference and marked out only.</summary>
		bool IsOut { get; }
		bool IsRef { get; }
		bool IsOptional { get; }
		/// <summary>Marked with ParamArrayAttribute.</summary>
		bool IsParams { get; }
		bool HasDefaultValue { get; }
		object DefaultValue { get; }
		IAttributeInfo[] Attributes { get; }
	}

	public interface IAttributeInfo
	{
		ITypeInfo AttributeType { get; }
		/// <summary>Positional arguments first (Name null), then named ones.</summary>
		IAttributeArgumentInfo[] Arguments { get; }
	}

	public interface IAttributeArgumentInfo
	{
		/// <summary>Null for a positional argument.</summary>
		string Name { get; }
		bool IsField { get; }
		ITypeInfo Type { get; }
		/// <summary>A primitive, a string, an ITypeInfo for a typeof, an enum's underlying value,
		/// or an object[] for an array; null for null.</summary>
		object Value { get; }
	}
}
