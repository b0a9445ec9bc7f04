/*
 * Models a switch statement as a tree node: one selector expression and an ordered list of case
 * statements that is created only when first needed. Children are attached through SetExpression
 * and the add methods, which link them to this statement as their parent. Visiting and child
 * enumeration both give the expression first, then each case in list order. Cloning starts from an
 * empty instance and copies data from the source.
 */
using System;
using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser
{
	[Serializable]
	class LiteSwitchStatement : LiteStatement, ISwitchStatement
	{
		LiteExpression _Expression;
		LiteCaseStatementCollection _CaseStatementList;

		protected LiteSwitchStatement()
			: base()
		{
		}

		public LiteSwitchStatement(LiteExpression expression)
		{
			SetExpression(expression);
		}

		protected override void Accept(IElementVisitor visitor)
		{
			if(_Expression != null)
				visitor.Visit(_Expression);

			if(_CaseStatementList != null)
				LiteModelUtils.VisitNodeList(_CaseStatementList, visitor);
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			if(_Expression != null)
				yield return _Expression;

			if(_CaseStatementList != null)
				foreach(IElement element in _CaseStatementList)
					yield return element;
		}

		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if(source == null)
				return;

			base.CloneDataFrom(source, options);

			// The base data is copied before this type check, so a source of another element type
			// still has its common data copied.
			if(!(source is LiteSwitchStatement))
				return;

			LiteSwitchStatement statement = (LiteSwitchStatement)source;

			// The clone gets its own copy of the expression and a deep copy of the case list, not
			// references to the source's nodes.
			if(statement._Expression != null)
				SetExpression(statement._Expression.Clone(options) as LiteExpression);

			if(statement._CaseStatementList != null)
			{
				_CaseStatementList = statement._CaseStatementList.DeepClone(options) as LiteCaseStatementCollection;
				SetParent(_CaseStatementList);
			}
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			// The expression is matched by reference first. If oldElement is neither the
			// expression nor in the case list, nothing changes.
			if(_Expression == oldElement)
			{
				SetExpression(newElement as LiteExpression);
			}
			else if(LiteElementHelper.Contains(_CaseStatementList, oldElement))
				LiteElementHelper.Replace(_CaseStatementList, oldElement, newElement);
		}
		public void SetExpression(LiteExpression expression)
		{
			_Expression = expression;
			if(_Expression != null)
				_Expression.SetParent(this);
		}
		public void AddCaseStatement(LiteCaseStatement st)
		{
			if(st == null)
				return;
			LiteElementHelper.AddElement(this, CaseStatementList, st);
		}
		public void AddCaseStatements(LiteCaseStatementCollection cases)
		{
			if(cases == null)
				return;
			LiteElementHelper.AddElements(this, CaseStatementList, cases);
		}
		public void SetCaseStatements(LiteCaseStatementCollection cases)
		{
			// Clearing goes through CaseStatementList, which creates the list if it is missing. A
			// null argument therefore just leaves an empty list.
			CaseStatementList.Clear();
			AddCaseStatements(cases);
		}
		public void RemoveCaseStatement(LiteCaseStatement st)
		{
			LiteElementHelper.RemoveElement(_CaseStatementList, st);
		}
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteSwitchStatement result = new LiteSwitchStatement();
			result.CloneDataFrom(this, options);
			return result;
		}

		/// <summary>
		/// Add and set paths go through this property, so the list exists only after one of them
		/// has run.
		/// </summary>
		LiteCaseStatementCollection CaseStatementList
		{
			get
			{
				if(_CaseStatementList == null)
					_CaseStatementList = new LiteCaseStatementCollection();
				return _CaseStatementList;
			}
		}
		#region ISwitchStatement Members

		public IExpression Expression
		{
			get { return _Expression; }
		}
		public ICaseStatementCollection CaseStatements
		{
			get
			{
				// Reading from a statement with no list returns a shared empty collection and does
				// not create a list.
				if(_CaseStatementList == null)
					return EmptyLiteElements.EmptyICaseStatementCollection;
				return _CaseStatementList;
			}
			set
			{
				// Any value that is not a LiteCaseStatementCollection becomes null here, so
				// assigning it only clears the cases.
				SetCaseStatements(value as LiteCaseStatementCollection);
			}
		}
		#endregion
		#region IElement Members

		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.Switch; }
		}
		public override int ImageIndex
		{
			get { return 50; }
		}
		#endregion
	}
}
