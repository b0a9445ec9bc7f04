using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// What the resolver asks of the language support beyond the model's own questions.
	/// </summary>
	public partial interface ILanguageService
	{
		/// <summary>The member name of an overloaded operator ("op_Addition") for that many operands.</summary>
		string GetOverloadableOperatorName(OperatorType op, int argumentCount);
		bool IsBasic { get; }
		/// <summary>Whether a name is also looked up in the namespaces nested in the current one.</summary>
		bool SupportsNestedNamespaceSearch();
		/// <summary>"this" / "Me".</summary>
		bool IsClassInstanceKeyword(string language, string name);
		/// <summary>"base" / "MyBase".</summary>
		bool IsBaseInstanceKeyword(string language, string name);
		bool IsQualifiedName(string name, string language);
		ElementBuilder GetActiveElementBuilder();
		/// <summary>Whether reference types are used without a pointer mark (C#, Basic; not C++).</summary>
		bool SupportsImplicitPointers();
		/// <summary>
		/// Whether the active language has out parameters (Basic has only ByRef).
		/// </summary>
		bool SupportsOutParameters();
		/// <summary>Whether members are declared by prototypes and implemented apart (C++).</summary>
		bool SupportsPrototypesAndImplementations();
		/// <summary>The type of a binary operation on two primitive operands.</summary>
		PrimitiveType GetBinaryOperatorType(PrimitiveType left, PrimitiveType right);
		/// <summary>Whether an override needs a virtual base member.</summary>
		bool CheckBaseMemberVirtualModifier();
		/// <summary>Whether a method is called without parentheses (Basic).</summary>
		bool SupportsParenslessCalls();
		bool IsTrailingIdentifierChar(char ch);
	}

	public partial interface ISourceModelService
	{
		/// <summary>The namespaces a web project imports for its pages (web.config).</summary>
		StringCollection GetAspImportedNamespaces(ProjectElement project);
	}

	public partial interface ITypeReferenceExpressionCollection
	{
		int Add(object element);
	}

	/// <summary>
	/// Builds elements of the active language.
	/// </summary>
	public class ElementBuilder
	{
	}

	/// <summary>
	/// Times the resolver's work when asked to.
	/// </summary>
	public interface IProfilingService
	{
		bool NeedProfileResolving { get; }
		IProfilingTask StartTask(string name);
		void EndTask(IProfilingTask task);
	}

	/// <summary>
	/// String tests the model shares.
	/// </summary>
	public interface IStringService
	{
		bool IsNullOrEmpty(string value);
		string[] FillArray(string value, int count);
		string SetText(string text, SourceRange[] ranges, string newText, out SourceRange[] newRanges);
	}

	class StringService : IStringService
	{
		public bool IsNullOrEmpty(string value)
		{
			return String.IsNullOrEmpty(value);
		}
		public string[] FillArray(string value, int count)
		{
			string[] result = new string[count];
			for (int i = 0; i < count; i++)
				result[i] = value;
			return result;
		}
		/// <summary>
		/// The text with each range (1-based lines and offsets) replaced by newText; newRanges
		/// gives where each replacement stands in the result, in the order of ranges.
		/// </summary>
		public string SetText(string text, SourceRange[] ranges, string newText, out SourceRange[] newRanges)
		{
			if (text == null)
				text = String.Empty;
			if (newText == null)
				newText = String.Empty;
			int count = ranges == null ? 0 : ranges.Length;
			newRanges = new SourceRange[count];
			ArrayList lineStarts = new ArrayList();
			lineStarts.Add(0);
			for (int i = 0; i < text.Length; i++)
				if (text[i] == '\n')
					lineStarts.Add(i + 1);
			int[] starts = new int[count];
			int[] ends = new int[count];
			int[] order = new int[count];
			for (int i = 0; i < count; i++)
			{
				starts[i] = IndexOf(lineStarts, text.Length, ranges[i].Start);
				ends[i] = Math.Max(starts[i], IndexOf(lineStarts, text.Length, ranges[i].End));
				order[i] = i;
			}
			Array.Sort((int[])starts.Clone(), order);
			StringBuilder result = new StringBuilder();
			int line = 1, offset = 1, position = 0;
			foreach (int i in order)
			{
				if (starts[i] < position)
					continue;
				Append(result, text.Substring(position, starts[i] - position), ref line, ref offset);
				SourcePoint start = new SourcePoint(line, offset);
				Append(result, newText, ref line, ref offset);
				newRanges[i] = new SourceRange(start, new SourcePoint(line, offset));
				position = ends[i];
			}
			result.Append(text.Substring(position));
			return result.ToString();
		}
		static int IndexOf(ArrayList lineStarts, int length, SourcePoint point)
		{
			if (point.Line < 1)
				return 0;
			if (point.Line > lineStarts.Count)
				return length;
			return Math.Min(length, (int)lineStarts[point.Line - 1] + Math.Max(point.Offset - 1, 0));
		}
		static void Append(StringBuilder result, string text, ref int line, ref int offset)
		{
			result.Append(text);
			foreach (char ch in text)
				if (ch == '\n')
				{
					line++;
					offset = 1;
				}
				else
					offset++;
		}
	}

	/// <summary>
	/// No profiling unless a host registers a profiler.
	/// </summary>
	class NoProfilingService : IProfilingService
	{
		public bool NeedProfileResolving { get { return false; } }
		public IProfilingTask StartTask(string name)
		{
			return null;
		}
		public void EndTask(IProfilingTask task)
		{
		}
	}

	public static partial class ParserServices
	{
		static IProfilingService _ProfilingService = new NoProfilingService();
		static IStringService _StringService = new StringService();

		public static IProfilingService ProfilingService { get { return _ProfilingService; } }
		public static IStringService StringService { get { return _StringService; } }
		public static void RegisterProfilingService(IProfilingService service)
		{
			_ProfilingService = service ?? new NoProfilingService();
		}
	}

	/// <summary>
	/// Filters a collection, or the children of elements, with an element filter.
	/// </summary>
	public static class ElementCollector
	{
		public static IElementCollection CollectElements(IEnumerable elements, IElementFilter filter)
		{
			IElementCollection result = new IElementCollection();
			if (elements == null)
				return result;
			foreach (object item in elements)
			{
				IElement element = item as IElement;
				if (element != null && (filter == null || filter.Apply(element)))
					result.Add(element);
			}
			return result;
		}
		public static IElementCollection Filter(IEnumerable elements, IElementFilter filter)
		{
			return CollectElements(elements, filter);
		}
		public static IElementCollection CollectDirectChildren(IElement parent, IElementFilter filter)
		{
			if (parent == null)
				return new IElementCollection();
			return CollectElements(parent.Children, filter);
		}
		public static IElementCollection CollectDirectChildren(IElementCollection parents, IElementFilter filter)
		{
			IElementCollection result = new IElementCollection();
			if (parents == null)
				return result;
			for (int i = 0; i < parents.Count; i++)
				result.AddRange(CollectDirectChildren(parents[i], filter));
			return result;
		}
	}

	/// <summary>Passes the elements a predicate accepts.</summary>
	public class PredicateElementFilter : ElementFilterBase
	{
		readonly Predicate<IElement> _Predicate;

		public PredicateElementFilter(Predicate<IElement> predicate)
		{
			_Predicate = predicate;
		}
		public override bool Apply(IElement element)
		{
			return element != null && _Predicate(element);
		}
	}

	/// <summary>Passes what its filter rejects.</summary>
	public class InversionFilter : ElementFilterBase
	{
		readonly IElementFilter _Filter;

		public InversionFilter(IElementFilter filter)
		{
			_Filter = filter;
		}
		public override bool Apply(IElement element)
		{
			return element != null && !_Filter.Apply(element);
		}
	}

	/// <summary>Passes constructors.</summary>
	public class ConstructorFilter : ElementFilterBase
	{
		public override bool Apply(IElement element)
		{
			return ElementFilters.IsConstructor(element);
		}
	}

	public static partial class ElementFilters
	{
		public static readonly ElementFilterBase PublicParameterLessMethod = new PublicParameterLessMethodFilter();
	}

	/// <summary>
	/// A list of type references the resolver builds (type arguments, inferred types).
	/// </summary>
	[Serializable]
	class ITypeReferenceExpressionCollectionImpl : LiteTypeReferenceExpressionCollection
	{
		protected override NodeList CreateInstance()
		{
			return new ITypeReferenceExpressionCollectionImpl();
		}
	}

	/// <summary>
	/// A using alias ("using A = B.C;") as the resolver hands it out when asked to resolve aliases.
	/// </summary>
	public class AliasDeclaration : LanguageElement, IAliasDeclaration
	{
		readonly IExpression _Expression;

		public AliasDeclaration(string name, IExpression expression)
		{
			Name = name;
			_Expression = expression;
		}
		public string AliasName { get { return Name; } }
		public IExpression Expression { get { return _Expression; } }
	}

	/// <summary>
	/// Value types among type elements: structs and enumerations.
	/// </summary>
	public static class DefaultValueGenerator
	{
		public static bool IsValueType(ITypeElement type)
		{
			if (type == null)
				return false;
			return type is IStructElement || type is IEnumElement;
		}
	}

	/// <summary>
	/// Qualified references ("A.B.C") whose every part is a plain name.
	/// </summary>
	public class QualifiedExpressionHelper
	{
		/// <summary>
		/// The first reference of a qualified chain ("a" in "a.b.c").
		/// </summary>
		public static LanguageElement GetStartElement(Expression expression)
		{
			Expression current = expression;
			while (current is ReferenceExpressionBase && ((ReferenceExpressionBase)current).Qualifier != null)
				current = ((ReferenceExpressionBase)current).Qualifier;
			return current;
		}
		public static bool HasCleanReferences(IExpression expression)
		{
			IExpression current = expression;
			while (current != null)
			{
				IReferenceExpression reference = current as IReferenceExpression;
				if (reference == null || !(reference is IElementReferenceExpression || reference is ITypeReferenceExpression))
					return false;
				if (reference.TypeArguments != null && reference.TypeArguments.Count > 0)
					return false;
				current = reference.NameQualifier;
			}
			return true;
		}
	}

	public static partial class PrimitiveTypeUtils
	{
		static readonly string[] FullNames = new string[]
		{
			null, "System.Void", "System.Boolean", "System.Byte", "System.SByte", "System.Char", "System.Int16",
			"System.UInt16", "System.Int32", "System.UInt32", "System.Int64", "System.UInt64", "System.Single",
			"System.Double", "System.Decimal", "System.DateTime", "System.String", "System.Object"
		};
		static readonly PrimitiveType[] Types = new PrimitiveType[]
		{
			PrimitiveType.Unknown, PrimitiveType.Void, PrimitiveType.Boolean, PrimitiveType.Byte, PrimitiveType.SByte,
			PrimitiveType.Char, PrimitiveType.Int16, PrimitiveType.UInt16, PrimitiveType.Int32, PrimitiveType.UInt32,
			PrimitiveType.Int64, PrimitiveType.UInt64, PrimitiveType.Single, PrimitiveType.Double, PrimitiveType.Decimal,
			PrimitiveType.DateTime, PrimitiveType.String, PrimitiveType.Object
		};

		public static string GetFullTypeName(PrimitiveType type)
		{
			int index = Array.IndexOf(Types, type);
			return index > 0 ? FullNames[index] : null;
		}
		public static bool IsPrimitiveType(string fullTypeName)
		{
			return fullTypeName != null && Array.IndexOf(FullNames, fullTypeName) > 0;
		}
		public static PrimitiveType ToPrimitiveType(IElement type)
		{
			if (type == null)
				return PrimitiveType.Unknown;
			int index = Array.IndexOf(FullNames, type.FullName);
			return index > 0 ? Types[index] : PrimitiveType.Unknown;
		}
		public static bool IsIntegerType(PrimitiveType type)
		{
			switch (type)
			{
				case PrimitiveType.Byte:
				case PrimitiveType.SByte:
				case PrimitiveType.Int16:
				case PrimitiveType.UInt16:
				case PrimitiveType.Int32:
				case PrimitiveType.UInt32:
				case PrimitiveType.Int64:
				case PrimitiveType.UInt64:
				case PrimitiveType.Char:
					return true;
			}
			return false;
		}
		/// <summary>
		/// The operand type of a unary operation (C# numeric promotion: the small integers become int).
		/// </summary>
		public static PrimitiveType PromoteType(IElement type)
		{
			return PromoteType(ToPrimitiveType(type));
		}
		public static PrimitiveType PromoteType(PrimitiveType primitive)
		{
			switch (primitive)
			{
				case PrimitiveType.Byte:
				case PrimitiveType.SByte:
				case PrimitiveType.Int16:
				case PrimitiveType.UInt16:
				case PrimitiveType.Char:
					return PrimitiveType.Int32;
			}
			return primitive;
		}
		/// <summary>
		/// The type of a binary operation on two primitives (C# binary numeric promotion).
		/// </summary>
		public static PrimitiveType PromoteTypes(IElement first, IElement second)
		{
			return PromoteTypes(ToPrimitiveType(first), ToPrimitiveType(second));
		}
		public static PrimitiveType PromoteTypes(PrimitiveType first, PrimitiveType second)
		{
			PrimitiveType left = PromoteType(first);
			PrimitiveType right = PromoteType(second);
			PrimitiveType[] order = new PrimitiveType[] { PrimitiveType.Decimal, PrimitiveType.Double, PrimitiveType.Single, PrimitiveType.UInt64, PrimitiveType.Int64, PrimitiveType.UInt32 };
			foreach (PrimitiveType type in order)
				if (left == type || right == type)
				{
					if (type == PrimitiveType.UInt32 && (left == PrimitiveType.Int32 || right == PrimitiveType.Int32))
						return PrimitiveType.Int64;
					return type;
				}
			if (left == PrimitiveType.Int32 || right == PrimitiveType.Int32)
				return PrimitiveType.Int32;
			return left == right ? left : PrimitiveType.Object;
		}
	}

	public static partial class DeclarationTester
	{
		/// <summary>Whether element declares something a reference can resolve to.</summary>
		public static bool DeclarationIsValid(IElement element)
		{
			if (element == null)
				return false;
			return element is ITypeElement || element is INamespaceElement || element is IMemberElement
				|| element is IBaseVariable || element is IAliasDeclaration;
		}
	}

	public static partial class SourceModelUtils
	{
		/// <summary>Whether expression is qualified by "global::".</summary>
		public static bool IsGlobalReferenceExpression(IExpression expression)
		{
			IReferenceExpression reference = expression as IReferenceExpression;
			while (reference != null)
			{
				IQualifiedAliasExpression alias = reference as IQualifiedAliasExpression;
				if (alias != null && alias.IsGlobal)
					return true;
				reference = reference.NameQualifier as IReferenceExpression;
			}
			return false;
		}
		/// <summary>The parent of element (null for none).</summary>
		public static IElement GetParent(IElement element)
		{
			return element == null ? null : element.Parent;
		}
		/// <summary>The XAML name with the prefix the file declares for the xml namespace ("x:Class").</summary>
		public static string GetXamlQualifiedName(string name, SourceFile file, string xmlNamespace)
		{
			return GetXamlQualifiedName(name, GetXamlXmlnsQualifier(file, xmlNamespace));
		}
		/// <summary>An element with an element type (an array or pointer) stands for its element type; else itself.</summary>
		public static IElement ReduceToCommonType(IElement element)
		{
			return LiteModelUtils.ReduceToCommonType(element);
		}
	}

	public partial class UnaryOperatorExpression
	{
		public static OperatorType GetOverloadableOperatorType(UnaryOperatorType op)
		{
			switch (op)
			{
				case UnaryOperatorType.Plus: return OperatorType.UnaryPlus;
				case UnaryOperatorType.Minus: return OperatorType.UnaryNegation;
				case UnaryOperatorType.LogicalInversion: return OperatorType.LogicalNot;
				case UnaryOperatorType.BitwiseNot: return OperatorType.OnesComplement;
				case UnaryOperatorType.PreIncrement:
				case UnaryOperatorType.PostIncrement: return OperatorType.Increment;
				case UnaryOperatorType.PreDecrement:
				case UnaryOperatorType.PostDecrement: return OperatorType.Decrement;
			}
			return OperatorType.None;
		}
	}

	public partial class BinaryOperatorExpression
	{
		public static OperatorType GetOverloadableOperatorType(BinaryOperatorType op)
		{
			switch (op)
			{
				case BinaryOperatorType.Add: return OperatorType.Addition;
				case BinaryOperatorType.Subtract: return OperatorType.Subtraction;
				case BinaryOperatorType.Multiply: return OperatorType.Multiply;
				case BinaryOperatorType.Divide: return OperatorType.Division;
				case BinaryOperatorType.IntegerDivision: return OperatorType.IntegerDivision;
				case BinaryOperatorType.Modulus: return OperatorType.Modulus;
				case BinaryOperatorType.Exponentiation: return OperatorType.Exponent;
				case BinaryOperatorType.ShiftLeft: return OperatorType.LeftShift;
				case BinaryOperatorType.ShiftRight: return OperatorType.RightShift;
				case BinaryOperatorType.BitwiseAnd: return OperatorType.BitwiseAnd;
				case BinaryOperatorType.BitwiseOr: return OperatorType.BitwiseOr;
				case BinaryOperatorType.ExclusiveOr: return OperatorType.ExclusiveOr;
				case BinaryOperatorType.Concatenation: return OperatorType.Concatenate;
				case BinaryOperatorType.Equality: return OperatorType.Equality;
				case BinaryOperatorType.Inequality: return OperatorType.Inequality;
				case BinaryOperatorType.LessThan: return OperatorType.LessThan;
				case BinaryOperatorType.GreaterThan: return OperatorType.GreaterThan;
				case BinaryOperatorType.LessOrEqual: return OperatorType.LessThanOrEqual;
				case BinaryOperatorType.GreaterOrEqual: return OperatorType.GreaterThanOrEqual;
				case BinaryOperatorType.Like: return OperatorType.Like;
			}
			return OperatorType.None;
		}
	}

	public abstract partial class TypeDeclaration
	{
		/// <summary>Whether element is declared in this type (or, with searchBaseClasses, in a type it descends from).</summary>
		public bool Declares(IElement element, bool searchBaseClasses)
		{
			if (element == null)
				return false;
			for (IElement parent = element.Parent; parent != null; parent = parent.Parent)
				if (parent is ITypeElement)
				{
					if (parent == this)
						return true;
					if (searchBaseClasses && this is ITypeElement && ((ITypeElement)this).DescendsFrom((ITypeElement)parent))
						return true;
					return false;
				}
			return false;
		}
	}

	public partial class SourceFile
	{
		/// <summary>The first element of that kind directly in the file.</summary>
		public LanguageElement FindChildByElementType(LanguageElementType type)
		{
			for (int i = 0; i < NodeCount; i++)
			{
				LanguageElement child = Nodes[i] as LanguageElement;
				if (child != null && child.ElementType == type)
					return child;
			}
			return null;
		}
	}

	internal partial class LiteModelUtils
	{
		public const bool DoNotRemoveAdditionalParts = true;
		public const bool RemoveAdditionalParts = false;
		public const bool DoNotRemoveGeneric = true;

		/// <summary>Methods and properties (what a C++ prototype declares).</summary>
		public static bool IsFunctionOrProperty(IElement element)
		{
			return element is IMethodElement || element is IPropertyElement;
		}
	}
}
