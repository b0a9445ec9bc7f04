using System;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Core
{
	/// <summary>The language rules the source tree resolver asks of the language service.</summary>
	public partial class LanguageServices
	{
		public bool IsBasic { get { return ActiveID == Basic; } }

		/// <summary>The CLR name of an overloaded operator; + and - with one operand are the unary ones.</summary>
		public string GetOverloadableOperatorName(OperatorType op, int argumentCount)
		{
			if (op == OperatorType.None)
				return String.Empty;
			if (argumentCount == 1 && op == OperatorType.Addition)
				return "op_UnaryPlus";
			if (argumentCount == 1 && op == OperatorType.Subtraction)
				return "op_UnaryNegation";
			return "op_" + op.ToString();
		}
		/// <summary>Basic finds a namespace nested in an imported one by its short name ("Collections.ArrayList"
		/// with System imported); C# does not.</summary>
		public bool SupportsNestedNamespaceSearch()
		{
			return IsBasic;
		}
		public bool IsClassInstanceKeyword(string language, string name)
		{
			if (language == Basic)
				return String.Compare(name, "Me", true) == 0;
			return name == "this";
		}
		public bool IsBaseInstanceKeyword(string language, string name)
		{
			if (language == Basic)
				return String.Compare(name, "MyBase", true) == 0;
			if (language == CPlusPlus)
				return name == "__super";
			return name == "base";
		}
		/// <summary>Whether a member's name is qualified (an explicit interface member: "IList.Add",
		/// C++ "IList::Add").</summary>
		public bool IsQualifiedName(string name, string language)
		{
			if (String.IsNullOrEmpty(name))
				return false;
			return name.IndexOf('.') >= 0 || (language == CPlusPlus && name.IndexOf("::") >= 0);
		}
		public ElementBuilder GetActiveElementBuilder()
		{
			return new ElementBuilder();
		}
		public bool SupportsImplicitPointers()
		{
			return !IsCPlusPlus;
		}
		public bool SupportsOutParameters()
		{
			return !IsBasic;
		}
		public bool SupportsPrototypesAndImplementations()
		{
			return IsCPlusPlus;
		}
		/// <summary>C#, Basic and C++ override only virtual (Overridable) members.</summary>
		public bool CheckBaseMemberVirtualModifier()
		{
			return true;
		}
		public bool SupportsParenslessCalls()
		{
			return IsBasic;
		}
		public bool IsTrailingIdentifierChar(char ch)
		{
			return Char.IsLetterOrDigit(ch) || ch == '_';
		}
		/// <summary>The type of a binary operation on two primitives: a string with anything is a string,
		/// else binary numeric promotion (the small integers become int; decimal, double, float, ulong,
		/// long, then uint win; uint with int is long).</summary>
		public PrimitiveType GetBinaryOperatorType(PrimitiveType left, PrimitiveType right)
		{
			if (left == PrimitiveType.String || right == PrimitiveType.String)
				return PrimitiveType.String;
			return PrimitiveTypeUtils.PromoteTypes(left, right);
		}
	}
}
