using System;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// What the model asks of the language support that the host loads.
	/// </summary>
	public partial interface ILanguageService
	{
		/// <summary>
		/// The full name of a type written as typeName ("int" gives "System.Int32").
		/// </summary>
		string GetFullTypeName(string typeName);
		/// <summary>
		/// Whether method is an extension method in the language (C# "this" parameter, Basic
		/// Extension attribute).
		/// </summary>
		bool IsExtensionMethod(IMethodElement method);
		/// <summary>
		/// Whether the language of the active project is C++.
		/// </summary>
		bool IsCPlusPlus { get; }
		bool IsCSharp { get; }
		/// <summary>
		/// Whether typeName is a keyword type of the language ("int", "Integer").
		/// </summary>
		bool IsBuiltInType(string typeName);
		/// <summary>
		/// The name the language writes for the full type name ("System.Int32" gives "int"),
		/// in the active language or in the named one.
		/// </summary>
		string GetSimpleName(string fullTypeName);
		string GetSimpleName(string fullTypeName, string language);
		/// <summary>
		/// Whether the language has members outside types (Basic modules, C++ globals).
		/// </summary>
		bool SupportsRootMembers();
		/// <summary>
		/// Whether the language's pointers are managed references (C++/CLI "^").
		/// </summary>
		bool HasManagedPointers();
		/// <summary>
		/// The text of a member overriding member, in the language, optionally calling the base
		/// member, with code before and after the call.
		/// </summary>
		string GetOverrideCode(IMemberElement member, bool callBase, string codeBefore, string codeAfter);
		ParserBase GetParserFromLanguageID(string languageID);
		ParserBase GetParserFromFileExt(string ext);
		/// <summary>
		/// The extensions of the files the loaded parsers read, joined by ';' (".cs;.vb").
		/// </summary>
		string SupportedFileExtensions { get; }
		/// <summary>
		/// The id of the language element is written in.
		/// </summary>
		string GetLanguageID(IElement element);
		bool IsBuiltInType(string typeName, string languageID);
		string GetFullTypeName(string typeName, string languageID);
		string GetSimpleTypeName(string fullTypeName, string languageID);
		bool SupportsRootNamespace(string languageID);
		bool IsCaseSensitiveLanguage(string languageID);
		/// <summary>
		/// Whether the active language is case sensitive.
		/// </summary>
		bool IsCaseSensitive { get; }
		/// <summary>
		/// Whether projects of the language have the C++ CLR support setting.
		/// </summary>
		bool SupportsCLRSettings { get; }
		bool SupportsPartialClasses();
		/// <summary>
		/// Whether the language's files read the symbols only of the files whose build action is
		/// Compile.
		/// </summary>
		bool SupportsFileBuildAction(SourceFile file);
		/// <summary>
		/// The libraries every project of the language references (mscorlib, System, ...).
		/// </summary>
		System.Collections.Specialized.StringCollection GetDefaultAssemblyReferences(string languageID);
		/// <summary>
		/// Parses text as an expression of the language, its ranges starting at line and offset.
		/// </summary>
		Expression ParseExpression(string text, int line, int offset, string languageID);
	}

	/// <summary>
	/// Reads the IDE's code model.
	/// </summary>
	public interface ICodeModelService
	{
		EnvDTE.CodeElements GetMembers(EnvDTE.CodeElement element);
	}

	/// <summary>
	/// The services the host registers for the parser and the model.
	/// </summary>
	public static partial class ParserServices
	{
		static ILanguageService _LanguageService;
		static ICodeModelService _CodeModelService;
		static ISourceModelService _SourceModelService;
		static IRefactoringService _RefactoringService;
		static ISourceTreeResolver _SourceTreeResolver;

		public static ILanguageService LanguageService { get { return _LanguageService; } }
		public static bool HasLanguageService { get { return _LanguageService != null; } }
		public static ICodeModelService CodeModelService { get { return _CodeModelService; } }
		public static bool HasCodeModelService { get { return _CodeModelService != null; } }

		public static ISourceModelService SourceModelService { get { return _SourceModelService; } }
		public static bool HasSourceModelService { get { return _SourceModelService != null; } }
		public static IRefactoringService RefactoringService { get { return _RefactoringService; } }
		public static bool HasRefactoringService { get { return _RefactoringService != null; } }
		public static ISourceTreeResolver SourceTreeResolver { get { return _SourceTreeResolver; } }
		public static bool HasSourceTreeResolver { get { return _SourceTreeResolver != null; } }

		public static void RegisterSourceModelService(ISourceModelService service)
		{
			_SourceModelService = service;
		}
		public static void RegisterRefactoringService(IRefactoringService service)
		{
			_RefactoringService = service;
		}
		public static void RegisterSourceTreeResolver(ISourceTreeResolver resolver)
		{
			_SourceTreeResolver = resolver;
		}
		public static void UnregisterSourceTreeResolver()
		{
			_SourceTreeResolver = null;
		}
		public static void RegisterLanguageService(ILanguageService service)
		{
			_LanguageService = service;
		}
		public static void RegisterCodeModelService(ICodeModelService service)
		{
			_CodeModelService = service;
		}
	}

	/// <summary>
	/// Helpers over the full model.
	/// </summary>
	public static partial class SourceModelUtils
	{
		/// <summary>
		/// The text of a member overriding member, as the language writes it; empty when no
		/// language is loaded.
		/// </summary>
		public static string GetOverrideCode(IMemberElement member, bool callBase, string codeBefore, string codeAfter)
		{
			if (member == null || !ParserServices.HasLanguageService)
				return String.Empty;
			return ParserServices.LanguageService.GetOverrideCode(member, callBase, codeBefore, codeAfter);
		}
		/// <summary>
		/// Whether method carries the WebMethod attribute (an ASP.NET web service method).
		/// </summary>
		public static bool IsWebMethod(IElement method)
		{
			IHasAttributes withAttributes = method as IHasAttributes;
			if (withAttributes == null || withAttributes.Attributes == null)
				return false;
			for (int i = 0; i < withAttributes.Attributes.Count; i++)
			{
				IAttributeElement attribute = withAttributes.Attributes[i];
				if (attribute == null)
					continue;
				string name = attribute.Name;
				int dot = name.LastIndexOf('.');
				if (dot >= 0)
					name = name.Substring(dot + 1);
				if (name == "WebMethod" || name == "WebMethodAttribute")
					return true;
			}
			return false;
		}
		/// <summary>
		/// The element type of an array, pointer or reference type, or null for another type.
		/// </summary>
		public static ITypeReferenceExpression GetInnerType(ITypeReferenceExpression type)
		{
			if (type == null || !type.HasElementType)
				return null;
			return type.BaseType;
		}
		/// <summary>
		/// The file that stands for file in the project model: its project's disk file for the same
		/// path, else the file itself; null only for no file.
		/// </summary>
		public static SourceFile GetSourceFileProxy(SourceFile file)
		{
			if (file == null)
				return null;
			ProjectElement project = file.Project;
			SourceFile diskFile = project == null ? null : project.FindDiskFile(file);
			return diskFile ?? file;
		}
		/// <summary>
		/// Writes C++ "::" and "->" as ".", so a qualified name splits on dots alone.
		/// </summary>
		/// <summary>
		/// The name without the escape marks a language puts on keywords used as names ("@class",
		/// "[Class]").
		/// </summary>
		public static string CleanUpName(string name)
		{
			if (String.IsNullOrEmpty(name))
				return name;
			if (name[0] == '@')
				return name.Substring(1);
			if (name.Length > 1 && name[0] == '[' && name[name.Length - 1] == ']')
				return name.Substring(1, name.Length - 2);
			return name;
		}
		public static string ReplaceAccessOperators(string name)
		{
			if (String.IsNullOrEmpty(name))
				return name;
			return name.Replace("::", ".").Replace("->", ".");
		}
		/// <summary>
		/// In clone, a copy of source being filled: the copy of sourceChild among clone's detail
		/// nodes or nodes (at sourceChild's place in source), or null when it is not there.
		/// </summary>
		public static LanguageElement GetCloneFromNodes(LanguageElement clone, LanguageElement source, LanguageElement sourceChild)
		{
			if (clone == null || source == null || sourceChild == null)
				return null;
			int index = source.DetailNodes.IndexOf(sourceChild);
			if (index >= 0 && index < clone.DetailNodeCount)
				return clone.DetailNodes[index] as LanguageElement;
			index = source.Nodes.IndexOf(sourceChild);
			if (index >= 0 && index < clone.NodeCount)
				return clone.Nodes[index] as LanguageElement;
			return null;
		}
		/// <summary>
		/// The first element named name, or null.
		/// </summary>
		public static LanguageElement FindElement(LanguageElementCollection elements, string name)
		{
			if (elements == null)
				return null;
			for (int i = 0; i < elements.Count; i++)
				if (elements[i] != null && elements[i].Name == name)
					return elements[i];
			return null;
		}
		/// <summary>
		/// The namespaces and types directly under element.
		/// </summary>
		public static LanguageElementCollection GetTypesOrNamespaces(LanguageElement element)
		{
			LanguageElementCollection result = new LanguageElementCollection();
			if (element == null)
				return result;
			for (int i = 0; i < element.NodeCount; i++)
			{
				LanguageElement child = element.Nodes[i] as LanguageElement;
				if (child is Namespace || child is TypeDeclaration || child is DelegateDefinition)
					result.Add(child);
			}
			return result;
		}
		/// <summary>
		/// The namespace named name among symbols, made and added when absent.
		/// </summary>
		public static Namespace RequestNamespace(LanguageElementCollection symbols, string name)
		{
			Namespace result = FindElement(symbols, name) as Namespace;
			if (result != null)
				return result;
			result = new Namespace(name);
			symbols.Add(result);
			return result;
		}
		/// <summary>
		/// Puts element into collector under the namespace path fullName ("A.B"), making the
		/// namespaces that are missing; with no path it goes into collector itself.
		/// </summary>
		public static void PlaceElementToCollector(LanguageElementCollection collector, string fullName, LanguageElement element)
		{
			if (collector == null || element == null)
				return;
			if (String.IsNullOrEmpty(fullName))
			{
				collector.Add(element);
				return;
			}
			string[] parts = fullName.Split('.');
			Namespace current = RequestNamespace(collector, parts[0]);
			for (int i = 1; i < parts.Length; i++)
			{
				Namespace next = FindElement(GetTypesOrNamespaces(current), parts[i]) as Namespace;
				if (next == null)
				{
					next = new Namespace(parts[i]);
					current.AddNode(next);
				}
				current = next;
			}
			current.AddNode(element);
		}
	}
}
