/*
 * Converts library metadata into LiteMetaData* element trees. MetaDataItem holds what one name
 * resolves to and can list a type's members in a fixed order. BuildType places a type element in a
 * collector, under its namespace or inside its parent type, building missing parents first.
 * BuildTypeChildren then takes a member array, such as the one MetaDataItem.Members returns, and
 * adds the built members to a type, with BuildMember setting each one's visibility, attributes and
 * specifiers. Type references are built recursively through BuildTypeReference,
 * BuildNamedReference and BuildNamespaceReference, and every name passes through Intern.
 */
using System;
using System.Collections;
using DevExpress.ZenmeRix.MetaData;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// What MetaDataAssemblyContext finds under one name: a namespace (its top-level types and child
	/// namespace names) or a type (its nested types with its members, in Members).
	/// </summary>
	internal class MetaDataItem
	{
		/// <summary>
		/// Set to true only by the namespace constructor; a type item keeps false here and null in
		/// Types and Namespaces.
		/// </summary>
		readonly bool _IsNamespace;
		readonly ITypeInfo _Type;
		readonly ITypeInfo[] _Types;
		readonly string[] _Namespaces;
		readonly ITypeInfo[] _NestedTypes;

		/// <summary>
		/// Null arrays become empty, so a namespace item never returns null from Types or
		/// Namespaces.
		/// </summary>
		public MetaDataItem(ITypeInfo[] types, string[] namespaces)
		{
			_IsNamespace = true;
			_Types = types ?? new ITypeInfo[0];
			_Namespaces = namespaces ?? new string[0];
		}
		/// <summary>
		/// A null nestedTypes becomes empty so Members can call AddRange on it without a check.
		/// </summary>
		public MetaDataItem(ITypeInfo type, ITypeInfo[] nestedTypes)
		{
			_Type = type;
			_NestedTypes = nestedTypes ?? new ITypeInfo[0];
		}

		public bool IsNamespace { get { return _IsNamespace; } }
		public ITypeInfo Type { get { return _Type; } }
		public ITypeInfo[] Types { get { return _Types; } }
		public string[] Namespaces { get { return _Namespaces; } }
		/// <summary>
		/// A type's nested types, then its constructors, methods (property and event accessors left
		/// out), fields, properties and events; empty for a namespace.
		/// </summary>
		public object[] Members
		{
			get
			{
				ArrayList result = new ArrayList();
				// A namespace item has no _Type, so it returns an empty array.
				if (_Type == null)
					return result.ToArray();
				result.AddRange(_NestedTypes);
				// Used as a set of accessor methods keyed by the method objects, so methods are
				// matched by the Hashtable's key equality.
				Hashtable accessors = new Hashtable();
				foreach (IPropertyInfo property in _Type.Properties)
				{
					AddAccessor(accessors, property.GetMethod);
					AddAccessor(accessors, property.SetMethod);
				}
				foreach (IEventInfo anEvent in _Type.Events)
				{
					AddAccessor(accessors, anEvent.AddMethod);
					AddAccessor(accessors, anEvent.RemoveMethod);
					AddAccessor(accessors, anEvent.RaiseMethod);
				}
				result.AddRange(_Type.Constructors);
				// An accessor such as a property getter was collected from Properties above and is
				// skipped here; an ordinary method stays.
				foreach (IMethodInfo method in _Type.Methods)
					if (!accessors.ContainsKey(method))
						result.Add(method);
				result.AddRange(_Type.Fields);
				result.AddRange(_Type.Properties);
				result.AddRange(_Type.Events);
				return result.ToArray();
			}
		}
		/// <summary>
		/// Skips null, such as a missing setter or raise method; the ContainsKey check keeps
		/// Hashtable.Add from throwing when one method is seen twice.
		/// </summary>
		static void AddAccessor(Hashtable accessors, IMethodInfo method)
		{
			if (method != null && !accessors.ContainsKey(method))
				accessors.Add(method, method);
		}
	}

	/// <summary>
	/// Builds LiteMetaData* elements from a library's metadata: a type with its generics, ancestors
	/// and attributes (BuildType), then its members with their parameters (BuildTypeChildren).
	/// </summary>
	internal class LiteMetaDataConverter
	{
		/// <summary>
		/// Compared against FullName to leave out the implicit base class, detect void returns and
		/// mark extension methods.
		/// </summary>
		const string STR_Object = "System.Object";
		const string STR_Void = "System.Void";
		const string STR_ExtensionAttribute = "System.Runtime.CompilerServices.ExtensionAttribute";

		GlobalStringStorage _Strings;

		public LiteMetaDataConverter(GlobalStringStorage strings)
		{
			_Strings = strings;
		}

		/// <summary>
		/// Null gives an empty string, so element constructors always get a string; other values go
		/// to GlobalStringStorage.Intern.
		/// </summary>
		string Intern(string value)
		{
			if (value == null)
				return string.Empty;
			return GlobalStringStorage.Intern(value);
		}

		#region Types
		/// <summary>
		/// A top-level type goes into its namespace in the collector (a type of the same name already
		/// there is returned instead); a nested type goes into its parent's members, the parent being
		/// found in the collector or built first.
		/// </summary>
		public IElement BuildType(IElementCollection collector, ITypeInfo type)
		{
			// Returns null when there is nothing to place or nowhere to place it.
			if (collector == null || type == null)
				return null;
			if (type.IsNested)
			{
				// For A.B.C with none of them in the collector, building C builds B, which builds
				// A, so each parent is in place before its child is added.
				ITypeInfo parentType = type.ParentType;
				LiteMetaDataTypeElement parent = LiteModelUtils.FindElementByFullName(collector, MetaDataUtils.GetFullTypeName(parentType), true) as LiteMetaDataTypeElement;
				if (parent == null)
					parent = BuildType(collector, parentType) as LiteMetaDataTypeElement;
				// If the parent can't be found or built, the nested type is dropped.
				if (parent == null)
					return null;
				// AddNestedType may return an element already there instead of the new one.
				return AddNestedType(parent, CreateTypeElement(type));
			}
			LiteMetaDataTypeElement element = CreateTypeElement(type);
			if (element == null)
				return null;
			string ns = type.Namespace;
			// A type in the global namespace goes to the collector's root, deduplicated by its
			// signature part; any other type is placed under its namespace.
			if (string.IsNullOrEmpty(ns))
			{
				IElement old = LiteModelUtils.FindElement(collector, LiteModelUtils.GetSignaturePart(element), true);
				if (old != null)
					return old;
				collector.Add(element);
				return element;
			}
			return LiteModelUtils.PlaceElementToCollector(collector, ns, element);
		}

		LiteMetaDataTypeElement AddNestedType(LiteMetaDataTypeElement parent, LiteMetaDataTypeElement element)
		{
			if (element == null)
				return null;
			// Matching by signature part lets BuildType and BuildTypeChildren reuse one element
			// for the same nested type.
			LiteMetaDataTypeElement old = LiteModelUtils.FindElement(parent.Members, LiteModelUtils.GetSignaturePart(element), true) as LiteMetaDataTypeElement;
			if (old != null)
				return old;
			parent.AddMember(element);
			return element;
		}

		/// <summary>
		/// The type's element without members: kind, name (arity cut off), visibility, specifiers,
		/// attributes, its own type parameters and its ancestors.
		/// </summary>
		LiteMetaDataTypeElement CreateTypeElement(ITypeInfo type)
		{
			string name = Intern(LiteModelUtils.RemoveSignaturePart(type.Name));
			LiteMetaDataTypeElement element;
			switch (type.Kind)
			{
				case MetaDataTypeKind.Struct:
					element = new LiteMetaDataStructElement(name);
					break;
				case MetaDataTypeKind.Interface:
					element = new LiteMetaDataInterfaceElement(name);
					break;
				case MetaDataTypeKind.Enum:
					element = new LiteMetaDataEnumerationElement(name);
					break;
				case MetaDataTypeKind.Delegate:
					element = CreateDelegateElement(type, name);
					break;
				case MetaDataTypeKind.Module:
					element = new LiteMetaDataModuleElement(name);
					break;
				// Class and any kind not listed above become a class element.
				default:
					element = new LiteMetaDataClassElement(name);
					break;
			}
			element.Visibility = GetVisibility(type.Visibility);
			// A static class is marked static only and doesn't also get abstract or sealed.
			if (type.Kind == MetaDataTypeKind.Class)
			{
				if (type.IsStatic)
					element.IsStatic = true;
				else
				{
					element.IsAbstract = type.IsAbstract;
					element.IsSealed = type.IsSealed;
				}
			}
			AddAttributes(element, type.Attributes);
			ITypeInfo[] parameters = type.GenericArguments;
			// For Outer<T>.Inner<U>, GenericArguments is [T, U] and the start is 1, so only U is
			// added to Inner.
			for (int i = GetOwnArityStart(type); i < parameters.Length; i++)
				element.AddTypeParameter(new LiteMetaDataTypeParameterElement(Intern(parameters[i].Name)));
			if (type.Kind == MetaDataTypeKind.Class)
			{
				ITypeInfo baseType = type.BaseType;
				// An object base is left out, so a class without an explicit base gets no primary
				// ancestor; only classes get one.
				if (baseType != null && baseType.FullName != STR_Object)
					element.SetPrimaryAncestor(BuildTypeReference(baseType));
			}
			// Enums, delegates and modules get no secondary ancestors.
			if (type.Kind == MetaDataTypeKind.Class || type.Kind == MetaDataTypeKind.Struct || type.Kind == MetaDataTypeKind.Interface)
				foreach (ITypeInfo anInterface in type.Interfaces)
					element.AddSecondaryAncestor(BuildTypeReference(anInterface));
			return element;
		}

		/// <summary>A delegate takes its return type and parameters from its Invoke method.</summary>
		LiteMetaDataDelegateElement CreateDelegateElement(ITypeInfo type, string name)
		{
			IMethodInfo invoke = null;
			// The first method named Invoke is used.
			foreach (IMethodInfo method in type.Methods)
				if (method.Name == "Invoke")
				{
					invoke = method;
					break;
				}
			// Without Invoke the delegate has neither a return type nor parameters.
			if (invoke == null)
				return new LiteMetaDataDelegateElement(name, null);
			LiteMetaDataDelegateElement result = new LiteMetaDataDelegateElement(name, BuildReturnType(invoke.ReturnType));
			foreach (IParameterInfo parameter in invoke.Parameters)
				result.AddParameter(BuildParameter(parameter));
			return result;
		}

		/// <summary>
		/// Where a type's own generic parameters start: a nested type repeats its parents' first.
		/// </summary>
		static int GetOwnArityStart(ITypeInfo type)
		{
			if (!type.IsNested)
				return 0;
			return GetTotalArity(type.ParentType);
		}
		static int GetTotalArity(ITypeInfo type)
		{
			if (type == null)
				return 0;
			// A generic definition gives its argument count directly; otherwise the backtick
			// suffixes are summed up the parent chain, so a non-definition Outer`1+Inner`1 gives 1
			// + 1 = 2.
			if (type.IsDefinition && type.GenericArguments.Length > 0)
				return type.GenericArguments.Length;
			int result = GetNameArity(type.Name);
			if (type.IsNested)
				result += GetTotalArity(type.ParentType);
			return result;
		}
		static int GetNameArity(string name)
		{
			if (name == null)
				return 0;
			// "Dictionary`2" gives 2; a name without a backtick, or with a non-numeric suffix,
			// gives 0.
			int index = name.IndexOf('`');
			int result;
			if (index < 0 || !int.TryParse(name.Substring(index + 1), out result))
				return 0;
			return result;
		}
		#endregion

		#region Members
		/// <summary>
		/// Adds the members (nested types, constructors, methods, fields, properties, events) to the
		/// type; with a filter, only the members it accepts. A nested type already among the members
		/// is kept. A delegate takes none: its Invoke method gave its type and parameters.
		/// </summary>
		public void BuildTypeChildren(LiteMetaDataTypeElement type, object[] members, IElementFilter filter)
		{
			if (type == null || members == null || type is LiteMetaDataDelegateElement)
				return;
			// Interface members are forced Public with no specifiers; enum fields become enum
			// values.
			bool isInterface = type is LiteMetaDataInterfaceElement;
			bool isEnum = type is LiteMetaDataEnumerationElement;
			foreach (object member in members)
			{
				if (member is ITypeInfo)
				{
					// The nested type gets no members of its own here; the filter judges it before
					// it is added.
					LiteMetaDataTypeElement nested = CreateTypeElement((ITypeInfo)member);
					if (filter != null && !filter.Apply(nested))
						continue;
					// If a nested type with the same signature part is already a member, that one
					// stays and this one is discarded.
					AddNestedType(type, nested);
					continue;
				}
				LiteMetaDataMemberElement element = BuildMember(type, member, isInterface, isEnum);
				// Null comes back for a member of an unknown kind and for a non-literal enum
				// field.
				if (element == null)
					continue;
				if (filter != null && !filter.Apply(element))
					continue;
				type.AddMember(element);
			}
		}

		LiteMetaDataMemberElement BuildMember(LiteMetaDataTypeElement type, object member, bool isInterface, bool isEnum)
		{
			LiteMetaDataMemberElement result = null;
			IMemberInfo info = member as IMemberInfo;
			if (member is IMethodInfo)
				result = BuildMethod(type, (IMethodInfo)member);
			else if (member is IFieldInfo)
				result = BuildField((IFieldInfo)member, isEnum);
			else if (member is IPropertyInfo)
				result = BuildProperty((IPropertyInfo)member);
			else if (member is IEventInfo)
				result = BuildEvent((IEventInfo)member);
			if (result == null)
				return null;
			// Interface members are Public whatever the metadata reports.
			result.Visibility = isInterface ? MemberVisibility.Public : GetVisibility(info.Visibility);
			AddAttributes(result, info.Attributes);
			if (!isInterface)
				SetSpecifiers(result, member);
			return result;
		}

		LiteMetaDataMemberElement BuildMethod(LiteMetaDataTypeElement type, IMethodInfo method)
		{
			LiteMetaDataMethodElement result;
			// A constructor is named after the type element rather than the method's metadata
			// name.
			if (method.IsConstructor)
				result = new LiteMetaDataConstructorElement(type.Name);
			else if (method.ReturnType == null || method.ReturnType.FullName == STR_Void)
				result = new LiteMetaDataProcedureElement(Intern(method.Name));
			else
				result = new LiteMetaDataFunctionElement(Intern(method.Name), BuildTypeReference(method.ReturnType));
			// op_Implicit and op_Explicit are flagged as casts as well; other op_ methods are only
			// class operators.
			if (method.IsSpecialName && method.Name.StartsWith("op_"))
			{
				result.IsClassOperator = true;
				result.IsImplicitCast = method.Name == "op_Implicit";
				result.IsExplicitCast = method.Name == "op_Explicit";
			}
			foreach (ITypeInfo parameter in method.GenericArguments)
				result.AddTypeParameter(new LiteMetaDataTypeParameterElement(Intern(parameter.Name)));
			foreach (IParameterInfo parameter in method.Parameters)
				result.AddParameter(BuildParameter(parameter));
			// Constructors skip the extension check; other methods are marked by
			// ExtensionAttribute.
			if (!method.IsConstructor)
				result.SetExtension(HasAttribute(method.Attributes, STR_ExtensionAttribute));
			return result;
		}

		/// <summary>An enum's values become enum elements; its instance value field is left out.</summary>
		LiteMetaDataMemberElement BuildField(IFieldInfo field, bool isEnum)
		{
			if (isEnum)
			{
				if (!field.IsLiteral)
					return null;
				return new LiteMetaDataEnumElement(Intern(field.Name));
			}
			return new LiteMetaDataFieldElement(Intern(field.Name), BuildTypeReference(field.FieldType));
		}

		LiteMetaDataMemberElement BuildProperty(IPropertyInfo property)
		{
			IParameterInfo[] parameters = property.Parameters;
			// A null or empty parameter list gives a plain property; otherwise an indexer carrying
			// those parameters.
			if (parameters == null || parameters.Length == 0)
				return new LiteMetaDataPropertyElement(Intern(property.Name), BuildTypeReference(property.PropertyType));
			LiteMetaDataIndexerPropertyElement result = new LiteMetaDataIndexerPropertyElement(Intern(property.Name), BuildTypeReference(property.PropertyType));
			foreach (IParameterInfo parameter in parameters)
				result.AddParameter(BuildParameter(parameter));
			return result;
		}

		LiteMetaDataMemberElement BuildEvent(IEventInfo anEvent)
		{
			return new LiteMetaDataEventElement(Intern(anEvent.Name), BuildTypeReference(anEvent.EventType));
		}

		/// <summary>
		/// Static, abstract, virtual, override, sealed and extern as C# shows them; a property or an
		/// event takes them from its accessor, a const field is const only.
		/// </summary>
		static void SetSpecifiers(LiteMetaDataMemberElement element, object member)
		{
			IFieldInfo field = member as IFieldInfo;
			if (field != null)
			{
				// A literal field gets IsConst and skips the static flag.
				if (field.IsLiteral)
					element.IsConst = true;
				else
					element.IsStatic = field.IsStatic;
				return;
			}
			IMethodInfo method = member as IMethodInfo;
			// A property uses its getter, else its setter; an event its add method, else its
			// remove method; with neither, no specifiers are set.
			if (member is IPropertyInfo)
				method = ((IPropertyInfo)member).GetMethod ?? ((IPropertyInfo)member).SetMethod;
			else if (member is IEventInfo)
				method = ((IEventInfo)member).AddMethod ?? ((IEventInfo)member).RemoveMethod;
			if (method == null)
				return;
			element.IsStatic = method.IsStatic;
			element.IsExtern = method.IsExtern;
			// Constructors and non-virtual methods stop after static and extern.
			if (method.IsConstructor || !method.IsVirtual)
				return;
			element.IsAbstract = method.IsAbstract;
			element.IsOverride = method.IsOverride;
			// Virtual non-final non-override gives virtual; override plus final gives override and
			// sealed; abstract gives abstract only; virtual and final without override gives none
			// of virtual, override or sealed.
			element.IsVirtual = !method.IsOverride && !method.IsAbstract && !method.IsFinal;
			element.IsSealed = method.IsOverride && method.IsFinal;
		}

		LiteMetaDataParameterElement BuildParameter(IParameterInfo parameter)
		{
			LiteMetaDataTypeReferenceExpression type = BuildTypeReference(parameter.ParameterType);
			string name = Intern(parameter.Name);
			LiteMetaDataParameterElement result;
			// Either an optional flag or a default value gives the optional parameter element.
			if (parameter.IsOptional || parameter.HasDefaultValue)
				result = new LiteMetaDataOptionalParameterElement(name, type);
			else
				result = new LiteMetaDataParameterElement(name, type);
			// Out is checked before Ref, so a parameter that reports both is Out; ParamArray
			// applies only when neither is set.
			if (parameter.IsOut)
				result.Direction = ArgumentDirection.Out;
			else if (parameter.IsRef)
				result.Direction = ArgumentDirection.Ref;
			else if (parameter.IsParams)
				result.Direction = ArgumentDirection.ParamArray;
			else
				result.Direction = ArgumentDirection.In;
			foreach (IAttributeInfo attribute in parameter.Attributes)
				result.AddAttribute(BuildAttribute(attribute));
			return result;
		}
		#endregion

		#region Attributes
		void AddAttributes(LiteMetaDataMemberElement element, IAttributeInfo[] attributes)
		{
			if (attributes == null)
				return;
			foreach (IAttributeInfo attribute in attributes)
				element.AddAttribute(BuildAttribute(attribute));
		}

		/// <summary>Named by its type's name, qualified by the namespace (or the enclosing type).</summary>
		LiteMetaDataAttributeElement BuildAttribute(IAttributeInfo attribute)
		{
			ITypeInfo type = attribute.AttributeType;
			if (type == null)
				return null;
			// System.ObsoleteAttribute gives ObsoleteAttribute qualified by System; a nested
			// attribute type is qualified by its parent, built with no type arguments.
			LiteMetaDataTypeReferenceExpression qualifier = type.IsNested ? BuildNamedReference(type.ParentType, null) : BuildNamespaceReference(type.Namespace);
			return new LiteMetaDataAttributeElement(Intern(type.Name), qualifier);
		}

		static bool HasAttribute(IAttributeInfo[] attributes, string fullName)
		{
			if (attributes == null)
				return false;
			foreach (IAttributeInfo attribute in attributes)
				if (attribute.AttributeType != null && attribute.AttributeType.FullName == fullName)
					return true;
			return false;
		}
		#endregion

		#region Type references
		/// <summary>A return type; void gives null.</summary>
		LiteMetaDataTypeReferenceExpression BuildReturnType(ITypeInfo type)
		{
			if (type == null || type.FullName == STR_Void)
				return null;
			return BuildTypeReference(type);
		}

		/// <summary>
		/// "System.Collections.Generic.List`1[System.Int32]" gives List&lt;Int32&gt; qualified by
		/// Generic, Collections and System; an array wraps its element's reference; a by-ref type
		/// gives its element's (the parameter keeps the direction); a generic parameter its name.
		/// </summary>
		public LiteMetaDataTypeReferenceExpression BuildTypeReference(ITypeInfo type)
		{
			if (type == null)
				return null;
			// A by-ref Int32 gives Int32; an Int32[,] gives an array reference of rank 2 around
			// Int32.
			if (type.IsByRef && type.ElementType != null)
				return BuildTypeReference(type.ElementType);
			if (type.IsArray && type.ElementType != null)
				return new LiteMetaDataArrayTypeReferenceExpression(BuildTypeReference(type.ElementType), (ushort)type.ArrayRank);
			if (type.IsGenericParameter)
				return new LiteMetaDataSimpleTypeReferenceExpression(Intern(type.Name));
			ITypeInfo definition = type;
			ITypeInfo[] arguments = null;
			// A constructed List<Int32> is named by its definition List`1 with arguments [Int32];
			// a definition passes its own parameters as arguments.
			if (type.IsGenericType)
			{
				if (!type.IsGenericTypeDefinition && type.GenericTypeDefinition != null)
					definition = type.GenericTypeDefinition;
				arguments = type.GenericArguments;
			}
			return BuildNamedReference(definition, arguments);
		}

		/// <summary>
		/// A named type's reference: its parents' (taking their share of the arguments) or its
		/// namespace's as qualifier, its own arguments as type arguments.
		/// </summary>
		LiteMetaDataTypeReferenceExpression BuildNamedReference(ITypeInfo type, ITypeInfo[] arguments)
		{
			if (type == null)
				return null;
			LiteMetaDataTypeReferenceExpression qualifier;
			int start = 0;
			if (type.IsNested && type.ParentType != null)
			{
				// For Outer<Int32>.Inner<String>, arguments are [Int32, String] and start is 1, so
				// the parent gets [Int32] and Inner gets String alone.
				start = GetTotalArity(type.ParentType);
				ITypeInfo[] parentArguments = null;
				// If there are fewer arguments than the parent's share, the parent is built
				// without any.
				if (arguments != null && start > 0 && arguments.Length >= start)
				{
					parentArguments = new ITypeInfo[start];
					Array.Copy(arguments, parentArguments, start);
				}
				qualifier = BuildNamedReference(type.ParentType, parentArguments);
			}
			else
				qualifier = BuildNamespaceReference(type.Namespace);
			string name = Intern(LiteModelUtils.RemoveSignaturePart(type.Name));
			// No arguments beyond the parents' share gives a reference without type arguments,
			// plain or qualified.
			if (arguments == null || arguments.Length <= start)
			{
				if (qualifier == null)
					return new LiteMetaDataSimpleTypeReferenceExpression(name);
				return new LiteMetaDataQualifiedTypeReferenceExpression(name, qualifier);
			}
			LiteMetaDataTypeReferenceExpression result;
			if (qualifier == null)
				result = new LiteMetaDataSimpleGenericTypeReferenceExpression(name);
			else
				result = new LiteMetaDataQualifiedGenericTypeReferenceExpression(name, qualifier);
			for (int i = start; i < arguments.Length; i++)
				result.AddTypeArgument(BuildTypeReference(arguments[i]));
			return result;
		}

		/// <summary>"A.B.C" gives C qualified by B qualified by A; an empty namespace gives null.</summary>
		LiteMetaDataTypeReferenceExpression BuildNamespaceReference(string ns)
		{
			if (string.IsNullOrEmpty(ns))
				return null;
			LiteMetaDataTypeReferenceExpression result = null;
			// Each later part wraps the reference built so far as its qualifier.
			foreach (string part in ns.Split(MetaDataUtils.NameSeparator))
			{
				if (result == null)
					result = new LiteMetaDataSimpleTypeReferenceExpression(Intern(part));
				else
					result = new LiteMetaDataQualifiedTypeReferenceExpression(Intern(part), result);
			}
			return result;
		}
		#endregion

		/// <summary>
		/// Private and any value not listed map to Private.
		/// </summary>
		static MemberVisibility GetVisibility(MetaDataVisibility visibility)
		{
			switch (visibility)
			{
				case MetaDataVisibility.Public:
					return MemberVisibility.Public;
				case MetaDataVisibility.Protected:
					return MemberVisibility.Protected;
				case MetaDataVisibility.ProtectedInternal:
					return MemberVisibility.ProtectedInternal;
				case MetaDataVisibility.Internal:
					return MemberVisibility.Internal;
				default:
					return MemberVisibility.Private;
			}
		}
	}
}
