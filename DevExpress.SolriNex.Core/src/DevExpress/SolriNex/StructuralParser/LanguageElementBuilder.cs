/*
 * Converts Visual Studio code-model elements (EnvDTE CodeElement objects) into the parser's
 * LanguageElement tree. Each code element goes through CreateAppropriateLanguageElement, which
 * copies its name, type text and access level into a new node. ToLanguageElement then attaches a
 * source range when the element lies in the project, and BuildChildren adds child nodes from the
 * members that a code-model service reports. Methods, properties and variables are returned
 * without their children being built. CompleteElement adds only those children that are not yet
 * present, comparing name, element kind and, for methods and properties, signature. EnvDTE
 * collections are read with 1-based indexes throughout.
 */
using System;
using EnvDTE;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Static-only helper; the private constructor keeps instances from being created.
	/// </summary>
	public class LanguageElementBuilder
	{
		/// <summary>
		/// Used by GetNamespaceFullName to cut the last segment off a namespace's full name.
		/// </summary>
		private const char CHAR_Separator = '.';

		private LanguageElementBuilder() { }

		#region  Private Members
		/// <summary>
		/// Translates EnvDTE access flags into MemberVisibility. Both the project-plus-protected
		/// combination and AssemblyOrFamily map to ProtectedInternal, and any other value,
		/// including other flag combinations, yields Illegal.
		/// </summary>
		static MemberVisibility GetMemberVisibility(vsCMAccess access)
		{
			switch (access)
			{
				case vsCMAccess.vsCMAccessPublic:
					return MemberVisibility.Public;
				case vsCMAccess.vsCMAccessPrivate:
					return MemberVisibility.Private;
				case vsCMAccess.vsCMAccessProtected:
					return MemberVisibility.Protected;
				case vsCMAccess.vsCMAccessProject:
					return MemberVisibility.Internal;
				// Matches only the exact combination of the project and protected flags.
				case (vsCMAccess)(vsCMAccess.vsCMAccessProject | vsCMAccess.vsCMAccessProtected):
					return MemberVisibility.ProtectedInternal;
				case vsCMAccess.vsCMAccessAssemblyOrFamily:
					return MemberVisibility.ProtectedInternal;
				default:
					return MemberVisibility.Illegal;
			}
		}

		static void SetAccessModifiers(AccessSpecifiedElement element, vsCMAccess access)
		{
			element.SetVisibility(GetMemberVisibility(access));
		}

		static LanguageElement NewNamespace(CodeNamespace nameSpace)
		{
			Namespace result = new Namespace(nameSpace.Name);
			return result;
		}

		static LanguageElement NewClass(CodeClass codeClass)
		{
			Class result = new Class(codeClass.Name);
			SetAccessModifiers(result, codeClass.Access);
			return result;
		}

		static LanguageElement NewStruct(CodeStruct codeStruct)
		{
			Struct result = new Struct(codeStruct.Name);
			SetAccessModifiers(result, codeStruct.Access);
			return result;
		}

		static LanguageElement NewDelegateDefinition(CodeDelegate codeDelegate)
		{
			DelegateDefinition result = new DelegateDefinition(codeDelegate.Name);
			SetAccessModifiers(result, codeDelegate.Access);
			return result;
		}

		static LanguageElement NewEnumeration(CodeEnum codeEnum)
		{
			Enumeration result = new Enumeration(codeEnum.Name);
			SetAccessModifiers(result, codeEnum.Access);
			return result;
		}

		static LanguageElement NewInterface(CodeInterface codeInterface)
		{
			Interface result = new Interface(codeInterface.Name);
			SetAccessModifiers(result, codeInterface.Access);
			return result;
		}

		/// <summary>
		/// Events are built from the name alone and get no visibility set, unlike the type builders
		/// above.
		/// </summary>
		static LanguageElement NewEvent(EnvDTE.CodeElement codeEvent)
		{
			return new Event(codeEvent.Name);
		}

		static LanguageElement NewVariable(CodeVariable codeVariable)
		{
			// The type text is whatever the code model's AsString returns, and is not converted to
			// a full name here.
			string dataType = codeVariable.Type.AsString;

			return new Variable(dataType, codeVariable.Name);
		}

		/// <summary>
		/// Never returns null: null or empty input gives an empty collection. Only elements of
		/// parameter kind become Param nodes, and any other element in the list is skipped.
		/// </summary>
		static LanguageElementCollection NewParameters(CodeElements elements)
		{
			if (elements == null)
				return new LanguageElementCollection();

			int count = elements.Count;
			if (count == 0)
				return new LanguageElementCollection();
			LanguageElementCollection result = new LanguageElementCollection();
			// EnvDTE collections are 1-based, so the loop runs from 1 through Count inclusive.
			for (int i = 1; i <= count; ++i)
			{
				EnvDTE.CodeElement element = elements.Item(i);
				if (element.Kind == vsCMElement.vsCMElementParameter)
				{
					CodeParameter param = (CodeParameter)element;

					string parameterType = param.Type.AsString;
					Param paramElement = new Param(parameterType, param.Name);
					result.Add(paramElement);
				}
			}
			return result;
		}

		/// <summary>
		/// Builds a Method node from a function's return type and name, then sets MethodType from
		/// FunctionKind. Kinds other than constructor, destructor, sub and function keep the
		/// MethodType set by the Method constructor.
		/// </summary>
		static LanguageElement NewMethod(CodeFunction function)
		{
			if (function == null)
				return null;
			string returnType = function.Type.AsString;
			Method result = new Method(returnType, function.Name);
			if (function.FunctionKind == vsCMFunction.vsCMFunctionConstructor)
				result.MethodType = MethodTypeEnum.Constructor;
			else if (function.FunctionKind == vsCMFunction.vsCMFunctionDestructor)
				result.MethodType = MethodTypeEnum.Destructor;
			else if (function.FunctionKind == vsCMFunction.vsCMFunctionSub)
				result.MethodType = MethodTypeEnum.Void;
			else if (function.FunctionKind == vsCMFunction.vsCMFunctionFunction)
				result.MethodType = MethodTypeEnum.Function;
			// If reading Parameters throws, collector stays null and that null is what
			// SetParameters receives.
			LanguageElementCollection collector = null;
			try
			{
				collector = NewParameters(function.Parameters);
			}
			catch
			{
			}
			result.SetParameters(collector);
			return result;
		}

		/// <summary>
		/// Builds a Property node and adds a Get or Set child for each accessor that exists. The
		/// parameter list is copied from the getter's Method, or from the setter's when there is no
		/// getter. If anything in the try block throws, the property is returned with whatever
		/// accessor nodes were added before the exception.
		/// </summary>
		static LanguageElement NewProperty(CodeProperty property)
		{
			if (property == null)
				return null;
			string propertyType = property.Type.AsString;
			Property result = new Property(propertyType, property.Name);
			try
			{
				property.get_Prototype((int)vsCMPrototype.vsCMPrototypeParamNames);
				Method method = null;
				if (property.Getter != null)
				{
					LanguageElement element = NewMethod(property.Getter);
					if (element != null)
						method = (Method)element;
					Get get = new Get();
					result.AddNode(get);
				}
				if (property.Setter != null)
				{
					LanguageElement element = NewMethod(property.Setter);
					// A getter's parameters take priority, so the setter is used only when no
					// getter Method was built.
					if (element != null && method == null)
						method = (Method)element;
					Set set = new Set();
					result.AddNode(set);
				}
				if (method != null)
					result.SetParameters(method.Parameters);
			}
			catch
			{
			}
			return result;
		}

		/// <summary>
		/// Dispatches on the code-model kind. Unsupported kinds return null, which
		/// ToLanguageElement and BuildChildren treat as "skip this element".
		/// </summary>
		static LanguageElement CreateAppropriateLanguageElement(EnvDTE.CodeElement element)
		{
			switch (element.Kind)
			{
				case vsCMElement.vsCMElementNamespace:
					return NewNamespace((CodeNamespace)element);
				case vsCMElement.vsCMElementClass:
					return NewClass((CodeClass)element);
				case vsCMElement.vsCMElementStruct:
					return NewStruct((CodeStruct)element);
				case vsCMElement.vsCMElementDelegate:
					return NewDelegateDefinition((CodeDelegate)element);
				case vsCMElement.vsCMElementEnum:
					return NewEnumeration((CodeEnum)element);
				case vsCMElement.vsCMElementInterface:
					return NewInterface((CodeInterface)element);
				case vsCMElement.vsCMElementFunction:
					return NewMethod((CodeFunction)element);
				case vsCMElement.vsCMElementProperty:
					return NewProperty((CodeProperty)element);
				case vsCMElement.vsCMElementEvent:
					return NewEvent(element);
				case vsCMElement.vsCMElementVariable:
					// A variable whose parent is an enum is an enum member, so it becomes an
					// EnumElement carrying only its name.
					CodeVariable variable = element as CodeVariable;
					if (variable.Parent is CodeEnum)
						return new EnumElement(element.Name);
					return NewVariable(variable);
			}
			return null;
		}

		static SourceRange GetSourceRange(EnvDTE.CodeElement codeElement, vsCMPart part)
		{
			TextPoint start = codeElement.GetStartPoint(part);
			TextPoint end = codeElement.GetEndPoint(part);
			return new SourceRange(new SourcePoint(start), new SourcePoint(end));
		}

		/// <summary>
		/// Covers the whole element, from its StartPoint to its EndPoint.
		/// </summary>
		static SourceRange GetSourceRange(EnvDTE.CodeElement codeElement)
		{
			TextPoint start = codeElement.StartPoint;
			TextPoint end = codeElement.EndPoint;
			return new SourceRange(new SourcePoint(start), new SourcePoint(end));
		}

		static void SetCoordinates(LanguageElement target, EnvDTE.CodeElement codeElement)
		{
			target.SetRange(GetSourceRange(codeElement));
		}

		static LanguageElement ToLanguageElement(EnvDTE.CodeElement element)
		{
			if (element == null)
				return null;
			LanguageElement result = CreateAppropriateLanguageElement(element);
			if (result == null)
				return null;
			// Only elements located in the project get a source range; nodes for elements from
			// anywhere else have no range set.
			if (element.InfoLocation == vsCMInfoLocation.vsCMInfoLocationProject)
				SetCoordinates(result, element);
			return result;
		}

		static LanguageElement CreateFromCodeElement(EnvDTE.CodeElement element)
		{
			return CreateFromCodeElement(element, false);
		}

		/// <summary>
		/// When full is false, one level of children is built; when true, BuildChildren recurses
		/// through CreateFromCodeElement for every descendant. If ToLanguageElement yields null,
		/// BuildChildren returns at once on the null parent, so null is returned.
		/// </summary>
		static LanguageElement CreateFromCodeElement(EnvDTE.CodeElement element, bool full)
		{
			if (element == null)
				return null;
			LanguageElement parent = ToLanguageElement(element);
			// These kinds are leaves in this tree, so their members are never fetched.
			if (parent is Method || parent is Property || parent is Variable)
				return parent;
			BuildChildren(parent, element, full); // adds all poss childrens too
			return parent;
		}

		/// <summary>
		/// Returns the namespace that contains the element. For a type this is its Namespace's full
		/// name. For a namespace it is the parent path, for example "A.B.C" gives "A.B" and "A"
		/// gives an empty string. Any other kind gives an empty string.
		/// </summary>
		static string GetNamespaceFullName(EnvDTE.CodeElement element)
		{
			if (element == null)
				return String.Empty;
			if (element is CodeType)
			{
				CodeNamespace parentNamespace = ((CodeType)element).Namespace;
				if (parentNamespace == null)
					return String.Empty;
				return parentNamespace.FullName;
			}
			if (element is CodeNamespace)
			{
				string fullName = ((CodeNamespace)element).FullName;
				int pos = fullName.LastIndexOf(CHAR_Separator);
				if (pos >= 0)
					return fullName.Substring(0, pos);
				return String.Empty;
			}
			return String.Empty;
		}

		/// <summary>
		/// Builds the element one level deep, then has SourceModelUtils file it in the collector
		/// under the namespace path from GetNamespaceFullName.
		/// </summary>
		static LanguageElement CodeElementToLanguageElement(LanguageElementCollection collector, EnvDTE.CodeElement element)
		{
			if (element == null)
				return null;
			LanguageElement result = Build(element);
			string fullName = GetNamespaceFullName(element);
			SourceModelUtils.PlaceElementToCollector(collector, fullName, result);
			return result;
		}

		/// <summary>
		/// Pairs each LanguageElement subclass with its code-model kind; element types not listed
		/// never match.
		/// </summary>
		static bool ElementsTypeMatch(LanguageElement element, EnvDTE.CodeElement codeElement)
		{
			if (element == null || codeElement == null)
				return false;

			if (element is Namespace)
				return codeElement.Kind == vsCMElement.vsCMElementNamespace;
			if (element is Struct)
				return codeElement.Kind == vsCMElement.vsCMElementStruct;
			if (element is Enumeration)
				return codeElement.Kind == vsCMElement.vsCMElementEnum;
			if (element is Interface)
				return codeElement.Kind == vsCMElement.vsCMElementInterface;
			if (element is DelegateDefinition)
				return codeElement.Kind == vsCMElement.vsCMElementDelegate;
			if (element is Class)
				return codeElement.Kind == vsCMElement.vsCMElementClass;
			if (element is Variable)
				return codeElement.Kind == vsCMElement.vsCMElementVariable;
			if (element is Method)
				return codeElement.Kind == vsCMElement.vsCMElementFunction;
			if (element is Property)
				return codeElement.Kind == vsCMElement.vsCMElementProperty;
			if (element is Event)
				return codeElement.Kind == vsCMElement.vsCMElementEvent;
			if (element is Param)
				return codeElement.Kind == vsCMElement.vsCMElementParameter;
			return false;
		}

		/// <summary>
		/// Functions and properties can share a name with siblings, so name and kind alone cannot
		/// identify them.
		/// </summary>
		static bool CanBeOverloaded(EnvDTE.CodeElement codeElement)
		{
			if (codeElement == null)
				return false;
			return (codeElement.Kind == vsCMElement.vsCMElementFunction || codeElement.Kind == vsCMElement.vsCMElementProperty);
		}

		/// <summary>
		/// Without a registered language service the name is returned unchanged. Otherwise the
		/// service expands it, and this expanded form is what the comparisons below test against
		/// the code model's AsString text.
		/// </summary>
		static string ToFullTypeName(string typeName)
		{
			if (!ParserServices.HasLanguageService)
				return typeName;
			ILanguageService service = ParserServices.LanguageService;
			return service.GetFullTypeName(typeName);
		}

		/// <summary>
		/// A null on either side counts as a mismatch, and so do differing counts. Parameters are
		/// then compared by position, where element index i corresponds to code-model Item(i + 1).
		/// Only types are compared, as exact strings after the element side is converted to a full
		/// name; parameter names are ignored.
		/// </summary>
		static bool ParamsMatch(LanguageElementCollection elementParams, CodeElements codeElementParams)
		{
			if (elementParams == null || codeElementParams == null)
				return false;
			if (elementParams.Count != codeElementParams.Count)
				return false;

			for (int index = 0; index < elementParams.Count; ++index)
			{
				Param param = elementParams[index] as Param;
				CodeParameter codeParameter = codeElementParams.Item(index + 1) as CodeParameter;
				if (param == null || codeParameter == null)
					return false;
				string paramType = ToFullTypeName(param.ParamType);
				string codeParamType = codeParameter.Type.AsString;
				if (paramType != codeParamType)
					return false;
			}
			return true;
		}

		/// <summary>
		/// Destructors match on kind alone, without comparing parameters. Constructors and subs
		/// need equal parameters plus the same MethodType. Every other function kind also needs
		/// equal parameters, and is then decided by its return type string.
		/// </summary>
		static bool MethodsMatch(LanguageElement element, EnvDTE.CodeElement codeElement)
		{
			if (element == null || codeElement == null)
				return false;
			if (!(element is Method))
				return false;
			if (codeElement.Kind != vsCMElement.vsCMElementFunction)
				return false;
			CodeFunction codeFunction = (CodeFunction)codeElement;
			Method method = (Method)element;
			if (codeFunction.FunctionKind == vsCMFunction.vsCMFunctionDestructor)
				return method.MethodType == MethodTypeEnum.Destructor;
			if (!ParamsMatch(method.Parameters, codeFunction.Parameters))
				return false;
			if (codeFunction.FunctionKind == vsCMFunction.vsCMFunctionConstructor)
				return method.MethodType == MethodTypeEnum.Constructor;
			if (codeFunction.FunctionKind == vsCMFunction.vsCMFunctionSub)
				return method.MethodType == MethodTypeEnum.Void;
			string codeMemberType = codeFunction.Type.AsString;
			string memberType = ToFullTypeName(method.MemberType);
			return memberType == codeMemberType;
		}

		/// <summary>
		/// Only the property type is compared; any parameters the property may have are not
		/// checked.
		/// </summary>
		static bool PropertiesMatch(LanguageElement element, EnvDTE.CodeElement codeElement)
		{
			if (element == null || codeElement == null)
				return false;
			if (!(element is Property))
				return false;
			if (codeElement.Kind != vsCMElement.vsCMElementProperty)
				return false;
			CodeProperty codeFunction = (CodeProperty)codeElement;
			Property property = (Property)element;
			string codeMemberType = codeFunction.Type.AsString;
			string memberType = ToFullTypeName(property.MemberType);
			return memberType == codeMemberType;
		}

		/// <summary>
		/// Anything that is not a Method goes to PropertiesMatch, which rejects non-Property
		/// elements.
		/// </summary>
		static bool ReturnTypeAndParamsMatch(LanguageElement element, EnvDTE.CodeElement codeElement)
		{
			if (element == null || codeElement == null)
				return false;
			if (element is Method)
				return MethodsMatch(element, codeElement);
			return PropertiesMatch(element, codeElement);
		}
		/// <summary>
		/// Kind must match first. Kinds that cannot be overloaded match on kind alone, because the
		/// caller has already compared the names.
		/// </summary>
		static bool ElementsMatch(LanguageElement element, EnvDTE.CodeElement codeElement)
		{
			if (!ElementsTypeMatch(element, codeElement))
				return false;
			if (!CanBeOverloaded(codeElement))
				return true;
			return ReturnTypeAndParamsMatch(element, codeElement);
		}

		/// <summary>
		/// Linearly scans the direct child nodes of parent, ignoring nodes that are not
		/// LanguageElements. A child counts as loaded when its name is equal and ElementsMatch
		/// accepts the pair.
		/// </summary>
		static bool IsElementLoaded(LanguageElement parent, EnvDTE.CodeElement codeElement)
		{
			if (parent == null || codeElement == null)
				return false;
			NodeList nodes = parent.Nodes;
			for (int i = 0; i < nodes.Count; ++i)
			{
				if (nodes[i] is LanguageElement)
				{
					LanguageElement existingElement = (LanguageElement)nodes[i];
					if (existingElement.Name == codeElement.Name && ElementsMatch(existingElement, codeElement))
						return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Returns null when no code-model service is registered; BuildChildren then adds nothing.
		/// </summary>
		static CodeElements GetMembers(EnvDTE.CodeElement element)
		{
			if (!ParserServices.HasCodeModelService)
				return null;
			ICodeModelService service = ParserServices.CodeModelService;
			return service.GetMembers(element);
		}
		static LanguageElement FindElement(LanguageElementCollection elements, string name)
		{
			return SourceModelUtils.FindElement(elements, name);
		}

		static LanguageElementCollection GetTypesOrNamespaces(LanguageElement element)
		{
			return SourceModelUtils.GetTypesOrNamespaces(element);
		}
		#endregion

		/// <summary>
		/// Builds the element plus one level of children.
		/// </summary>
		public static LanguageElement Build(EnvDTE.CodeElement element)
		{
			return Build(element, false);
		}

		public static LanguageElement Build(EnvDTE.CodeElement element, bool full)
		{
			if (element == null)
				return null;
			return CreateFromCodeElement(element, full);
		}

		/// <summary>
		/// Returns null without touching the collector if either argument is null.
		/// </summary>
		public static LanguageElement Build(LanguageElementCollection collector, EnvDTE.CodeElement element)
		{
			if (collector == null)
				return null;
			if (element == null)
				return null;
			return CodeElementToLanguageElement(collector, element);
		}

		public static void BuildChildren(LanguageElement parent, CodeElements children)
		{
			BuildChildren(parent, children, false);
		}

		/// <summary>
		/// Skips null children and children of unsupported kinds. In non-full mode each child is
		/// added as a bare node; in full mode its subtree is built as well.
		/// </summary>
		public static void BuildChildren(LanguageElement parent, CodeElements children, bool full)
		{
			if (parent == null || children == null)
				return;
			for (int i = 1; i <= children.Count; ++i)
			{
				EnvDTE.CodeElement child = children.Item(i);
				if (child != null)
				{
					LanguageElement languageChild = null;
					if (!full)
						languageChild = ToLanguageElement(child);
					else
						languageChild = CreateFromCodeElement(child, true);
					if (languageChild != null)
						parent.AddNode(languageChild);
				}
			}
		}

		/// <summary>
		/// Adds the children that IsElementLoaded does not find, without recursing into them. For
		/// example, if element already holds Foo(int) and children hold Foo(int) and Foo(string),
		/// only Foo(string) is added.
		/// </summary>
		public static void CompleteElement(LanguageElement element, CodeElements children)
		{
			if (element == null || children == null)
				return;
			for (int i = 1; i <= children.Count; ++i)
			{
				EnvDTE.CodeElement child = children.Item(i);
				if (child != null && !IsElementLoaded(element, child))
				{
					LanguageElement languageChild = ToLanguageElement(child);
					if (languageChild != null)
						element.AddNode(languageChild);
				}
			}
		}

		public static void BuildChildren(LanguageElement parent, EnvDTE.CodeElement element)
		{
			BuildChildren(parent, element, false);
		}

		/// <summary>
		/// Members come from the code-model service, not from the element's own Children
		/// collection.
		/// </summary>
		public static void BuildChildren(LanguageElement parent, EnvDTE.CodeElement element, bool full)
		{
			if (parent == null || element == null)
				return;

			CodeElements members = GetMembers(element);
			BuildChildren(parent, members, full);
		}
	}
}
