using System;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Core
{
	/// <summary>The languages' answers to the resolver's questions (C#, Basic and C++ rules), for the
	/// language of the active document or the one named.</summary>
	public partial class LanguageServices
	{
		string ActiveLanguage { get { return Active ?? String.Empty; } }

		public bool IsBasic { get { return ActiveLanguage == "Basic"; } }

		/// <summary>The member name of the overloaded operator ("op_Addition"); the four operators
		/// that are unary and binary are named by the operand count.</summary>
		public string GetOverloadableOperatorName(OperatorType op, int argumentCount)
		{
			switch (op)
			{
				case OperatorType.UnaryPlus: return argumentCount == 2 ? "op_Addition" : "op_UnaryPlus";
				case OperatorType.UnaryNegation: return argumentCount == 2 ? "op_Subtraction" : "op_UnaryNegation";
				case OperatorType.Addition: return argumentCount == 1 ? "op_UnaryPlus" : "op_Addition";
				case OperatorType.Subtraction: return argumentCount == 1 ? "op_UnaryNegation" : "op_Subtraction";
				case OperatorType.LogicalNot: return "op_LogicalNot";
				case OperatorType.OnesComplement: return "op_OnesComplement";
				case OperatorType.Increment: return "op_Increment";
				case OperatorType.Decrement: return "op_Decrement";
				case OperatorType.Multiply: return "op_Multiply";
				case OperatorType.Division: return "op_Division";
				case OperatorType.IntegerDivision: return "op_IntegerDivision";
				case OperatorType.Modulus: return "op_Modulus";
				case OperatorType.Exponent: return "op_Exponent";
				case OperatorType.LeftShift: return "op_LeftShift";
				case OperatorType.RightShift: return "op_RightShift";
				case OperatorType.BitwiseAnd: return "op_BitwiseAnd";
				case OperatorType.BitwiseOr: return "op_BitwiseOr";
				case OperatorType.ExclusiveOr: return "op_ExclusiveOr";
				case OperatorType.Concatenate: return "op_Concatenate";
				case OperatorType.Equality: return "op_Equality";
				case OperatorType.Inequality: return "op_Inequality";
				case OperatorType.LessThan: return "op_LessThan";
				case OperatorType.GreaterThan: return "op_GreaterThan";
				case OperatorType.LessThanOrEqual: return "op_LessThanOrEqual";
				case OperatorType.GreaterThanOrEqual: return "op_GreaterThanOrEqual";
				case OperatorType.Like: return "op_Like";
			}
			return String.Empty;
		}
		/// <summary>Basic's Imports reach into nested namespaces ("Collections.ArrayList" after
		/// Imports System); C#'s using does not.</summary>
		public bool SupportsNestedNamespaceSearch()
		{
			return IsBasic;
		}
		public bool IsClassInstanceKeyword(string language, string name)
		{
			if (language == "Basic")
				return String.Compare(name, "Me", true) == 0 || String.Compare(name, "MyClass", true) == 0;
			return name == "this";
		}
		public bool IsBaseInstanceKeyword(string language, string name)
		{
			if (language == "Basic")
				return String.Compare(name, "MyBase", true) == 0;
			if (language == "C/C++")
				return name == "__super";
			return name == "base";
		}
		/// <summary>A name qualified by its type or interface ("IList.Add", C++ "A::f").</summary>
		public bool IsQualifiedName(string name, string language)
		{
			if (String.IsNullOrEmpty(name))
				return false;
			return name.IndexOf('.') >= 0 || (language == "C/C++" && name.IndexOf("::") >= 0);
		}
		public ElementBuilder GetActiveElementBuilder()
		{
			return new ElementBuilder();
		}
		public bool SupportsImplicitPointers()
		{
			return ActiveLanguage != "C/C++";
		}
		public bool SupportsPrototypesAndImplementations()
		{
			return ActiveLanguage == "C/C++";
		}
		/// <summary>C#'s numeric promotion of two integral operands: long and unsigned widths win,
		/// an unsigned int with a signed operand gives long, everything smaller gives int.</summary>
		public PrimitiveType GetBinaryOperatorType(PrimitiveType left, PrimitiveType right)
		{
			if (left == PrimitiveType.UInt64 || right == PrimitiveType.UInt64)
				return PrimitiveType.UInt64;
			if (left == PrimitiveType.Int64 || right == PrimitiveType.Int64)
				return PrimitiveType.Int64;
			if (left == PrimitiveType.UInt32 || right == PrimitiveType.UInt32)
			{
				PrimitiveType other = left == PrimitiveType.UInt32 ? right : left;
				if (other == PrimitiveType.SByte || other == PrimitiveType.Int16 || other == PrimitiveType.Int32)
					return PrimitiveType.Int64;
				return PrimitiveType.UInt32;
			}
			return PrimitiveType.Int32;
		}
		/// <summary>An override needs a virtual (Overridable) base member in C# and Basic.</summary>
		public bool CheckBaseMemberVirtualModifier()
		{
			return ActiveLanguage != "C/C++";
		}
		public bool SupportsParenslessCalls()
		{
			return IsBasic;
		}
		public bool IsTrailingIdentifierChar(char ch)
		{
			return Char.IsLetterOrDigit(ch) || ch == '_';
		}
	}
}
