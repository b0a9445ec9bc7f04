/*
 * Holds the optional returned expression as the statement's only child, storing and parenting it
 * through SetExpression for construction, cloning and replacement.
 */
using System;
using DevExpress.SolriNex.StructuralParser;
using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser
{
	[Serializable]
	internal class LiteReturnStatement : LiteReturnStatementBase
	{
		/// <summary>
		/// Stays null when no expression is given, and visiting and child enumeration then have
		/// nothing to report.
		/// </summary>
		private LiteExpression _Expression = null;

		protected LiteReturnStatement()
		{ 
		}

		public LiteReturnStatement(LiteExpression expression)
		{
			this.SetExpression(expression);
		}

		protected void SetExpression(LiteExpression expression)
		{ 
			_Expression = expression;

			if(_Expression == null)
				return;

			_Expression.SetParent(this);
		}

		/// <summary>
		/// The base copy runs first. Only a source that is itself a return statement passes its
		/// expression, which is cloned and reparented here.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if(source == null)
				return;

			base.CloneDataFrom(source, options);

			if(!(source is LiteReturnStatement))
				return;
				
			LiteReturnStatement LiteReturnStatement = (LiteReturnStatement)source;

			if(LiteReturnStatement._Expression != null)
				this.SetExpression(LiteReturnStatement._Expression.Clone(options) as LiteExpression);
		}

		/// <summary>
		/// Only the expression is visited; the base class Accept is not called.
		/// </summary>
		protected override void Accept(IElementVisitor visitor)
		{
			if(_Expression != null)
				visitor.Visit(_Expression);
		}
		
		protected override IEnumerable<IElement> GetAllChildren()
		{
			if(_Expression != null)
				yield return _Expression;
		}

		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteReturnStatement clone = new LiteReturnStatement();
			clone.CloneDataFrom(this, options);
			return clone;
		}

		/// <summary>
		/// Any other element is ignored. A replacement that is not a LiteExpression clears the
		/// expression through the as cast.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if(_Expression == oldElement)
				this.SetExpression(newElement as LiteExpression);
		}
		
		public override IExpression Expression 
		{ 
			get { return _Expression; } 
		}
	}
}
