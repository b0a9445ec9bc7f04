using System;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// The type of a literal. Bool and Boolean name the same kind.
	/// </summary>
	public enum PrimitiveType
	{
		Unknown,
		Void,
		Boolean,
		Bool = Boolean,
		Byte,
		SByte,
		Char,
		Int16,
		UInt16,
		Integer,
		Int32 = Integer,
		UInt32,
		Int64,
		UInt64,
		Single,
		Double,
		Decimal,
		DateTime,
		String,
		Object
	}
	public enum UnaryOperatorType
	{
		None,
		Plus,
		Minus,
		LogicalInversion,
		BitwiseNot,
		PreIncrement,
		PreDecrement,
		PostIncrement,
		PostDecrement,
		Indirection,
		AddressOf
	}
	[Flags]
	public enum MethodFlags
	{
		None = 0,
		IsClassOperator = 1,
		IsImplicitCast = 2,
		IsExplicitCast = 4
	}
	/// <summary>
	/// The keyword of a C++ elaborated type specifier.
	/// </summary>
	public enum ElaboratedKind
	{
		None,
		Class,
		Struct,
		Union,
		Enum,
		Typename
	}
	public enum TypeReferenceType
	{
		None,
		Array,
		Pointer,
		Reference,
		Managed,
		Nullable
	}
	[Flags]
	public enum LocalDeclarationFlags
	{
		None = 0,
		Implicit = 1,
		ReturnedValue = 2
	}
}

namespace DevExpress.SolriNex.StructuralParser
{
	public enum OrderingDirection
	{
		None,
		Ascending,
		Descending
	}
	/// <summary>
	/// The axis of a Basic XML member reference.
	/// </summary>
	public enum XmlReferenceType
	{
		Element,
		Attribute,
		Descendant
	}
	public enum OptionState
	{
		On,
		Off,
		Binary,
		Text
	}
	public enum OptionType
	{
		Explicit,
		Strict,
		Compare,
		Infer
	}
	/// <summary>
	/// What an attribute section applies to ("[assembly: ...]").
	/// </summary>
	public enum AttributeTargetType
	{
		None,
		Assembly,
		Module,
		Type,
		Method,
		Field,
		Property,
		Event,
		Param,
		Return,
		TypeVar
	}
}

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Which conversions an argument may go through to match a parameter: none (identity),
	/// implicit ones, or implicit ones including user-defined conversion operators.
	/// </summary>
	public enum TypeConversionMode
	{
		Identity,
		Implicit,
		ImplicitConversion
	}
}
