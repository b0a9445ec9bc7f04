using System;
using System.Collections;
using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser
{
	[Flags]
	public enum CodeDependencyTargets
	{
		None = 0,
		Locals = 1,
		Parameters = 2,
		Fields = 4,
		All = Locals | Parameters | Fields
	}

	/// <summary>An element (a reference) and the declaration it depends on, with what the element itself depends on.</summary>
	public class CodeDependency
	{
		readonly LanguageElement _Element;
		readonly LanguageElement _Declaration;
		readonly ArrayList _DirectDependencies = new ArrayList();

		public CodeDependency(LanguageElement element, LanguageElement declaration)
		{
			_Element = element;
			_Declaration = declaration;
		}
		public LanguageElement Element { get { return _Element; } }
		public LanguageElement Declaration { get { return _Declaration; } }
		/// <summary>A CodeDependency for each reference inside the element to a variable of the targets.</summary>
		public ArrayList DirectDependencies { get { return _DirectDependencies; } }
	}

	public static class CodeDependencyBuilder
	{
		/// <summary>The element's dependencies: each plain reference inside it to a local, parameter or field.</summary>
		public static CodeDependency Build(LanguageElement element, CodeDependencyTargets targets)
		{
			CodeDependency result = new CodeDependency(element, element);
			if (element == null)
				return result;
			bool caseSensitive = SourceModelUtils.IsCaseSensitive(element);
			ArrayList references = new ArrayList();
			element.CollectDescendants(references, delegate(LanguageElement e) { return e is ElementReferenceExpression && ((ElementReferenceExpression)e).Qualifier == null; });
			foreach (ElementReferenceExpression reference in references)
			{
				BaseVariable declaration = BaseVariable.FindDeclaration(reference, caseSensitive);
				if (declaration == null)
					continue;
				CodeDependencyTargets kind = declaration is Param ? CodeDependencyTargets.Parameters : declaration.IsField ? CodeDependencyTargets.Fields : CodeDependencyTargets.Locals;
				if ((targets & kind) != 0)
					result.DirectDependencies.Add(new CodeDependency(reference, declaration));
			}
			return result;
		}
	}

	public static class NameCollision
	{
		/// <summary>The name, or the name with the first number (1, 2, ...) that nothing declared in the scope has.</summary>
		public static string GetUniqueNameInsideScope(LanguageElement scope, string name, bool caseSensitive)
		{
			if (scope == null || String.IsNullOrEmpty(name))
				return name;
			ArrayList declared = new ArrayList();
			scope.CollectDescendants(declared, delegate(LanguageElement e) { return e is Member || e is TypeDeclaration; });
			Hashtable names = HashtableUtils.CreateHashtable(caseSensitive);
			foreach (LanguageElement element in declared)
				names[element.Name] = element;
			string result = name;
			for (int i = 1; names.ContainsKey(result); i++)
				result = name + i;
			return result;
		}
	}

	public static class ExpressionHelper
	{
		/// <summary>Gives a reference to a generic method its type parameters as type arguments.</summary>
		public static void AddTypeArguments(ReferenceExpressionBase reference, Method method)
		{
			if (reference == null || method == null || !method.IsGeneric)
				return;
			TypeReferenceExpressionCollection arguments = new TypeReferenceExpressionCollection();
			foreach (TypeParameter parameter in method.GenericModifier.TypeParameters)
				arguments.Add(new TypeReferenceExpression(parameter.Name));
			reference.TypeArguments = arguments;
		}
		/// <summary>Whether code in the range or the parameters' types use a type parameter of the generic member.</summary>
		public static bool NeedToAddGenericModifier(AccessSpecifiedElement member, LanguageElementCollection parameters, SourceRange range)
		{
			if (member == null || !member.IsGeneric)
				return false;
			Hashtable typeParameters = new Hashtable();
			foreach (TypeParameter parameter in member.GenericModifier.TypeParameters)
				typeParameters[parameter.Name] = parameter;
			ArrayList types = new ArrayList();
			member.CollectDescendants(types, delegate(LanguageElement e) { return e is ReferenceExpressionBase && range != null && range.Contains(e.Range); });
			if (parameters != null)
				foreach (LanguageElement parameter in parameters)
				{
					Member typed = parameter as Member;
					if (typed != null && typed.MemberTypeReference != null)
					{
						types.Add(typed.MemberTypeReference);
						typed.MemberTypeReference.CollectDescendants(types, delegate(LanguageElement e) { return e is TypeReferenceExpression; });
					}
				}
			foreach (LanguageElement type in types)
				if (typeParameters.ContainsKey(type.Name))
					return true;
			return false;
		}
		public static void AddGenericModifierIfNeeded(AccessSpecifiedElement member, Method method, SourceRange range)
		{
			if (method == null || !NeedToAddGenericModifier(member, method.Parameters, range))
				return;
			method.GenericModifier = (GenericModifier)member.GenericModifier.Clone();
		}
	}

	public static partial class SourceModelUtils
	{
		internal static bool IsCaseSensitive(LanguageElement element)
		{
			return !ParserServices.HasLanguageService || ParserServices.LanguageService.IsLanguageCaseSensitive(element);
		}
		/// <summary>Whether code at the point runs unsafe: the member or its type is unsafe, or an unsafe block holds the point.</summary>
		public static bool IsInsideUnsafe(LanguageElement code, SourcePoint point)
		{
			for (LanguageElement element = code; element != null; element = element.Parent)
				if (element is AccessSpecifiedElement && ((AccessSpecifiedElement)element).IsUnsafe)
					return true;
			if (code == null)
				return false;
			ArrayList blocks = new ArrayList();
			code.CollectDescendants(blocks, delegate(LanguageElement e) { return e is UnsafeStatement && e.Range.Contains(point); });
			return blocks.Count > 0;
		}
	}
}
