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
		static readonly string[] CSharpTypeNames = { "System.Boolean", "bool", "System.Byte", "byte", "System.SByte", "sbyte", "System.Char", "char",
			"System.Int16", "short", "System.UInt16", "ushort", "System.Int32", "int", "System.UInt32", "uint", "System.Int64", "long",
			"System.UInt64", "ulong", "System.Single", "float", "System.Double", "double", "System.Decimal", "decimal",
			"System.String", "string", "System.Object", "object", "System.Void", "void" };

		internal static bool IsCaseSensitive(LanguageElement element)
		{
			return !ParserServices.HasLanguageService || ParserServices.LanguageService.IsLanguageCaseSensitive(element);
		}
		/// <summary>
		/// The type as the file can write it: a C# keyword for a built-in type, the bare name of a
		/// type whose namespace the file imports; else the type as it is.
		/// </summary>
		public static TypeReferenceExpression SimplifyTypeReference(SourceFile file, TypeReferenceExpression type)
		{
			if (type == null || type.BaseType != null || type.TypeArguments != null && type.TypeArguments.Count > 0)
				return type;
			string qualifier = type.Qualifier == null ? null : CSharpGenerator.Expr(type.Qualifier);
			string full = qualifier == null ? type.Name : qualifier + "." + type.Name;
			bool csharp = file == null || CSharpGenerator.IsCSharpElement(file) || String.Compare(System.IO.Path.GetExtension(file.Name), ".cs", StringComparison.OrdinalIgnoreCase) == 0;
			for (int i = 0; csharp && i < CSharpTypeNames.Length; i += 2)
				if (full == CSharpTypeNames[i])
					return new TypeReferenceExpression(CSharpTypeNames[i + 1]);
			if (qualifier == null || file == null)
				return type;
			ArrayList usings = new ArrayList();
			file.CollectDescendants(usings, delegate(LanguageElement e) { return e is NamespaceReference && !((NamespaceReference)e).IsAlias && e.Name == qualifier; });
			return usings.Count > 0 ? new TypeReferenceExpression(type.Name) : type;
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
		/// <summary>A reference to the type (a declaration or a type reference).</summary>
		public static TypeReferenceExpression CreateTypeReferenceExpression(IElement element)
		{
			if (element is TypeReferenceExpression)
				return (TypeReferenceExpression)((TypeReferenceExpression)element).Clone();
			if (element is ITypeReferenceExpression)
				return new TypeReferenceExpression(((ITypeReferenceExpression)element).FullSignature);
			if (element is ITypeElement)
				return new TypeReferenceExpression(((ITypeElement)element).FullName);
			return null;
		}
		/// <summary>A reference to the type passed by reference ("T&amp;").</summary>
		public static TypeReferenceExpression CreateReferenceType(TypeReferenceExpression type)
		{
			return new TypeReferenceExpression(CSharpGenerator.Expr(type) + "&");
		}
		/// <summary>The parameters and locals a member declares, in text order.</summary>
		public static ArrayList CollectLocalDeclarations(LanguageElement member)
		{
			ArrayList result = new ArrayList();
			if (member != null)
				member.CollectDescendants(result, delegate(LanguageElement e) { return e is BaseVariable && !((BaseVariable)e).IsField; });
			return result;
		}
	}

	/// <summary>The part of a member a range covers.</summary>
	public class NodesSelection
	{
		readonly LanguageElement _Parent;
		readonly SourceRange _Range;

		NodesSelection(LanguageElement parent, SourceRange range)
		{
			_Parent = parent;
			_Range = range;
		}
		public static NodesSelection Get(LanguageElement parent, SourceRange range)
		{
			return new NodesSelection(parent, range);
		}
		public LanguageElement Parent { get { return _Parent; } }
		public SourceRange Range { get { return _Range; } }
	}

	/// <summary>
	/// How a variable is used before, inside and after a range of its member: where it is
	/// declared, read and assigned, and whether it gets assigned before it is read.
	/// </summary>
	public class VariableUsageInfo
	{
		BaseVariable _Variable;
		IElement _ResolvedType;
		bool _IsValueType, _IsDeclaredBeforeRange, _IsDeclaredInsideRange, _IsUsedInsideRange, _IsUsedAfterRange;
		bool _IsModifiedBeforeRange, _IsModifiedInsideRange, _IsInitialized, _IsRangeEnclosedInLoop, _HasReturnFlowBreaks;
		bool _FirstReferenceBeforeIsReassignment, _FirstReferenceInsideIsReassignment, _FirstReferenceAfterIsReassignment;

		public static VariableUsageInfo Calculate(BaseVariable variable, NodesSelection selection)
		{
			return Calculate(variable, null, selection, false);
		}
		public static VariableUsageInfo Calculate(BaseVariable variable, LanguageElementCollection references, NodesSelection selection, bool isValueType)
		{
			VariableUsageInfo info = new VariableUsageInfo();
			info._Variable = variable;
			info._IsValueType = isValueType;
			SourceRange range = selection.Range;
			IList list = references != null ? (IList)references : variable.References;
			info._IsDeclaredInsideRange = !(variable is Param) && range.Contains(variable.Range.Start);
			info._IsDeclaredBeforeRange = variable is Param || variable.Range.Start < range.Start;
			Param param = variable as Param;
			InitializedValue initialized = variable as InitializedValue;
			info._IsInitialized = param != null ? !param.IsOutParam : initialized != null && initialized.Expression != null;
			bool firstBefore = true, firstInside = true, firstAfter = true;
			foreach (LanguageElement reference in list)
			{
				bool assigned = IsAssigned(reference), reassigned = IsReassigned(reference);
				if (range.Contains(reference.Range))
				{
					info._IsUsedInsideRange = true;
					info._IsModifiedInsideRange |= assigned;
					if (firstInside)
						info._FirstReferenceInsideIsReassignment = reassigned;
					firstInside = false;
				}
				else if (reference.Range.Start < range.Start)
				{
					info._IsModifiedBeforeRange |= assigned;
					if (firstBefore)
						info._FirstReferenceBeforeIsReassignment = reassigned;
					firstBefore = false;
				}
				else
				{
					info._IsUsedAfterRange = true;
					if (firstAfter)
						info._FirstReferenceAfterIsReassignment = reassigned;
					firstAfter = false;
				}
			}
			LanguageElement parent = selection.Parent;
			for (LanguageElement element = parent == null ? null : ElementAt(parent, range); element != null && element != parent; element = element.Parent)
				if ((element is While || element is Do || element is For || element is ForEach) && !element.Contains(variable))
					info._IsRangeEnclosedInLoop = true;
			if (parent != null)
			{
				ArrayList returns = new ArrayList();
				parent.CollectDescendants(returns, delegate(LanguageElement e) { return e is Return && range.Contains(e.Range); });
				info._HasReturnFlowBreaks = returns.Count > 0;
			}
			return info;
		}
		/// <summary>The innermost element of the parent whose range holds the whole range.</summary>
		static LanguageElement ElementAt(LanguageElement parent, SourceRange range)
		{
			LanguageElement found = parent;
			for (bool deeper = true; deeper; )
			{
				deeper = false;
				foreach (object node in found.Nodes)
				{
					LanguageElement child = node as LanguageElement;
					if (child != null && child.Range.Contains(range))
					{
						found = child;
						deeper = true;
						break;
					}
				}
			}
			return found;
		}
		/// <summary>The reference is written: assigned, incremented, decremented or passed out or ref.</summary>
		static bool IsAssigned(LanguageElement reference)
		{
			LanguageElement parent = reference.Parent;
			if (parent is Assignment)
				return ((Assignment)parent).LeftSide == reference;
			if (parent is AssignmentExpression)
				return ((AssignmentExpression)parent).LeftSide == reference;
			if (parent is ArgumentDirectionExpression)
				return ((ArgumentDirectionExpression)parent).Direction != ArgumentDirection.In;
			return parent is UnaryIncrement || parent is UnaryDecrement;
		}
		/// <summary>The reference is given a new value without its old one being read ("x = ...", "out x").</summary>
		static bool IsReassigned(LanguageElement reference)
		{
			LanguageElement parent = reference.Parent;
			if (parent is Assignment)
				return ((Assignment)parent).LeftSide == reference && ((Assignment)parent).AssignmentOperator == AssignmentOperatorType.Assignment;
			if (parent is AssignmentExpression)
				return ((AssignmentExpression)parent).LeftSide == reference && ((AssignmentExpression)parent).AssignmentOperator == AssignmentOperatorType.Assignment;
			return parent is ArgumentDirectionExpression && ((ArgumentDirectionExpression)parent).Direction == ArgumentDirection.Out;
		}
		public BaseVariable Variable { get { return _Variable; } }
		public string Name { get { return _Variable.Name; } }
		public string TypeName { get { return _Variable.MemberType; } }
		public IElement ResolvedType { get { return _ResolvedType; } set { _ResolvedType = value; } }
		public bool IsValueType { get { return _IsValueType; } }
		public bool IsDeclaredBeforeRange { get { return _IsDeclaredBeforeRange; } }
		public bool IsDeclaredInsideRange { get { return _IsDeclaredInsideRange; } }
		public bool IsUsedInsideRange { get { return _IsUsedInsideRange; } }
		public bool IsUsedAfterRange { get { return _IsUsedAfterRange; } }
		public bool IsModifiedBeforeRange { get { return _IsModifiedBeforeRange; } }
		public bool IsModifiedInsideRange { get { return _IsModifiedInsideRange; } }
		public bool IsInitialized { get { return _IsInitialized; } }
		public bool IsRangeEnclosedInLoop { get { return _IsRangeEnclosedInLoop; } }
		public bool HasReturnFlowBreaks { get { return _HasReturnFlowBreaks; } }
		public bool FirstReferenceBeforeIsReassignment { get { return _FirstReferenceBeforeIsReassignment; } }
		public bool FirstReferenceInsideIsReassignment { get { return _FirstReferenceInsideIsReassignment; } }
		public bool FirstReferenceAfterIsReassignment { get { return _FirstReferenceAfterIsReassignment; } }
	}
}
