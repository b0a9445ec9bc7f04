/*
 * Expression nodes of the parser's tree for casts, operators, creation, lambdas, literals and
 * query clauses across C#, Basic and C++. Each class follows one contract: single children sit in
 * fields set through SetDetail, lists are created on first read and filled by Add methods that
 * also call AddDetailNode, ReplaceOwnedReference patches the fields after the base has made its
 * own swap, and CloneDataFrom copies plain values and maps each child after the base has copied
 * its part. A new child field needs handling in all three places, or replacement and cloning will
 * miss it. QueryExpression's Translation alone is cloned directly instead of mapped.
 */
using System;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// "AddressOf m" / "&amp;x": the operand.
	/// </summary>
	[Serializable]
	public class AddressOfExpression : Expression
	{
		/// <summary>
		/// The single operand child; it is stored only through the Expression setter, and both
		/// ReplaceOwnedReference and CloneDataFrom below must name this field or a replaced or
		/// cloned operand would be lost.
		/// </summary>
		Expression _Expression;

		public AddressOfExpression()
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.AddressOfExpression; } }
		public Expression Expression
		{
			get { return _Expression; }
			set { SetDetail(ref _Expression, value); }
		}
		/// <summary>
		/// After the base swap, the operand is replaced if it is oldNode; a newNode that is not an
		/// Expression, including null, clears the operand.
		/// </summary>
		protected override void ReplaceOwnedReference(LanguageElement oldNode, LanguageElement newNode)
		{
			base.ReplaceOwnedReference(oldNode, newNode);
			if (oldNode == _Expression)
				_Expression = newNode as Expression;
		}
		/// <summary>
		/// A null source stops at once; a source of another type stops after the base data has been
		/// copied, leaving the operand untouched. Otherwise the operand comes from MapClonedChild
		/// for the source's operand.
		/// </summary>
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			AddressOfExpression element = source as AddressOfExpression;
			if (element == null)
				return;
			_Expression = MapClonedChild(element, element._Expression);
		}
	}

	/// <summary>
	/// An argument passed "ref" or "out".
	/// </summary>
	[Serializable]
	public class ArgumentDirectionExpression : Expression
	{
		/// <summary>
		/// The argument expression is a child node, while the ref or out marker lives only in
		/// _Direction.
		/// </summary>
		Expression _Expression;
		/// <summary>
		/// Direction is a plain value, not a child node, so only CloneDataFrom copies it;
		/// ReplaceOwnedReference never touches it.
		/// </summary>
		ArgumentDirection _Direction;

		public ArgumentDirectionExpression()
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.ArgumentDirectionExpression; } }
		public Expression Expression
		{
			get { return _Expression; }
			set { SetDetail(ref _Expression, value); }
		}
		public ArgumentDirection Direction { get { return _Direction; } set { _Direction = value; } }
		/// <summary>
		/// Only the argument is swapped and the direction stays as it was, so replacing x in "ref
		/// x" yields "ref" applied to the new node.
		/// </summary>
		protected override void ReplaceOwnedReference(LanguageElement oldNode, LanguageElement newNode)
		{
			base.ReplaceOwnedReference(oldNode, newNode);
			if (oldNode == _Expression)
				_Expression = newNode as Expression;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			ArgumentDirectionExpression element = source as ArgumentDirectionExpression;
			if (element == null)
				return;
			// The direction is copied before the argument is mapped; the two are independent of
			// each other.
			_Direction = element._Direction;
			_Expression = MapClonedChild(element, element._Expression);
		}
	}

	/// <summary>
	/// "Name = value" in an attribute's arguments.
	/// </summary>
	[Serializable]
	public class AttributeVariableInitializer : Expression
	{
		/// <summary>
		/// The name on the left and the value on the right are both child expressions, unlike
		/// MemberInitializerExpression, which keeps its name as the inherited Name.
		/// </summary>
		Expression _LeftSide;
		Expression _RightSide;

		public AttributeVariableInitializer()
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.AttributeVariableInitializer; } }
		public Expression LeftSide
		{
			get { return _LeftSide; }
			set { SetDetail(ref _LeftSide, value); }
		}
		public Expression RightSide
		{
			get { return _RightSide; }
			set { SetDetail(ref _RightSide, value); }
		}
		/// <summary>
		/// Both sides are tested separately rather than with else-if, so a node that sits in both
		/// fields is replaced in both.
		/// </summary>
		protected override void ReplaceOwnedReference(LanguageElement oldNode, LanguageElement newNode)
		{
			base.ReplaceOwnedReference(oldNode, newNode);
			if (oldNode == _LeftSide)
				_LeftSide = newNode as Expression;
			if (oldNode == _RightSide)
				_RightSide = newNode as Expression;
		}
		/// <summary>
		/// Both sides are mapped independently after the base has copied its data; a source of
		/// another type returns before either is touched.
		/// </summary>
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			AttributeVariableInitializer element = source as AttributeVariableInitializer;
			if (element == null)
				return;
			_LeftSide = MapClonedChild(element, element._LeftSide);
			_RightSide = MapClonedChild(element, element._RightSide);
		}
	}

	/// <summary>
	/// Holds one operand expression and nothing else; ElementType is what separates it from
	/// UncheckedExpression, which has the identical shape.
	/// </summary>
	[Serializable]
	public class CheckedExpression : Expression
	{
		Expression _Expression;

		public CheckedExpression()
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.CheckedExpression; } }
		public Expression Expression
		{
			get { return _Expression; }
			set { SetDetail(ref _Expression, value); }
		}
		protected override void ReplaceOwnedReference(LanguageElement oldNode, LanguageElement newNode)
		{
			base.ReplaceOwnedReference(oldNode, newNode);
			if (oldNode == _Expression)
				_Expression = newNode as Expression;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			CheckedExpression element = source as CheckedExpression;
			if (element == null)
				return;
			_Expression = MapClonedChild(element, element._Expression);
		}
	}

	/// <summary>
	/// Same shape and child handling as CheckedExpression; only ElementType differs.
	/// </summary>
	[Serializable]
	public class UncheckedExpression : Expression
	{
		Expression _Expression;

		public UncheckedExpression()
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.UncheckedExpression; } }
		public Expression Expression
		{
			get { return _Expression; }
			set { SetDetail(ref _Expression, value); }
		}
		protected override void ReplaceOwnedReference(LanguageElement oldNode, LanguageElement newNode)
		{
			base.ReplaceOwnedReference(oldNode, newNode);
			if (oldNode == _Expression)
				_Expression = newNode as Expression;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			UncheckedExpression element = source as UncheckedExpression;
			if (element == null)
				return;
			_Expression = MapClonedChild(element, element._Expression);
		}
	}

	/// <summary>
	/// "c ? a : b".
	/// </summary>
	[Serializable]
	public class ConditionalExpression : Expression
	{
		/// <summary>
		/// Condition, true branch and false branch are three independent child fields, each null
		/// until set.
		/// </summary>
		Expression _Condition;
		Expression _TrueExpression;
		Expression _FalseExpression;

		public ConditionalExpression()
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.ConditionalExpression; } }
		public Expression Condition
		{
			get { return _Condition; }
			set { SetDetail(ref _Condition, value); }
		}
		public Expression TrueExpression
		{
			get { return _TrueExpression; }
			set { SetDetail(ref _TrueExpression, value); }
		}
		public Expression FalseExpression
		{
			get { return _FalseExpression; }
			set { SetDetail(ref _FalseExpression, value); }
		}
		/// <summary>
		/// Each of the three fields is checked on its own, so an oldNode that is none of them
		/// leaves the node unchanged apart from what the base did.
		/// </summary>
		protected override void ReplaceOwnedReference(LanguageElement oldNode, LanguageElement newNode)
		{
			base.ReplaceOwnedReference(oldNode, newNode);
			if (oldNode == _Condition)
				_Condition = newNode as Expression;
			if (oldNode == _TrueExpression)
				_TrueExpression = newNode as Expression;
			if (oldNode == _FalseExpression)
				_FalseExpression = newNode as Expression;
		}
		/// <summary>
		/// The base copies first, then each branch is taken from MapClonedChild for the source's
		/// matching field; for c ? a : b the clone's Condition, TrueExpression and FalseExpression
		/// come from c, a and b in that order.
		/// </summary>
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			ConditionalExpression element = source as ConditionalExpression;
			if (element == null)
				return;
			_Condition = MapClonedChild(element, element._Condition);
			_TrueExpression = MapClonedChild(element, element._TrueExpression);
			_FalseExpression = MapClonedChild(element, element._FalseExpression);
		}
	}

	/// <summary>
	/// Basic's "If(c, a, b)".
	/// </summary>
	[Serializable]
	public class IfOperatorExpression : Expression
	{
		/// <summary>
		/// Same three-child layout as ConditionalExpression but a separate class, so code handling
		/// one does not see the other unless it checks both ElementType values.
		/// </summary>
		Expression _Condition;
		Expression _TrueExpression;
		Expression _FalseExpression;

		public IfOperatorExpression()
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.IfOperatorExpression; } }
		public Expression Condition
		{
			get { return _Condition; }
			set { SetDetail(ref _Condition, value); }
		}
		public Expression TrueExpression
		{
			get { return _TrueExpression; }
			set { SetDetail(ref _TrueExpression, value); }
		}
		public Expression FalseExpression
		{
			get { return _FalseExpression; }
			set { SetDetail(ref _FalseExpression, value); }
		}
		protected override void ReplaceOwnedReference(LanguageElement oldNode, LanguageElement newNode)
		{
			base.ReplaceOwnedReference(oldNode, newNode);
			if (oldNode == _Condition)
				_Condition = newNode as Expression;
			if (oldNode == _TrueExpression)
				_TrueExpression = newNode as Expression;
			if (oldNode == _FalseExpression)
				_FalseExpression = newNode as Expression;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			IfOperatorExpression element = source as IfOperatorExpression;
			if (element == null)
				return;
			_Condition = MapClonedChild(element, element._Condition);
			_TrueExpression = MapClonedChild(element, element._TrueExpression);
			_FalseExpression = MapClonedChild(element, element._FalseExpression);
		}
	}

	/// <summary>
	/// "default(T)".
	/// </summary>
	[Serializable]
	public class DefaultValueExpression : Expression
	{
		/// <summary>
		/// Typed as Expression rather than TypeReferenceExpression, so the replacement and clone
		/// casts accept any expression here.
		/// </summary>
		Expression _TypeReference;

		public DefaultValueExpression()
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.DefaultValueExpression; } }
		public Expression TypeReference
		{
			get { return _TypeReference; }
			set { SetDetail(ref _TypeReference, value); }
		}
		/// <summary>
		/// A replacement that is not an Expression, or null, leaves the node without a type child.
		/// </summary>
		protected override void ReplaceOwnedReference(LanguageElement oldNode, LanguageElement newNode)
		{
			base.ReplaceOwnedReference(oldNode, newNode);
			if (oldNode == _TypeReference)
				_TypeReference = newNode as Expression;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			DefaultValueExpression element = source as DefaultValueExpression;
			if (element == null)
				return;
			_TypeReference = MapClonedChild(element, element._TypeReference);
		}
	}

	/// <summary>
	/// C++ "delete p".
	/// </summary>
	[Serializable]
	public class DeleteExpression : Expression
	{
		/// <summary>
		/// The operand of delete is the only child; a replacement of the wrong kind clears it.
		/// </summary>
		Expression _Expression;

		public DeleteExpression()
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.DeleteExpression; } }
		public Expression Expression
		{
			get { return _Expression; }
			set { SetDetail(ref _Expression, value); }
		}
		protected override void ReplaceOwnedReference(LanguageElement oldNode, LanguageElement newNode)
		{
			base.ReplaceOwnedReference(oldNode, newNode);
			if (oldNode == _Expression)
				_Expression = newNode as Expression;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			DeleteExpression element = source as DeleteExpression;
			if (element == null)
				return;
			_Expression = MapClonedChild(element, element._Expression);
		}
	}

	/// <summary>
	/// "(T)x".
	/// </summary>
	[Serializable]
	public class TypeCastExpression : Expression
	{
		/// <summary>
		/// Type and operand are separate children; ReplaceOwnedReference and CloneDataFrom handle
		/// both, in the same order as declared.
		/// </summary>
		Expression _TypeReference;
		Expression _Target;

		public TypeCastExpression()
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.TypeCastExpression; } }
		public Expression TypeReference
		{
			get { return _TypeReference; }
			set { SetDetail(ref _TypeReference, value); }
		}
		public Expression Target
		{
			get { return _Target; }
			set { SetDetail(ref _Target, value); }
		}
		/// <summary>
		/// TypeReference is checked before Target; the two tests are independent, so a node that
		/// fills both is replaced in both.
		/// </summary>
		protected override void ReplaceOwnedReference(LanguageElement oldNode, LanguageElement newNode)
		{
			base.ReplaceOwnedReference(oldNode, newNode);
			if (oldNode == _TypeReference)
				_TypeReference = newNode as Expression;
			if (oldNode == _Target)
				_Target = newNode as Expression;
		}
		/// <summary>
		/// Children are copied only when the source is a TypeCastExpression or a subclass of it;
		/// any other source stops after the base copy.
		/// </summary>
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			TypeCastExpression element = source as TypeCastExpression;
			if (element == null)
				return;
			_TypeReference = MapClonedChild(element, element._TypeReference);
			_Target = MapClonedChild(element, element._Target);
		}
	}

	/// <summary>
	/// Basic's "CType(x, T)".
	/// </summary>
	[Serializable]
	public class CTypeExpression : TypeCastExpression
	{
		Expression _TypeReference;
		Expression _Target;

		public CTypeExpression()
		{
		}
		/// <summary>
		/// Reports its own ElementType, so code that branches on ElementType sees it as distinct
		/// from a plain cast even though it derives from TypeCastExpression.
		/// </summary>
		public override LanguageElementType ElementType { get { return LanguageElementType.CTypeExpression; } }
		public Expression TypeReference
		{
			get { return _TypeReference; }
			set { SetDetail(ref _TypeReference, value); }
		}
		public Expression Target
		{
			get { return _Target; }
			set { SetDetail(ref _Target, value); }
		}
		protected override void ReplaceOwnedReference(LanguageElement oldNode, LanguageElement newNode)
		{
			base.ReplaceOwnedReference(oldNode, newNode);
			if (oldNode == _TypeReference)
				_TypeReference = newNode as Expression;
			if (oldNode == _Target)
				_Target = newNode as Expression;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			CTypeExpression element = source as CTypeExpression;
			if (element == null)
				return;
			_TypeReference = MapClonedChild(element, element._TypeReference);
			_Target = MapClonedChild(element, element._Target);
		}
	}

	/// <summary>
	/// Basic's "DirectCast(x, T)".
	/// </summary>
	[Serializable]
	public class DirectCastExpression : TypeCastExpression
	{
		Expression _TypeReference;
		Expression _Target;

		public DirectCastExpression()
		{
		}
		/// <summary>
		/// Like CTypeExpression, a TypeCastExpression subclass identified by its own ElementType.
		/// </summary>
		public override LanguageElementType ElementType { get { return LanguageElementType.DirectCastExpression; } }
		public Expression TypeReference
		{
			get { return _TypeReference; }
			set { SetDetail(ref _TypeReference, value); }
		}
		public Expression Target
		{
			get { return _Target; }
			set { SetDetail(ref _Target, value); }
		}
		protected override void ReplaceOwnedReference(LanguageElement oldNode, LanguageElement newNode)
		{
			base.ReplaceOwnedReference(oldNode, newNode);
			if (oldNode == _TypeReference)
				_TypeReference = newNode as Expression;
			if (oldNode == _Target)
				_Target = newNode as Expression;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			DirectCastExpression element = source as DirectCastExpression;
			if (element == null)
				return;
			_TypeReference = MapClonedChild(element, element._TypeReference);
			_Target = MapClonedChild(element, element._Target);
		}
	}

	/// <summary>
	/// C++/CLI "safe_cast&lt;T&gt;(x)" and its kin.
	/// </summary>
	[Serializable]
	public class CastTargetExpression : Expression
	{
		/// <summary>
		/// Not derived from TypeCastExpression, so a test for TypeCastExpression does not match it
		/// even though it holds the same two children.
		/// </summary>
		Expression _TypeReference;
		Expression _Target;

		public CastTargetExpression()
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.CastTargetExpression; } }
		public Expression TypeReference
		{
			get { return _TypeReference; }
			set { SetDetail(ref _TypeReference, value); }
		}
		public Expression Target
		{
			get { return _Target; }
			set { SetDetail(ref _Target, value); }
		}
		protected override void ReplaceOwnedReference(LanguageElement oldNode, LanguageElement newNode)
		{
			base.ReplaceOwnedReference(oldNode, newNode);
			if (oldNode == _TypeReference)
				_TypeReference = newNode as Expression;
			if (oldNode == _Target)
				_Target = newNode as Expression;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			CastTargetExpression element = source as CastTargetExpression;
			if (element == null)
				return;
			_TypeReference = MapClonedChild(element, element._TypeReference);
			_Target = MapClonedChild(element, element._Target);
		}
	}

	/// <summary>
	/// "typeof(T)".
	/// </summary>
	[Serializable]
	public class TypeOfExpression : Expression
	{
		/// <summary>
		/// The type argument is held as a general Expression, like the other type children in this
		/// file, so any expression can be stored here.
		/// </summary>
		Expression _TypeReference;

		public TypeOfExpression()
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.TypeOfExpression; } }
		public Expression TypeReference
		{
			get { return _TypeReference; }
			set { SetDetail(ref _TypeReference, value); }
		}
		protected override void ReplaceOwnedReference(LanguageElement oldNode, LanguageElement newNode)
		{
			base.ReplaceOwnedReference(oldNode, newNode);
			if (oldNode == _TypeReference)
				_TypeReference = newNode as Expression;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			TypeOfExpression element = source as TypeOfExpression;
			if (element == null)
				return;
			_TypeReference = MapClonedChild(element, element._TypeReference);
		}
	}

	/// <summary>
	/// "sizeof(T)".
	/// </summary>
	[Serializable]
	public class SizeOfExpression : Expression
	{
		/// <summary>
		/// Same single-child layout as TypeOfExpression; only ElementType tells them apart.
		/// </summary>
		Expression _TypeReference;

		public SizeOfExpression()
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.SizeOfExpression; } }
		public Expression TypeReference
		{
			get { return _TypeReference; }
			set { SetDetail(ref _TypeReference, value); }
		}
		protected override void ReplaceOwnedReference(LanguageElement oldNode, LanguageElement newNode)
		{
			base.ReplaceOwnedReference(oldNode, newNode);
			if (oldNode == _TypeReference)
				_TypeReference = newNode as Expression;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			SizeOfExpression element = source as SizeOfExpression;
			if (element == null)
				return;
			_TypeReference = MapClonedChild(element, element._TypeReference);
		}
	}

	/// <summary>
	/// Basic's "TypeOf x Is T".
	/// </summary>
	[Serializable]
	public class TypeOfIsExpression : Expression
	{
		/// <summary>
		/// The tested operand and the type it is tested against are both children, each handled in
		/// replacement and cloning.
		/// </summary>
		Expression _Expression;
		Expression _TypeReference;

		public TypeOfIsExpression()
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.TypeOfIsExpression; } }
		public Expression Expression
		{
			get { return _Expression; }
			set { SetDetail(ref _Expression, value); }
		}
		public Expression TypeReference
		{
			get { return _TypeReference; }
			set { SetDetail(ref _TypeReference, value); }
		}
		protected override void ReplaceOwnedReference(LanguageElement oldNode, LanguageElement newNode)
		{
			base.ReplaceOwnedReference(oldNode, newNode);
			if (oldNode == _Expression)
				_Expression = newNode as Expression;
			if (oldNode == _TypeReference)
				_TypeReference = newNode as Expression;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			TypeOfIsExpression element = source as TypeOfIsExpression;
			if (element == null)
				return;
			_Expression = MapClonedChild(element, element._Expression);
			_TypeReference = MapClonedChild(element, element._TypeReference);
		}
	}

	/// <summary>
	/// Basic's "a Is b".
	/// </summary>
	[Serializable]
	public class Is : Expression
	{
		/// <summary>
		/// Left and right operands only; IsNot below has the same layout and differs only in
		/// ElementType.
		/// </summary>
		Expression _LeftSide;
		Expression _RightSide;

		public Is()
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.Is; } }
		public Expression LeftSide
		{
			get { return _LeftSide; }
			set { SetDetail(ref _LeftSide, value); }
		}
		public Expression RightSide
		{
			get { return _RightSide; }
			set { SetDetail(ref _RightSide, value); }
		}
		protected override void ReplaceOwnedReference(LanguageElement oldNode, LanguageElement newNode)
		{
			base.ReplaceOwnedReference(oldNode, newNode);
			if (oldNode == _LeftSide)
				_LeftSide = newNode as Expression;
			if (oldNode == _RightSide)
				_RightSide = newNode as Expression;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			Is element = source as Is;
			if (element == null)
				return;
			_LeftSide = MapClonedChild(element, element._LeftSide);
			_RightSide = MapClonedChild(element, element._RightSide);
		}
	}

	/// <summary>
	/// Basic's "a IsNot b".
	/// </summary>
	[Serializable]
	public class IsNot : Expression
	{
		/// <summary>
		/// Same child handling as Is: both sides are checked independently on replacement and
		/// mapped independently on clone.
		/// </summary>
		Expression _LeftSide;
		Expression _RightSide;

		public IsNot()
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.IsNot; } }
		public Expression LeftSide
		{
			get { return _LeftSide; }
			set { SetDetail(ref _LeftSide, value); }
		}
		public Expression RightSide
		{
			get { return _RightSide; }
			set { SetDetail(ref _RightSide, value); }
		}
		protected override void ReplaceOwnedReference(LanguageElement oldNode, LanguageElement newNode)
		{
			base.ReplaceOwnedReference(oldNode, newNode);
			if (oldNode == _LeftSide)
				_LeftSide = newNode as Expression;
			if (oldNode == _RightSide)
				_RightSide = newNode as Expression;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			IsNot element = source as IsNot;
			if (element == null)
				return;
			_LeftSide = MapClonedChild(element, element._LeftSide);
			_RightSide = MapClonedChild(element, element._RightSide);
		}
	}

	/// <summary>
	/// "(x)".
	/// </summary>
	[Serializable]
	public class ParenthesizedExpression : Expression
	{
		Expression _Expression;

		public ParenthesizedExpression()
		{
		}
		/// <summary>
		/// Goes through the Expression setter rather than the field, so the wrapped expression gets
		/// the same SetDetail handling as one assigned later.
		/// </summary>
		public ParenthesizedExpression(Expression expression)
		{
			Expression = expression;
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.ParenthesizedExpression; } }
		public Expression Expression
		{
			get { return _Expression; }
			set { SetDetail(ref _Expression, value); }
		}
		protected override void ReplaceOwnedReference(LanguageElement oldNode, LanguageElement newNode)
		{
			base.ReplaceOwnedReference(oldNode, newNode);
			if (oldNode == _Expression)
				_Expression = newNode as Expression;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			ParenthesizedExpression element = source as ParenthesizedExpression;
			if (element == null)
				return;
			_Expression = MapClonedChild(element, element._Expression);
		}
	}

	/// <summary>
	/// "-x", "!x", "x++".
	/// </summary>
	[Serializable]
	public partial class UnaryOperatorExpression : Expression
	{
		Expression _Expression;
		/// <summary>
		/// Operator and IsPostOperator are plain values; only the operand is a child, so
		/// ReplaceOwnedReference ignores the two flags.
		/// </summary>
		UnaryOperatorType _Operator;
		bool _IsPostOperator;

		public UnaryOperatorExpression()
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.UnaryOperatorExpression; } }
		public Expression Expression
		{
			get { return _Expression; }
			set { SetDetail(ref _Expression, value); }
		}
		public UnaryOperatorType Operator { get { return _Operator; } set { _Operator = value; } }
		public bool IsPostOperator { get { return _IsPostOperator; } set { _IsPostOperator = value; } }
		/// <summary>
		/// Only the operand is patched; the operator and postfix flag describe the node itself and
		/// survive a replacement.
		/// </summary>
		protected override void ReplaceOwnedReference(LanguageElement oldNode, LanguageElement newNode)
		{
			base.ReplaceOwnedReference(oldNode, newNode);
			if (oldNode == _Expression)
				_Expression = newNode as Expression;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			UnaryOperatorExpression element = source as UnaryOperatorExpression;
			if (element == null)
				return;
			// Both plain values are copied so a clone of x++ stays a postfix operator of the same
			// kind; without this the clone would keep the default operator and prefix form.
			_Operator = element._Operator;
			_IsPostOperator = element._IsPostOperator;
			_Expression = MapClonedChild(element, element._Expression);
		}
	}

	/// <summary>
	/// "++x" or "x++".
	/// </summary>
	[Serializable]
	public class UnaryIncrement : Expression
	{
		Expression _Expression;
		/// <summary>
		/// Prefix or postfix is recorded only in this flag, so ++x and x++ share one class and one
		/// ElementType.
		/// </summary>
		bool _IsPostOperator;

		public UnaryIncrement()
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.UnaryIncrement; } }
		public Expression Expression
		{
			get { return _Expression; }
			set { SetDetail(ref _Expression, value); }
		}
		public bool IsPostOperator { get { return _IsPostOperator; } set { _IsPostOperator = value; } }
		protected override void ReplaceOwnedReference(LanguageElement oldNode, LanguageElement newNode)
		{
			base.ReplaceOwnedReference(oldNode, newNode);
			if (oldNode == _Expression)
				_Expression = newNode as Expression;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			UnaryIncrement element = source as UnaryIncrement;
			if (element == null)
				return;
			// The postfix flag is copied before the operand is mapped, so a clone of x++ stays
			// postfix.
			_IsPostOperator = element._IsPostOperator;
			_Expression = MapClonedChild(element, element._Expression);
		}
	}

	/// <summary>
	/// "--x" or "x--".
	/// </summary>
	[Serializable]
	public class UnaryDecrement : Expression
	{
		Expression _Expression;
		/// <summary>
		/// Mirrors UnaryIncrement field for field; ElementType is the only difference.
		/// </summary>
		bool _IsPostOperator;

		public UnaryDecrement()
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.UnaryDecrement; } }
		public Expression Expression
		{
			get { return _Expression; }
			set { SetDetail(ref _Expression, value); }
		}
		public bool IsPostOperator { get { return _IsPostOperator; } set { _IsPostOperator = value; } }
		protected override void ReplaceOwnedReference(LanguageElement oldNode, LanguageElement newNode)
		{
			base.ReplaceOwnedReference(oldNode, newNode);
			if (oldNode == _Expression)
				_Expression = newNode as Expression;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			UnaryDecrement element = source as UnaryDecrement;
			if (element == null)
				return;
			_IsPostOperator = element._IsPostOperator;
			_Expression = MapClonedChild(element, element._Expression);
		}
	}

	/// <summary>
	/// "Name = value" in an object initializer; Name is the element's name.
	/// </summary>
	[Serializable]
	public class MemberInitializerExpression : Expression
	{
		/// <summary>
		/// Only the value is a child; the member name is the inherited Name, so a replacement can
		/// only affect the value.
		/// </summary>
		Expression _Value;

		public MemberInitializerExpression()
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.MemberInitializerExpression; } }
		public Expression Value
		{
			get { return _Value; }
			set { SetDetail(ref _Value, value); }
		}
		protected override void ReplaceOwnedReference(LanguageElement oldNode, LanguageElement newNode)
		{
			base.ReplaceOwnedReference(oldNode, newNode);
			if (oldNode == _Value)
				_Value = newNode as Expression;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			MemberInitializerExpression element = source as MemberInitializerExpression;
			if (element == null)
				return;
			_Value = MapClonedChild(element, element._Value);
		}
	}

	/// <summary>
	/// The "where" clause of a query.
	/// </summary>
	[Serializable]
	public class WhereExpression : Expression
	{
		/// <summary>
		/// The clause's condition is the only child; ElementType alone marks it as a where clause.
		/// </summary>
		Expression _WhereClause;

		public WhereExpression()
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.WhereExpression; } }
		public Expression WhereClause
		{
			get { return _WhereClause; }
			set { SetDetail(ref _WhereClause, value); }
		}
		protected override void ReplaceOwnedReference(LanguageElement oldNode, LanguageElement newNode)
		{
			base.ReplaceOwnedReference(oldNode, newNode);
			if (oldNode == _WhereClause)
				_WhereClause = newNode as Expression;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			WhereExpression element = source as WhereExpression;
			if (element == null)
				return;
			_WhereClause = MapClonedChild(element, element._WhereClause);
		}
	}

	/// <summary>
	/// Basic's "ReDim a(n)".
	/// </summary>
	[Serializable]
	public class ReDimExpression : Expression
	{
		Expression _Expression;
		/// <summary>
		/// Created by the Modifiers getter on first read and null until then, which both
		/// ReplaceOwnedReference and CloneDataFrom allow for.
		/// </summary>
		LanguageElementCollection _Modifiers;

		public ReDimExpression()
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.ReDimExpression; } }
		public Expression Expression
		{
			get { return _Expression; }
			set { SetDetail(ref _Expression, value); }
		}
		public LanguageElementCollection Modifiers
		{
			get
			{
				if (_Modifiers == null)
					_Modifiers = new LanguageElementCollection();
				return _Modifiers;
			}
		}
		/// <summary>
		/// Null items are skipped. An item must go through here, not straight into Modifiers, to be
		/// registered as a detail node as well.
		/// </summary>
		public void AddModifier(LanguageElement item)
		{
			if (item == null)
				return;
			Modifiers.Add(item);
			AddDetailNode(item);
		}
		protected override void ReplaceOwnedReference(LanguageElement oldNode, LanguageElement newNode)
		{
			base.ReplaceOwnedReference(oldNode, newNode);
			if (oldNode == _Expression)
				_Expression = newNode as Expression;
			// IndexOf runs twice, once to test and once to get the position; only the first
			// occurrence is swapped, and a newNode of null fails the type test, so the entry is
			// removed.
			if (_Modifiers != null && _Modifiers.IndexOf(oldNode) >= 0)
			{
				int index = _Modifiers.IndexOf(oldNode);
				if (newNode is LanguageElement)
					_Modifiers[index] = newNode;
				else
					_Modifiers.RemoveAt(index);
			}
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			ReDimExpression element = source as ReDimExpression;
			if (element == null)
				return;
			_Expression = MapClonedChild(element, element._Expression);
			// The list is reset before the copy, so a source without modifiers gives a clone with
			// a null list rather than keeping the clone's earlier one.
			_Modifiers = null;
			if (element._Modifiers != null)
			{
				_Modifiers = new LanguageElementCollection();
				for (int i = 0; i < element._Modifiers.Count; i++)
				{
					LanguageElement item = MapClonedChild(element, element._Modifiers[i] as LanguageElement);
					if (item != null)
						_Modifiers.Add(item);
				}
			}
		}
	}

	/// <summary>
	/// Several expressions written as one (C++ comma expression).
	/// </summary>
	[Serializable]
	public class ComplexExpression : Expression
	{
		/// <summary>
		/// Holds the sub-expressions in the order AddExpression received them.
		/// </summary>
		ExpressionCollection _Expressions;

		public ComplexExpression()
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.ComplexExpression; } }
		public ExpressionCollection Expressions
		{
			get
			{
				if (_Expressions == null)
					_Expressions = new ExpressionCollection();
				return _Expressions;
			}
		}
		/// <summary>
		/// Null expressions are ignored; each accepted one is appended and registered as a detail
		/// node, so for a, b, c three calls give a three-entry list in that order.
		/// </summary>
		public void AddExpression(Expression item)
		{
			if (item == null)
				return;
			Expressions.Add(item);
			AddDetailNode(item);
		}
		protected override void ReplaceOwnedReference(LanguageElement oldNode, LanguageElement newNode)
		{
			base.ReplaceOwnedReference(oldNode, newNode);
			// The replacement must be an Expression because the list is an ExpressionCollection; a
			// newNode of another element type removes the entry instead of storing it.
			if (_Expressions != null && _Expressions.IndexOf(oldNode) >= 0)
			{
				int index = _Expressions.IndexOf(oldNode);
				if (newNode is Expression)
					_Expressions[index] = (Expression)newNode;
				else
					_Expressions.RemoveAt(index);
			}
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			ComplexExpression element = source as ComplexExpression;
			if (element == null)
				return;
			_Expressions = null;
			if (element._Expressions != null)
			{
				_Expressions = new ExpressionCollection();
				for (int i = 0; i < element._Expressions.Count; i++)
				{
					// The as-cast gives null for an entry that is not an Expression, and null
					// results from MapClonedChild are left out, so the clone's list can be shorter
					// than the source's.
					Expression item = MapClonedChild(element, element._Expressions[i] as Expression);
					if (item != null)
						_Expressions.Add(item);
				}
			}
		}
	}

	/// <summary>
	/// C++ "T x(args)" initializer.
	/// </summary>
	[Serializable]
	public class ShortInitializeExpression : Expression
	{
		/// <summary>
		/// Arguments keep the order in which AddArgument received them; the list is null until
		/// first read.
		/// </summary>
		ExpressionCollection _Arguments;

		public ShortInitializeExpression()
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.ShortInitializeExpression; } }
		public ExpressionCollection Arguments
		{
			get
			{
				if (_Arguments == null)
					_Arguments = new ExpressionCollection();
				return _Arguments;
			}
		}
		public void AddArgument(Expression item)
		{
			if (item == null)
				return;
			Arguments.Add(item);
			AddDetailNode(item);
		}
		/// <summary>
		/// An Expression replacement is written into the same slot; anything else removes the
		/// argument and shifts later ones down, so replacing the second of three with null leaves
		/// two.
		/// </summary>
		protected override void ReplaceOwnedReference(LanguageElement oldNode, LanguageElement newNode)
		{
			base.ReplaceOwnedReference(oldNode, newNode);
			if (_Arguments != null && _Arguments.IndexOf(oldNode) >= 0)
			{
				int index = _Arguments.IndexOf(oldNode);
				if (newNode is Expression)
					_Arguments[index] = (Expression)newNode;
				else
					_Arguments.RemoveAt(index);
			}
		}
		/// <summary>
		/// Same reset-and-rebuild as the other list children: for T x(1, 2) the clone gets two
		/// mapped arguments in the same order.
		/// </summary>
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			ShortInitializeExpression element = source as ShortInitializeExpression;
			if (element == null)
				return;
			_Arguments = null;
			if (element._Arguments != null)
			{
				_Arguments = new ExpressionCollection();
				for (int i = 0; i < element._Arguments.Count; i++)
				{
					Expression item = MapClonedChild(element, element._Arguments[i] as Expression);
					if (item != null)
						_Arguments.Add(item);
				}
			}
		}
	}

	/// <summary>
	/// "a[i]".
	/// </summary>
	[Serializable]
	public class IndexerExpression : Expression
	{
		/// <summary>
		/// The indexed expression is a single child, while the indices are a lazily created list.
		/// </summary>
		Expression _Qualifier;
		ExpressionCollection _Arguments;

		public IndexerExpression()
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.IndexerExpression; } }
		public Expression Qualifier
		{
			get { return _Qualifier; }
			set { SetDetail(ref _Qualifier, value); }
		}
		public ExpressionCollection Arguments
		{
			get
			{
				if (_Arguments == null)
					_Arguments = new ExpressionCollection();
				return _Arguments;
			}
		}
		public void AddArgument(Expression item)
		{
			if (item == null)
				return;
			Arguments.Add(item);
			AddDetailNode(item);
		}
		/// <summary>
		/// The qualifier check and the argument check are independent, so a node used both as
		/// qualifier and as an argument is replaced in both places.
		/// </summary>
		protected override void ReplaceOwnedReference(LanguageElement oldNode, LanguageElement newNode)
		{
			base.ReplaceOwnedReference(oldNode, newNode);
			if (oldNode == _Qualifier)
				_Qualifier = newNode as Expression;
			if (_Arguments != null && _Arguments.IndexOf(oldNode) >= 0)
			{
				int index = _Arguments.IndexOf(oldNode);
				if (newNode is Expression)
					_Arguments[index] = (Expression)newNode;
				else
					_Arguments.RemoveAt(index);
			}
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			IndexerExpression element = source as IndexerExpression;
			if (element == null)
				return;
			// The qualifier is mapped before the arguments; the argument list is reset to null
			// first, so a source with no argument list yields a clone without one.
			_Qualifier = MapClonedChild(element, element._Qualifier);
			_Arguments = null;
			if (element._Arguments != null)
			{
				_Arguments = new ExpressionCollection();
				for (int i = 0; i < element._Arguments.Count; i++)
				{
					Expression item = MapClonedChild(element, element._Arguments[i] as Expression);
					if (item != null)
						_Arguments.Add(item);
				}
			}
		}
	}

	/// <summary>
	/// "{ A = 1, B = 2 }" after a creation.
	/// </summary>
	[Serializable]
	public class ObjectInitializerExpression : Expression
	{
		/// <summary>
		/// Entries are any Expression; nothing here limits them to member initializers.
		/// </summary>
		ExpressionCollection _Initializers;

		public ObjectInitializerExpression()
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.ObjectInitializerExpression; } }
		public ExpressionCollection Initializers
		{
			get
			{
				if (_Initializers == null)
					_Initializers = new ExpressionCollection();
				return _Initializers;
			}
		}
		/// <summary>
		/// Null is ignored; otherwise the initializer is appended and registered as a detail node.
		/// </summary>
		public void AddInitializer(Expression item)
		{
			if (item == null)
				return;
			Initializers.Add(item);
			AddDetailNode(item);
		}
		protected override void ReplaceOwnedReference(LanguageElement oldNode, LanguageElement newNode)
		{
			base.ReplaceOwnedReference(oldNode, newNode);
			if (_Initializers != null && _Initializers.IndexOf(oldNode) >= 0)
			{
				int index = _Initializers.IndexOf(oldNode);
				if (newNode is Expression)
					_Initializers[index] = (Expression)newNode;
				else
					_Initializers.RemoveAt(index);
			}
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			ObjectInitializerExpression element = source as ObjectInitializerExpression;
			if (element == null)
				return;
			_Initializers = null;
			if (element._Initializers != null)
			{
				_Initializers = new ExpressionCollection();
				for (int i = 0; i < element._Initializers.Count; i++)
				{
					Expression item = MapClonedChild(element, element._Initializers[i] as Expression);
					if (item != null)
						_Initializers.Add(item);
				}
			}
		}
	}

	/// <summary>
	/// "new T(args)".
	/// </summary>
	[Serializable]
	public class ObjectCreationExpression : Expression
	{
		/// <summary>
		/// Three parts: the created type, an optional initializer block and the constructor
		/// arguments; all three take part in replacement and cloning.
		/// </summary>
		Expression _ObjectType;
		ObjectInitializerExpression _ObjectInitializer;
		ExpressionCollection _Arguments;

		public ObjectCreationExpression()
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.ObjectCreationExpression; } }
		public Expression ObjectType
		{
			get { return _ObjectType; }
			set { SetDetail(ref _ObjectType, value); }
		}
		public ObjectInitializerExpression ObjectInitializer
		{
			get { return _ObjectInitializer; }
			set { SetDetail(ref _ObjectInitializer, value); }
		}
		public ExpressionCollection Arguments
		{
			get
			{
				if (_Arguments == null)
					_Arguments = new ExpressionCollection();
				return _Arguments;
			}
		}
		public void AddArgument(Expression item)
		{
			if (item == null)
				return;
			Arguments.Add(item);
			AddDetailNode(item);
		}
		protected override void ReplaceOwnedReference(LanguageElement oldNode, LanguageElement newNode)
		{
			base.ReplaceOwnedReference(oldNode, newNode);
			if (oldNode == _ObjectType)
				_ObjectType = newNode as Expression;
			// An initializer can only be replaced by another ObjectInitializerExpression; any
			// other newNode clears the field.
			if (oldNode == _ObjectInitializer)
				_ObjectInitializer = newNode as ObjectInitializerExpression;
			if (_Arguments != null && _Arguments.IndexOf(oldNode) >= 0)
			{
				int index = _Arguments.IndexOf(oldNode);
				if (newNode is Expression)
					_Arguments[index] = (Expression)newNode;
				else
					_Arguments.RemoveAt(index);
			}
		}
		/// <summary>
		/// Type and initializer are mapped first, then the argument list is rebuilt; a source to
		/// which no argument was ever added keeps a null list in the clone.
		/// </summary>
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			ObjectCreationExpression element = source as ObjectCreationExpression;
			if (element == null)
				return;
			_ObjectType = MapClonedChild(element, element._ObjectType);
			_ObjectInitializer = MapClonedChild(element, element._ObjectInitializer);
			_Arguments = null;
			if (element._Arguments != null)
			{
				_Arguments = new ExpressionCollection();
				for (int i = 0; i < element._Arguments.Count; i++)
				{
					Expression item = MapClonedChild(element, element._Arguments[i] as Expression);
					if (item != null)
						_Arguments.Add(item);
				}
			}
		}
	}

	/// <summary>
	/// "new T[n] { ... }".
	/// </summary>
	[Serializable]
	public partial class ArrayCreateExpression : Expression
	{
		/// <summary>
		/// Element type and initializer are single children; dimensions are a list in AddDimension
		/// order.
		/// </summary>
		Expression _BaseType;
		Expression _Initializer;
		ExpressionCollection _Dimensions;

		public ArrayCreateExpression()
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.ArrayCreateExpression; } }
		public Expression BaseType
		{
			get { return _BaseType; }
			set { SetDetail(ref _BaseType, value); }
		}
		public Expression Initializer
		{
			get { return _Initializer; }
			set { SetDetail(ref _Initializer, value); }
		}
		public ExpressionCollection Dimensions
		{
			get
			{
				if (_Dimensions == null)
					_Dimensions = new ExpressionCollection();
				return _Dimensions;
			}
		}
		/// <summary>
		/// Null is ignored; each call appends one dimension and registers it as a detail node, so
		/// two calls give a two-entry Dimensions list.
		/// </summary>
		public void AddDimension(Expression item)
		{
			if (item == null)
				return;
			Dimensions.Add(item);
			AddDetailNode(item);
		}
		/// <summary>
		/// Base type, initializer and the dimension list are each checked; a dimension replaced by
		/// a non-Expression is removed, lowering Dimensions.Count by one.
		/// </summary>
		protected override void ReplaceOwnedReference(LanguageElement oldNode, LanguageElement newNode)
		{
			base.ReplaceOwnedReference(oldNode, newNode);
			if (oldNode == _BaseType)
				_BaseType = newNode as Expression;
			if (oldNode == _Initializer)
				_Initializer = newNode as Expression;
			if (_Dimensions != null && _Dimensions.IndexOf(oldNode) >= 0)
			{
				int index = _Dimensions.IndexOf(oldNode);
				if (newNode is Expression)
					_Dimensions[index] = (Expression)newNode;
				else
					_Dimensions.RemoveAt(index);
			}
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			ArrayCreateExpression element = source as ArrayCreateExpression;
			if (element == null)
				return;
			_BaseType = MapClonedChild(element, element._BaseType);
			_Initializer = MapClonedChild(element, element._Initializer);
			_Dimensions = null;
			if (element._Dimensions != null)
			{
				_Dimensions = new ExpressionCollection();
				for (int i = 0; i < element._Dimensions.Count; i++)
				{
					Expression item = MapClonedChild(element, element._Dimensions[i] as Expression);
					if (item != null)
						_Dimensions.Add(item);
				}
			}
		}
	}

	/// <summary>
	/// "delegate (params) { ... }": parameters are detail nodes, the body its nodes.
	/// </summary>
	[Serializable]
	public class AnonymousMethodExpression : Expression
	{
		/// <summary>
		/// Lazily created; a method with no parameters keeps this null, and CloneDataFrom carries
		/// that null over to the clone.
		/// </summary>
		LanguageElementCollection _Parameters;

		public AnonymousMethodExpression()
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.AnonymousMethodExpression; } }
		public LanguageElementCollection Parameters
		{
			get
			{
				if (_Parameters == null)
					_Parameters = new LanguageElementCollection();
				return _Parameters;
			}
		}
		/// <summary>
		/// Null is ignored; the parameter is both listed and registered as a detail node, which
		/// keeps parameters apart from the body's ordinary nodes.
		/// </summary>
		public void AddParameter(LanguageElement item)
		{
			if (item == null)
				return;
			Parameters.Add(item);
			AddDetailNode(item);
		}
		protected override void ReplaceOwnedReference(LanguageElement oldNode, LanguageElement newNode)
		{
			base.ReplaceOwnedReference(oldNode, newNode);
			if (_Parameters != null && _Parameters.IndexOf(oldNode) >= 0)
			{
				int index = _Parameters.IndexOf(oldNode);
				if (newNode is LanguageElement)
					_Parameters[index] = newNode;
				else
					_Parameters.RemoveAt(index);
			}
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			AnonymousMethodExpression element = source as AnonymousMethodExpression;
			if (element == null)
				return;
			_Parameters = null;
			if (element._Parameters != null)
			{
				_Parameters = new LanguageElementCollection();
				for (int i = 0; i < element._Parameters.Count; i++)
				{
					LanguageElement item = MapClonedChild(element, element._Parameters[i] as LanguageElement);
					if (item != null)
						_Parameters.Add(item);
				}
			}
		}
	}

	/// <summary>
	/// "(params) =&gt; body": parameters are detail nodes, the body its nodes.
	/// </summary>
	[Serializable]
	public class LambdaExpression : Expression, ILambdaExpression
	{
		LanguageElementCollection _Parameters;

		public LambdaExpression()
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.LambdaExpression; } }
		public LanguageElementCollection Parameters
		{
			get
			{
				if (_Parameters == null)
					_Parameters = new LanguageElementCollection();
				return _Parameters;
			}
		}
		/// <summary>
		/// Null is ignored. Parameters added here appear in ParameterCount and, through a fresh
		/// collection, in the interface Parameters views.
		/// </summary>
		public void AddParameter(LanguageElement item)
		{
			if (item == null)
				return;
			Parameters.Add(item);
			AddDetailNode(item);
		}
		/// <summary>
		/// Reads the field directly so asking for the count does not create an empty collection; 0
		/// when none were added.
		/// </summary>
		public int ParameterCount { get { return _Parameters == null ? 0 : _Parameters.Count; } }
		/// <summary>
		/// Builds a new LiteParameterElementCollection from the current parameters on every read,
		/// so callers get a snapshot: adding to it does not change the lambda, and later
		/// AddParameter calls do not show in an earlier result.
		/// </summary>
		IParameterElementCollection ParameterElements
		{
			get
			{
				LiteParameterElementCollection result = new LiteParameterElementCollection();
				if (_Parameters != null)
					result.AddRange(_Parameters);
				return result;
			}
		}
		/// <summary>
		/// The three interface views all return a fresh ParameterElements result, so each read
		/// allocates a new collection.
		/// </summary>
		IParameterElementCollection ILambdaExpression.Parameters { get { return ParameterElements; } }
		IParameterElementCollection IAnonymousMethodExpression.Parameters { get { return ParameterElements; } }
		IParameterElementCollection IWithParameters.Parameters { get { return ParameterElements; } }
		protected override void ReplaceOwnedReference(LanguageElement oldNode, LanguageElement newNode)
		{
			base.ReplaceOwnedReference(oldNode, newNode);
			if (_Parameters != null && _Parameters.IndexOf(oldNode) >= 0)
			{
				int index = _Parameters.IndexOf(oldNode);
				if (newNode is LanguageElement)
					_Parameters[index] = newNode;
				else
					_Parameters.RemoveAt(index);
			}
		}
		/// <summary>
		/// Rebuilds the parameter list from the mapped source parameters; the interface views read
		/// this list, so a cloned lambda reports the mapped parameters.
		/// </summary>
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LambdaExpression element = source as LambdaExpression;
			if (element == null)
				return;
			_Parameters = null;
			if (element._Parameters != null)
			{
				_Parameters = new LanguageElementCollection();
				for (int i = 0; i < element._Parameters.Count; i++)
				{
					LanguageElement item = MapClonedChild(element, element._Parameters[i] as LanguageElement);
					if (item != null)
						_Parameters.Add(item);
				}
			}
		}
	}

	/// <summary>
	/// A Basic XML literal; its nodes are the XML.
	/// </summary>
	[Serializable]
	public class XmlExpression : Expression
	{

		public XmlExpression()
		{
		}
		/// <summary>
		/// Reports VbXmlExpression rather than a value matching the class name, so checks must use
		/// that value.
		/// </summary>
		public override LanguageElementType ElementType { get { return LanguageElementType.VbXmlExpression; } }
	}

	/// <summary>
	/// "from x in xs" (a query's first clause).
	/// </summary>
	[Serializable]
	public class FromExpression : Expression
	{
		/// <summary>
		/// Entries are plain Expressions; nothing here requires them to be InExpression nodes.
		/// </summary>
		ExpressionCollection _InExpressions;

		public FromExpression()
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.FromExpression; } }
		public ExpressionCollection InExpressions
		{
			get
			{
				if (_InExpressions == null)
					_InExpressions = new ExpressionCollection();
				return _InExpressions;
			}
		}
		public void AddInExpression(Expression item)
		{
			if (item == null)
				return;
			InExpressions.Add(item);
			AddDetailNode(item);
		}
		protected override void ReplaceOwnedReference(LanguageElement oldNode, LanguageElement newNode)
		{
			base.ReplaceOwnedReference(oldNode, newNode);
			if (_InExpressions != null && _InExpressions.IndexOf(oldNode) >= 0)
			{
				int index = _InExpressions.IndexOf(oldNode);
				if (newNode is Expression)
					_InExpressions[index] = (Expression)newNode;
				else
					_InExpressions.RemoveAt(index);
			}
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			FromExpression element = source as FromExpression;
			if (element == null)
				return;
			_InExpressions = null;
			if (element._InExpressions != null)
			{
				_InExpressions = new ExpressionCollection();
				for (int i = 0; i < element._InExpressions.Count; i++)
				{
					Expression item = MapClonedChild(element, element._InExpressions[i] as Expression);
					if (item != null)
						_InExpressions.Add(item);
				}
			}
		}
	}

	/// <summary>
	/// "x in xs": the range variable and its source.
	/// </summary>
	[Serializable]
	public class InExpression : Expression
	{
		Expression _Expression;
		/// <summary>
		/// The range variable is a QueryIdent child and the source a separate Expression child;
		/// replacing either needs a node of that kind or the field is cleared.
		/// </summary>
		QueryIdent _QueryIdent;

		public InExpression()
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.InExpression; } }
		public Expression Expression
		{
			get { return _Expression; }
			set { SetDetail(ref _Expression, value); }
		}
		public QueryIdent QueryIdent
		{
			get { return _QueryIdent; }
			set { SetDetail(ref _QueryIdent, value); }
		}
		protected override void ReplaceOwnedReference(LanguageElement oldNode, LanguageElement newNode)
		{
			base.ReplaceOwnedReference(oldNode, newNode);
			if (oldNode == _Expression)
				_Expression = newNode as Expression;
			if (oldNode == _QueryIdent)
				_QueryIdent = newNode as QueryIdent;
		}
		/// <summary>
		/// The source expression is mapped before the range variable; each field can end up null on
		/// its own.
		/// </summary>
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			InExpression element = source as InExpression;
			if (element == null)
				return;
			_Expression = MapClonedChild(element, element._Expression);
			_QueryIdent = MapClonedChild(element, element._QueryIdent);
		}
	}

	/// <summary>
	/// "into g".
	/// </summary>
	[Serializable]
	public class IntoExpression : Expression
	{
		/// <summary>
		/// Typed as LanguageElement, so any element can be the target, and the as-cast in
		/// ReplaceOwnedReference clears it only when newNode is null.
		/// </summary>
		LanguageElement _IntoTarget;

		public IntoExpression()
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.IntoExpression; } }
		public LanguageElement IntoTarget
		{
			get { return _IntoTarget; }
			set { SetDetail(ref _IntoTarget, value); }
		}
		protected override void ReplaceOwnedReference(LanguageElement oldNode, LanguageElement newNode)
		{
			base.ReplaceOwnedReference(oldNode, newNode);
			if (oldNode == _IntoTarget)
				_IntoTarget = newNode as LanguageElement;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			IntoExpression element = source as IntoExpression;
			if (element == null)
				return;
			_IntoTarget = MapClonedChild(element, element._IntoTarget);
		}
	}

	/// <summary>
	/// "let x = e".
	/// </summary>
	[Serializable]
	public class LetExpression : Expression
	{
		/// <summary>
		/// Typed as a general LanguageElementCollection and created on first read of Declarations.
		/// </summary>
		LanguageElementCollection _Declarations;

		public LetExpression()
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.LetExpression; } }
		public LanguageElementCollection Declarations
		{
			get
			{
				if (_Declarations == null)
					_Declarations = new LanguageElementCollection();
				return _Declarations;
			}
		}
		/// <summary>
		/// Only QueryIdent items are accepted here, although the list itself would take any
		/// element.
		/// </summary>
		public void AddDeclaration(QueryIdent item)
		{
			if (item == null)
				return;
			Declarations.Add(item);
			AddDetailNode(item);
		}
		protected override void ReplaceOwnedReference(LanguageElement oldNode, LanguageElement newNode)
		{
			base.ReplaceOwnedReference(oldNode, newNode);
			if (_Declarations != null && _Declarations.IndexOf(oldNode) >= 0)
			{
				int index = _Declarations.IndexOf(oldNode);
				// A replacement that is not a QueryIdent removes the declaration, keeping the list
				// to QueryIdent entries as AddDeclaration does.
				if (newNode is QueryIdent)
					_Declarations[index] = (QueryIdent)newNode;
				else
					_Declarations.RemoveAt(index);
			}
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LetExpression element = source as LetExpression;
			if (element == null)
				return;
			_Declarations = null;
			if (element._Declarations != null)
			{
				_Declarations = new LanguageElementCollection();
				for (int i = 0; i < element._Declarations.Count; i++)
				{
					// The result is typed QueryIdent, so only QueryIdent clones can reach the
					// clone's list, and null results are dropped.
					QueryIdent item = MapClonedChild(element, element._Declarations[i] as QueryIdent);
					if (item != null)
						_Declarations.Add(item);
				}
			}
		}
	}

	/// <summary>
	/// "select e".
	/// </summary>
	[Serializable]
	public class SelectExpression : Expression
	{
		/// <summary>
		/// Several returned elements are allowed, each any LanguageElement, kept in
		/// AddReturnedElement order.
		/// </summary>
		LanguageElementCollection _ReturnedElements;

		public SelectExpression()
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.SelectExpression; } }
		public LanguageElementCollection ReturnedElements
		{
			get
			{
				if (_ReturnedElements == null)
					_ReturnedElements = new LanguageElementCollection();
				return _ReturnedElements;
			}
		}
		public void AddReturnedElement(LanguageElement item)
		{
			if (item == null)
				return;
			ReturnedElements.Add(item);
			AddDetailNode(item);
		}
		protected override void ReplaceOwnedReference(LanguageElement oldNode, LanguageElement newNode)
		{
			base.ReplaceOwnedReference(oldNode, newNode);
			if (_ReturnedElements != null && _ReturnedElements.IndexOf(oldNode) >= 0)
			{
				int index = _ReturnedElements.IndexOf(oldNode);
				if (newNode is LanguageElement)
					_ReturnedElements[index] = newNode;
				else
					_ReturnedElements.RemoveAt(index);
			}
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			SelectExpression element = source as SelectExpression;
			if (element == null)
				return;
			_ReturnedElements = null;
			if (element._ReturnedElements != null)
			{
				_ReturnedElements = new LanguageElementCollection();
				for (int i = 0; i < element._ReturnedElements.Count; i++)
				{
					LanguageElement item = MapClonedChild(element, element._ReturnedElements[i] as LanguageElement);
					if (item != null)
						_ReturnedElements.Add(item);
				}
			}
		}
	}

	/// <summary>
	/// One key of an orderby.
	/// </summary>
	[Serializable]
	public class OrderingExpression : Expression
	{
		Expression _Ordering;
		/// <summary>
		/// The direction is a plain OrderingDirection value, copied on clone; only the key
		/// expression is a child node.
		/// </summary>
		OrderingDirection _Order;

		public OrderingExpression()
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.OrderingExpression; } }
		public Expression Ordering
		{
			get { return _Ordering; }
			set { SetDetail(ref _Ordering, value); }
		}
		public OrderingDirection Order { get { return _Order; } set { _Order = value; } }
		protected override void ReplaceOwnedReference(LanguageElement oldNode, LanguageElement newNode)
		{
			base.ReplaceOwnedReference(oldNode, newNode);
			if (oldNode == _Ordering)
				_Ordering = newNode as Expression;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			OrderingExpression element = source as OrderingExpression;
			if (element == null)
				return;
			// Direction is copied before the key is mapped, so the clone's direction never depends
			// on whether mapping the key succeeds.
			_Order = element._Order;
			_Ordering = MapClonedChild(element, element._Ordering);
		}
	}

	/// <summary>
	/// "orderby a, b descending".
	/// </summary>
	[Serializable]
	public class OrderByExpression : Expression
	{
		/// <summary>
		/// Keys are kept in the order AddOrdering received them; entries are any Expression, not
		/// only OrderingExpression.
		/// </summary>
		ExpressionCollection _Orderings;

		public OrderByExpression()
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.OrderByExpression; } }
		public ExpressionCollection Orderings
		{
			get
			{
				if (_Orderings == null)
					_Orderings = new ExpressionCollection();
				return _Orderings;
			}
		}
		public void AddOrdering(Expression item)
		{
			if (item == null)
				return;
			Orderings.Add(item);
			AddDetailNode(item);
		}
		protected override void ReplaceOwnedReference(LanguageElement oldNode, LanguageElement newNode)
		{
			base.ReplaceOwnedReference(oldNode, newNode);
			if (_Orderings != null && _Orderings.IndexOf(oldNode) >= 0)
			{
				int index = _Orderings.IndexOf(oldNode);
				if (newNode is Expression)
					_Orderings[index] = (Expression)newNode;
				else
					_Orderings.RemoveAt(index);
			}
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			OrderByExpression element = source as OrderByExpression;
			if (element == null)
				return;
			_Orderings = null;
			if (element._Orderings != null)
			{
				_Orderings = new ExpressionCollection();
				for (int i = 0; i < element._Orderings.Count; i++)
				{
					Expression item = MapClonedChild(element, element._Orderings[i] as Expression);
					if (item != null)
						_Orderings.Add(item);
				}
			}
		}
	}

	/// <summary>
	/// "group x by k into g".
	/// </summary>
	[Serializable]
	public class GroupByExpression : Expression
	{
		/// <summary>
		/// Three independent lists for the grouped elements, the keys and the into targets; each is
		/// created on first read of its property.
		/// </summary>
		LanguageElementCollection _GroupList;
		LanguageElementCollection _ByList;
		LanguageElementCollection _IntoElements;

		public GroupByExpression()
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.GroupByExpression; } }
		public LanguageElementCollection GroupList
		{
			get
			{
				if (_GroupList == null)
					_GroupList = new LanguageElementCollection();
				return _GroupList;
			}
		}
		/// <summary>
		/// Each of the three Add methods ignores null, appends to its own list and registers the
		/// item as a detail node, so the lists fill independently.
		/// </summary>
		public void AddGroupElement(LanguageElement item)
		{
			if (item == null)
				return;
			GroupList.Add(item);
			AddDetailNode(item);
		}
		public LanguageElementCollection ByList
		{
			get
			{
				if (_ByList == null)
					_ByList = new LanguageElementCollection();
				return _ByList;
			}
		}
		public void AddByElement(LanguageElement item)
		{
			if (item == null)
				return;
			ByList.Add(item);
			AddDetailNode(item);
		}
		public LanguageElementCollection IntoElements
		{
			get
			{
				if (_IntoElements == null)
					_IntoElements = new LanguageElementCollection();
				return _IntoElements;
			}
		}
		public void AddIntoElement(LanguageElement item)
		{
			if (item == null)
				return;
			IntoElements.Add(item);
			AddDetailNode(item);
		}
		/// <summary>
		/// The three lists are searched one after another without stopping at the first hit, so a
		/// node present in more than one list is replaced or removed in each.
		/// </summary>
		protected override void ReplaceOwnedReference(LanguageElement oldNode, LanguageElement newNode)
		{
			base.ReplaceOwnedReference(oldNode, newNode);
			if (_GroupList != null && _GroupList.IndexOf(oldNode) >= 0)
			{
				int index = _GroupList.IndexOf(oldNode);
				if (newNode is LanguageElement)
					_GroupList[index] = newNode;
				else
					_GroupList.RemoveAt(index);
			}
			if (_ByList != null && _ByList.IndexOf(oldNode) >= 0)
			{
				int index = _ByList.IndexOf(oldNode);
				if (newNode is LanguageElement)
					_ByList[index] = newNode;
				else
					_ByList.RemoveAt(index);
			}
			if (_IntoElements != null && _IntoElements.IndexOf(oldNode) >= 0)
			{
				int index = _IntoElements.IndexOf(oldNode);
				if (newNode is LanguageElement)
					_IntoElements[index] = newNode;
				else
					_IntoElements.RemoveAt(index);
			}
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			GroupByExpression element = source as GroupByExpression;
			if (element == null)
				return;
			// Each list is reset and rebuilt on its own; a source with only a group list gives a
			// clone whose by and into lists are null.
			_GroupList = null;
			if (element._GroupList != null)
			{
				_GroupList = new LanguageElementCollection();
				for (int i = 0; i < element._GroupList.Count; i++)
				{
					LanguageElement item = MapClonedChild(element, element._GroupList[i] as LanguageElement);
					if (item != null)
						_GroupList.Add(item);
				}
			}
			_ByList = null;
			if (element._ByList != null)
			{
				_ByList = new LanguageElementCollection();
				for (int i = 0; i < element._ByList.Count; i++)
				{
					LanguageElement item = MapClonedChild(element, element._ByList[i] as LanguageElement);
					if (item != null)
						_ByList.Add(item);
				}
			}
			_IntoElements = null;
			if (element._IntoElements != null)
			{
				_IntoElements = new LanguageElementCollection();
				for (int i = 0; i < element._IntoElements.Count; i++)
				{
					LanguageElement item = MapClonedChild(element, element._IntoElements[i] as LanguageElement);
					if (item != null)
						_IntoElements.Add(item);
				}
			}
		}
	}

	/// <summary>
	/// Basic's "Aggregate x In xs ... Into ...".
	/// </summary>
	[Serializable]
	public class AggregateExpression : QueryExpressionBase
	{
		/// <summary>
		/// Three lists, for the In sources, the query operators and the Into elements; each is
		/// created lazily and stays null until first used.
		/// </summary>
		ExpressionCollection _InExpressions;
		/// <summary>
		/// Query operators are kept as one list of Expressions in AddQueryOperator order.
		/// </summary>
		ExpressionCollection _QueryOperators;
		LanguageElementCollection _IntoElements;

		public AggregateExpression()
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.AggregateExpression; } }
		/// <summary>
		/// A null resolver gives null; otherwise resolution is handed to the resolver's
		/// ResolveExpression with this node.
		/// </summary>
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			if (resolver == null)
				return null;
			return resolver.ResolveExpression(this);
		}
		public ExpressionCollection InExpressions
		{
			get
			{
				if (_InExpressions == null)
					_InExpressions = new ExpressionCollection();
				return _InExpressions;
			}
		}
		public void AddInExpression(Expression item)
		{
			if (item == null)
				return;
			InExpressions.Add(item);
			AddDetailNode(item);
		}
		public ExpressionCollection QueryOperators
		{
			get
			{
				if (_QueryOperators == null)
					_QueryOperators = new ExpressionCollection();
				return _QueryOperators;
			}
		}
		public void AddQueryOperator(Expression item)
		{
			if (item == null)
				return;
			QueryOperators.Add(item);
			AddDetailNode(item);
		}
		public LanguageElementCollection IntoElements
		{
			get
			{
				if (_IntoElements == null)
					_IntoElements = new LanguageElementCollection();
				return _IntoElements;
			}
		}
		public void AddIntoElement(LanguageElement item)
		{
			if (item == null)
				return;
			IntoElements.Add(item);
			AddDetailNode(item);
		}
		/// <summary>
		/// Searches all three lists in turn; In sources and operators need an Expression
		/// replacement, while the Into list accepts any LanguageElement.
		/// </summary>
		protected override void ReplaceOwnedReference(LanguageElement oldNode, LanguageElement newNode)
		{
			base.ReplaceOwnedReference(oldNode, newNode);
			if (_InExpressions != null && _InExpressions.IndexOf(oldNode) >= 0)
			{
				int index = _InExpressions.IndexOf(oldNode);
				if (newNode is Expression)
					_InExpressions[index] = (Expression)newNode;
				else
					_InExpressions.RemoveAt(index);
			}
			if (_QueryOperators != null && _QueryOperators.IndexOf(oldNode) >= 0)
			{
				int index = _QueryOperators.IndexOf(oldNode);
				if (newNode is Expression)
					_QueryOperators[index] = (Expression)newNode;
				else
					_QueryOperators.RemoveAt(index);
			}
			if (_IntoElements != null && _IntoElements.IndexOf(oldNode) >= 0)
			{
				int index = _IntoElements.IndexOf(oldNode);
				if (newNode is LanguageElement)
					_IntoElements[index] = newNode;
				else
					_IntoElements.RemoveAt(index);
			}
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			AggregateExpression element = source as AggregateExpression;
			if (element == null)
				return;
			// Same reset-and-rebuild for all three lists: a source with two In sources, one
			// operator and no Into list ends as a clone with two, one and null.
			_InExpressions = null;
			if (element._InExpressions != null)
			{
				_InExpressions = new ExpressionCollection();
				for (int i = 0; i < element._InExpressions.Count; i++)
				{
					Expression item = MapClonedChild(element, element._InExpressions[i] as Expression);
					if (item != null)
						_InExpressions.Add(item);
				}
			}
			_QueryOperators = null;
			if (element._QueryOperators != null)
			{
				_QueryOperators = new ExpressionCollection();
				for (int i = 0; i < element._QueryOperators.Count; i++)
				{
					Expression item = MapClonedChild(element, element._QueryOperators[i] as Expression);
					if (item != null)
						_QueryOperators.Add(item);
				}
			}
			_IntoElements = null;
			if (element._IntoElements != null)
			{
				_IntoElements = new LanguageElementCollection();
				for (int i = 0; i < element._IntoElements.Count; i++)
				{
					LanguageElement item = MapClonedChild(element, element._IntoElements[i] as LanguageElement);
					if (item != null)
						_IntoElements.Add(item);
				}
			}
		}
	}

	/// <summary>
	/// "join x in xs on a equals b".
	/// </summary>
	[Serializable]
	public abstract class JoinExpressionBase : Expression
	{
		/// <summary>
		/// Abstract: JoinExpression and JoinIntoExpression supply ElementType, and this base owns
		/// the source and the two expression lists for both.
		/// </summary>
		Expression _InExpression;
		ExpressionCollection _EqualsExpressions;
		ExpressionCollection _JoinExpressions;

		public JoinExpressionBase()
		{
		}
		public Expression InExpression
		{
			get { return _InExpression; }
			set { SetDetail(ref _InExpression, value); }
		}
		public ExpressionCollection EqualsExpressions
		{
			get
			{
				if (_EqualsExpressions == null)
					_EqualsExpressions = new ExpressionCollection();
				return _EqualsExpressions;
			}
		}
		public void AddEqualsExpression(Expression item)
		{
			if (item == null)
				return;
			EqualsExpressions.Add(item);
			AddDetailNode(item);
		}
		public ExpressionCollection JoinExpressions
		{
			get
			{
				if (_JoinExpressions == null)
					_JoinExpressions = new ExpressionCollection();
				return _JoinExpressions;
			}
		}
		public void AddJoinExpression(Expression item)
		{
			if (item == null)
				return;
			JoinExpressions.Add(item);
			AddDetailNode(item);
		}
		protected override void ReplaceOwnedReference(LanguageElement oldNode, LanguageElement newNode)
		{
			base.ReplaceOwnedReference(oldNode, newNode);
			if (oldNode == _InExpression)
				_InExpression = newNode as Expression;
			if (_EqualsExpressions != null && _EqualsExpressions.IndexOf(oldNode) >= 0)
			{
				int index = _EqualsExpressions.IndexOf(oldNode);
				if (newNode is Expression)
					_EqualsExpressions[index] = (Expression)newNode;
				else
					_EqualsExpressions.RemoveAt(index);
			}
			if (_JoinExpressions != null && _JoinExpressions.IndexOf(oldNode) >= 0)
			{
				int index = _JoinExpressions.IndexOf(oldNode);
				if (newNode is Expression)
					_JoinExpressions[index] = (Expression)newNode;
				else
					_JoinExpressions.RemoveAt(index);
			}
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			JoinExpressionBase element = source as JoinExpressionBase;
			if (element == null)
				return;
			// Copying of the shared parts happens here, so subclasses call base.CloneDataFrom
			// first and handle only their own additions, as JoinIntoExpression does.
			_InExpression = MapClonedChild(element, element._InExpression);
			_EqualsExpressions = null;
			if (element._EqualsExpressions != null)
			{
				_EqualsExpressions = new ExpressionCollection();
				for (int i = 0; i < element._EqualsExpressions.Count; i++)
				{
					Expression item = MapClonedChild(element, element._EqualsExpressions[i] as Expression);
					if (item != null)
						_EqualsExpressions.Add(item);
				}
			}
			_JoinExpressions = null;
			if (element._JoinExpressions != null)
			{
				_JoinExpressions = new ExpressionCollection();
				for (int i = 0; i < element._JoinExpressions.Count; i++)
				{
					Expression item = MapClonedChild(element, element._JoinExpressions[i] as Expression);
					if (item != null)
						_JoinExpressions.Add(item);
				}
			}
		}
	}

	/// <summary>
	/// Adds nothing to JoinExpressionBase except its ElementType.
	/// </summary>
	[Serializable]
	public class JoinExpression : JoinExpressionBase
	{

		public JoinExpression()
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.JoinExpression; } }
	}

	/// <summary>
	/// A join with "into g".
	/// </summary>
	[Serializable]
	public class JoinIntoExpression : JoinExpressionBase
	{
		LanguageElementCollection _IntoElements;

		public JoinIntoExpression()
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.JoinIntoExpression; } }
		public LanguageElementCollection IntoElements
		{
			get
			{
				if (_IntoElements == null)
					_IntoElements = new LanguageElementCollection();
				return _IntoElements;
			}
		}
		public void AddIntoElement(LanguageElement item)
		{
			if (item == null)
				return;
			IntoElements.Add(item);
			AddDetailNode(item);
		}
		/// <summary>
		/// The base swaps InExpression and the two join lists first; this override then checks only
		/// the into list.
		/// </summary>
		protected override void ReplaceOwnedReference(LanguageElement oldNode, LanguageElement newNode)
		{
			base.ReplaceOwnedReference(oldNode, newNode);
			if (_IntoElements != null && _IntoElements.IndexOf(oldNode) >= 0)
			{
				int index = _IntoElements.IndexOf(oldNode);
				if (newNode is LanguageElement)
					_IntoElements[index] = newNode;
				else
					_IntoElements.RemoveAt(index);
			}
		}
		/// <summary>
		/// Runs after JoinExpressionBase has rebuilt InExpression and the two join lists, then
		/// rebuilds the into list the same way.
		/// </summary>
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			JoinIntoExpression element = source as JoinIntoExpression;
			if (element == null)
				return;
			_IntoElements = null;
			if (element._IntoElements != null)
			{
				_IntoElements = new LanguageElementCollection();
				for (int i = 0; i < element._IntoElements.Count; i++)
				{
					LanguageElement item = MapClonedChild(element, element._IntoElements[i] as LanguageElement);
					if (item != null)
						_IntoElements.Add(item);
				}
			}
		}
	}

	/// <summary>
	/// A query; its clauses are its detail nodes, Translation the method calls it stands for once
	/// rewritten (a child of the query, not one of its detail nodes).
	/// </summary>
	[Serializable]
	public class QueryExpression : QueryExpressionBase
	{
		/// <summary>
		/// Not a detail node: it is set through the Translation setter, which only assigns the
		/// field and sets this query as the value's parent.
		/// </summary>
		Expression _Translation;

		public QueryExpression()
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.QueryExpression; } }
		/// <summary>
		/// As in AggregateExpression, a null resolver gives null; otherwise the resolver's
		/// ResolveExpression decides.
		/// </summary>
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			if (resolver == null)
				return null;
			return resolver.ResolveExpression(this);
		}
		public Expression Translation
		{
			get { return _Translation; }
			set
			{
				// Setting null clears the field only; the earlier translation's parent is not
				// changed.
				_Translation = value;
				if (value != null)
					value.SetParent(this);
			}
		}
		/// <summary>
		/// Whether this query is itself (in) another query's translation: a nested query copied there.
		/// </summary>
		public bool IsTranslation
		{
			get
			{
				// Walks up from this query, asking at each step whether the parent is a
				// QueryExpression whose translation is the current element. For query Q inside
				// translation T of query P, the walk reaches T, sees P._Translation == T and
				// returns true; a query with no parent returns false without entering the loop.
				for (LanguageElement element = this; element.Parent != null; element = element.Parent)
					if (element.Parent is QueryExpression && ((QueryExpression)element.Parent)._Translation == element)
						return true;
				return false;
			}
		}
		protected override void ReplaceOwnedReference(LanguageElement oldNode, LanguageElement newNode)
		{
			base.ReplaceOwnedReference(oldNode, newNode);
			if (oldNode == _Translation)
				_Translation = newNode as Expression;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			QueryExpression element = source as QueryExpression;
			if (element == null)
				return;
			// Because Translation is not mapped with the other children, it is cloned here with
			// the same options and stored through the setter so the clone becomes its parent; a
			// null translation stays null.
			Translation = element._Translation == null ? null : (Expression)element._Translation.Clone(options);
		}
	}

	/// <summary>
	/// C++/CLI "gcnew T(args)".
	/// </summary>
	[Serializable]
	public class ManagedObjectCreationExpression : ObjectCreationExpression
	{

		/// <summary>
		/// Inherits the type, initializer and argument handling of ObjectCreationExpression
		/// unchanged; only ElementType differs.
		/// </summary>
		public ManagedObjectCreationExpression()
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.ManagedObjectCreationExpression; } }
	}

	/// <summary>
	/// C++/CLI "gcnew array&lt;T&gt;(n)".
	/// </summary>
	[Serializable]
	public class ManagedArrayCreateExpression : ArrayCreateExpression
	{

		/// <summary>
		/// Inherits all array-creation children and their handling; only ElementType differs.
		/// </summary>
		public ManagedArrayCreateExpression()
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.ManagedArrayCreateExpression; } }
	}

	/// <summary>
	/// Basic's "GetXmlNamespace(prefix)".
	/// </summary>
	[Serializable]
	public class GetXmlNamespaceOperator : MethodCallExpression
	{

		/// <summary>
		/// A MethodCallExpression that reports its own ElementType; all call data is inherited.
		/// </summary>
		public GetXmlNamespaceOperator()
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.GetXmlNamespaceOperator; } }
	}

	/// <summary>
	/// "q.Name": a reference with a qualifier.
	/// </summary>
	[Serializable]
	public class QualifiedElementReference : ElementReferenceExpression
	{

		/// <summary>
		/// ElementType is not overridden here, so this class reports what
		/// ElementReferenceExpression reports; its subclasses among the declarations override it.
		/// </summary>
		public QualifiedElementReference()
		{
		}
		public QualifiedElementReference(string name)
		{
			Name = name;
		}
		/// <summary>
		/// Sets Qualifier before Name through the inherited properties; neither is checked for
		/// null.
		/// </summary>
		public QualifiedElementReference(Expression qualifier, string name)
		{
			Qualifier = qualifier;
			Name = name;
		}
		/// <summary>
		/// Chains to the two-argument constructor first, so the name range is applied after the
		/// qualifier and name are set.
		/// </summary>
		public QualifiedElementReference(Expression qualifier, string name, SourceRange nameRange) : this(qualifier, name)
		{
			NameRange = nameRange;
		}
	}

	/// <summary>
	/// Basic's "x$": a name with a type character.
	/// </summary>
	[Serializable]
	public class TypedElementReferenceExpression : ElementReferenceExpression
	{
		/// <summary>
		/// A single char, '\0' until set; it is copied on clone and is not a child node.
		/// </summary>
		char _TypeCharacter;

		public TypedElementReferenceExpression()
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.TypedElementReferenceExpression; } }
		public char TypeCharacter { get { return _TypeCharacter; } set { _TypeCharacter = value; } }
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			TypedElementReferenceExpression element = source as TypedElementReferenceExpression;
			if (element == null)
				return;
			_TypeCharacter = element._TypeCharacter;
		}
	}

	/// <summary>
	/// Basic's "x.&lt;e&gt;" and "x...&lt;e&gt;".
	/// </summary>
	[Serializable]
	public class XmlElementReferenceExpression : ElementReferenceExpression
	{
		/// <summary>
		/// Plain data, copied on clone and untouched by replacement.
		/// </summary>
		XmlReferenceType _XmlReferenceType;

		public XmlElementReferenceExpression()
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.XmlElementReference; } }
		public XmlReferenceType XmlReferenceType { get { return _XmlReferenceType; } set { _XmlReferenceType = value; } }
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			XmlElementReferenceExpression element = source as XmlElementReferenceExpression;
			if (element == null)
				return;
			_XmlReferenceType = element._XmlReferenceType;
		}
	}

	/// <summary>
	/// Basic's "x.@a".
	/// </summary>
	[Serializable]
	public class XmlAttributeReferenceExpression : ElementReferenceExpression
	{

		/// <summary>
		/// No state beyond the inherited reference; ElementType reports XmlAttributeReference.
		/// </summary>
		public XmlAttributeReferenceExpression()
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.XmlAttributeReference; } }
	}

	/// <summary>
	/// C++ "p->m".
	/// </summary>
	[Serializable]
	public class MemberAccessExpression : ElementReferenceExpression
	{

		/// <summary>
		/// Same state as ElementReferenceExpression; only ElementType separates it.
		/// </summary>
		public MemberAccessExpression()
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.MemberAccessExpression; } }
	}

	/// <summary>
	/// A literal.
	/// </summary>
	[Serializable]
	public class PrimitiveExpression : Expression
	{
		PrimitiveType _PrimitiveType;
		/// <summary>
		/// The value is stored as object with no check that it fits PrimitiveType; the two are only
		/// as consistent as whoever sets them.
		/// </summary>
		object _PrimitiveValue;

		public PrimitiveExpression()
		{
		}
		/// <summary>
		/// Sets the fields directly; the parameterless constructor leaves the value null and the
		/// type at its default.
		/// </summary>
		public PrimitiveExpression(object value, PrimitiveType type)
		{
			_PrimitiveValue = value;
			_PrimitiveType = type;
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.PrimitiveExpression; } }
		public PrimitiveType PrimitiveType { get { return _PrimitiveType; } set { _PrimitiveType = value; } }
		public object PrimitiveValue { get { return _PrimitiveValue; } set { _PrimitiveValue = value; } }
		/// <summary>
		/// The value to compare with in a case or a constant test: the literal's value.
		/// </summary>
		public object TestValue { get { return _PrimitiveValue; } }
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			PrimitiveExpression element = source as PrimitiveExpression;
			if (element == null)
				return;
			_PrimitiveType = element._PrimitiveType;
			// The value is copied by reference, not cloned, so source and clone share the same
			// object.
			_PrimitiveValue = element._PrimitiveValue;
		}
	}

	/// <summary>
	/// C++ "R (*)(params)".
	/// </summary>
	[Serializable]
	public class FunctionPointerTypeReference : TypeReferenceExpression
	{
		/// <summary>
		/// The return type is a single child and the parameters a lazily created list, both handled
		/// in replacement and cloning.
		/// </summary>
		Expression _ReturnType;
		LanguageElementCollection _Parameters;

		public FunctionPointerTypeReference()
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.FunctionPointerTypeReference; } }
		public Expression ReturnType
		{
			get { return _ReturnType; }
			set { SetDetail(ref _ReturnType, value); }
		}
		public LanguageElementCollection Parameters
		{
			get
			{
				if (_Parameters == null)
					_Parameters = new LanguageElementCollection();
				return _Parameters;
			}
		}
		public void AddParameter(LanguageElement item)
		{
			if (item == null)
				return;
			Parameters.Add(item);
			AddDetailNode(item);
		}
		/// <summary>
		/// Reads the field so the count never creates the list; 0 before the first AddParameter.
		/// </summary>
		public int ParametersCount { get { return _Parameters == null ? 0 : _Parameters.Count; } }
		/// <summary>
		/// Return type and parameter list are checked independently; a parameter replaced by null
		/// is removed, so a pointer type with parameters (int, char) that loses the first ends up
		/// with one.
		/// </summary>
		protected override void ReplaceOwnedReference(LanguageElement oldNode, LanguageElement newNode)
		{
			base.ReplaceOwnedReference(oldNode, newNode);
			if (oldNode == _ReturnType)
				_ReturnType = newNode as Expression;
			if (_Parameters != null && _Parameters.IndexOf(oldNode) >= 0)
			{
				int index = _Parameters.IndexOf(oldNode);
				if (newNode is LanguageElement)
					_Parameters[index] = newNode;
				else
					_Parameters.RemoveAt(index);
			}
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			FunctionPointerTypeReference element = source as FunctionPointerTypeReference;
			if (element == null)
				return;
			_ReturnType = MapClonedChild(element, element._ReturnType);
			_Parameters = null;
			if (element._Parameters != null)
			{
				_Parameters = new LanguageElementCollection();
				for (int i = 0; i < element._Parameters.Count; i++)
				{
					LanguageElement item = MapClonedChild(element, element._Parameters[i] as LanguageElement);
					if (item != null)
						_Parameters.Add(item);
				}
			}
		}
	}

	/// <summary>
	/// C++ "struct S" used as a type.
	/// </summary>
	[Serializable]
	public class ElaboratedTypeReference : TypeReferenceExpression
	{
		Expression _SourceExpression;
		/// <summary>
		/// ElaboratedKind is a plain value copied on clone; SourceExpression is the only child.
		/// </summary>
		ElaboratedKind _ElaboratedKind;

		public ElaboratedTypeReference()
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.ElaboratedTypeReference; } }
		public Expression SourceExpression
		{
			get { return _SourceExpression; }
			set { SetDetail(ref _SourceExpression, value); }
		}
		public ElaboratedKind ElaboratedKind { get { return _ElaboratedKind; } set { _ElaboratedKind = value; } }
		protected override void ReplaceOwnedReference(LanguageElement oldNode, LanguageElement newNode)
		{
			base.ReplaceOwnedReference(oldNode, newNode);
			if (oldNode == _SourceExpression)
				_SourceExpression = newNode as Expression;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			ElaboratedTypeReference element = source as ElaboratedTypeReference;
			if (element == null)
				return;
			// The kind is copied before the source expression is mapped, so it survives even when
			// the mapped child is null.
			_ElaboratedKind = element._ElaboratedKind;
			_SourceExpression = MapClonedChild(element, element._SourceExpression);
		}
	}
}
