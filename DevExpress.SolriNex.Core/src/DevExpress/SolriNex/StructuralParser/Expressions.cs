/*
 * Defines the expression nodes of the structural parser's tree and the operator enums they carry.
 * Element, method, alias and type references all derive from ReferenceExpressionBase, which holds
 * a qualifier, type arguments and an arity. The binary forms derive from BinaryOperatorExpression.
 * Child expressions are attached through AddDetailNode or SetDetail. Each class keeps its typed
 * fields in step with the tree by overriding ReplaceOwnedReference and CloneDataFrom: the base
 * step runs first, then each field is pointed at the cloned child through MapClonedChild.
 * GlobalStringStorage is a separate static pool that interns strings under a lock.
 */
using System;
using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// None is the zero default and is also what the LogicalOperation and RelationalOperation
	/// helpers return when an operator has no counterpart.
	/// </summary>
	public enum BinaryOperatorType
	{
		None,
		Add,
		Subtract,
		Multiply,
		Divide,
		IntegerDivision,
		Modulus,
		Exponentiation,
		ShiftLeft,
		ShiftRight,
		BitwiseAnd,
		BitwiseOr,
		ExclusiveOr,
		BooleanAnd,
		BooleanOr,
		Concatenation,
		Equality,
		Inequality,
		LessThan,
		GreaterThan,
		LessOrEqual,
		GreaterOrEqual,
		Like,
		Is,
		IsNot
	}
	/// <summary>
	/// LogicalOperation maps this to BinaryOperatorType: And and Or are the non-short-circuit forms
	/// and map to the bitwise kinds, while the ShortCircuit forms map to BooleanAnd and BooleanOr.
	/// </summary>
	public enum LogicalOperator
	{
		None,
		And,
		Or,
		ExclusiveOr,
		ShortCircuitAnd,
		ShortCircuitOr
	}
	/// <summary>
	/// Each of the six non-None values pairs with the BinaryOperatorType member of the same name
	/// through RelationalOperation's helpers.
	/// </summary>
	public enum RelationalOperator
	{
		None,
		Equality,
		Inequality,
		LessThan,
		GreaterThan,
		LessOrEqual,
		GreaterOrEqual
	}
	/// <summary>
	/// AssignmentExpression's token constructor always stores Assignment, so a compound kind such
	/// as PlusEquals has to be set through the AssignmentOperator property afterwards.
	/// </summary>
	public enum AssignmentOperatorType
	{
		None,
		Assignment,
		PlusEquals,
		MinusEquals,
		StarEquals,
		SlashEquals,
		PercentEquals,
		BitAndEquals,
		BitOrEquals,
		XorEquals,
		ShiftLeftEquals,
		ShiftRightEquals,
		BackSlashEquals,
		ConcatEquals,
		ExponentEquals
	}

	/// <summary>
	/// Interns the names the parsers keep, so equal names share one string.
	/// </summary>
	public class GlobalStringStorage
	{
		/// <summary>
		/// Each key maps to itself: the stored value is the first instance seen, and every later
		/// equal string is answered with it. The pool is static, so every caller shares it.
		/// </summary>
		static readonly Dictionary<string, string> _Pool = new Dictionary<string, string>();

		/// <summary>
		/// A null value returns null without taking the lock. For example, two separately built
		/// "Name" strings: the first call stores and returns its own instance, and the second
		/// returns that first instance rather than its argument.
		/// </summary>
		public static string Intern(string value)
		{
			if (value == null)
				return null;
			lock (_Pool)
			{
				string result;
				if (!_Pool.TryGetValue(value, out result))
					_Pool[value] = result = value;
				return result;
			}
		}
		/// <summary>
		/// Drops the pooled names (the library models that shared them are gone).
		/// </summary>
		public void ClearStrings()
		{
			// ClearStrings is an instance method, but it empties the one static pool under the
			// same lock Intern uses, so a clear cannot interleave with a lookup. Strings already
			// returned keep working, but later equal strings will no longer be the same instance
			// as the earlier ones.
			lock (_Pool)
				_Pool.Clear();
		}
	}

	/// <summary>
	/// The indexer casts whatever the base collection holds to Expression, so an item of another
	/// type stored through the base API would make a read throw InvalidCastException.
	/// </summary>
	[Serializable]
	public class ExpressionCollection : LanguageElementCollectionBase
	{
		public int Add(Expression expression)
		{
			return base.Add(expression);
		}
		public new Expression this[int index]
		{
			get { return (Expression)base[index]; }
			set { base[index] = value; }
		}
	}

	/// <summary>
	/// The indexer casts each item to TypeReferenceExpression, so the collection expects only type
	/// references, even though the inherited Add(Expression) is still callable.
	/// </summary>
	[Serializable]
	public class TypeReferenceExpressionCollection : ExpressionCollection
	{
		public int Add(TypeReferenceExpression expression)
		{
			return base.Add(expression);
		}
		public new TypeReferenceExpression this[int index]
		{
			get { return (TypeReferenceExpression)base[index]; }
			set { base[index] = value; }
		}
	}

	/// <summary>
	/// An expression that names something: "Qualifier.Name&lt;TypeArguments&gt;".
	/// </summary>
	[Serializable]
	public abstract partial class ReferenceExpressionBase : Expression
	{
		Expression _Qualifier;
		TypeReferenceExpressionCollection _TypeArguments;
		/// <summary>
		/// Zero means "derive the arity from _TypeArguments"; a nonzero value wins over the
		/// argument count.
		/// </summary>
		int _TypeArity;
		bool _IsUnbound;

		protected ReferenceExpressionBase()
		{
		}
		protected ReferenceExpressionBase(string name)
		{
			Name = name;
		}
		/// <summary>
		/// The part before the dot. The parser adds it to the nodes itself.
		/// </summary>
		public Expression Qualifier
		{
			get { return _Qualifier; }
			set { _Qualifier = value; }
		}
		/// <summary>
		/// The setter stores the collection, then attaches each non-null argument whose Parent is
		/// not already this node. The Parent check stops an argument from being attached twice when
		/// the same collection is assigned again. Setting null only clears the field; it detaches
		/// nothing.
		/// </summary>
		public TypeReferenceExpressionCollection TypeArguments
		{
			get { return _TypeArguments; }
			set
			{
				_TypeArguments = value;
				if (value == null)
					return;
				for (int i = 0; i < value.Count; i++)
					if (value[i] != null && value[i].Parent != this)
						AddDetailNode(value[i]);
			}
		}
		/// <summary>
		/// The number of type arguments, also for an unbound generic ("List&lt;&gt;").
		/// </summary>
		public int TypeArity
		{
			// For example, a stored arity of 0 with two arguments gives 2. "List<,>" with no
			// argument list and a stored arity of 2 also gives 2. A stored 0 with no collection
			// gives 0.
			get
			{
				if (_TypeArity == 0 && _TypeArguments != null)
					return _TypeArguments.Count;
				return _TypeArity;
			}
			set { _TypeArity = value; }
		}
		/// <summary>
		/// Only a stored flag; the only assignment shown outside the property is the copy in
		/// CloneDataFrom.
		/// </summary>
		public bool IsUnbound { get { return _IsUnbound; } set { _IsUnbound = value; } }
		/// <summary>
		/// True whether the arity comes from actual type arguments or from a stored count, so
		/// unbound generics count too.
		/// </summary>
		public bool IsGeneric { get { return TypeArity > 0; } }
		/// <summary>
		/// 1 for the outermost reference of a qualified chain ("b" in "a.b"), one more per step
		/// toward its start.
		/// </summary>
		public int Level
		{
			// The loop walks up while the parent is a reference whose Qualifier is the current
			// node. For "a.b.c", where c qualifies through b and b through a: c gives 1, b gives
			// 2, and a gives 3 (a to b, then b to c, then c's parent is not a qualifying
			// reference). A reference that is only a type argument of its parent stops the walk at
			// once.
			get
			{
				int level = 1;
				for (LanguageElement e = this; e.Parent is ReferenceExpressionBase && ((ReferenceExpressionBase)e.Parent).Qualifier == e; e = e.Parent)
					level++;
				return level;
			}
		}
		/// <summary>
		/// A "Qualifier.Name" reference with this one's name, range and qualifier.
		/// </summary>
		public QualifiedElementReference CreateQualifiedElementReference()
		{
			QualifiedElementReference result = new QualifiedElementReference(_Qualifier, Name, NameRange);
			result.SetRange(Range);
			return result;
		}

		/// <summary>
		/// CloneDataFrom keeps this field aliased to _Qualifier in the copy when the two were the
		/// same object in the source.
		/// </summary>
		Expression _NameQualifier;

		/// <summary>
		/// The qualifier as written before the name when it differs from Qualifier (C++ "A::"),
		/// or null.
		/// </summary>
		public Expression NameQualifier
		{
			get { return _NameQualifier; }
			set { _NameQualifier = value; }
		}

		/// <summary>
		/// For example, qualifier "System.Collections.Generic", name "List" and one argument "int"
		/// give "System.Collections.Generic.List&lt;int&gt;". A null argument prints as empty, so
		/// "Dictionary&lt;, int&gt;" is possible. An empty argument list, or an arity with no
		/// arguments, prints no brackets.
		/// </summary>
		public override string ToString()
		{
			string text = _Qualifier == null ? Name : _Qualifier.ToString() + "." + Name;
			if (_TypeArguments != null && _TypeArguments.Count > 0)
			{
				string[] args = new string[_TypeArguments.Count];
				for (int i = 0; i < args.Length; i++)
					args[i] = _TypeArguments[i] == null ? String.Empty : _TypeArguments[i].ToString();
				text += "<" + String.Join(", ", args) + ">";
			}
			return text;
		}
		/// <summary>
		/// After the base step, _Qualifier is repointed when it was the replaced node. A
		/// replacement that is not an Expression leaves the field null.
		/// </summary>
		protected override void ReplaceOwnedReference(LanguageElement oldNode, LanguageElement newNode)
		{
			base.ReplaceOwnedReference(oldNode, newNode);
			if (oldNode == _Qualifier)
				_Qualifier = newNode as Expression;
		}
		/// <summary>
		/// The order matters. _NameQualifier is resolved before _Qualifier, and when it aliases the
		/// source's qualifier it is first set to null and then, once the clone's qualifier is
		/// known, pointed at that same object. If mapping yields null for a non-null source
		/// qualifier, the qualifier is cloned directly with the same options.
		/// </summary>
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			ReferenceExpressionBase reference = source as ReferenceExpressionBase;
			if (reference == null)
				return;
			_TypeArity = reference._TypeArity;
			_IsUnbound = reference._IsUnbound;
			_NameQualifier = reference._NameQualifier == reference._Qualifier ? null : MapClonedChild(reference, reference._NameQualifier);
			_Qualifier = MapClonedChild(reference, reference._Qualifier);
			if (_Qualifier == null && reference._Qualifier != null)
				_Qualifier = (Expression)reference._Qualifier.Clone(options);
			if (reference._NameQualifier != null && reference._NameQualifier == reference._Qualifier)
				_NameQualifier = _Qualifier;
			// A new collection is filled with the mapped clones, so the copy never shares the
			// source's argument list.
			if (reference._TypeArguments != null)
			{
				_TypeArguments = new TypeReferenceExpressionCollection();
				for (int i = 0; i < reference._TypeArguments.Count; i++)
					_TypeArguments.Add(MapClonedChild(reference, reference._TypeArguments[i]));
			}
		}
	}

	/// <summary>
	/// A reference to a variable, field, property or other named element.
	/// </summary>
	[Serializable]
	public class ElementReferenceExpression : ReferenceExpressionBase
	{
		/// <summary>
		/// Set by callers when the reference is assigned to, and copied on clone.
		/// </summary>
		bool _IsModified;
		bool _IsMulOperator;

		/// <summary>
		/// C++ "*p": the reference is dereferenced.
		/// </summary>
		public bool IsMulOperator { get { return _IsMulOperator; } set { _IsMulOperator = value; } }

		public ElementReferenceExpression()
		{
		}
		public ElementReferenceExpression(string name) : base(name)
		{
		}
		public ElementReferenceExpression(string name, SourceRange nameRange) : base(name)
		{
			NameRange = nameRange;
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.ElementReferenceExpression; } }
		/// <summary>
		/// Set when the reference is assigned to.
		/// </summary>
		public bool IsModified { get { return _IsModified; } set { _IsModified = value; } }
		/// <summary>
		/// Called when another expression took over this one's qualifier and type arguments: it
		/// lets go of them.
		/// </summary>
		public void OwnedReferencesTransfered()
		{
			if (Qualifier != null)
				RemoveNode(Qualifier);
			Qualifier = null;
			TypeArguments = null;
		}
		/// <summary>
		/// The base step already handles the qualifier, arity and arguments; this override only
		/// carries over the two flags.
		/// </summary>
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (source is ElementReferenceExpression)
			{
				_IsModified = ((ElementReferenceExpression)source)._IsModified;
				_IsMulOperator = ((ElementReferenceExpression)source)._IsMulOperator;
			}
		}
	}

	/// <summary>
	/// A reference to a method (the part of a call before the parentheses).
	/// </summary>
	[Serializable]
	public class MethodReferenceExpression : ReferenceExpressionBase
	{
		public MethodReferenceExpression()
		{
		}
		public MethodReferenceExpression(string name) : base(name)
		{
		}
		public MethodReferenceExpression(string name, SourceRange nameRange) : base(name)
		{
			NameRange = nameRange;
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.MethodReferenceExpression; } }
	}

	/// <summary>
	/// "alias::" in front of a name.
	/// </summary>
	[Serializable]
	public class QualifiedAliasExpression : ElementReferenceExpression
	{
		bool _IsGlobal;

		/// <summary>
		/// "global::", the alias of the global namespace.
		/// </summary>
		public bool IsGlobal { get { return _IsGlobal; } set { _IsGlobal = value; } }
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (source is QualifiedAliasExpression)
				_IsGlobal = ((QualifiedAliasExpression)source)._IsGlobal;
		}
		public QualifiedAliasExpression()
		{
		}
		public QualifiedAliasExpression(string name) : base(name)
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.QualifiedAliasExpression; } }
		/// <summary>
		/// Prints only Name followed by "::", ignoring any qualifier or type arguments; for
		/// example, Name "alias" gives "alias::".
		/// </summary>
		public override string ToString()
		{
			return Name + "::";
		}
	}

	/// <summary>
	/// A reference to a type: a plain or qualified name, or built on another type reference
	/// (BaseType) as an array (Rank), a pointer or a nullable.
	/// </summary>
	[Serializable]
	public partial class TypeReferenceExpression : ReferenceExpressionBase
	{
		/// <summary>
		/// A non-null _BaseType makes this a wrapper (pointer, nullable or array) around another
		/// type, and ToString then describes the type through that wrapper.
		/// </summary>
		TypeReferenceExpression _BaseType;
		int _Rank;
		bool _IsPointer;
		bool _IsNullable;
		ExpressionCollection _ArrayBounds;

		public TypeReferenceExpression()
		{
		}
		public TypeReferenceExpression(string name) : base(name)
		{
		}
		/// <summary>
		/// The stored range is a clone of the argument, or SourceRange.Empty when the argument is
		/// null.
		/// </summary>
		public TypeReferenceExpression(string name, SourceRange range) : base(name)
		{
			SetRange(range == null ? SourceRange.Empty : range.Clone());
		}
		/// <summary>
		/// "qualifier.name".
		/// </summary>
		public TypeReferenceExpression(string name, SourceRange range, TypeReferenceExpression qualifier) : this(name, range)
		{
			Qualifier = qualifier;
			if (qualifier != null)
				AddDetailNode(qualifier);
		}
		/// <summary>
		/// A pointer to baseType.
		/// </summary>
		public TypeReferenceExpression(TypeReferenceExpression baseType) : this(baseType, 0)
		{
			_IsPointer = true;
		}
		/// <summary>
		/// baseType made nullable ("int?") when nullable is set.
		/// </summary>
		public TypeReferenceExpression(TypeReferenceExpression baseType, bool nullable) : this(baseType, 0)
		{
			_IsNullable = nullable;
		}
		/// <summary>
		/// An array of baseType with the given rank (rank 0: only wraps the base type).
		/// </summary>
		public TypeReferenceExpression(TypeReferenceExpression baseType, int rank)
		{
			_Rank = rank;
			SetBaseType(baseType);
		}
		/// <summary>
		/// The bounds collection is stored as passed, and each bound is attached as a detail node.
		/// </summary>
		public TypeReferenceExpression(TypeReferenceExpression baseType, int rank, ExpressionCollection bounds) : this(baseType, rank)
		{
			_ArrayBounds = bounds;
			if (bounds != null)
				for (int i = 0; i < bounds.Count; i++)
					AddDetailNode(bounds[i]);
		}
		/// <summary>
		/// A null base type leaves both _BaseType and Name unset, producing a bare reference.
		/// </summary>
		void SetBaseType(TypeReferenceExpression baseType)
		{
			_BaseType = baseType;
			if (baseType == null)
				return;
			Name = baseType.Name;
			AddDetailNode(baseType);
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.TypeReferenceExpression; } }
		public TypeReferenceExpression BaseType { get { return _BaseType; } }
		public int Rank { get { return _Rank; } }
		public ExpressionCollection ArrayBounds { get { return _ArrayBounds; } }
		public bool IsArrayType { get { return _Rank > 0; } }
		public bool IsPointerType { get { return _IsPointer; } }
		bool _IsReferenceType;

		/// <summary>
		/// A C++ reference ("T&amp;") or tracking reference ("T%").
		/// </summary>
		public bool IsReferenceType { get { return _IsReferenceType; } set { _IsReferenceType = value; } }
		public bool IsNullable { get { return _IsNullable; } }
		/// <summary>
		/// The type as written, with its qualifier and type arguments.
		/// </summary>
		public string FullSignature { get { return ToString(); } }
		/// <summary>
		/// A generic type by name with its type arguments.
		/// </summary>
		public TypeReferenceExpression(string name, TypeReferenceExpressionCollection typeArguments, SourceRange range) : this(name, range)
		{
			TypeArguments = typeArguments;
		}

		/// <summary>
		/// Only one suffix is applied, checked in the order pointer, nullable, rank. Rank 1 over
		/// "int" gives "int[]", and rank 2 gives "int[,]" (rank minus one commas). Nesting wrappers
		/// combines suffixes, for example "int?[]". A wrapper prints none of its own qualifier or
		/// type arguments.
		/// </summary>
		public override string ToString()
		{
			if (_BaseType == null)
				return base.ToString();
			string baseText = _BaseType.ToString();
			if (_IsPointer)
				return baseText + "*";
			if (_IsNullable)
				return baseText + "?";
			if (_Rank > 0)
				return baseText + "[" + new string(',', _Rank - 1) + "]";
			return baseText;
		}
		/// <summary>
		/// Flags are copied, and the base type and each array bound are mapped to the clone's own
		/// children.
		/// </summary>
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			TypeReferenceExpression type = source as TypeReferenceExpression;
			if (type == null)
				return;
			_Rank = type._Rank;
			_IsPointer = type._IsPointer;
			_IsReferenceType = type._IsReferenceType;
			_IsNullable = type._IsNullable;
			_BaseType = MapClonedChild(type, type._BaseType);
			if (type._ArrayBounds != null)
			{
				_ArrayBounds = new ExpressionCollection();
				for (int i = 0; i < type._ArrayBounds.Count; i++)
					_ArrayBounds.Add(MapClonedChild(type, type._ArrayBounds[i]));
			}
		}
	}

	/// <summary>
	/// "Qualifier(Arguments)". The arguments are detail nodes too.
	/// </summary>
	[Serializable]
	public class MethodCallExpression : Expression
	{
		Expression _Qualifier;
		ExpressionCollection _Arguments;
		/// <summary>
		/// This starts as SourceRange.Empty, so it is never null before SetParensRange or a clone
		/// replaces it.
		/// </summary>
		SourceRange _ParensRange = SourceRange.Empty;

		public MethodCallExpression()
		{
		}
		/// <summary>
		/// A call of qualifier (the method reference); the parser adds it to the nodes itself.
		/// </summary>
		public MethodCallExpression(Expression qualifier)
		{
			_Qualifier = qualifier;
			if (qualifier != null)
				Name = qualifier.Name;
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.MethodCallExpression; } }
		public override bool CanBeStatement { get { return true; } }
		/// <summary>
		/// A plain field assignment: nothing is attached to the tree here.
		/// </summary>
		public Expression Qualifier { get { return _Qualifier; } set { _Qualifier = value; } }
		/// <summary>
		/// The getter creates an empty collection on first read; ArgumentsCount avoids that
		/// allocation.
		/// </summary>
		public ExpressionCollection Arguments
		{
			get
			{
				if (_Arguments == null)
					_Arguments = new ExpressionCollection();
				return _Arguments;
			}
			set { _Arguments = value; }
		}
		public int ArgumentsCount { get { return _Arguments == null ? 0 : _Arguments.Count; } }
		/// <summary>
		/// A null item is ignored. Adding through AddArgument both stores the item and attaches it
		/// as a detail node, whereas Arguments.Add alone only stores it.
		/// </summary>
		public void AddArgument(Expression item)
		{
			if (item == null)
				return;
			Arguments.Add(item);
			AddDetailNode(item);
		}
		public SourceRange ParensRange { get { return _ParensRange; } }
		/// <summary>
		/// The range runs from the open token's start to the close token's end. If either token is
		/// null, the previous range is kept.
		/// </summary>
		public void SetParensRange(Token open, Token close)
		{
			if (open == null || close == null)
				return;
			_ParensRange = new SourceRange(open.Range.Start, close.Range.End);
		}
		/// <summary>
		/// For example, a qualifier printing "Console.WriteLine" with arguments "x" and "1" gives
		/// "Console.WriteLine(x, 1)". Null arguments print as empty.
		/// </summary>
		public override string ToString()
		{
			string[] args = new string[ArgumentsCount];
			for (int i = 0; i < args.Length; i++)
				args[i] = _Arguments[i] == null ? String.Empty : _Arguments[i].ToString();
			return (_Qualifier == null ? Name : _Qualifier.ToString()) + "(" + String.Join(", ", args) + ")";
		}
		/// <summary>
		/// The qualifier and argument checks are independent, so a node found in both places is
		/// replaced in both. An argument slot is located by IndexOf.
		/// </summary>
		protected override void ReplaceOwnedReference(LanguageElement oldNode, LanguageElement newNode)
		{
			base.ReplaceOwnedReference(oldNode, newNode);
			if (oldNode == _Qualifier)
				_Qualifier = newNode as Expression;
			if (_Arguments != null)
			{
				int index = _Arguments.IndexOf(oldNode);
				if (index >= 0)
					_Arguments[index] = newNode as Expression;
			}
		}
		/// <summary>
		/// The parens range is cloned, and the qualifier and each argument are mapped to the copy's
		/// own children.
		/// </summary>
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			MethodCallExpression call = source as MethodCallExpression;
			if (call == null)
				return;
			_ParensRange = call._ParensRange.Clone();
			_Qualifier = MapClonedChild(call, call._Qualifier);
			if (call._Arguments != null)
			{
				_Arguments = new ExpressionCollection();
				for (int i = 0; i < call._Arguments.Count; i++)
					_Arguments.Add(MapClonedChild(call, call._Arguments[i]));
			}
		}
	}

	/// <summary>
	/// "LeftSide operator RightSide". Both sides are detail nodes.
	/// </summary>
	[Serializable]
	public partial class BinaryOperatorExpression : Expression
	{
		Expression _LeftSide;
		Expression _RightSide;
		BinaryOperatorType _BinaryOperator;
		string _OperatorText;

		public BinaryOperatorExpression()
		{
		}
		/// <summary>
		/// Only the token's text is recorded; BinaryOperator stays None until set.
		/// </summary>
		public BinaryOperatorExpression(Expression left, Token operatorToken, Expression right)
		{
			if (operatorToken != null)
				_OperatorText = operatorToken.Value;
			LeftSide = left;
			RightSide = right;
		}
		/// <summary>
		/// The operator kind is set but OperatorText is not, and ToString prints only OperatorText.
		/// </summary>
		public BinaryOperatorExpression(Expression left, BinaryOperatorType binaryOperator, Expression right)
		{
			_BinaryOperator = binaryOperator;
			LeftSide = left;
			RightSide = right;
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.BinaryOperatorExpression; } }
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
		public BinaryOperatorType BinaryOperator { get { return _BinaryOperator; } set { _BinaryOperator = value; } }
		public string OperatorText { get { return _OperatorText; } set { _OperatorText = value; } }

		/// <summary>
		/// Format prints null parts as empty; for example, "a", "+", "b" gives "a + b".
		/// </summary>
		public override string ToString()
		{
			return String.Format("{0} {1} {2}", _LeftSide, _OperatorText, _RightSide);
		}
		protected override void ReplaceOwnedReference(LanguageElement oldNode, LanguageElement newNode)
		{
			base.ReplaceOwnedReference(oldNode, newNode);
			if (oldNode == _LeftSide)
				_LeftSide = newNode as Expression;
			else if (oldNode == _RightSide)
				_RightSide = newNode as Expression;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			BinaryOperatorExpression binary = source as BinaryOperatorExpression;
			if (binary == null)
				return;
			_BinaryOperator = binary._BinaryOperator;
			_OperatorText = binary._OperatorText;
			_LeftSide = MapClonedChild(binary, binary._LeftSide);
			_RightSide = MapClonedChild(binary, binary._RightSide);
		}
	}

	[Serializable]
	public class LogicalOperation : BinaryOperatorExpression
	{
		/// <summary>
		/// Stored apart from the inherited BinaryOperator; setting one does not update the other.
		/// </summary>
		LogicalOperator _LogicalOperator;

		public LogicalOperation()
		{
		}
		public LogicalOperation(Expression left, Token operatorToken, Expression right) : base(left, operatorToken, right)
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.LogicalOperation; } }
		public LogicalOperator LogicalOperator { get { return _LogicalOperator; } set { _LogicalOperator = value; } }
		/// <summary>
		/// The binary operator a logical operator is written with ("&amp;&amp;" is BooleanAnd).
		/// </summary>
		public static BinaryOperatorType GetBinaryOperatorType(LogicalOperator op)
		{
			switch (op)
			{
				case LogicalOperator.And: return BinaryOperatorType.BitwiseAnd;
				case LogicalOperator.Or: return BinaryOperatorType.BitwiseOr;
				case LogicalOperator.ExclusiveOr: return BinaryOperatorType.ExclusiveOr;
				case LogicalOperator.ShortCircuitAnd: return BinaryOperatorType.BooleanAnd;
				case LogicalOperator.ShortCircuitOr: return BinaryOperatorType.BooleanOr;
			}
			return BinaryOperatorType.None;
		}
		public static LogicalOperator GetLogicalOperatorType(BinaryOperatorType op)
		{
			switch (op)
			{
				case BinaryOperatorType.BitwiseAnd: return LogicalOperator.And;
				case BinaryOperatorType.BitwiseOr: return LogicalOperator.Or;
				case BinaryOperatorType.ExclusiveOr: return LogicalOperator.ExclusiveOr;
				case BinaryOperatorType.BooleanAnd: return LogicalOperator.ShortCircuitAnd;
				case BinaryOperatorType.BooleanOr: return LogicalOperator.ShortCircuitOr;
			}
			return LogicalOperator.None;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (source is LogicalOperation)
				_LogicalOperator = ((LogicalOperation)source)._LogicalOperator;
		}
	}

	[Serializable]
	public class RelationalOperation : BinaryOperatorExpression
	{
		RelationalOperator _RelationalOperator;

		public RelationalOperation()
		{
		}
		public RelationalOperation(Expression left, Token operatorToken, Expression right) : base(left, operatorToken, right)
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.RelationalOperation; } }
		public RelationalOperator RelationalOperator { get { return _RelationalOperator; } set { _RelationalOperator = value; } }
		/// <summary>
		/// Maps by identical member name; None and anything unlisted give None.
		/// GetRelationalOperatorType reverses it.
		/// </summary>
		public static BinaryOperatorType GetBinaryOperatorType(RelationalOperator op)
		{
			switch (op)
			{
				case RelationalOperator.Equality: return BinaryOperatorType.Equality;
				case RelationalOperator.Inequality: return BinaryOperatorType.Inequality;
				case RelationalOperator.LessThan: return BinaryOperatorType.LessThan;
				case RelationalOperator.GreaterThan: return BinaryOperatorType.GreaterThan;
				case RelationalOperator.LessOrEqual: return BinaryOperatorType.LessOrEqual;
				case RelationalOperator.GreaterOrEqual: return BinaryOperatorType.GreaterOrEqual;
			}
			return BinaryOperatorType.None;
		}
		public static RelationalOperator GetRelationalOperatorType(BinaryOperatorType op)
		{
			switch (op)
			{
				case BinaryOperatorType.Equality: return RelationalOperator.Equality;
				case BinaryOperatorType.Inequality: return RelationalOperator.Inequality;
				case BinaryOperatorType.LessThan: return RelationalOperator.LessThan;
				case BinaryOperatorType.GreaterThan: return RelationalOperator.GreaterThan;
				case BinaryOperatorType.LessOrEqual: return RelationalOperator.LessOrEqual;
				case BinaryOperatorType.GreaterOrEqual: return RelationalOperator.GreaterOrEqual;
			}
			return RelationalOperator.None;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (source is RelationalOperation)
				_RelationalOperator = ((RelationalOperation)source)._RelationalOperator;
		}
	}

	/// <summary>
	/// "expression is Type" (LeftSide, RightSide).
	/// </summary>
	[Serializable]
	public class TypeCheck : BinaryOperatorExpression
	{
		public TypeCheck()
		{
		}
		public TypeCheck(Expression left, Token operatorToken, Expression right) : base(left, operatorToken, right)
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.TypeCheck; } }
	}

	/// <summary>
	/// "expression as Type" (LeftSide, RightSide).
	/// </summary>
	[Serializable]
	public class ConditionalTypeCast : BinaryOperatorExpression
	{
		public ConditionalTypeCast()
		{
		}
		public ConditionalTypeCast(Expression left, Token operatorToken, Expression right) : base(left, operatorToken, right)
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.ConditionalTypeCast; } }
		bool _IsIfOperator;

		/// <summary>
		/// Written as Basic's "If(a, b)" rather than "a ?? b".
		/// </summary>
		public bool IsIfOperator { get { return _IsIfOperator; } set { _IsIfOperator = value; } }
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (source is ConditionalTypeCast)
				_IsIfOperator = ((ConditionalTypeCast)source)._IsIfOperator;
		}
	}

	/// <summary>
	/// "left ?? right".
	/// </summary>
	[Serializable]
	public class NullCoalescingExpression : BinaryOperatorExpression
	{
		public NullCoalescingExpression()
		{
		}
		/// <summary>
		/// OperatorText is fixed to "??", but BinaryOperator stays None. The range goes to SetRange
		/// as given, with no clone and no null substitution.
		/// </summary>
		public NullCoalescingExpression(Expression left, Expression right, SourceRange range)
		{
			OperatorText = "??";
			LeftSide = left;
			RightSide = right;
			SetRange(range);
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.NullCoalescingExpression; } }
	}

	/// <summary>
	/// "!expression" (or a postfix inversion).
	/// </summary>
	[Serializable]
	public class LogicalInversion : Expression
	{
		Expression _Expression;
		bool _IsPostOperator;

		public LogicalInversion()
		{
		}
		public LogicalInversion(Token operatorToken, Expression expression) : this(operatorToken, expression, false)
		{
		}
		/// <summary>
		/// The flag is fixed at construction; outside this constructor it changes only when a clone
		/// copies it.
		/// </summary>
		public LogicalInversion(Token operatorToken, Expression expression, bool isPostOperator)
		{
			_IsPostOperator = isPostOperator;
			Expression = expression;
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.LogicalInversion; } }
		public Expression Expression
		{
			get { return _Expression; }
			set { SetDetail(ref _Expression, value); }
		}
		public bool IsPostOperator { get { return _IsPostOperator; } }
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
			LogicalInversion inversion = source as LogicalInversion;
			if (inversion == null)
				return;
			_IsPostOperator = inversion._IsPostOperator;
			_Expression = MapClonedChild(inversion, inversion._Expression);
		}
	}

	/// <summary>
	/// "LeftSide = RightSide" (or a compound assignment).
	/// </summary>
	[Serializable]
	public class AssignmentExpression : Expression
	{
		Expression _LeftSide;
		Expression _RightSide;
		AssignmentOperatorType _AssignmentOperator;

		public AssignmentExpression()
		{
		}
		/// <summary>
		/// Both sides go through the property setters so that they are attached as detail nodes.
		/// </summary>
		public AssignmentExpression(Expression left, Token operatorToken, Expression right)
		{
			_AssignmentOperator = AssignmentOperatorType.Assignment;
			LeftSide = left;
			RightSide = right;
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.AssignmentExpression; } }
		public override bool CanBeStatement { get { return true; } }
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
		public AssignmentOperatorType AssignmentOperator { get { return _AssignmentOperator; } set { _AssignmentOperator = value; } }
		protected override void ReplaceOwnedReference(LanguageElement oldNode, LanguageElement newNode)
		{
			base.ReplaceOwnedReference(oldNode, newNode);
			if (oldNode == _LeftSide)
				_LeftSide = newNode as Expression;
			else if (oldNode == _RightSide)
				_RightSide = newNode as Expression;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			AssignmentExpression assignment = source as AssignmentExpression;
			if (assignment == null)
				return;
			_AssignmentOperator = assignment._AssignmentOperator;
			_LeftSide = MapClonedChild(assignment, assignment._LeftSide);
			_RightSide = MapClonedChild(assignment, assignment._RightSide);
		}
	}

	/// <summary>
	/// "{ a, b, c }". The initializers are detail nodes too.
	/// </summary>
	[Serializable]
	public class ArrayInitializerExpression : Expression
	{
		ExpressionCollection _Initializers;

		public override LanguageElementType ElementType { get { return LanguageElementType.ArrayInitializerExpression; } }
		/// <summary>
		/// There is no setter, and items added through this getter are not attached as detail nodes
		/// here. When a cloned source had no collection, the copy's stays null until its first
		/// read.
		/// </summary>
		public ExpressionCollection Initializers
		{
			get
			{
				if (_Initializers == null)
					_Initializers = new ExpressionCollection();
				return _Initializers;
			}
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			ArrayInitializerExpression initializer = source as ArrayInitializerExpression;
			if (initializer == null || initializer._Initializers == null)
				return;
			_Initializers = new ExpressionCollection();
			for (int i = 0; i < initializer._Initializers.Count; i++)
				_Initializers.Add(MapClonedChild(initializer, initializer._Initializers[i]));
		}
	}

	/// <summary>
	/// "this" ("Me" in Basic).
	/// </summary>
	[Serializable]
	public class ThisReferenceExpression : Expression
	{
		public ThisReferenceExpression()
		{
		}
		/// <summary>
		/// Name keeps the keyword text as written, so C# "this" and Basic "Me" both land here.
		/// </summary>
		public ThisReferenceExpression(string text, SourceRange range)
		{
			Name = text;
			SetRange(range == null ? SourceRange.Empty : range.Clone());
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.ThisReferenceExpression; } }
	}

	/// <summary>
	/// "base" ("MyBase" in Basic).
	/// </summary>
	[Serializable]
	public class BaseReferenceExpression : Expression
	{
		public BaseReferenceExpression()
		{
		}
		public BaseReferenceExpression(string text, SourceRange range)
		{
			Name = text;
			SetRange(range == null ? SourceRange.Empty : range.Clone());
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.BaseReferenceExpression; } }
	}
}
