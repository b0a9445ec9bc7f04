using System;
using System.Collections;
using System.Collections.Specialized;
using System.IO;
using System.Text;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Core
{
	/// <summary>The language service the project model asks (ParserServices.LanguageService): parsers
	/// by language id and file extension, the languages' type names and rules, and the project element
	/// of an IDE project.</summary>
	public partial class LanguageServices : ILanguageService
	{
		const string CSharp = "CSharp";
		const string Basic = "Basic";
		const string CPlusPlus = "C/C++";

		static readonly string[] CSharpTypes = {
			"bool", "System.Boolean", "byte", "System.Byte", "sbyte", "System.SByte", "char", "System.Char",
			"decimal", "System.Decimal", "double", "System.Double", "float", "System.Single", "int", "System.Int32",
			"uint", "System.UInt32", "long", "System.Int64", "ulong", "System.UInt64", "object", "System.Object",
			"short", "System.Int16", "ushort", "System.UInt16", "string", "System.String", "void", "System.Void" };
		static readonly string[] BasicTypes = {
			"Boolean", "System.Boolean", "Byte", "System.Byte", "SByte", "System.SByte", "Char", "System.Char",
			"Date", "System.DateTime", "Decimal", "System.Decimal", "Double", "System.Double", "Single", "System.Single",
			"Integer", "System.Int32", "UInteger", "System.UInt32", "Long", "System.Int64", "ULong", "System.UInt64",
			"Object", "System.Object", "Short", "System.Int16", "UShort", "System.UInt16", "String", "System.String" };
		static readonly string[] CPlusPlusTypes = {
			"bool", "System.Boolean", "char", "System.SByte", "wchar_t", "System.Char", "double", "System.Double",
			"float", "System.Single", "int", "System.Int32", "long", "System.Int32", "short", "System.Int16",
			"__int64", "System.Int64", "void", "System.Void" };

		static string[] TypesOf(string languageID)
		{
			if (languageID == CSharp)
				return CSharpTypes;
			if (languageID == Basic)
				return BasicTypes;
			if (languageID == CPlusPlus)
				return CPlusPlusTypes;
			return null;
		}

		/// <summary>The language of the active document, as a language id.</summary>
		string ActiveID { get { return Active ?? String.Empty; } }

		public bool IsCPlusPlus { get { return ActiveID == CPlusPlus; } }
		public bool IsCSharp { get { return ActiveID == CSharp; } }
		public bool IsCaseSensitive { get { return IsCaseSensitiveLanguage(ActiveID); } }
		public bool SupportsCLRSettings { get { return IsCPlusPlus; } }

		/// <summary>The extensions of the registered parsers, joined by ';'.</summary>
		public string SupportedFileExtensions { get { return LanguageParsers.SupportedFileExtensions; } }

		public string GetFullTypeName(string typeName)
		{
			return GetFullTypeName(typeName, ActiveID);
		}
		public string GetFullTypeName(string typeName, string languageID)
		{
			string[] types = TypesOf(languageID);
			if (types != null && typeName != null)
				for (int i = 0; i < types.Length; i += 2)
					if (String.Compare(types[i], typeName, !IsCaseSensitiveLanguage(languageID)) == 0)
						return types[i + 1];
			return typeName;
		}
		public string GetSimpleName(string fullTypeName)
		{
			return GetSimpleTypeName(fullTypeName, ActiveID);
		}
		public string GetSimpleName(string fullTypeName, string language)
		{
			return GetSimpleTypeName(fullTypeName, language);
		}
		public string GetSimpleTypeName(string fullTypeName, string languageID)
		{
			string[] types = TypesOf(languageID);
			if (types != null && fullTypeName != null)
				for (int i = 1; i < types.Length; i += 2)
					if (types[i] == fullTypeName)
						return types[i - 1];
			return fullTypeName;
		}
		public bool IsBuiltInType(string typeName)
		{
			return IsBuiltInType(typeName, ActiveID);
		}
		public bool IsBuiltInType(string typeName, string languageID)
		{
			string[] types = TypesOf(languageID);
			if (types == null || typeName == null)
				return false;
			for (int i = 0; i < types.Length; i += 2)
				if (String.Compare(types[i], typeName, !IsCaseSensitiveLanguage(languageID)) == 0)
					return true;
			return false;
		}
		/// <summary>A static method whose first parameter is marked "this" (the method asks here when
		/// nothing marked it).</summary>
		public bool IsExtensionMethod(IMethodElement method)
		{
			return method != null && method.IsStatic && method.Parameters.Count > 0 && method.Parameters[0] is IExtensionMethodParam;
		}
		/// <summary>Basic modules and C++ globals are members outside types.</summary>
		public bool SupportsRootMembers()
		{
			return ActiveID == Basic || ActiveID == CPlusPlus;
		}
		public bool HasManagedPointers()
		{
			return IsCPlusPlus;
		}
		/// <summary>Every .NET language here has partial classes (pages' classes are completed by their
		/// code files); C++ has none.</summary>
		public bool SupportsPartialClasses()
		{
			return !IsCPlusPlus;
		}
		/// <summary>Basic projects put a root namespace around every file's declarations.</summary>
		public bool SupportsRootNamespace(string languageID)
		{
			return languageID == Basic;
		}
		public bool IsCaseSensitiveLanguage(string languageID)
		{
			return languageID == CSharp || languageID == CPlusPlus || languageID == LanguageParsers.JavaScript;
		}
		public bool IsLanguageCaseSensitive(IElement element)
		{
			return IsCaseSensitiveLanguage(GetLanguageID(element));
		}
		/// <summary>C# and Basic files read their symbols only when their build action is Compile.</summary>
		public bool SupportsFileBuildAction(SourceFile file)
		{
			if (file == null)
				return false;
			string languageID = GetLanguageIDFromFile(file.Name);
			return languageID == CSharp || languageID == Basic;
		}
		/// <summary>An element's language: that of the part of a page it stands in (style, script), else
		/// that of its file.</summary>
		public string GetLanguageID(IElement element)
		{
			LanguageElement languageElement = element as LanguageElement;
			if (languageElement == null)
			{
				// a lite element: the language of its first file
				ISourceFile firstFile = element == null ? null : element.FirstFile;
				return firstFile == null || String.IsNullOrEmpty(firstFile.Name) ? ActiveID : GetLanguageIDFromFile(firstFile.Name);
			}
			SourceFile file = languageElement.FileNode;
			string fileLanguage = file == null ? ActiveID : GetLanguageIDFromFile(file.Name);
			if (fileLanguage == LanguageParsers.Html || fileLanguage == "HTML/XML")
				return LanguageParsers.GetLanguageID(languageElement);
			return fileLanguage;
		}
		public string GetLanguageID(DotNetLanguageType language)
		{
			switch (language)
			{
				case DotNetLanguageType.CSharp: return CSharp;
				case DotNetLanguageType.VisualBasic: return Basic;
				case DotNetLanguageType.JavaScript: return LanguageParsers.JavaScript;
			}
			return String.Empty;
		}
		/// <summary>The libraries a project of the language references without naming them.</summary>
		public StringCollection GetDefaultAssemblyReferences(string languageID)
		{
			StringCollection result = new StringCollection();
			if (languageID == CSharp || languageID == Basic)
			{
				result.Add("mscorlib");
				result.Add("System");
			}
			if (languageID == Basic)
				result.Add("Microsoft.VisualBasic");
			return result;
		}
		/// <summary>The expression the language's expression parser reads from text; null when the
		/// language has none.</summary>
		public Expression ParseExpression(string text, int line, int offset, string languageID)
		{
			ParserBase parser = GetParserFromLanguageID(languageID);
			ExpressionParserBase expressions = parser == null ? null : parser.ElementParser as ExpressionParserBase;
			if (expressions == null || text == null)
				return null;
			// The text is read where it stands: blank lines and columns before it put its ranges at line and offset.
			string padding = new String('\n', Math.Max(line - 1, 0)) + new String(' ', Math.Max(offset - 1, 0));
			return expressions.Parse(new SourceStringReader(padding + text));
		}
		/// <summary>A C# or Basic method overriding member, optionally calling the base method between
		/// codeBefore and codeAfter; empty for other members and languages.</summary>
		public string GetOverrideCode(IMemberElement member, bool callBase, string codeBefore, string codeAfter)
		{
			IMethodElement method = member as IMethodElement;
			string languageID = GetLanguageID(member);
			if (method == null || (languageID != CSharp && languageID != Basic))
				return String.Empty;
			IHasType typed = member as IHasType;
			string type = typed == null || typed.Type == null ? null : typed.Type.Name;
			bool isVoid = type == null || type == "void" || type == "System.Void";
			string visibility = member.Visibility == MemberVisibility.ProtectedInternal ? (languageID == CSharp ? "protected internal" : "Protected Friend")
				: member.Visibility == MemberVisibility.Internal ? (languageID == CSharp ? "internal" : "Friend")
				: member.Visibility == MemberVisibility.Protected ? (languageID == CSharp ? "protected" : "Protected") : (languageID == CSharp ? "public" : "Public");
			StringBuilder parameters = new StringBuilder();
			StringBuilder arguments = new StringBuilder();
			IParameterElementCollection list = method.Parameters;
			for (int i = 0; list != null && i < list.Count; i++)
			{
				if (i > 0)
				{
					parameters.Append(", ");
					arguments.Append(", ");
				}
				string parameterType = list[i].Type == null ? "object" : list[i].Type.Name;
				if (languageID == CSharp)
					parameters.Append(parameterType).Append(' ').Append(list[i].Name);
				else
					parameters.Append("ByVal ").Append(list[i].Name).Append(" As ").Append(parameterType);
				arguments.Append(list[i].Name);
			}
			string call = callBase ? (languageID == CSharp ? "base." : "MyBase.") + method.Name + "(" + arguments + ")" : null;
			StringBuilder code = new StringBuilder();
			if (languageID == CSharp)
			{
				code.Append(visibility).Append(" override ").Append(isVoid ? "void" : type).Append(' ').Append(method.Name).Append('(').Append(parameters).Append(")\r\n{\r\n");
				code.Append(codeBefore);
				if (call != null)
					code.Append(isVoid ? "" : "return ").Append(call).Append(";\r\n");
				code.Append(codeAfter).Append("}\r\n");
			}
			else
			{
				code.Append(visibility).Append(" Overrides ").Append(isVoid ? "Sub " : "Function ").Append(method.Name).Append('(').Append(parameters).Append(')');
				code.Append(isVoid ? "" : " As " + type).Append("\r\n").Append(codeBefore);
				if (call != null)
					code.Append(isVoid ? "" : "Return ").Append(call).Append("\r\n");
				code.Append(codeAfter).Append(isVoid ? "End Sub\r\n" : "End Function\r\n");
			}
			return code.ToString();
		}

		/// <summary>The project element of an IDE project: its language and namespaces, its files (each
		/// parsed by its parser when one is registered, with its build action) and its references (a
		/// project reference names its source project).</summary>
		public ProjectElement LoadProject(EnvDTE.Project project)
		{
			if (project == null)
				return null;
			ProjectElement element = new ProjectElement(project.Name, project.FullName, project.Kind);
			element.SetLanguage(EnvDTEUtils.GetLanguageId(project));
			string rootNamespace = ReadProperty(project, "RootNamespace");
			string defaultNamespace = ReadProperty(project, "DefaultNamespace");
			if (element.SupportsRootNamespace)
				element.SetRootNamespace(rootNamespace);
			element.SetDefaultNamespace(String.IsNullOrEmpty(defaultNamespace) ? rootNamespace : defaultNamespace);
			element.LoadDiskFiles(project);
			VSLangProj.VSProject languageProject = project.Object as VSLangProj.VSProject;
			if (languageProject != null && languageProject.References != null)
				foreach (VSLangProj.Reference reference in languageProject.References)
					element.AddReference(reference);
			return element;
		}
		static string ReadProperty(EnvDTE.Project project, string name)
		{
			try
			{
				if (project.Properties == null)
					return String.Empty;
				object value = project.Properties.Item(name).Value;
				return value == null ? String.Empty : value.ToString();
			}
			catch (Exception)
			{
				return String.Empty;
			}
		}
	}
}
