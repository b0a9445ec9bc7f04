/*
 * Lite tree nodes for a throw statement and for query parts: a join, a range variable with its
 * source, and the range variable itself, plus a list type for Basic case clauses. Each node owns
 * its children through setters or Add methods that point the child's parent back at it. Accept,
 * GetAllChildren, cloning and ReplaceChild keep the same child order. Cloning builds an empty node
 * and copies the children deeply with the given options.
 */
using System;
using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// "throw e;".
	/// </summary>
	[Serializable]
	internal class LiteThrowStatement : LiteStatement, IThrowStatement
	{
		LiteExpression _Expression;

		protected LiteThrowStatement()
		{
		}
		public LiteThrowStatement(LiteExpression expression)
		{
			SetExpression(expression);
		}
		/// <summary>
		/// Sets the thrown expression and reparents it; null leaves the statement with no children.
		/// </summary>
		protected void SetExpression(LiteExpression value)
		{
			_Expression = value;
			if (value != null)
				value.SetParent(this);
		}
		/// <summary>
		/// Visits only the expression, if there is one.
		/// </summary>
		protected override void Accept(IElementVisitor visitor)
		{
			if (_Expression != null)
				visitor.Visit(_Expression);
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			if (_Expression != null)
				yield return _Expression;
		}
		/// <summary>
		/// Base data is copied first; a source that is not a throw statement adds nothing more.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteThrowStatement element = source as LiteThrowStatement;
			if (element == null)
				return;
			if (element._Expression != null)
				SetExpression(element._Expression.Clone(options) as LiteExpression);
		}
		/// <summary>
		/// Only the expression can be replaced, and any other old element leaves the node
		/// unchanged. A replacement that is not an expression clears it.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (oldElement == null)
				return;
			if (_Expression == oldElement)
			{
				SetExpression(newElement as LiteExpression);
				return;
			}
		}
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteThrowStatement result = new LiteThrowStatement();
			result.CloneDataFrom(this, options);
			return result;
		}
		public IExpression Expression { get { return _Expression; } }
		public override LanguageElementType ElementType { get { return LanguageElementType.Throw; } }
		public override int ImageIndex { get { return -1; } }
	}
	/// <summary>
	/// "join x in xs on a equals b".
	/// </summary>
	[Serializable]
	internal class LiteJoinExpression : LiteExpression, IJoinExpression
	{
		/// <summary>
		/// The range variable and its source after join.
		/// </summary>
		LiteInExpression _InExpression;
		/// <summary>
		/// Null until the first non-null add creates it.
		/// </summary>
		LiteExpressionCollection _JoinExpressions;
		LiteExpressionCollection _EqualsExpressions;

		public LiteJoinExpression()
		{
		}
		public void SetInExpression(LiteInExpression value)
		{
			_InExpression = value;
			if (value != null)
				value.SetParent(this);
		}
		/// <summary>
		/// Null items are skipped. Each item is appended and reparented, so the order of calls is
		/// the order in which items are returned and visited.
		/// </summary>
		public void AddJoinExpression(LiteExpression item)
		{
			if (item == null)
				return;
			if (_JoinExpressions == null)
				_JoinExpressions = new LiteExpressionCollection();
			_JoinExpressions.Add(item);
			item.SetParent(this);
		}
		public void AddEqualsExpression(LiteExpression item)
		{
			if (item == null)
				return;
			if (_EqualsExpressions == null)
				_EqualsExpressions = new LiteExpressionCollection();
			_EqualsExpressions.Add(item);
			item.SetParent(this);
		}
		/// <summary>
		/// Visits the in-expression, then each join expression, then each equals expression, which
		/// is the same order GetAllChildren yields.
		/// </summary>
		protected override void Accept(IElementVisitor visitor)
		{
			if (_InExpression != null)
				visitor.Visit(_InExpression);
			if (_JoinExpressions != null)
				LiteModelUtils.VisitNodeList(_JoinExpressions, visitor);
			if (_EqualsExpressions != null)
				LiteModelUtils.VisitNodeList(_EqualsExpressions, visitor);
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			if (_InExpression != null)
				yield return _InExpression;
			if (_JoinExpressions != null)
				foreach (IElement child in _JoinExpressions)
					yield return child;
			if (_EqualsExpressions != null)
				foreach (IElement child in _EqualsExpressions)
					yield return child;
		}
		/// <summary>
		/// The in-expression is cloned on its own, while each collection is deep cloned as a whole
		/// with the same options. A null list in the source leaves this node's list as it was.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteJoinExpression element = source as LiteJoinExpression;
			if (element == null)
				return;
			if (element._InExpression != null)
				SetInExpression(element._InExpression.Clone(options) as LiteInExpression);
			if (element._JoinExpressions != null)
			{
				_JoinExpressions = element._JoinExpressions.DeepClone(options) as LiteExpressionCollection;
				SetParent(_JoinExpressions);
			}
			if (element._EqualsExpressions != null)
			{
				_EqualsExpressions = element._EqualsExpressions.DeepClone(options) as LiteExpressionCollection;
				SetParent(_EqualsExpressions);
			}
		}
		/// <summary>
		/// Checks the in-expression first, then the join list, then the equals list. The first
		/// match is replaced and the rest are not searched, and an old element found in none of
		/// them is ignored.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (oldElement == null)
				return;
			if (_InExpression == oldElement)
			{
				SetInExpression(newElement as LiteInExpression);
				return;
			}
			if (LiteElementHelper.Contains(_JoinExpressions, oldElement))
			{
				LiteElementHelper.Replace(_JoinExpressions, oldElement, newElement);
				return;
			}
			if (LiteElementHelper.Contains(_EqualsExpressions, oldElement))
			{
				LiteElementHelper.Replace(_EqualsExpressions, oldElement, newElement);
				return;
			}
		}
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteJoinExpression result = new LiteJoinExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		/// <summary>
		/// Always returns null, with or without a resolver.
		/// </summary>
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			if (resolver == null)
				return null;
			return null;
		}
		/// <summary>
		/// With no items added, each read gives a new empty collection, so items added to it are
		/// not kept. Items are added through AddJoinExpression and AddEqualsExpression.
		/// </summary>
		public IExpressionCollection JoinExpressions { get { return _JoinExpressions != null ? (IExpressionCollection)_JoinExpressions : new LiteExpressionCollection(); } }
		public IExpressionCollection EqualsExpressions { get { return _EqualsExpressions != null ? (IExpressionCollection)_EqualsExpressions : new LiteExpressionCollection(); } }
		public override LanguageElementType ElementType { get { return LanguageElementType.JoinExpression; } }
		public override int ImageIndex { get { return 18; } }
	}
	/// <summary>
	/// "x in xs": the range variable and its source.
	/// </summary>
	[Serializable]
	internal class LiteInExpression : LiteExpression, IInExpression
	{
		/// <summary>
		/// The declared range variable.
		/// </summary>
		LiteQueryIdent _QueryIdent;
		/// <summary>
		/// The source after in, which is also exposed as Expression.
		/// </summary>
		LiteExpression _InTerm;

		protected LiteInExpression()
		{
		}
		public LiteInExpression(LiteQueryIdent queryIdent, LiteExpression inTerm)
		{
			SetQueryIdent(queryIdent);
			SetInTerm(inTerm);
		}
		protected void SetQueryIdent(LiteQueryIdent value)
		{
			_QueryIdent = value;
			if (value != null)
				value.SetParent(this);
		}
		protected void SetInTerm(LiteExpression value)
		{
			_InTerm = value;
			if (value != null)
				value.SetParent(this);
		}
		/// <summary>
		/// Visits the variable before its source; GetAllChildren and cloning use the same order.
		/// </summary>
		protected override void Accept(IElementVisitor visitor)
		{
			if (_QueryIdent != null)
				visitor.Visit(_QueryIdent);
			if (_InTerm != null)
				visitor.Visit(_InTerm);
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			if (_QueryIdent != null)
				yield return _QueryIdent;
			if (_InTerm != null)
				yield return _InTerm;
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteInExpression element = source as LiteInExpression;
			if (element == null)
				return;
			if (element._QueryIdent != null)
				SetQueryIdent(element._QueryIdent.Clone(options) as LiteQueryIdent);
			if (element._InTerm != null)
				SetInTerm(element._InTerm.Clone(options) as LiteExpression);
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (oldElement == null)
				return;
			if (_QueryIdent == oldElement)
			{
				SetQueryIdent(newElement as LiteQueryIdent);
				return;
			}
			if (_InTerm == oldElement)
			{
				SetInTerm(newElement as LiteExpression);
				return;
			}
		}
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteInExpression result = new LiteInExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		/// <summary>
		/// Always returns null.
		/// </summary>
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			if (resolver == null)
				return null;
			return null;
		}
		public IElement QueryIdent { get { return _QueryIdent; } }
		public IExpression InTerm { get { return _InTerm; } }
		public override LanguageElementType ElementType { get { return LanguageElementType.InExpression; } }
		public override int ImageIndex { get { return 18; } }
		/// <summary>
		/// Expression and InTerm return the same field.
		/// </summary>
		public IExpression Expression { get { return _InTerm; } }
	}
	/// <summary>
	/// A query's range variable, with its value for let.
	/// </summary>
	[Serializable]
	internal class LiteQueryIdent : LiteVariableDeclarationStatement, IQueryIdent
	{
		LiteExpression _Value;

		protected LiteQueryIdent()
		{
		}
		/// <summary>
		/// The base constructor takes the name before the type, the reverse of this constructor's
		/// parameters.
		/// </summary>
		public LiteQueryIdent(LiteTypeReferenceExpression type, string name, LiteExpression value) : base(name, type)
		{
			SetValue(value);
		}
		protected void SetValue(LiteExpression value)
		{
			_Value = value;
			if (value != null)
				value.SetParent(this);
		}
		/// <summary>
		/// Visits the base declaration's children before the value.
		/// </summary>
		protected override void Accept(IElementVisitor visitor)
		{
			base.Accept(visitor);
			if (_Value != null)
				visitor.Visit(_Value);
		}
		IEnumerable<IElement> GetBaseChildren()
		{
			return base.GetAllChildren();
		}
		/// <summary>
		/// Yields the base children first and the value last; the base call stays in a helper
		/// outside the iterator.
		/// </summary>
		protected override IEnumerable<IElement> GetAllChildren()
		{
			foreach (IElement child in GetBaseChildren())
				yield return child;
			if (_Value != null)
				yield return _Value;
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteQueryIdent element = source as LiteQueryIdent;
			if (element == null)
				return;
			if (element._Value != null)
				SetValue(element._Value.Clone(options) as LiteExpression);
		}
		/// <summary>
		/// Only the value is handled here, and any other old element goes to the base declaration.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (oldElement == null)
				return;
			if (_Value == oldElement)
			{
				SetValue(newElement as LiteExpression);
				return;
			}
			base.ReplaceChild(oldElement, newElement);
		}
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteQueryIdent result = new LiteQueryIdent();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.QueryIdent; } }
		public override int ImageIndex { get { return -1; } }
		/// <summary>
		/// Overrides the base Expression to return the value, so for this node Expression means
		/// that value; null when none was given.
		/// </summary>
		public override IExpression Expression { get { return _Value; } }
	}
	/// <summary>
	/// The clauses of a Basic case label.
	/// </summary>
	[Serializable]
	internal class LiteCaseClauseCollection : NodeList
	{
		/// <summary>
		/// Returns this class, so a list created through CreateInstance keeps the case-clause type.
		/// </summary>
		protected override NodeList CreateInstance()
		{
			return new LiteCaseClauseCollection();
		}
	}
}
