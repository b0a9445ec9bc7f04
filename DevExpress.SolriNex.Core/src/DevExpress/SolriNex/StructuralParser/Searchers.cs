using System;
using System.Collections;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Finds the members that override a member: members marked override, named like it, whose
	/// base member is that member.
	/// </summary>
	public class OverridenMethodSearcher : SearcherBase
	{
		readonly SourceTreeResolver _SourceTreeResolver;

		public OverridenMethodSearcher(SourceTreeResolver resolver) : base(resolver)
		{
			_SourceTreeResolver = resolver;
		}
		public override bool Supports(IElement declaration)
		{
			return declaration is IMemberElement;
		}
		protected override bool CheckChildren(IElement declaration)
		{
			if (declaration is ISolutionElement || declaration is IProjectElement || declaration is ISourceFile)
				return true;
			return ElementFilters.IsTypeOrNamespace(declaration);
		}
		protected override bool CheckElement(IElement element, IElement declaration)
		{
			IMemberElement member = element as IMemberElement;
			if (member == null || member == declaration || !IsOverride(member) || !NamesMatch(element, declaration))
				return false;
			IMemberElement baseMember = _SourceTreeResolver.GetBaseMember(member);
			return baseMember != null && DeclarationsMatch(baseMember, declaration);
		}
		static bool IsOverride(IMemberElement member)
		{
			IMethodElement method = member as IMethodElement;
			if (method != null)
				return method.IsOverride;
			return false;
		}
	}

	/// <summary>
	/// Links a member with the interface members it implements: for a member of a class, the
	/// members of its interfaces with the same name and signature; for an interface member, the
	/// members of the types in the scope that implement it.
	/// </summary>
	public class ImplementedMemberSearcher
	{
		readonly ISourceTreeResolver _Resolver;
		readonly bool _CheckReferencedAssembly;
		Hashtable _BaseTypes = new Hashtable();

		public ImplementedMemberSearcher(ISourceTreeResolver resolver, bool checkReferencedAssembly)
		{
			_Resolver = resolver;
			_CheckReferencedAssembly = checkReferencedAssembly;
		}
		public void Clear()
		{
			_BaseTypes.Clear();
		}
		public IMemberElementCollection GetImplementedMembers(IMemberElement member, LanguageElement scope)
		{
			MemberElementCollection result = new MemberElementCollection();
			ITypeElement type = member == null ? null : member.ParentType;
			if (type == null || member.IsStatic)
				return result;
			if (IsInterface(type))
			{
				IElement searchScope = scope;
				if (searchScope == null && member.Project != null)
					searchScope = member.Project.Solution != null ? (IElement)member.Project.Solution : member.Project;
				AddImplementors(result, searchScope, type, member);
			}
			else
				foreach (ITypeElement baseType in GetAllBaseTypes(type))
					if (IsInterface(baseType) && (_CheckReferencedAssembly || !baseType.InReferencedAssembly))
						AddMatches(result, baseType, member);
			return result;
		}
		void AddImplementors(MemberElementCollection result, IElement scope, ITypeElement face, IMemberElement member)
		{
			if (scope == null)
				return;
			foreach (IElement child in scope.Children)
			{
				ITypeElement type = child as ITypeElement;
				if (type != null && !IsInterface(type) && Array.IndexOf(GetAllBaseTypes(type), face) >= 0)
					AddMatches(result, type, member);
				if (child is ISolutionElement || child is IProjectElement || child is ISourceFile || ElementFilters.IsTypeOrNamespace(child))
					AddImplementors(result, child, face, member);
			}
		}
		void AddMatches(MemberElementCollection result, ITypeElement type, IMemberElement member)
		{
			string name = member.Name;
			if (member.IsExplicitInterfaceMember && name != null && name.LastIndexOf('.') >= 0)
				name = name.Substring(name.LastIndexOf('.') + 1);
			IMemberElementCollection candidates = type.FindMembers(name);
			if (candidates == null)
				return;
			MemberSignatureFilter filter = new MemberSignatureFilter(_Resolver, member);
			foreach (IMemberElement candidate in candidates)
				if (candidate != null && candidate != member && filter.Apply(candidate) && !result.Contains(candidate))
					result.Add(candidate);
		}
		ITypeElement[] GetAllBaseTypes(ITypeElement type)
		{
			ITypeElement[] cached = (ITypeElement[])_BaseTypes[type];
			if (cached != null)
				return cached;
			ArrayList all = new ArrayList();
			CollectBaseTypes(type, all);
			cached = (ITypeElement[])all.ToArray(typeof(ITypeElement));
			_BaseTypes[type] = cached;
			return cached;
		}
		void CollectBaseTypes(ITypeElement type, ArrayList all)
		{
			ITypeElement[] baseTypes = type.GetBaseTypes(_Resolver);
			if (baseTypes == null)
				return;
			foreach (ITypeElement baseType in baseTypes)
				if (baseType != null && !all.Contains(baseType))
				{
					all.Add(baseType);
					CollectBaseTypes(baseType, all);
				}
		}
		static bool IsInterface(ITypeElement type)
		{
			return type.ElementType == LanguageElementType.Interface || type.ElementType == LanguageElementType.InterfaceClass;
		}
	}

	/// <summary>
	/// A use of a C++ macro in a file: the name where it is used and where the macro is defined.
	/// </summary>
	public class MacroInfo
	{
		readonly string _MacroDefinitionFilePath;
		readonly SourceRange _MacroDefinitionNameRange;
		readonly SourceRange _MacroNameRange;

		public MacroInfo(string definitionFilePath, SourceRange definitionNameRange, SourceRange nameRange)
		{
			_MacroDefinitionFilePath = definitionFilePath;
			_MacroDefinitionNameRange = definitionNameRange;
			_MacroNameRange = nameRange;
		}
		public string MacroDefinitionFilePath { get { return _MacroDefinitionFilePath; } }
		public SourceRange MacroDefinitionNameRange { get { return _MacroDefinitionNameRange; } }
		public SourceRange MacroNameRange { get { return _MacroNameRange; } }
	}

	/// <summary>
	/// The macro uses of a file, by the range of the use.
	/// </summary>
	public class MacroInfoCollection
	{
		readonly Hashtable _Macros = new Hashtable();

		public void Add(MacroInfo macro)
		{
			_Macros[macro.MacroNameRange] = macro;
		}
		public ICollection Values { get { return _Macros.Values; } }
	}

	public partial class SourceFile
	{
		[NonSerialized]
		MacroInfoCollection _MacroRanges;

		/// <summary>
		/// The macro uses the parser met in the file (C++ only; empty for other languages).
		/// </summary>
		public MacroInfoCollection MacroRanges
		{
			get
			{
				if (_MacroRanges == null)
					_MacroRanges = new MacroInfoCollection();
				return _MacroRanges;
			}
		}
	}

	/// <summary>
	/// Finds the references of a local or a parameter: bare names after the declaration, in its
	/// block, that resolve to it.
	/// </summary>
	public class LocalSearcher : SimpleSearcher
	{
		public LocalSearcher(ISourceTreeResolver resolver) : base(resolver)
		{
		}
		protected override bool IsValidElement(IElement element)
		{
			IElementReferenceExpression reference = element as IElementReferenceExpression;
			return reference != null && reference.Source == null;
		}
		protected override bool CheckElement(IElement element, IElement declaration)
		{
			if (!DeclarationTester.IsSuitableForLocalReference(declaration, element))
				return false;
			return base.CheckElement(element, declaration);
		}
		public override bool Supports(IElement declaration)
		{
			IBaseVariable variable = declaration as IBaseVariable;
			return variable != null && !variable.IsTypeDef && (variable.IsLocal || variable.IsParameter);
		}
	}

	/// <summary>
	/// Finds the calls of a method (and the method groups naming it).
	/// </summary>
	public class MethodCallSearcher : MemberWithParametersSearcher
	{
		public MethodCallSearcher(ISourceTreeResolver resolver) : base(resolver)
		{
		}
		public override bool Supports(IElement declaration)
		{
			IMethodElement method = declaration as IMethodElement;
			return method != null && !method.IsConstructor;
		}
	}

	/// <summary>
	/// Finds the object creations that call a constructor.
	/// </summary>
	public class ObjectCreationSearcher : MemberWithParametersSearcher
	{
		public ObjectCreationSearcher(ISourceTreeResolver resolver) : base(resolver)
		{
		}
		protected override bool CheckElement(IElement element, IElement declaration)
		{
			IObjectCreationExpression creation = element as IObjectCreationExpression;
			if (creation == null || creation.ObjectType == null || declaration.Parent == null)
				return false;
			if (!NamesMatch(creation.ObjectType, declaration.Parent))
				return false;
			IElement resolved = Resolver.FindFirstDeclaration(creation);
			return resolved != null && DeclarationsMatch(declaration, resolved);
		}
		public override bool Supports(IElement declaration)
		{
			IMethodElement method = declaration as IMethodElement;
			return method != null && method.IsConstructor;
		}
	}

	public static partial class DeclarationTester
	{
		/// <summary>
		/// A name written in code (bare or qualified).
		/// </summary>
		public static bool IsElementReference(IElement element)
		{
			return element is IElementReferenceExpression;
		}
		public static bool IsSuitableForFieldReference(IElement element)
		{
			return element is IElementReferenceExpression;
		}
		/// <summary>
		/// A typedef is named as a type or as a plain name.
		/// </summary>
		public static bool IsSuitableForTypeDefReference(IElement element)
		{
			return element is ITypeReferenceExpression || element is IElementReferenceExpression;
		}
	}
}
