using System;
using System.Collections;
using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// The operators a type may overload; a unary or binary operator that can't be overloaded is None.
	/// </summary>
	public enum OperatorType
	{
		None,
		UnaryPlus,
		UnaryNegation,
		LogicalNot,
		OnesComplement,
		Increment,
		Decrement,
		Addition,
		Subtraction,
		Multiply,
		Division,
		IntegerDivision,
		Modulus,
		Exponent,
		LeftShift,
		RightShift,
		BitwiseAnd,
		BitwiseOr,
		ExclusiveOr,
		Concatenate,
		Equality,
		Inequality,
		LessThan,
		GreaterThan,
		LessThanOrEqual,
		GreaterThanOrEqual,
		Like
	}

	/// <summary>
	/// Whether ScopeReferencesResolver also maps references to locals.
	/// </summary>
	public enum ScopeReferencesFlags
	{
		None,
		ResolveLocals
	}

	/// <summary>
	/// Whether a type variable of generic method inference has its type yet.
	/// </summary>
	public enum TypeVariableState
	{
		UnFixed,
		Fixed
	}

	/// <summary>
	/// How an attribute's name gets its "Attribute" suffix when the resolver looks for its class.
	/// </summary>
	public enum AttributeSyffixAppendOptions
	{
		Always,
		AppendIfAbsent,
		DoNotAppend
	}

	public abstract partial class ElementFilterBase : IElementCollectionFilter
	{
		/// <summary>
		/// The elements (and, unless SkipChildren says no, their descendants) that pass the filter.
		/// </summary>
		public virtual IElementCollection Apply(IElementCollection elements)
		{
			return ElementCollector.CollectElements(elements, this);
		}
	}

	/// <summary>
	/// Passes the members whose visibility is one of the given ones.
	/// </summary>
	public class MemberVisibilityFilter : ElementFilterBase
	{
		readonly List<MemberVisibility> _Visibilities;

		public MemberVisibilityFilter(MemberVisibility visibility)
		{
			_Visibilities = new List<MemberVisibility>();
			_Visibilities.Add(visibility);
		}
		public MemberVisibilityFilter(IEnumerable<MemberVisibility> visibilities)
		{
			_Visibilities = new List<MemberVisibility>(visibilities);
		}
		public override bool Apply(IElement element)
		{
			IMemberElement member = element as IMemberElement;
			if (member == null)
				return false;
			return _Visibilities.Contains(member.Visibility);
		}
	}

	/// <summary>
	/// Passes the elements that every one of its filters passes.
	/// </summary>
	public class ComplexAndFilter : ElementFilterBase
	{
		readonly IElementFilter[] _Filters;

		public ComplexAndFilter(params IElementFilter[] filters)
		{
			_Filters = filters;
		}
		public override bool Apply(IElement element)
		{
			if (element == null)
				return false;
			foreach (IElementFilter filter in _Filters)
				if (filter != null && !filter.Apply(element))
					return false;
			return true;
		}
	}
}
