/*
 * Defines syntax-tree node classes for statements, control-flow blocks, event accessors, C++/CLI
 * and C++ type kinds, generic and template modifiers, attribute groups, query variables and markup
 * tags. Each class reports its kind through ElementType. Each keeps its typed children in private
 * fields: setters route a child through SetDetail, and Add methods put it in a typed list and also
 * pass it to AddDetailNode. When the tree swaps one node for another, ReplaceOwnedReference lets
 * the base class act first and then repoints any typed field or list slot that held the old node.
 * CloneDataFrom fills an element from a source of the same class by copying plain values and
 * passing each child reference through MapClonedChild with the source element.
 */
using System;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// "a = b;" as a statement: LeftSide is assigned Expression.
	/// </summary>
	[Serializable]
	public class Assignment : Statement
	{
		/// <summary>
		/// The assignment target. Outside code sets it through LeftSide, so the value goes through
		/// SetDetail. ReplaceOwnedReference and CloneDataFrom write the field directly instead and
		/// never make that call.
		/// </summary>
		Expression _LeftSide;
		Expression _Expression;
		/// <summary>
		/// A plain value rather than a node, so ReplaceOwnedReference leaves it alone and
		/// CloneDataFrom copies it unchanged.
		/// </summary>
		AssignmentOperatorType _AssignmentOperator;

		public Assignment()
		{
		}
		/// <summary>
		/// Each class in this file returns a different LanguageElementType value here, so an
		/// element's kind can be read without a type test.
		/// </summary>
		public override LanguageElementType ElementType { get { return LanguageElementType.Assignment; } }
		public Expression LeftSide
		{
			get { return _LeftSide; }
			// Passes the field by ref, so SetDetail itself stores the new child. Any later direct
			// write to _LeftSide skips that call.
			set { SetDetail(ref _LeftSide, value); }
		}
		public Expression Expression
		{
			get { return _Expression; }
			set { SetDetail(ref _Expression, value); }
		}
		public AssignmentOperatorType AssignmentOperator { get { return _AssignmentOperator; } set { _AssignmentOperator = value; } }
		/// <summary>
		/// The base version runs first, then each typed field that holds oldNode is repointed. The
		/// two checks are independent rather than else-linked, so one node held in both fields
		/// would be swapped in both. The cast uses as: a replacement that is not an Expression, or
		/// a null one, leaves the field null instead of throwing.
		/// </summary>
		protected override void ReplaceOwnedReference(LanguageElement oldNode, LanguageElement newNode)
		{
			base.ReplaceOwnedReference(oldNode, newNode);
			if (oldNode == _LeftSide)
				_LeftSide = newNode as Expression;
			if (oldNode == _Expression)
				_Expression = newNode as Expression;
		}
		/// <summary>
		/// A null source returns before anything is copied, not even base data. The base copy runs
		/// before the type test, so a source of another class still passes on its base data but
		/// none of the fields below. For example, a Return as source gives an Assignment only what
		/// the base copies.
		/// </summary>
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			Assignment element = source as Assignment;
			if (element == null)
				return;
			// The operator is a value and is copied as is. The two children are not copied as
			// references; each goes through MapClonedChild with the source element, and the field
			// takes whatever that call returns.
			_AssignmentOperator = element._AssignmentOperator;
			_LeftSide = MapClonedChild(element, element._LeftSide);
			_Expression = MapClonedChild(element, element._Expression);
		}
	}

	/// <summary>
	/// "break;" / "Exit".
	/// </summary>
	[Serializable]
	public class Break : Statement
	{

		public Break()
		{
		}
		/// <summary>
		/// Break has no fields of its own, so the base ReplaceOwnedReference and CloneDataFrom
		/// cover it; only this kind value sets it apart.
		/// </summary>
		public override LanguageElementType ElementType { get { return LanguageElementType.Break; } }
	}

	/// <summary>
	/// "continue;".
	/// </summary>
	[Serializable]
	public class Continue : Statement
	{

		public Continue()
		{
		}
		/// <summary>
		/// Like Break, Continue holds no data, so nothing beyond the kind needs overriding.
		/// </summary>
		public override LanguageElementType ElementType { get { return LanguageElementType.Continue; } }
	}

	/// <summary>
	/// "return e;"; Expression is null for a bare return.
	/// </summary>
	[Serializable]
	public class Return : Statement
	{
		/// <summary>
		/// The only owned child. Any child field added to this class also needs a matching check in
		/// ReplaceOwnedReference and a mapping in CloneDataFrom, following the pattern used for
		/// this one.
		/// </summary>
		Expression _Expression;

		public Return()
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.Return; } }
		public Expression Expression
		{
			get { return _Expression; }
			set { SetDetail(ref _Expression, value); }
		}
		/// <summary>
		/// Because the cast uses as, replacing the value with anything that is not an Expression,
		/// or with null, turns a return with a value into a bare return.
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
			Return element = source as Return;
			if (element == null)
				return;
			// The clone's value is whatever MapClonedChild returns for the source's child. A bare
			// return passes null here.
			_Expression = MapClonedChild(element, element._Expression);
		}
	}

	/// <summary>
	/// "throw e;".
	/// </summary>
	[Serializable]
	public class Throw : Statement
	{
		/// <summary>
		/// Same shape as Return: one Expression child kept in step by the setter,
		/// ReplaceOwnedReference and CloneDataFrom.
		/// </summary>
		Expression _Expression;

		public Throw()
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.Throw; } }
		public Expression Expression
		{
			get { return _Expression; }
			set { SetDetail(ref _Expression, value); }
		}
		protected override void ReplaceOwnedReference(LanguageElement oldNode, LanguageElement newNode)
		{
			base.ReplaceOwnedReference(oldNode, newNode);
			// A non-Expression replacement clears the thrown expression, just as it clears a
			// Return's value.
			if (oldNode == _Expression)
				_Expression = newNode as Expression;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			Throw element = source as Throw;
			if (element == null)
				return;
			_Expression = MapClonedChild(element, element._Expression);
		}
	}

	/// <summary>
	/// "yield return e;".
	/// </summary>
	[Serializable]
	public class YieldReturn : Statement
	{
		/// <summary>
		/// The yielded value. It follows the same single-child pattern as Return and Throw, and its
		/// kind is the only difference from them.
		/// </summary>
		Expression _Expression;

		public YieldReturn()
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.YieldReturn; } }
		public Expression Expression
		{
			get { return _Expression; }
			set { SetDetail(ref _Expression, value); }
		}
		protected override void ReplaceOwnedReference(LanguageElement oldNode, LanguageElement newNode)
		{
			base.ReplaceOwnedReference(oldNode, newNode);
			// After the base runs, the yielded value is repointed; a null or non-Expression
			// replacement leaves it null.
			if (oldNode == _Expression)
				_Expression = newNode as Expression;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			YieldReturn element = source as YieldReturn;
			if (element == null)
				return;
			_Expression = MapClonedChild(element, element._Expression);
		}
	}

	/// <summary>
	/// "yield break;".
	/// </summary>
	[Serializable]
	public class YieldBreak : Statement
	{

		public YieldBreak()
		{
		}
		/// <summary>
		/// Like Break, YieldBreak has no fields; only its kind separates it from the other dataless
		/// statements.
		/// </summary>
		public override LanguageElementType ElementType { get { return LanguageElementType.YieldBreak; } }
	}

	/// <summary>
	/// A call written as a statement (Basic "Call m(a)"); Name is the method.
	/// </summary>
	[Serializable]
	public class MethodCall : ParentingStatement
	{
		/// <summary>
		/// A single child set through Qualifier, held apart from the argument list.
		/// ReplaceOwnedReference and CloneDataFrom handle it the same way as the other single-child
		/// fields in this file.
		/// </summary>
		Expression _Qualifier;
		/// <summary>
		/// Null until Arguments is first read or AddArgument is called. CloneDataFrom reads this
		/// field, not the property, so a list that was never touched stays null in the clone.
		/// </summary>
		ExpressionCollection _Arguments;

		public MethodCall()
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.MethodCall; } }
		public Expression Qualifier
		{
			get { return _Qualifier; }
			set { SetDetail(ref _Qualifier, value); }
		}
		public ExpressionCollection Arguments
		{
			// Reading Arguments creates an empty collection, so even a read changes the field from
			// null. Items added straight to the returned collection do not reach the AddDetailNode
			// call that AddArgument makes.
			get
			{
				if (_Arguments == null)
					_Arguments = new ExpressionCollection();
				return _Arguments;
			}
		}
		/// <summary>
		/// Null items are ignored. A non-null argument goes into the typed list first and is then
		/// passed to AddDetailNode, so it is recorded in both places.
		/// </summary>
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
			if (oldNode == _Qualifier)
				_Qualifier = newNode as Expression;
			// Testing _Arguments for null first means a replacement never forces the lazy list
			// into existence. A matching argument keeps its index when newNode is an Expression.
			// Otherwise, including a null newNode, it is removed: arguments a, b, c with b
			// replaced by null leave a and c.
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
			MethodCall element = source as MethodCall;
			if (element == null)
				return;
			_Qualifier = MapClonedChild(element, element._Qualifier);
			// Cleared first, so any list the clone already had is dropped. If the source never
			// made its list, the clone keeps null, and its Arguments getter creates an empty one
			// when it is next read.
			_Arguments = null;
			if (element._Arguments != null)
			{
				_Arguments = new ExpressionCollection();
				for (int i = 0; i < element._Arguments.Count; i++)
				{
					// Each entry is cast with as and then mapped. Entries that map to null are
					// skipped, so the clone's list can be shorter than the source's, with the kept
					// arguments in source order.
					Expression item = MapClonedChild(element, element._Arguments[i] as Expression);
					if (item != null)
						_Arguments.Add(item);
				}
			}
		}
	}

	/// <summary>
	/// A method written inside another (its body is its nodes).
	/// </summary>
	[Serializable]
	public class NestedMethod : Statement
	{

		public NestedMethod()
		{
		}
		/// <summary>
		/// Declares no fields, so the base ReplaceOwnedReference and CloneDataFrom cover everything
		/// it holds.
		/// </summary>
		public override LanguageElementType ElementType { get { return LanguageElementType.NestedMethod; } }
	}

	/// <summary>
	/// Basic's "Option Strict On" and its kin.
	/// </summary>
	[Serializable]
	public class OptionStatement : Statement
	{
		/// <summary>
		/// Both are plain values, not nodes. No ReplaceOwnedReference override is needed, and
		/// CloneDataFrom copies both fields directly after the base copy.
		/// </summary>
		OptionState _State;
		OptionType _Type;

		public OptionStatement()
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.OptionStatement; } }
		public OptionState State { get { return _State; } set { _State = value; } }
		public OptionType Type { get { return _Type; } set { _Type = value; } }
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			OptionStatement element = source as OptionStatement;
			if (element == null)
				return;
			_State = element._State;
			_Type = element._Type;
		}
	}

	/// <summary>
	/// One clause of a Basic case: a value or "a To b" (EndExpression set).
	/// </summary>
	[Serializable]
	public class CaseClause : Statement
	{
		/// <summary>
		/// Both ends are single children. ReplaceOwnedReference nulls EndExpression when the
		/// replacement is not an Expression, which turns a range clause into a single-value one.
		/// </summary>
		Expression _StartExpression;
		Expression _EndExpression;

		public CaseClause()
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.CaseClause; } }
		public Expression StartExpression
		{
			get { return _StartExpression; }
			set { SetDetail(ref _StartExpression, value); }
		}
		public Expression EndExpression
		{
			get { return _EndExpression; }
			set { SetDetail(ref _EndExpression, value); }
		}
		protected override void ReplaceOwnedReference(LanguageElement oldNode, LanguageElement newNode)
		{
			base.ReplaceOwnedReference(oldNode, newNode);
			if (oldNode == _StartExpression)
				_StartExpression = newNode as Expression;
			if (oldNode == _EndExpression)
				_EndExpression = newNode as Expression;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			CaseClause element = source as CaseClause;
			if (element == null)
				return;
			_StartExpression = MapClonedChild(element, element._StartExpression);
			_EndExpression = MapClonedChild(element, element._EndExpression);
		}
	}

	/// <summary>
	/// The clauses of a Basic case.
	/// </summary>
	[Serializable]
	public class CaseClausesList : Statement
	{
		/// <summary>
		/// The collection type accepts any LanguageElement, but AddClause, ReplaceOwnedReference
		/// and CloneDataFrom all deal only in CaseClause. An item added straight to Clauses that is
		/// not a CaseClause becomes null at CloneDataFrom's as cast.
		/// </summary>
		LanguageElementCollection _Clauses;

		public CaseClausesList()
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.CaseClausesList; } }
		public LanguageElementCollection Clauses
		{
			get
			{
				if (_Clauses == null)
					_Clauses = new LanguageElementCollection();
				return _Clauses;
			}
		}
		/// <summary>
		/// Null clauses are ignored. Each clause goes into Clauses and is then passed to
		/// AddDetailNode.
		/// </summary>
		public void AddClause(CaseClause item)
		{
			if (item == null)
				return;
			Clauses.Add(item);
			AddDetailNode(item);
		}
		protected override void ReplaceOwnedReference(LanguageElement oldNode, LanguageElement newNode)
		{
			base.ReplaceOwnedReference(oldNode, newNode);
			// A replacement that is not a CaseClause, null included, removes the entry instead of
			// storing it. This path therefore never puts a non-clause into the list.
			if (_Clauses != null && _Clauses.IndexOf(oldNode) >= 0)
			{
				int index = _Clauses.IndexOf(oldNode);
				if (newNode is CaseClause)
					_Clauses[index] = (CaseClause)newNode;
				else
					_Clauses.RemoveAt(index);
			}
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			CaseClausesList element = source as CaseClausesList;
			if (element == null)
				return;
			// Rebuilt from the source's list. Clauses that map to null are dropped, so the clone
			// can hold fewer clauses, still in source order.
			_Clauses = null;
			if (element._Clauses != null)
			{
				_Clauses = new LanguageElementCollection();
				for (int i = 0; i < element._Clauses.Count; i++)
				{
					CaseClause item = MapClonedChild(element, element._Clauses[i] as CaseClause);
					if (item != null)
						_Clauses.Add(item);
				}
			}
		}
	}

	/// <summary>
	/// A case label; its statements are its nodes.
	/// </summary>
	[Serializable]
	public class Case : ParentingStatement
	{
		/// <summary>
		/// Read by the converter under this name.
		/// </summary>
		internal Expression _Expression;
		/// <summary>
		/// A single child set through CaseClauses. ReplaceOwnedReference nulls it when the
		/// replacement is not a CaseClausesList.
		/// </summary>
		CaseClausesList _CaseClauses;
		/// <summary>
		/// A plain flag copied in CloneDataFrom. ReplaceOwnedReference never touches it, so
		/// clearing the Expression does not by itself make a case the default one.
		/// </summary>
		bool _IsDefault;

		public Case()
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.Case; } }
		public Expression Expression
		{
			get { return _Expression; }
			set { SetDetail(ref _Expression, value); }
		}
		public CaseClausesList CaseClauses
		{
			get { return _CaseClauses; }
			set { SetDetail(ref _CaseClauses, value); }
		}
		public bool IsDefault { get { return _IsDefault; } set { _IsDefault = value; } }
		protected override void ReplaceOwnedReference(LanguageElement oldNode, LanguageElement newNode)
		{
			base.ReplaceOwnedReference(oldNode, newNode);
			if (oldNode == _Expression)
				_Expression = newNode as Expression;
			if (oldNode == _CaseClauses)
				_CaseClauses = newNode as CaseClausesList;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			Case element = source as Case;
			if (element == null)
				return;
			// The flag is copied first, then both children are passed through MapClonedChild.
			// _Expression is internal, but it is still written here only from the source's own
			// field.
			_IsDefault = element._IsDefault;
			_Expression = MapClonedChild(element, element._Expression);
			_CaseClauses = MapClonedChild(element, element._CaseClauses);
		}
	}

	/// <summary>
	/// "switch (e)"; the cases are its nodes.
	/// </summary>
	[Serializable]
	public class Switch : ParentingStatement
	{
		/// <summary>
		/// The switched value, held as a single child. The cases themselves are not fields of this
		/// class.
		/// </summary>
		Expression _Expression;

		public Switch()
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.Switch; } }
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
			Switch element = source as Switch;
			if (element == null)
				return;
			_Expression = MapClonedChild(element, element._Expression);
		}
	}

	/// <summary>
	/// "if (c)"; the body is its nodes.
	/// </summary>
	[Serializable]
	public class If : ParentingStatement
	{
		/// <summary>
		/// The condition is a child field separate from the body nodes. ReplaceOwnedReference and
		/// CloneDataFrom here deal only with this field and leave the rest to the base.
		/// </summary>
		Expression _Condition;

		public If()
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.If; } }
		public Expression Condition
		{
			get { return _Condition; }
			set { SetDetail(ref _Condition, value); }
		}
		protected override void ReplaceOwnedReference(LanguageElement oldNode, LanguageElement newNode)
		{
			base.ReplaceOwnedReference(oldNode, newNode);
			if (oldNode == _Condition)
				_Condition = newNode as Expression;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			If element = source as If;
			if (element == null)
				return;
			_Condition = MapClonedChild(element, element._Condition);
		}
	}

	/// <summary>
	/// "else if (c)".
	/// </summary>
	[Serializable]
	public class ElseIf : ParentingStatement
	{
		/// <summary>
		/// Same single-condition shape as If; only the kind value differs.
		/// </summary>
		Expression _Condition;

		public ElseIf()
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.ElseIf; } }
		public Expression Condition
		{
			get { return _Condition; }
			set { SetDetail(ref _Condition, value); }
		}
		protected override void ReplaceOwnedReference(LanguageElement oldNode, LanguageElement newNode)
		{
			base.ReplaceOwnedReference(oldNode, newNode);
			if (oldNode == _Condition)
				_Condition = newNode as Expression;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			ElseIf element = source as ElseIf;
			if (element == null)
				return;
			_Condition = MapClonedChild(element, element._Condition);
		}
	}

	/// <summary>
	/// "else".
	/// </summary>
	[Serializable]
	public class Else : ParentingStatement
	{

		public Else()
		{
		}
		/// <summary>
		/// Else has no fields, so only its kind tells it apart from the other block statements.
		/// </summary>
		public override LanguageElementType ElementType { get { return LanguageElementType.Else; } }
	}

	/// <summary>
	/// "while (c)".
	/// </summary>
	[Serializable]
	public class While : ParentingStatement
	{
		Expression _Condition;

		public While()
		{
		}
		/// <summary>
		/// While and Do hold the same single Condition field with identical handling, so only
		/// ElementType tells the two loops apart.
		/// </summary>
		public override LanguageElementType ElementType { get { return LanguageElementType.While; } }
		public Expression Condition
		{
			get { return _Condition; }
			set { SetDetail(ref _Condition, value); }
		}
		protected override void ReplaceOwnedReference(LanguageElement oldNode, LanguageElement newNode)
		{
			base.ReplaceOwnedReference(oldNode, newNode);
			if (oldNode == _Condition)
				_Condition = newNode as Expression;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			While element = source as While;
			if (element == null)
				return;
			_Condition = MapClonedChild(element, element._Condition);
		}
	}

	/// <summary>
	/// "do ... while (c)".
	/// </summary>
	[Serializable]
	public class Do : ParentingStatement
	{
		Expression _Condition;

		public Do()
		{
		}
		/// <summary>
		/// See While: the kind is the only difference between the two classes.
		/// </summary>
		public override LanguageElementType ElementType { get { return LanguageElementType.Do; } }
		public Expression Condition
		{
			get { return _Condition; }
			set { SetDetail(ref _Condition, value); }
		}
		protected override void ReplaceOwnedReference(LanguageElement oldNode, LanguageElement newNode)
		{
			base.ReplaceOwnedReference(oldNode, newNode);
			if (oldNode == _Condition)
				_Condition = newNode as Expression;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			Do element = source as Do;
			if (element == null)
				return;
			_Condition = MapClonedChild(element, element._Condition);
		}
	}

	/// <summary>
	/// "for (init; c; incr)" and Basic's "For i = a To b Step s ... Next".
	/// </summary>
	[Serializable]
	public class For : ParentingStatement
	{
		/// <summary>
		/// Condition, StepExpression and ToExpression are single children. The three lists below
		/// start null and are created on first read of their properties or on the first Add call.
		/// </summary>
		Expression _Condition;
		Expression _StepExpression;
		Expression _ToExpression;
		LanguageElementCollection _Initializers;
		LanguageElementCollection _Incrementors;
		LanguageElementCollection _NextExpressionList;

		public For()
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.For; } }
		public Expression Condition
		{
			get { return _Condition; }
			set { SetDetail(ref _Condition, value); }
		}
		public Expression StepExpression
		{
			get { return _StepExpression; }
			set { SetDetail(ref _StepExpression, value); }
		}
		public Expression ToExpression
		{
			get { return _ToExpression; }
			set { SetDetail(ref _ToExpression, value); }
		}
		public LanguageElementCollection Initializers
		{
			get
			{
				if (_Initializers == null)
					_Initializers = new LanguageElementCollection();
				return _Initializers;
			}
		}
		/// <summary>
		/// Null items are ignored. Each initializer goes into the list and is then passed to
		/// AddDetailNode; AddIncrementor and AddNextExpression follow the same two steps for their
		/// own lists.
		/// </summary>
		public void AddInitializer(LanguageElement item)
		{
			if (item == null)
				return;
			Initializers.Add(item);
			AddDetailNode(item);
		}
		public LanguageElementCollection Incrementors
		{
			get
			{
				if (_Incrementors == null)
					_Incrementors = new LanguageElementCollection();
				return _Incrementors;
			}
		}
		public void AddIncrementor(LanguageElement item)
		{
			if (item == null)
				return;
			Incrementors.Add(item);
			AddDetailNode(item);
		}
		public LanguageElementCollection NextExpressionList
		{
			get
			{
				if (_NextExpressionList == null)
					_NextExpressionList = new LanguageElementCollection();
				return _NextExpressionList;
			}
		}
		public void AddNextExpression(LanguageElement item)
		{
			if (item == null)
				return;
			NextExpressionList.Add(item);
			AddDetailNode(item);
		}
		/// <summary>
		/// Every field and list is checked, with no else, so one node held in several places is
		/// swapped in all of them. newNode is already typed LanguageElement, so the is test below
		/// fails only for null: null removes the entry, and any other node replaces it at the same
		/// index.
		/// </summary>
		protected override void ReplaceOwnedReference(LanguageElement oldNode, LanguageElement newNode)
		{
			base.ReplaceOwnedReference(oldNode, newNode);
			if (oldNode == _Condition)
				_Condition = newNode as Expression;
			if (oldNode == _StepExpression)
				_StepExpression = newNode as Expression;
			if (oldNode == _ToExpression)
				_ToExpression = newNode as Expression;
			if (_Initializers != null && _Initializers.IndexOf(oldNode) >= 0)
			{
				int index = _Initializers.IndexOf(oldNode);
				if (newNode is LanguageElement)
					_Initializers[index] = newNode;
				else
					_Initializers.RemoveAt(index);
			}
			if (_Incrementors != null && _Incrementors.IndexOf(oldNode) >= 0)
			{
				int index = _Incrementors.IndexOf(oldNode);
				if (newNode is LanguageElement)
					_Incrementors[index] = newNode;
				else
					_Incrementors.RemoveAt(index);
			}
			if (_NextExpressionList != null && _NextExpressionList.IndexOf(oldNode) >= 0)
			{
				int index = _NextExpressionList.IndexOf(oldNode);
				if (newNode is LanguageElement)
					_NextExpressionList[index] = newNode;
				else
					_NextExpressionList.RemoveAt(index);
			}
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			For element = source as For;
			if (element == null)
				return;
			_Condition = MapClonedChild(element, element._Condition);
			_StepExpression = MapClonedChild(element, element._StepExpression);
			_ToExpression = MapClonedChild(element, element._ToExpression);
			// Each of the three lists is rebuilt the same way: reset to null, recreated only if
			// the source has one, and filled with the mapped items that are not null.
			_Initializers = null;
			if (element._Initializers != null)
			{
				_Initializers = new LanguageElementCollection();
				for (int i = 0; i < element._Initializers.Count; i++)
				{
					LanguageElement item = MapClonedChild(element, element._Initializers[i] as LanguageElement);
					if (item != null)
						_Initializers.Add(item);
				}
			}
			_Incrementors = null;
			if (element._Incrementors != null)
			{
				_Incrementors = new LanguageElementCollection();
				for (int i = 0; i < element._Incrementors.Count; i++)
				{
					LanguageElement item = MapClonedChild(element, element._Incrementors[i] as LanguageElement);
					if (item != null)
						_Incrementors.Add(item);
				}
			}
			_NextExpressionList = null;
			if (element._NextExpressionList != null)
			{
				_NextExpressionList = new LanguageElementCollection();
				for (int i = 0; i < element._NextExpressionList.Count; i++)
				{
					LanguageElement item = MapClonedChild(element, element._NextExpressionList[i] as LanguageElement);
					if (item != null)
						_NextExpressionList.Add(item);
				}
			}
		}
	}

	/// <summary>
	/// "foreach (T x in e)"; the loop variable is a detail node.
	/// </summary>
	[Serializable]
	public class ForEach : ParentingStatement
	{
		/// <summary>
		/// The collection being iterated and NextExpression are two separate single children. The
		/// loop variable is not a field here.
		/// </summary>
		Expression _Expression;
		Expression _NextExpression;

		public ForEach()
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.ForEach; } }
		public Expression Expression
		{
			get { return _Expression; }
			set { SetDetail(ref _Expression, value); }
		}
		public Expression NextExpression
		{
			get { return _NextExpression; }
			set { SetDetail(ref _NextExpression, value); }
		}
		/// <summary>
		/// The two fields are checked independently, and each takes null if the replacement is not
		/// an Expression.
		/// </summary>
		protected override void ReplaceOwnedReference(LanguageElement oldNode, LanguageElement newNode)
		{
			base.ReplaceOwnedReference(oldNode, newNode);
			if (oldNode == _Expression)
				_Expression = newNode as Expression;
			if (oldNode == _NextExpression)
				_NextExpression = newNode as Expression;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			ForEach element = source as ForEach;
			if (element == null)
				return;
			_Expression = MapClonedChild(element, element._Expression);
			_NextExpression = MapClonedChild(element, element._NextExpression);
		}
	}

	/// <summary>
	/// "lock (e)".
	/// </summary>
	[Serializable]
	public class Lock : ParentingStatement
	{
		/// <summary>
		/// The locked expression, one child handled like the other single-child fields in this
		/// file.
		/// </summary>
		Expression _Expression;

		public Lock()
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.Lock; } }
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
			Lock element = source as Lock;
			if (element == null)
				return;
			_Expression = MapClonedChild(element, element._Expression);
		}
	}

	/// <summary>
	/// Basic's "With e".
	/// </summary>
	[Serializable]
	public class With : ParentingStatement
	{
		/// <summary>
		/// The With target, one child with the same setter, replacement and clone handling as Lock.
		/// </summary>
		Expression _Expression;

		public With()
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.With; } }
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
			With element = source as With;
			if (element == null)
				return;
			_Expression = MapClonedChild(element, element._Expression);
		}
	}

	/// <summary>
	/// "using (resources)".
	/// </summary>
	[Serializable]
	public class UsingStatement : ParentingStatement
	{
		/// <summary>
		/// Starts null and is created lazily, like For's lists. Only AddInitializer also calls
		/// AddDetailNode for a new item.
		/// </summary>
		LanguageElementCollection _Initializers;

		public UsingStatement()
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.UsingStatement; } }
		public LanguageElementCollection Initializers
		{
			get
			{
				if (_Initializers == null)
					_Initializers = new LanguageElementCollection();
				return _Initializers;
			}
		}
		public void AddInitializer(LanguageElement item)
		{
			if (item == null)
				return;
			Initializers.Add(item);
			AddDetailNode(item);
		}
		protected override void ReplaceOwnedReference(LanguageElement oldNode, LanguageElement newNode)
		{
			base.ReplaceOwnedReference(oldNode, newNode);
			// As in For, the is test fails only for a null newNode, which removes the entry; any
			// other node replaces it at the same index.
			if (_Initializers != null && _Initializers.IndexOf(oldNode) >= 0)
			{
				int index = _Initializers.IndexOf(oldNode);
				if (newNode is LanguageElement)
					_Initializers[index] = newNode;
				else
					_Initializers.RemoveAt(index);
			}
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			UsingStatement element = source as UsingStatement;
			if (element == null)
				return;
			// Reset, then rebuilt only when the source has a list, keeping mapped items that are
			// not null in source order.
			_Initializers = null;
			if (element._Initializers != null)
			{
				_Initializers = new LanguageElementCollection();
				for (int i = 0; i < element._Initializers.Count; i++)
				{
					LanguageElement item = MapClonedChild(element, element._Initializers[i] as LanguageElement);
					if (item != null)
						_Initializers.Add(item);
				}
			}
		}
	}

	/// <summary>
	/// "fixed (T* p = ...)"; the declarations are its detail nodes.
	/// </summary>
	[Serializable]
	public class Fixed : ParentingStatement
	{

		public Fixed()
		{
		}
		/// <summary>
		/// Fixed has no typed fields, so the base handles replacing and cloning of everything it
		/// holds.
		/// </summary>
		public override LanguageElementType ElementType { get { return LanguageElementType.Fixed; } }
	}

	/// <summary>
	/// "try"; the catch and finally blocks follow it.
	/// </summary>
	[Serializable]
	public class Try : ParentingStatement
	{

		public Try()
		{
		}
		/// <summary>
		/// Try, Catch and Finally each add only a kind value; their blocks are separate elements,
		/// not fields of one another.
		/// </summary>
		public override LanguageElementType ElementType { get { return LanguageElementType.Try; } }
	}

	/// <summary>
	/// "catch (E e)"; the exception variable is a detail node.
	/// </summary>
	[Serializable]
	public class Catch : ParentingStatement
	{

		public Catch()
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.Catch; } }
	}

	/// <summary>
	/// "finally".
	/// </summary>
	[Serializable]
	public class Finally : ParentingStatement
	{

		public Finally()
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.Finally; } }
	}

	/// <summary>
	/// An event's add, remove or raise block; its "value" is the ImplicitVariable, its parameters Parameters.
	/// </summary>
	[Serializable]
	public abstract class EventAccessor : Accessor
	{

		/// <summary>
		/// Adds nothing to Accessor. The three subclasses below differ only in the kind they
		/// report.
		/// </summary>
		public EventAccessor()
		{
		}
	}

	[Serializable]
	public class EventAdd : EventAccessor
	{

		public EventAdd()
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.EventAdd; } }
	}

	[Serializable]
	public class EventRemove : EventAccessor
	{

		public EventRemove()
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.EventRemove; } }
	}

	[Serializable]
	public class EventRaise : EventAccessor
	{

		public EventRaise()
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.EventRaise; } }
	}

	/// <summary>
	/// C++/CLI "ref class".
	/// </summary>
	[Serializable]
	public class ManagedClass : Class
	{

		public ManagedClass()
		{
		}
		/// <summary>
		/// Passes the name on to Class's constructor. The parameterless form leaves the name to be
		/// set later.
		/// </summary>
		public ManagedClass(string name) : base(name)
		{
		}
		/// <summary>
		/// ManagedClass, ValueClass and InterfaceClass all derive from Class, so a type test for
		/// Class also matches them. Only this kind value tells them apart.
		/// </summary>
		public override LanguageElementType ElementType { get { return LanguageElementType.ManagedClass; } }
	}

	/// <summary>
	/// C++/CLI "value class".
	/// </summary>
	[Serializable]
	public class ValueClass : Class
	{

		public ValueClass()
		{
		}
		public ValueClass(string name) : base(name)
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.ValueClass; } }
	}

	/// <summary>
	/// C++/CLI "interface class".
	/// </summary>
	[Serializable]
	public class InterfaceClass : Class
	{

		public InterfaceClass()
		{
		}
		public InterfaceClass(string name) : base(name)
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.InterfaceClass; } }
	}

	/// <summary>
	/// C++/CLI "ref struct".
	/// </summary>
	[Serializable]
	public class ManagedStruct : Struct
	{

		public ManagedStruct()
		{
		}
		public ManagedStruct(string name) : base(name)
		{
		}
		/// <summary>
		/// ManagedStruct, ValueStruct and InterfaceStruct derive from Struct, so a type test for
		/// Struct matches all three.
		/// </summary>
		public override LanguageElementType ElementType { get { return LanguageElementType.ManagedStruct; } }
	}

	/// <summary>
	/// C++/CLI "value struct".
	/// </summary>
	[Serializable]
	public class ValueStruct : Struct
	{

		public ValueStruct()
		{
		}
		public ValueStruct(string name) : base(name)
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.ValueStruct; } }
	}

	/// <summary>
	/// C++/CLI "interface struct".
	/// </summary>
	[Serializable]
	public class InterfaceStruct : Struct
	{

		public InterfaceStruct()
		{
		}
		public InterfaceStruct(string name) : base(name)
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.InterfaceStruct; } }
	}

	/// <summary>
	/// C++ "union".
	/// </summary>
	[Serializable]
	public class Union : Class
	{

		/// <summary>
		/// Union derives from Class, not Struct, so a type test for Class also matches a union.
		/// </summary>
		public Union()
		{
		}
		public Union(string name) : base(name)
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.Union; } }
	}

	/// <summary>
	/// One constraint of a type parameter; a type constraint holds its type as a detail node.
	/// </summary>
	[Serializable]
	public class TypeParameterConstraint : CodeElement
	{

		public TypeParameterConstraint()
		{
		}
		/// <summary>
		/// Holds no fields. Any type it names is left to the base element's own handling.
		/// </summary>
		public override LanguageElementType ElementType { get { return LanguageElementType.TypeParameterConstraint; } }
	}

	/// <summary>
	/// A generic parameter and its constraints.
	/// </summary>
	[Serializable]
	public class TypeParameter : CodeElement
	{
		/// <summary>
		/// Starts null and is created on first read of Constraints or by AddConstraint.
		/// </summary>
		TypeParameterConstraintCollection _Constraints;

		public TypeParameter()
		{
		}
		public TypeParameter(string name)
		{
			// Sets the name through the Name property once the parameterless base constructor has
			// run.
			Name = name;
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.TypeParameter; } }
		public TypeParameterConstraintCollection Constraints
		{
			get
			{
				if (_Constraints == null)
					_Constraints = new TypeParameterConstraintCollection();
				return _Constraints;
			}
		}
		public void AddConstraint(TypeParameterConstraint item)
		{
			if (item == null)
				return;
			Constraints.Add(item);
			AddDetailNode(item);
		}
		protected override void ReplaceOwnedReference(LanguageElement oldNode, LanguageElement newNode)
		{
			base.ReplaceOwnedReference(oldNode, newNode);
			// A replacement that is not a TypeParameterConstraint removes the entry; a matching
			// one takes its index.
			if (_Constraints != null && _Constraints.IndexOf(oldNode) >= 0)
			{
				int index = _Constraints.IndexOf(oldNode);
				if (newNode is TypeParameterConstraint)
					_Constraints[index] = (TypeParameterConstraint)newNode;
				else
					_Constraints.RemoveAt(index);
			}
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			TypeParameter element = source as TypeParameter;
			if (element == null)
				return;
			// Rebuilt from the source's list. Constraints that map to null are left out, so the
			// clone may have fewer.
			_Constraints = null;
			if (element._Constraints != null)
			{
				_Constraints = new TypeParameterConstraintCollection();
				for (int i = 0; i < element._Constraints.Count; i++)
				{
					TypeParameterConstraint item = MapClonedChild(element, element._Constraints[i] as TypeParameterConstraint);
					if (item != null)
						_Constraints.Add(item);
				}
			}
		}
	}

	/// <summary>
	/// The "&lt;T, U&gt;" of a generic declaration.
	/// </summary>
	[Serializable]
	public class GenericModifier : CodeElement
	{
		/// <summary>
		/// A GenericModifier holds TypeParameter nodes, each with its own constraint list. Both
		/// levels keep their typed list and their AddDetailNode calls in step the same way.
		/// </summary>
		TypeParameterCollection _TypeParameters;

		public GenericModifier()
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.GenericModifier; } }
		public TypeParameterCollection TypeParameters
		{
			get
			{
				if (_TypeParameters == null)
					_TypeParameters = new TypeParameterCollection();
				return _TypeParameters;
			}
		}
		public void AddTypeParameter(TypeParameter item)
		{
			if (item == null)
				return;
			TypeParameters.Add(item);
			AddDetailNode(item);
		}
		protected override void ReplaceOwnedReference(LanguageElement oldNode, LanguageElement newNode)
		{
			base.ReplaceOwnedReference(oldNode, newNode);
			if (_TypeParameters != null && _TypeParameters.IndexOf(oldNode) >= 0)
			{
				int index = _TypeParameters.IndexOf(oldNode);
				// Only a TypeParameter can take the slot; anything else, null included, removes
				// the entry and the remaining parameters keep their order.
				if (newNode is TypeParameter)
					_TypeParameters[index] = (TypeParameter)newNode;
				else
					_TypeParameters.RemoveAt(index);
			}
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			GenericModifier element = source as GenericModifier;
			if (element == null)
				return;
			_TypeParameters = null;
			if (element._TypeParameters != null)
			{
				_TypeParameters = new TypeParameterCollection();
				for (int i = 0; i < element._TypeParameters.Count; i++)
				{
					TypeParameter item = MapClonedChild(element, element._TypeParameters[i] as TypeParameter);
					if (item != null)
						_TypeParameters.Add(item);
				}
			}
		}
	}

	/// <summary>
	/// C++ "template &lt;params&gt;"; the declaration it applies to is its node.
	/// </summary>
	[Serializable]
	public class TemplateModifier : CodeElement
	{
		/// <summary>
		/// Typed as plain LanguageElement entries, so template parameters of any node kind can be
		/// held.
		/// </summary>
		LanguageElementCollection _Parameters;

		public TemplateModifier()
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.TemplateModifier; } }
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
		/// Reads the field rather than the property, so asking for the count never creates an empty
		/// list; it gives 0 until a parameter is added or the list is read.
		/// </summary>
		public int ParametersCount { get { return _Parameters == null ? 0 : _Parameters.Count; } }
		protected override void ReplaceOwnedReference(LanguageElement oldNode, LanguageElement newNode)
		{
			base.ReplaceOwnedReference(oldNode, newNode);
			if (_Parameters != null && _Parameters.IndexOf(oldNode) >= 0)
			{
				int index = _Parameters.IndexOf(oldNode);
				// newNode is typed LanguageElement, so this test fails only for null, which
				// removes the parameter.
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
			TemplateModifier element = source as TemplateModifier;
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
	/// ": base(args)" / ": this(args)"; Target names which.
	/// </summary>
	[Serializable]
	public class ConstructorInitializer : CodeElement
	{
		ExpressionCollection _Arguments;
		/// <summary>
		/// A plain value copied by CloneDataFrom and ignored by ReplaceOwnedReference.
		/// </summary>
		InitializerTarget _Target;

		public ConstructorInitializer()
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.ConstructorInitializer; } }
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
		public InitializerTarget Target { get { return _Target; } set { _Target = value; } }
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
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			ConstructorInitializer element = source as ConstructorInitializer;
			if (element == null)
				return;
			// The target is copied before the argument list is rebuilt from mapped, non-null
			// source arguments.
			_Target = element._Target;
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
	/// "[A, B]": a group of attributes.
	/// </summary>
	[Serializable]
	public class AttributeSection : CodeElement
	{
		LanguageElementCollection _Attributes;

		public AttributeSection()
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.AttributeSection; } }
		public LanguageElementCollection Attributes
		{
			get
			{
				if (_Attributes == null)
					_Attributes = new LanguageElementCollection();
				return _Attributes;
			}
		}
		/// <summary>
		/// Attribute here is the tree node type that the casts below convert from LanguageElement.
		/// Null items are ignored; each attribute is added to the list and then passed to
		/// AddDetailNode.
		/// </summary>
		public void AddAttributeToSection(Attribute item)
		{
			if (item == null)
				return;
			Attributes.Add(item);
			AddDetailNode(item);
		}
		protected override void ReplaceOwnedReference(LanguageElement oldNode, LanguageElement newNode)
		{
			base.ReplaceOwnedReference(oldNode, newNode);
			if (_Attributes != null && _Attributes.IndexOf(oldNode) >= 0)
			{
				int index = _Attributes.IndexOf(oldNode);
				// A replacement that is not an Attribute, null included, removes the entry instead
				// of storing it.
				if (newNode is Attribute)
					_Attributes[index] = (Attribute)newNode;
				else
					_Attributes.RemoveAt(index);
			}
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			AttributeSection element = source as AttributeSection;
			if (element == null)
				return;
			_Attributes = null;
			if (element._Attributes != null)
			{
				_Attributes = new LanguageElementCollection();
				for (int i = 0; i < element._Attributes.Count; i++)
				{
					Attribute item = MapClonedChild(element, element._Attributes[i] as Attribute);
					if (item != null)
						_Attributes.Add(item);
				}
			}
		}
	}

	/// <summary>
	/// C++ "x[n]" on a declared name.
	/// </summary>
	[Serializable]
	public class ArrayNameModifier : CodeElement
	{
		ExpressionCollection _SizeInitializers;

		public ArrayNameModifier()
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.ArrayNameModifier; } }
		public ExpressionCollection SizeInitializers
		{
			get
			{
				if (_SizeInitializers == null)
					_SizeInitializers = new ExpressionCollection();
				return _SizeInitializers;
			}
		}
		/// <summary>
		/// Null sizes are ignored. Each size goes into SizeInitializers, then to AddDetailNode, and
		/// the order of sizes follows the order of calls.
		/// </summary>
		public void AddSizeInitializer(Expression item)
		{
			if (item == null)
				return;
			SizeInitializers.Add(item);
			AddDetailNode(item);
		}
		protected override void ReplaceOwnedReference(LanguageElement oldNode, LanguageElement newNode)
		{
			base.ReplaceOwnedReference(oldNode, newNode);
			if (_SizeInitializers != null && _SizeInitializers.IndexOf(oldNode) >= 0)
			{
				int index = _SizeInitializers.IndexOf(oldNode);
				// A non-Expression replacement removes that size, so the clone or the later reader
				// sees one dimension fewer.
				if (newNode is Expression)
					_SizeInitializers[index] = (Expression)newNode;
				else
					_SizeInitializers.RemoveAt(index);
			}
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			ArrayNameModifier element = source as ArrayNameModifier;
			if (element == null)
				return;
			_SizeInitializers = null;
			if (element._SizeInitializers != null)
			{
				_SizeInitializers = new ExpressionCollection();
				for (int i = 0; i < element._SizeInitializers.Count; i++)
				{
					Expression item = MapClonedChild(element, element._SizeInitializers[i] as Expression);
					if (item != null)
						_SizeInitializers.Add(item);
				}
			}
		}
	}

	/// <summary>
	/// A query's range variable ("x" in "from x in xs"), with its value for let (its Expression);
	/// an initialized variable, as the lite converter takes it (a local declaration statement).
	/// </summary>
	[Serializable]
	public class QueryIdent : InitializedVariable
	{
		public QueryIdent()
		{
		}
		public QueryIdent(string name)
		{
			Name = name;
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.QueryIdent; } }
		/// <summary>
		/// Overrides Clone so that the result is a QueryIdent. A new instance is made and filled
		/// through CloneDataFrom with this as source, which brings in whatever InitializedVariable
		/// and its bases copy; QueryIdent adds no fields of its own.
		/// </summary>
		public override BaseElement Clone(ElementCloneOptions options)
		{
			QueryIdent ident = new QueryIdent();
			ident.CloneDataFrom(this, options);
			return ident;
		}
	}

	/// <summary>
	/// name="value" on a tag; InlineExpression is a "&lt;%= %&gt;" value.
	/// </summary>
	[Serializable]
	public class HtmlAttribute : XmlNode
	{
		Expression _InlineExpression;
		string _Value;
		/// <summary>
		/// Set only through its property and never touched by ReplaceOwnedReference, so it is not
		/// kept in step with node swaps the way InlineExpression is.
		/// </summary>
		LanguageElementCollection _ScriptCode;
		SourceRange _ValueRange;

		public HtmlAttribute()
		{
		}
		/// <summary>
		/// Stores the name through Name and the text straight into _Value; InlineExpression and
		/// ScriptCode stay null.
		/// </summary>
		public HtmlAttribute(string name, string value)
		{
			Name = name;
			_Value = value;
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.HtmlAttribute; } }
		public Expression InlineExpression
		{
			get { return _InlineExpression; }
			set { SetDetail(ref _InlineExpression, value); }
		}
		public string Value { get { return _Value; } set { _Value = value; } }
		public LanguageElementCollection ScriptCode { get { return _ScriptCode; } set { _ScriptCode = value; } }
		public SourceRange ValueRange { get { return _ValueRange; } set { _ValueRange = value; } }
		protected override void ReplaceOwnedReference(LanguageElement oldNode, LanguageElement newNode)
		{
			base.ReplaceOwnedReference(oldNode, newNode);
			if (oldNode == _InlineExpression)
				_InlineExpression = newNode as Expression;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			HtmlAttribute element = source as HtmlAttribute;
			if (element == null)
				return;
			_Value = element._Value;
			// Copies the reference, not the items: the clone and the source share one ScriptCode
			// collection, so changes made through one are seen by the other. The value text and
			// range are taken as they are, and only InlineExpression goes through MapClonedChild.
			_ScriptCode = element._ScriptCode;
			_ValueRange = element._ValueRange;
			_InlineExpression = MapClonedChild(element, element._InlineExpression);
		}
	}

	/// <summary>
	/// A tag; its attributes are detail nodes too, its content its nodes.
	/// </summary>
	[Serializable]
	public partial class HtmlElement : XmlNode
	{
		HtmlAttributeCollection _Attributes;

		public HtmlElement()
		{
		}
		public HtmlElement(string name)
		{
			Name = name;
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.HtmlElement; } }
		public HtmlAttributeCollection Attributes
		{
			get
			{
				if (_Attributes == null)
					_Attributes = new HtmlAttributeCollection();
				return _Attributes;
			}
		}
		/// <summary>
		/// Null attributes are ignored. Each one goes into Attributes and is then passed to
		/// AddDetailNode, so an attribute is held both in the typed list and through that call.
		/// </summary>
		public void AddAttribute(HtmlAttribute item)
		{
			if (item == null)
				return;
			Attributes.Add(item);
			AddDetailNode(item);
		}
		protected override void ReplaceOwnedReference(LanguageElement oldNode, LanguageElement newNode)
		{
			base.ReplaceOwnedReference(oldNode, newNode);
			if (_Attributes != null && _Attributes.IndexOf(oldNode) >= 0)
			{
				int index = _Attributes.IndexOf(oldNode);
				if (newNode is HtmlAttribute)
					_Attributes[index] = (HtmlAttribute)newNode;
				else
					_Attributes.RemoveAt(index);
			}
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			HtmlElement element = source as HtmlElement;
			if (element == null)
				return;
			// Runs after the base copy and before the attributes are rebuilt. The attribute list
			// is then recreated from mapped, non-null source attributes in source order.
			CopyTagDataFrom(element);
			_Attributes = null;
			if (element._Attributes != null)
			{
				_Attributes = new HtmlAttributeCollection();
				for (int i = 0; i < element._Attributes.Count; i++)
				{
					HtmlAttribute item = MapClonedChild(element, element._Attributes[i] as HtmlAttribute);
					if (item != null)
						_Attributes.Add(item);
				}
			}
		}
	}

	/// <summary>
	/// "&lt;% code %&gt;" in a page; the code is its detail nodes.
	/// </summary>
	[Serializable]
	public class AspCodeEmbedding : XmlNode
	{

		public AspCodeEmbedding()
		{
		}
		/// <summary>
		/// Has no fields; the embedded code is left entirely to the base element's handling.
		/// </summary>
		public override LanguageElementType ElementType { get { return LanguageElementType.AspCodeEmbedding; } }
	}
}
