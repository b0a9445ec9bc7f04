/*
 * Resolves names in a parsed source model to their declarations, and holds the constructors and
 * the private lookup helpers of the resolver. A name is searched in several places: the enclosing
 * type and its partial declarations, then outer types, the current, parent, root and default
 * namespaces, and finally sources tied to the file, such as an ASPX page base type, a XAML class
 * or script files. Most lookups go through the IProjectElement that GetProject returns. GetProject
 * remembers the last live project in a weak reference, under lock(this). Full-name lookups can be
 * memoized in _FullNameCache under its own lock, and module lists are memoized per parent in the
 * shared resolving cache. ChooseAppropriateType picks the result type of unary and binary
 * expressions from primitive promotion rules.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Reflection;
using System.Text;
using EnvDTE;
using DevExpress.SolriNex.Common;
namespace DevExpress.SolriNex.StructuralParser
{
	public partial class SourceTreeResolver : ISourceTreeResolver
	{
		#region consts
		private const string STR_SystemType = "System.Type";
		private const string STR_SystemArray = "System.Array";
		/// <summary>
		/// Separator that GetFullName writes before each non-empty part after the first.
		/// </summary>
		private const string STR_Dot = ".";
		private const string STR_Char = "char";
		/// <summary>
		/// Split character for a project's root namespace list, and the character trimmed from file
		/// extensions.
		/// </summary>
		private const char CHAR_Dot = '.';
		private const char CHAR_At = '@';
		#endregion

		#region private members
		/// <summary>
		/// Project seen most recently by GetProject, used for elements that carry no project; being
		/// weak, it does not keep the project alive.
		/// </summary>
		private WeakReference _ActiveProject;
		private SourceTreeResolverOptions _Options;
		private ISourceModelService _SourceModelService;
		private ILanguageService _LanguageService;
		private Hashtable _BaseTypesCache;
		private Hashtable _LocalDeclarationCaches;
		private Hashtable _ImplicitElements;
		/// <summary>
		/// Full-name lookup results keyed by project name and full name; when it is null,
		/// FindElementByFullName asks the project every time.
		/// </summary>
		private Hashtable _FullNameCache;
		private int _ResolveCounter;
		private ResolverDeclarationsCache _DeclarationsCache;
		#endregion

		#region construction
		/// <summary>
		/// Chains to the options constructor with default options, which takes the shared source
		/// model and language services from ParserServices.
		/// </summary>
		public SourceTreeResolver()
			: this(SourceTreeResolverOptions.Default)
		{ }

		public SourceTreeResolver(SourceTreeResolverOptions options)
			: this(options, ParserServices.SourceModelService, ParserServices.LanguageService)
		{ }

		/// <summary>
		/// Uses the shared source model service but a caller-supplied language service.
		/// </summary>
		public SourceTreeResolver(SourceTreeResolverOptions options, ILanguageService languageService)
			: this(options, ParserServices.SourceModelService, languageService)
		{ }

		/// <summary>
		/// Guards every read and write of _FullNameCache; this is separate from the lock(this) that
		/// GetProject takes.
		/// </summary>
		object _FullNameCacheLock = new object();
		/// <summary>
		/// Every constructor ends here, so a null service taken from ParserServices by a chained
		/// constructor throws ArgumentNullException here too.
		/// </summary>
		public SourceTreeResolver(SourceTreeResolverOptions options, 
			ISourceModelService sourceModelService, ILanguageService languageService)
		{
			if (options == null)
			{
				throw new ArgumentNullException("options");
			}
			if(sourceModelService == null)
			{
				throw new ArgumentNullException("sourceModelService");
			}
			if(languageService == null)
			{
				throw new ArgumentNullException("languageService");
			}
			_Options = options;
			_SourceModelService = sourceModelService;
			_LanguageService = languageService;
		}
		#endregion

		#region private methods
		private bool IsLanguageCaseSensitive(IElement element)
		{
			return LanguageService.IsLanguageCaseSensitive(element);
		}

		private IResolvingCache GetResolvingCache()
		{
			return LiteModelUtils.GetResolvingCache();
		}

		private string ReplaceAccessOperators(string name)
		{
			return SourceModelUtils.ReplaceAccessOperators(name);
		}

		/// <summary>
		/// Joins the parts with dots, skips null or empty parts, and passes each appended part
		/// through ReplaceAccessOperators; for example ("A", null, "B") gives "A.B".
		/// </summary>
		private string GetFullName(params string [] parts)
		{
			if (parts == null || parts.Length == 0)
			{
				return String.Empty;
			}
			// A single part is returned as it is, with no operator replacement and no null check.
			if (parts.Length == 1)
			{
				return parts[0];
			}
			StringBuilder sb = new StringBuilder();
			string part = parts[0];
			if (part != null && part.Length > 0)
			{
				sb.Append(ReplaceAccessOperators(part));
			}
			for(int i = 1, count = parts.Length; i < count; i++)
			{
				part  = parts[i];
				if (part  != null && part.Length > 0)
				{
					sb.Append(STR_Dot);
					sb.Append(ReplaceAccessOperators(part));
				}
			}
			return sb.ToString();
		}

		private string GetSimpleName(IElement element)
		{
			return LiteModelUtils.GetSimpleName(GetProject(element), element);
		}

		/// <summary>
		/// Elements that implement IHasResolvePoint redirect resolution to their own point; all
		/// others resolve from themselves.
		/// </summary>
		private IElement GetResolvePoint(IElement element)
		{
			if (element is IHasResolvePoint)
			{
				return ((IHasResolvePoint)element).ResolvePoint;
			}
			return element;
		}

		/// <summary>
		/// Keeps the leading run of characters that the language service accepts as identifier
		/// characters and stops at the first one it rejects, so the result is a prefix of name; if
		/// '&lt;' is rejected, "List&lt;int&gt;" gives "List".
		/// </summary>
		private string CutFullName(IElement start, string name)
		{
			if (name == null || name.Length == 0)
			{
				return String.Empty;
			}
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < name.Length; i++)
			{
				char ch = name[i];
				if (!LanguageService.IsTrailingIdentifierChar(ch))
				{
					break;
				}
				sb.Append(ch);
			}
			return sb.ToString();
		}

		/// <summary>
		/// True only for type elements that report being System.String; references and other
		/// elements give false.
		/// </summary>
		private bool IsSystemString(IElement type)
		{
			if (type == null)
			{
				return false;
			}
			if (!(type is ITypeElement))
			{
				return false;
			}
			ITypeElement tDeclaration = (ITypeElement)type;
			return tDeclaration.Is(typeof(string));
		}

		/// <summary>
		/// Picks the result type of a binary expression; when only one operand type is known, that
		/// one is returned. The order of the checks matters: two primitives are handled first, then
		/// a string on either side wins, then two pointers, and otherwise the first operand's type
		/// is kept.
		/// </summary>
		private IElement ChooseAppropriateType(IElement expression, IElement firstType, IElement secondType)
		{
			if (firstType == null && secondType == null)
			{
				return null;
			}
			if (firstType == null)
			{
				return secondType;
			}
			if (secondType == null)
			{
				return firstType;
			}
			// Both types must be primitive by full name, otherwise the string and pointer rules
			// below apply.
			if (PrimitiveTypeUtils.IsPrimitiveType(firstType.FullName) &&
				PrimitiveTypeUtils.IsPrimitiveType(secondType.FullName))
			{
				PrimitiveType primitiveType = PrimitiveType.Object;
				PrimitiveType first = PrimitiveTypeUtils.ToPrimitiveType(firstType);
				PrimitiveType second = PrimitiveTypeUtils.ToPrimitiveType(secondType);
				// the difference of two DateTime values should be a TimeSpan
				if (first == PrimitiveType.DateTime && second == PrimitiveType.DateTime)
				{
					// Checked before the general operator rule, so two DateTime operands never
					// reach GetBinaryOperatorType.
					return ResolveType(expression, "System.TimeSpan");
				}
				else if (ParserServices.LanguageService.IsBasic && 
					first == PrimitiveType.Byte && second == PrimitiveType.Byte)
				{
					// In Basic, byte op byte stays Byte instead of taking the language's general
					// operator type.
					primitiveType = PrimitiveType.Byte;
				}
				else
				{
					ILanguageService language = ParserServices.LanguageService;
					// Without a language service the types are promoted by PrimitiveTypeUtils
					// instead.
					if (language != null)
					{
						primitiveType = 
							language.GetBinaryOperatorType(first, second);
					}
					else
					{
						primitiveType = PrimitiveTypeUtils.PromoteTypes(firstType, secondType);
					}
				}
				// Turns the chosen PrimitiveType back into a declaration resolved at the
				// expression.
				return Resolve(expression, primitiveType);
			}
			else if (IsSystemString(firstType))
			{
				// The first operand is tested first, so for two strings the first one is returned.
				return firstType;
			}
			else if (IsSystemString(secondType))
			{
				return secondType;
			}
			else if (IsPointer(firstType) && IsPointer(secondType))
			{
				// Two pointer operands give UInt32.
				return Resolve(expression, PrimitiveType.UInt32);
			}
			return firstType;
		}

		/// <summary>
		/// Only type reference expressions can report a pointer type; any other element gives
		/// false.
		/// </summary>
		private bool IsPointer(IElement element)
		{
			if (element == null)
			{
				return false;
			}
			ITypeReferenceExpression type = element as ITypeReferenceExpression;
			if (type == null)
			{
				return false;
			}
			return type.IsPointerType;
		}

		/// <summary>
		/// Unary form: a primitive operand is promoted by PromoteType and then resolved; a
		/// non-primitive type is returned unchanged.
		/// </summary>
		private IElement ChooseAppropriateType(IElement expression, IElement firstType)
		{
			if (firstType == null)
			{
				return null;
			}
			if (PrimitiveTypeUtils.IsPrimitiveType(firstType.FullName))
			{
				PrimitiveType primitiveType = PrimitiveTypeUtils.PromoteType(firstType);
				return Resolve(expression, primitiveType);
			}
			return firstType;
		}

		/// <summary>
		/// Null when the AssemblyReferenceManager singleton is absent.
		/// </summary>
		private AssemblyReference GetAssembly(string path)
		{
			AssemblyReferenceManager manager = AssemblyReferenceManager.Instance;
			if (manager == null)
			{
				return null;
			}
			return manager.GetAssemblyReference(path);
		}

		/// <summary>
		/// Returns the manager's whole assembly list, or null when the manager is absent.
		/// </summary>
		private AssemblyReferenceCollection GetAllAssemblies()
		{
			AssemblyReferenceManager assemblyManager = AssemblyReferenceManager.Instance;
			if (assemblyManager == null)
			{
				return null;
			}
			AssemblyReferenceCollection list = assemblyManager.Assemblies;
			return list;
		}

		/// <summary>
		/// Returns the element's own project when it has one, and otherwise the remembered project.
		/// The remembered project is replaced only once it has been collected or closed, so a live
		/// one stays even when another project is passed in. Trace: an element in P1 remembers and
		/// returns P1; a later element with no project gets P1; once P1 closes, a P2 element makes
		/// P2 the remembered project, and a project-less element then clears the memory and gets
		/// null.
		/// </summary>
		private IProjectElement GetProject (IElement start)
		{
			lock(this)
			{
				IProjectElement proj = null;
				if (start != null)
				{
					proj = start.Project;
				}
				if (proj == null && _ActiveProject == null)
				{
					return null;
				}
				if (_ActiveProject == null)
				{
					_ActiveProject = new WeakReference(proj);
				}
				IProjectElement prev = _ActiveProject.Target as IProjectElement;
				if (prev == null || prev.IsClosed)
				{
					if (proj == null)
					{
						_ActiveProject = null;
						return null;
					}
					_ActiveProject = new WeakReference(proj);
				}
				if (proj != null)
				{
					return proj;
				}
				return _ActiveProject.Target as IProjectElement;
			}
		}

		/// <summary>
		/// Finds the enclosing class, struct or interface. If there is none, it falls back to
		/// resolving the qualifier of the enclosing member's name.
		/// </summary>
		private ITypeElement GetParentTypeForElement(IElement element)
		{
			if (element == null)
			{
				return null;
			}
			// try to find a class, struct or interface
			ITypeElement parent = element.ParentType;
			if (parent != null)
			{
				return parent;
			}
			// try to find qualifier of the parent member
			IMemberElement member = element.ParentMember;
			if (member == null)
			{
				return null;
			}
			// returned member is a method,..
			IExpression name = member.NameQualifier;
			if (name == null)
			{
				return null;
			}
			// ..and it is qualified
			if (name == element || element.IsParentedBy(name))
			{
				return null;
			}
			// find the type for the explicit name
			return FindFirstDeclaration(member.NameQualifier) as ITypeElement;
		}

		/// <summary>
		/// Prefers the namespace object found by full name over the syntactic parent, so lookups
		/// see the resolved namespace; if that lookup fails, the syntactic parent is returned.
		/// </summary>
		private INamespaceElement GetParentNamespace(IElement element)
		{
			if (element == null)
			{
				return null;
			}
			INamespaceElement parent = element.ParentNamespace;
			if (parent == null)
			{
				return null;
			}
			// get the real object for the namespace
			INamespaceElement realParent = FindElementByFullName(element, parent.FullName) 
				as INamespaceElement;
			if (realParent == null)
			{
				return parent;
			}
			return realParent;
		}

		private IExpressionCollection GetArguments(IMethodReferenceExpression expression)
		{
			return ArgumentsHelper.GetArguments(expression);
		}

		/// <summary>
		/// Always returns a collection, empty for null or empty input, and skips references whose
		/// signature is null or empty.
		/// </summary>
		private StringCollection GetReferenceFullSignatures(ITypeReferenceExpressionCollection references)
		{
			StringCollection signatures = new StringCollection();
			if (references == null || references.Count == 0)
			{
				return signatures;
			}
			for(int i = 0, count = references.Count; i < count; i++)
			{
				string signature = references[i].FullSignature;
				if (signature != null && signature.Length > 0)
				{
					signatures.Add(signature);
				}
			}
			return signatures;
		}

		/// <summary>
		/// Completes the element through its assembly model only when Options.SearchInAssemblies is
		/// set; otherwise this does nothing.
		/// </summary>
		private void CompleteElementIfNeeded(IElement element)
		{
			if (element == null)
			{
				return;
			}
			if (Options.SearchInAssemblies)
			{
				IAssemblyModel project = element.AssemblyModel;
				if (project != null)
				{
					project.CompleteElementIfNeeded(element);
				}
			}
		}

		private void CompleteElementsIfNeeded(IElement[] elements)
		{
			if (elements == null)
			{
				return;
			}
			for(int i = 0; i < elements.Length; i++)
			{
				CompleteElementIfNeeded(elements[i]); 
			}
		}

		/// <summary>
		/// Without an element or a project, only Module elements pass the filter; with a project,
		/// the project's directly visible members filter is used.
		/// </summary>
		private IElementFilter GetModuleFilter(IElement element)
		{
			if (element == null)
			{
				return new ElementTypeFilter(LanguageElementType.Module);
			}
			IProjectElement project = GetProject(element);
			if (project == null)
			{
				return new ElementTypeFilter(LanguageElementType.Module);
			}
			return project.GetDirectlyVisibleMembersFilter();
		}

		/// <summary>
		/// Collects the parent's direct children that pass the module filter and completes each one
		/// before returning them.
		/// </summary>
		private IElementCollection GetElementModules(IElement parent) 
		{
			if (parent == null)
			{
				return null;
			}
			IElementFilter filter = GetModuleFilter(parent);
			IElementCollection modules = ElementCollector.CollectDirectChildren(parent, filter);
			CompleteElementsIfNeeded((IElement[])modules.ToArray(typeof(IElement)));
			return modules;
		}

		// returns the collection of direct children from parent that are tagged as 
		// membery of the module/library from the current project, or a project which is referenced 
		// from the current one
		private IElementCollection GetModules(IElement parent)
		{
			if (parent == null)
			{
				return null;
			}
			// The result is memoized per parent in the shared resolving cache; with no cache, the
			// modules are collected again on every call.
			IResolvingCache cache = GetResolvingCache();
			if (cache == null)
			{
				return GetElementModules(parent);
			}
			if (cache.ContainsElementModules(parent))
			{
				return cache.GetElementModules(parent);
			}
			IElementCollection modules = GetElementModules(parent);
			cache.AddElementModules(parent, modules);
			return modules;
		}

		/// <summary>
		/// The filter built from the first parent is applied to all parents; this overload neither
		/// caches nor completes the elements it finds.
		/// </summary>
		private IElementCollection GetModules(IElementCollection parents)
		{
			if (parents == null || parents.Count == 0)
			{
				return null;
			}
			IElementFilter filter = GetModuleFilter(parents[0]);
			return ElementCollector.CollectDirectChildren(parents, filter);
		}

		/// <summary>
		/// Appends instance constructors found among the type's direct children to list; static
		/// constructors are left out.
		/// </summary>
		private void GetNotStaticConstructors(IElementCollection list, ITypeElement typeDeclaration)
		{
			if (list == null || typeDeclaration == null)
			{
				return;
			}
			IElementCollection children = typeDeclaration.Children;
			if (children == null)
			{
				return;
			}
			for(int i = 0, count = children.Count; i < count; i++)
			{
				if (children[i] is IMethodElement)
				{
					IMethodElement method = children[i] as IMethodElement;
					if (method.IsConstructor && !method.IsStatic)
					{
						list.Add(method);
					}
				}
			}
		}

		/// <summary>
		/// Always returns a list, empty when the type is null or cannot be mapped to a type
		/// element.
		/// </summary>
		private IElementCollection GetConstructorsFromType(IElement type)
		{
			IElementCollection list = new IElementCollection();
			if (type == null)
			{
				return list;
			}
			ITypeElement typeDeclaration = GetElementType(type);
			GetNotStaticConstructors(list, typeDeclaration);
			return list;
		}

		/// <summary>
		/// A type element is returned as it is. A type reference with an element type resolves that
		/// element type instead. A plain type reference, or anything else, gives null.
		/// </summary>
		private ITypeElement GetElementType(IElement type)
		{
			if (type == null)
			{
				return null;
			}
			ITypeElement typeDeclaration = type as ITypeElement;
			if (typeDeclaration != null)
			{
				return typeDeclaration;
			}
			ITypeReferenceExpression reference = type as ITypeReferenceExpression;
			if (reference != null && reference.HasElementType)
			{
				ITypeReferenceExpression elementType = reference.GetElementType();
				return ResolveType(elementType) as ITypeElement;
			}
			return null;
		}

		/// <summary>
		/// The cache key is the project name, a space and the full name; project "App" with
		/// "System.String" gives "App System.String", and an unnamed project gives "
		/// System.String". Null results are stored too, and Contains tells a cached null apart from
		/// an entry that is not there. The project lookup runs while the lock is held.
		/// </summary>
		private IElement FindElementByFullName(IProjectElement project, 
			string fullName, bool isCaseSensitive)
		{
			if (project == null || fullName == null)
			{
				return null;
			}
			lock(_FullNameCacheLock)
			{
				if (_FullNameCache == null)
				{
					return project.FindElementByFullName(fullName, true, true, isCaseSensitive);
				}
				IElement element = null;
				string id = String.Empty;
				if (!string.IsNullOrEmpty(project.Name))
				{
					id = project.Name;
				}
				id += ' ' + fullName;
				if (_FullNameCache.Contains(id))
				{
					element = _FullNameCache[id] as IElement;
				}
				else
				{
					element = project.FindElementByFullName(fullName, 
						true, true, isCaseSensitive);
					_FullNameCache[id] = element;
				}
				return element;
			}
		}

		private IElement FindElementInsideNamespace(IProjectElement project,
			string fullName, string name, bool isCaseSensitive)
		{
			if (project is null)
			{
				return null;
			}
			return project.FindElementInsideNamespace(fullName, name, isCaseSensitive);
		}

		private IElement FindInParentNamespaces(IProjectElement project,
			string fullName, string name, bool isCaseSensitive)
		{
			if (project is null)
			{
				return null;
			}
			return project.FindElementInsideParentNamespace(fullName, name, isCaseSensitive);
		}

		private IElement FindInDefaultNamespace(IProjectElement project,
			string name, bool isCaseSensitive)
		{
			if (project is null)
			{
				return null;
			}
			return project.FindElementInsideDefaultNamespace(name, isCaseSensitive);
		}

		/// <summary>
		/// Searches the project together with its referenced assemblies by full name;
		/// Options.CacheElementsFromAssemblies is passed on as the completion flag.
		/// </summary>
		private IElement FindInProjectByFullName(IElement start, 
			string fullName, bool caseSensitive)
		{
			if (start == null || fullName == null || fullName == String.Empty)
			{
				return null;
			}
			IProjectElement project = GetProject(start);
			if (project == null)
			{
				return null;
			}
			bool complete = Options.CacheElementsFromAssemblies;
			return project.FindByFullNameInsideAssemblies(fullName, complete, caseSensitive);			
		}

		/// <summary>
		/// Prefixes the name with the enclosing namespace's full name before searching; an element
		/// outside any namespace gives null.
		/// </summary>
		private IElement FindInProjectBySimpleName(IElement start, 
			string name, bool caseSensitive)
		{
			if (start == null || name  == null || name == String.Empty)
			{
				return null;
			}
			INamespaceElement nmspace = start.GetParent(LanguageElementType.Namespace) as INamespaceElement;
			if (nmspace == null)
			{
				return null;
			}
			string fullName = GetFullName(nmspace.FullName, name);
			return FindInProjectByFullName(start, fullName, caseSensitive);
		}

		/// <summary>
		/// Applies only when the element's first file name ends in "xaml", in any case. It tries
		/// each namespace declared before the element's point, joined to the element's name, and
		/// returns the first one that resolves.
		/// </summary>
		private IElement FindIfXamlProject(IElement start)
		{
			if (start == null)
			{
				return null;
			}
			ISourceFile file = start.FirstFile;
			if (file == null)
			{
				return null;
			}
			if (!file.FullName.ToLower().EndsWith("xaml"))
			{
				return null;
			}
			IEnumerable<string> namespaceList = XamlNamespaceHelper.GetNameSpacesBeforePoint(file.ToLanguageElement());
			foreach (string str in namespaceList)
			{
				string assignmentFullName = str + '.' + start.Name;
				IElement element = ResolveFirst(start, assignmentFullName, false);
				if (element != null)
				{
					return element;
				}
			}
			return null;
		}

		/// <summary>
		/// Resolves the named base types and returns the first interface among them, in list order;
		/// entries that are not IElement are skipped.
		/// </summary>
		private IElement FindAncestorInterface(IElement element, StringCollection names)
		{
			ArrayList bases = ResolveBaseTypesList(element, names);
			if (bases == null)
			{
				return null;
			}
			for(int i = 0; i < bases.Count; i++)
			{
				if (bases[i] is IElement)
				{
					IElement candidate = (IElement)bases[i];
					if (candidate is IInterfaceElement)
					{
						return candidate;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Same search as the name-based overload, starting from type reference expressions
		/// instead.
		/// </summary>
		private IElement FindAncestorInterface(IElement element, ITypeReferenceExpressionCollection bases)
		{
			ArrayList basesList = ResolveBaseTypesList(element, bases);
			if (basesList == null)
			{
				return null;
			}
			for(int i = 0; i < basesList.Count; i++)
			{
				if (basesList[i] is IElement)
				{
					IElement candidate = (IElement)basesList[i];
					if (candidate is IInterfaceElement)
					{
						return candidate;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the first class or struct among the resolved base types, in list order;
		/// interfaces and non-IElement entries are skipped.
		/// </summary>
		private IElement FindAncestorClassOrStruct(IElement element, StringCollection names)
		{
			ArrayList bases = ResolveBaseTypesList(element, names);
			if (bases == null)
			{
				return null;
			}
			for(int i = 0; i < bases.Count; i++)
			{
				if (bases[i] is IElement)
				{
					IElement candidate = (IElement)bases[i];
					if (candidate is IClassElement || candidate is IStructElement)
					{
						return candidate;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Same search as the name-based overload, starting from type reference expressions.
		/// </summary>
		private IElement FindAncestorClassOrStruct(IElement element, ITypeReferenceExpressionCollection bases)
		{
			ArrayList basesList = ResolveBaseTypesList(element, bases);
			if (basesList == null)
			{
				return null;
			}
			for(int i = 0; i < basesList.Count; i++)
			{
				if (basesList[i] is IElement)
				{
					IElement candidate = (IElement)basesList[i];
					if (candidate is IClassElement || candidate is IStructElement)
					{
						return candidate;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Gathers the type's members that share the member's signature part, then lets
		/// FindMatchingMember choose among them; a type without members gives null.
		/// </summary>
		private IElement FindBaseMemberDeclaration(ITypeElement type, IMemberElement member)
		{
			if (type == null)
			{
				return null;
			}
			string signature = LiteModelUtils.GetSignaturePart(member);
			IMemberElementCollection members = type.Members;
			if (members == null || members.Count == 0)
			{
				return null;
			}
			IElementCollection items = LiteModelUtils.FindElements(members, signature);
			return FindMatchingMember(items, member);
		}

		private IElement FindInTheCurrentType(IElement element)
		{
			if (element == null)
			{
				return null;
			}
			string name = LiteModelUtils.GetSignaturePart(element);
			return FindInTheCurrentType(element, name);
		}

		/// <summary>
		/// Looks only in the immediately enclosing type; outer types are handled by
		/// FindInTheParentTypes.
		/// </summary>
		private IElement FindInTheCurrentType(IElement start, string name)
		{
			if (start == null || name == null || name == String.Empty)
			{
				return null;
			}
			ITypeElement parentType = GetParentType(start);
			if(parentType == null)
			{
				return null;
			}
			IElement result = LiteModelUtils.FindTypeOrNamespace(parentType, name, true,
				IsLanguageCaseSensitive(start));
			if(result != null)
			{
				return result;
			}
			return null;
		}

		private IElement FindInTheParentTypes(IElement element)
		{
			if (element == null)
			{
				return null;
			}
			string name = LiteModelUtils.GetSignaturePart(element);
			return FindInTheParentTypes(element, name);
		}

		/// <summary>
		/// Returns the first match across the partial declarations, in collection order, and skips
		/// null parts.
		/// </summary>
		private IElement FindElementInParts(IElementCollection parts, string name)
		{
			if (parts == null || name == null || name.Length == 0)
			{
				return null;
			}
			for(int i = 0, count = parts.Count; i < count; i++)
			{ 
				IElement part = parts[i];
				if (part == null)
				{
					continue;
				}
				IElement result = LiteModelUtils.FindTypeOrNamespace(part, name, false,
					IsLanguageCaseSensitive(part));
				if(result != null)
				{
					return result;
				}
			}
			return null;
		}

		/// <summary>
		/// Walks outward while each parent is still a type. If a level yields no partial
		/// declarations, the search stops with null and outer types are not tried.
		/// </summary>
		private IElement FindInTheParentTypes(IElement start, string name)
		{
			if (start == null || name == null || name == String.Empty)
			{
				return null;
			}
			for(ITypeElement parentType = GetParentType(start); parentType != null; 
				parentType = parentType.Parent as ITypeElement)
			{
				IElementCollection parts = FindAllPartialDeclarations(parentType);
				if(parts == null || parts.Count == 0)
				{
					return null;
				}
				IElement result = FindElementInParts(parts, name);
				if (result != null)
				{
					return result;
				}
			}
			return null;
		}

		// name is simple but it doesn't belong any to any reference type,
		// probably it is a member of some namespace
		private IElement FindInTheCurrentNamespace(IElement element)
		{
			if (element == null)
			{
				return null;
			}
			string name = LiteModelUtils.GetSignaturePart(element);
			return FindInTheCurrentNamespace(element, name);
		}

		/// <summary>
		/// Case sensitivity comes from the element's language and is passed on as complete. Without
		/// a project, the namespace element itself is searched; otherwise the project's lookup by
		/// namespace full name is used.
		/// </summary>
		private IElement FindInTheCurrentNamespace(IElement start, string name)
		{
			if (start == null || name == null || name == String.Empty)
			{
				return null;
			}
			INamespaceElement parentNamespace = GetParentNamespace(start);
			if (parentNamespace == null)
			{
				return null;
			}
			bool complete = IsLanguageCaseSensitive(start);
			IProjectElement project = GetProject(start);
			if (project == null)
			{
				IElement result = LiteModelUtils.FindTypeOrNamespace(parentNamespace, name, true,
					complete);
				if(result != null)
				{
					return result;
				}
				return null;
			}
			return FindElementInsideNamespace(project, parentNamespace.FullName, name,
				complete);
		}

		/// <summary>
		/// Keeps only the name matches that are locals, fields or methods, through an OR of the
		/// three filters.
		/// </summary>
		private IElementCollection FindNamespaceGlobals(IElementCollection children, string name)
		{
			if (children == null)
			{
				return null;
			}
			IElementCollection candidates = FindElements(children, name);
			if (candidates == null || candidates.Count == 0)
			{
				return null;
			}
			IElementFilter localFilter = ElementFilters.Local;
			IElementFilter fieldFilter = ElementFilters.Field;
			IElementFilter methodFilter = ElementFilters.Method;
			IElementFilter[] filters = new IElementFilter [] { localFilter, fieldFilter, 
																methodFilter};
			ElementFilterBase orFilter = new ComplexOrFilter(filters);
			return orFilter.Apply(candidates);
		}

		private IElementCollection FindMembers(IElementCollection children, string name)
		{
			if (children == null)
			{
				return null;
			}
			IElementCollection candidates = FindElements(children, name);
			if (candidates == null || candidates.Count == 0)
			{
				return null;
			}
			MemberFilter localFilter = new MemberFilter();
			return localFilter.Apply(candidates);
		}

		/// <summary>
		/// Case sensitivity is taken from the first child's language and applied to all children.
		/// </summary>
		private IElementCollection FindElements(IElementCollection children, string name)
		{
			if (children == null || children.Count == 0)
			{
				return null;
			}
			bool hasGeneric = LiteModelUtils.HasGenericNameSeparator(name);
			bool complete = IsLanguageCaseSensitive(children[0]);
			return LiteModelUtils.FindElements(children, name, complete);
		}

		private IElementCollection FindMembersInTheCurrentNamespace(IElement start, string name)
		{
			if (start == null || name == null || name == String.Empty)
			{
				return null;
			}
			INamespaceElement parentNamespace = GetParentNamespace(start);
			if (parentNamespace == null)
			{
				return null;
			}
			return FindMembers(parentNamespace.Children, name);
		}

		/// <summary>
		/// Walks outward from the enclosing namespace and returns the first non-empty member set
		/// found.
		/// </summary>
		private IElementCollection FindMembersInParentNamespaces(IElement start, string name)
		{
			if (start == null || name == null || name == String.Empty)
			{
				return null;
			}
			for (INamespaceElement parentNamespace = GetParentNamespace(start);  parentNamespace != null; 
				parentNamespace = GetParentNamespace(parentNamespace))
			{
				IElementCollection result = FindMembers(parentNamespace.Children, name);
				if (result != null && result.Count > 0)
				{
					return result;
				}
			}
			return null;
		}

		/// <summary>
		/// Tries each source in order and returns the first non-empty result. Without a project,
		/// only the file's own children are searched. With a project, the disk file's cached
		/// top-level elements come first, then the ASPX page base type, the XAML class base type
		/// and the related script files.
		/// </summary>
		private IElementCollection FindMembersInTheDefaultNamespace(IElement start, string name)
		{
			if (start == null || name == null || name == String.Empty)
			{
				return null;
			}
			if (start.Files == null || start.Files.Count == 0)
			{
				return null;
			}
			ISourceFile file = start.Files[0];
			if (file == null)
			{
				return null;
			}
			IElementCollection list = null;
			IProjectElement project = GetProject(start);
			if (project == null)
			{
				list = FindMembers(file.Children, name);
				if (list != null && list.Count > 0)
				{
					return list;
				}
				return null;
			}
			// The element's file is mapped to the project's disk file, because the file tables are
			// keyed by that file.
			file = project.FindDiskFile(file);
			if (file == null)
			{
				return null;
			}
			ProjectSourceModelCache cache = project.SourceModel;
			if (cache == null || cache.FileTables == null)
			{
				return null;
			}
			FileReferencesCache filesCache = cache.FileTables[file] as FileReferencesCache;
			if (filesCache == null)
			{
				return null;
			}
			list = FindMembers(filesCache.LiteElements, name);
			if (list != null && list.Count > 0)
			{
				return list;
			}
			list = FindMembersInAspxPageBaseType(start, file, name);
			if (list != null && list.Count > 0)
			{
				return list;
			}
			list = FindMembersInXamlBaseType(start, file, name);
			if (list != null && list.Count > 0)
			{
				return list;
			}
			list = FindMembersInScriptFiles(project, cache, file, name);
			if (list != null && list.Count > 0)
			{
				return list;
			}
			return null;
		}

		/// <summary>
		/// Returns the extension without dots, so "Page.aspx" gives "aspx"; a path with no
		/// extension gives an empty string.
		/// </summary>
		private string GetFileExt(string path)
		{
			string ext = Path.GetExtension(path);
			if(ParserServices.StringService.IsNullOrEmpty(ext))
			{
				return String.Empty;
			}
			char[] pointCharArray = new char[]{ CHAR_Dot };
			return ext.Trim(pointCharArray);
		}

		/// <summary>
		/// Comparison ignores case, so "app.JS" counts as a script file.
		/// </summary>
		private bool IsSciptFile(string path)
		{
			return String.Compare(GetFileExt(path), "js", true) == 0;
		}

		private bool IsAspxFile(string path)
		{
			return String.Compare(GetFileExt(path), "aspx", true) == 0;
		}

		private bool IsXamlFile(string path)
		{
			return String.Compare(GetFileExt(path), "xaml", true) == 0;
		}

		/// <summary>
		/// A file normally searches its own included scripts. A .js file instead searches every
		/// other .js or .aspx file in the project.
		/// </summary>
		private IElementCollection FindMembersInScriptFiles(IProjectElement project, 
			ProjectSourceModelCache cache, ISourceFile fileNode, string name)
		{
			SourceFile sourceFile = fileNode as SourceFile;
			StringCollection list = sourceFile.IncludedScriptFiles;
			if(IsSciptFile(fileNode.Name))
			{
				list = GetScriptFilesFromProject(project, fileNode.Name);
			}
			return FindElementInScriptFiles(project, cache, list, name);
		}

		/// <summary>
		/// Only SourceFile entries count, and the active file is excluded by exact name comparison.
		/// </summary>
		private StringCollection GetScriptFilesFromProject(IProjectElement project, string activeFileName)
		{
			StringCollection result = new StringCollection();
			ProjectElement p = project as ProjectElement;
			if (p == null)
			{
				return result;
			}
			NodeList children = p.AllFiles;
			if (children == null)
			{
				return result;
			}
			for(int i = 0, count = children.Count; i < count; i++)
			{
				SourceFile file = children[i] as SourceFile;
				if (file == null)
				{
					continue;
				}
				string name = file.Name;
				if(name == activeFileName)
				{
					continue;
				}
				if(IsSciptFile(name) || IsAspxFile(name))
				{
					result.Add(name);
				}
			}
			return result;
		}
		/// <summary>
		/// Unlike the other lookups, this one gathers matches from every listed file instead of
		/// stopping at the first hit. It can return an empty collection rather than null. Files not
		/// found on disk, or without a file cache, are skipped.
		/// </summary>
		private IElementCollection FindElementInScriptFiles(IProjectElement project,
			ProjectSourceModelCache cache, StringCollection scriptFiles, string name)
		{
			if (scriptFiles == null || scriptFiles.Count == 0)
			{
				return null;
			}
			IElementCollection items = new IElementCollection();
			for(int i = 0; i < scriptFiles.Count; i++)
			{
				ISourceFile node = project.FindDiskFile(scriptFiles[i]);
				if (node != null)
				{
					FileReferencesCache fileCache = cache.FileTables[node] as FileReferencesCache;
					if (fileCache != null)
					{
						IElementCollection members = FindMembers(fileCache.LiteElements, name);
						if (members != null)
						{
							items.AddRange(members);
						}
					}
				}
			}
			return items;
		}

		/// <summary>
		/// Members of the page base type are searched first; only when none match is the wider
		/// hierarchy searched.
		/// </summary>
		private IElementCollection FindMembersInAspxPageBaseType(IElement start,
			ISourceFile fileNode, string name)
		{
			if(fileNode == null)
			{
				return null;
			}
			string fullName = fileNode.AspPageBaseType;
			IElement returnedType = ResolveType(start, fullName);
			if (returnedType == null)
			{
				return null;
			}
			IElementCollection result =
				FindMembers(returnedType, start as IExpression, name);
			if (result != null && result.Count > 0)
			{
				return result;
			}
			return FindMembersInHierarchy(returnedType, start as IExpression, name);
		}

		/// <summary>
		/// Only the XAML class type itself is searched, not its hierarchy.
		/// </summary>
		private IElementCollection FindMembersInXamlBaseType(IElement start,
			ISourceFile fileNode, string name)
		{
			if (fileNode == null)
			{
				return null;
			}
			string fullName = GetXamlBaseTypeName(fileNode);
			if (string.IsNullOrEmpty(fullName))
			{
				return null;
			}
			IElement returnedType = ResolveType(start, fullName);
			if (returnedType == null)
			{
				return null;
			}
			return FindMembers(returnedType, start as IExpression, name);
		}

		/// <summary>
		/// Finds the qualified name of the Class attribute in the given XAML namespace, then
		/// returns the value of the first HTML attribute in the file with that name, such as
		/// "MyApp.MainWindow"; a file that is not XAML gives an empty string.
		/// </summary>
		private string GetXamlBaseTypeName(ISourceFile fileNode)
		{
			if (fileNode == null || !IsXamlFile(fileNode.Name))
			{
				return string.Empty;
			}
			SourceFile sourceFile = fileNode.ToLanguageElement() as SourceFile;
			if (sourceFile is null)
			{
				return string.Empty;
			}
			string attrName = SourceModelUtils.GetXamlQualifiedName("Class", sourceFile, "http://schemas.microsoft.com/winfx/2006/xaml");
			if (string.IsNullOrEmpty(attrName))
			{
				return string.Empty;
			}
			ElementEnumerable elemEnum = new ElementEnumerable(sourceFile, LanguageElementType.HtmlAttribute, true);
			foreach (HtmlAttribute attr in elemEnum)
			{
				if (attr.Name == attrName)
				{
					return attr.Value;
				}
			}
			return string.Empty;
		}

		/// <summary>
		/// When the language allows calls without parentheses, only an address-of expression, or an
		/// expression directly inside one, can form a method group, and anything else gives null.
		/// </summary>
		private IExpression GetMethodGroupReference(IExpression expression) 
		{
			if (expression == null)
			{
				return null;
			}
			ILanguageService language = ParserServices.LanguageService;
			if (language.SupportsParenslessCalls() 
				&& !(expression is IAddressOfExpression) && !(expression.Parent is IAddressOfExpression))
			{
				return null;
			}
			// try to skip the node only if the node is an atom (like with (.)) or 
			// a cast expression
			IExpression methodGroup = null;
			// A qualified reference named "." is skipped here; any other element reference is the
			// method group itself.
			IElementReferenceExpression reference = expression as IElementReferenceExpression;
			if (reference != null)
			{
				if(!(reference is IQualifiedElementReferenceExpression)
							|| reference.Name != ".")
				{
					methodGroup = reference;
				}
			}
			IAddressOfExpression address = expression as IAddressOfExpression;
			// Otherwise an address-of expression yields its operand.
			if (methodGroup == null && address != null)
			{
				methodGroup = address.Expression;
			}
			return methodGroup;
		}

		/// <summary>
		/// True only for a non-empty collection in which every element is a method.
		/// </summary>
		private bool IsMethodGroup(IElementCollection elements)
		{
			if (elements == null || elements.Count == 0)
			{
				return false;
			}
			foreach(IElement element in elements)
			{
				if (!ElementFilters.IsMethod(element))
				{
					return false;
				}
			}
			return true;
		}

		private IElement FindInParentNamespaces(IElement element)
		{
			if(element == null)
			{
				return null;
			}
			string name = LiteModelUtils.GetSignaturePart(element);
			return FindInParentNamespaces(element, name);
		}

		/// <summary>
		/// Each dot-separated segment of the project's root namespace is tried alone as a prefix;
		/// the segments are not combined. Root "A.B" with name "Foo" tries "A.Foo" and then
		/// "B.Foo", and empty segments are skipped.
		/// </summary>
		private IElement FindInRootParentNamespaces(IElement start, string name)
		{
			if (start == null || name == null || name == String.Empty)
			{
				return null;
			}
			IProjectElement project = GetProject(start);
			if (project == null)
			{
				return null;
			}
			string rootNamespaces = project.RootNamespace;
			if(rootNamespaces == null)
			{
				return null;
			}
			bool complete = IsLanguageCaseSensitive(start);
			char[] pointArray = new char[] { CHAR_Dot};
			IElement element = null;
			string fullName = null;
			foreach(string root in rootNamespaces.Split(pointArray))
			{
				if (root == null || root.Length == 0)
				{
					continue;
				}
				fullName = GetFullName(new string [] { root, name });
				element = FindElementByFullName(project, fullName, complete);
				if (element != null)
				{
					return element;
				}
			}
			return null;
		}

		/// <summary>
		/// Code outside any namespace falls back to the project's root namespaces. Without a
		/// project, the enclosing namespace is searched and then its parents.
		/// </summary>
		private IElement FindInParentNamespaces(IElement start, string name)
		{
			if (start == null || name == null || name == String.Empty)
			{
				return null;
			}
			INamespaceElement parentNamespace = GetParentNamespace(start);
			if (parentNamespace == null)
			{
				return FindInRootParentNamespaces(start, name);
			}
			bool caseSensitive = IsLanguageCaseSensitive(start);
			IProjectElement project = GetProject(start);
			if (project == null)
			{
				IElement result = LiteModelUtils.FindTypeOrNamespace(parentNamespace, name, true,
				    caseSensitive);
				if(result != null)
				{
					return result;
				}
				result = LiteModelUtils.FindTypeOrNamespaceInParents(parentNamespace, name,
					caseSensitive);
				if(result != null)
				{
					return result;
				}
				return null;
			}
			return FindInParentNamespaces(project, parentNamespace.FullName, name, 
				caseSensitive);
		}

		private IElement FindInDefaultNamespace(IElement element)
		{
			if(element == null)
			{
				return null;
			}
			string name = LiteModelUtils.GetSignaturePart(element);
			return FindInDefaultNamespace(element, name);
		}

		/// <summary>
		/// The project's default namespace is searched first. If nothing is found there, or there
		/// is no project, the top level of the element's first file is searched.
		/// </summary>
		private IElement FindInDefaultNamespace(IElement start, string name)
		{
			if(start == null || name == null || name == String.Empty)
			{
				return null;
			}
			IProjectElement project = GetProject(start);
			IElement result = null;
			bool complete = IsLanguageCaseSensitive(start);
			if (project != null)
			{
				result = FindInDefaultNamespace(project, name, complete);
			}
			if (result != null)
			{
				return result;
			}
			if (start.Files == null || start.Files.Count == 0)
			{
				return null;
			}
			ISourceFile file = start.Files[0];
			IElement unnamedResult = LiteModelUtils.FindTypeOrNamespace(file, name, 
				false, complete);
			if (unnamedResult != null)
			{
				return unnamedResult;
			}
			return null;
		}

		/// <summary>
		/// Reduces the element to its signature part and searches the namespaces it references by
		/// that name.
		/// </summary>
		private IElement FindInReferencedNamespaces(IElement element)
		{
			if (element == null)
			{
				return null;
			}
			string name = LiteModelUtils.GetSignaturePart(element);
			return FindInReferencedNamespaces(element, name);
		}
		#endregion
	}
}
