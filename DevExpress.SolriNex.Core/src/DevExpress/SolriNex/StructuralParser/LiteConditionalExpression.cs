/*
 * Models a three-part conditional expression whose condition, true branch and false branch are
 * child expressions of this node. Every child assignment goes through the Set methods, which also
 * point the child's parent back here, so the constructor, ReplaceChild and CloneDataFrom keep the
 * tree links consistent. Accept and GetAllChildren report the non-null children in condition,
 * true, false order, and sibling lookups see them in that order. Clone builds an empty node and
 * fills it through CloneDataFrom, which deep-clones each child that is present.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace DevExpress.SolriNex.StructuralParser
{
	[Serializable()]
	class LiteConditionalExpression : LiteExpression, IConditionalExpression
	{
		#region Fields
		#region Edit
		LiteExpression _Condition;
		LiteExpression _TrueExpression;
		LiteExpression _FalseExpression;
		#endregion
		#endregion
		protected LiteConditionalExpression() : base()
		{
		}
		public LiteConditionalExpression(LiteExpression condition, LiteExpression trueExpression, LiteExpression falseExpression) : base()
		{
			SetCondition(condition);
			SetTrueExpression(trueExpression);
			SetFalseExpression(falseExpression);
		}
		#region Protected methods
		#region Accept
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			// Matches by reference. A replacement that is not a LiteExpression becomes null
			// through the cast, which leaves that slot empty. An element that is not a child is
			// ignored.
			if (_Condition == oldElement)
				SetCondition(newElement as LiteExpression);
			else if (_TrueExpression == oldElement)
				SetTrueExpression(newElement as LiteExpression);
			else if (_FalseExpression == oldElement)
				SetFalseExpression(newElement as LiteExpression);
		}
		protected override void Accept(IElementVisitor visitor)
		{
			if (_Condition != null)
				visitor.Visit(_Condition);
			if (_TrueExpression != null)
				visitor.Visit(_TrueExpression);
			if (_FalseExpression != null)
				visitor.Visit(_FalseExpression);
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			if (_Condition != null)
				yield return _Condition;
			if (_TrueExpression != null)
				yield return _TrueExpression;
			if (_FalseExpression != null)
				yield return _FalseExpression;
			yield break;
		}
		#endregion
		/// <summary>
		/// Null is stored but skips parenting, so a missing branch simply drops out of the child
		/// lists.
		/// </summary>
		protected void SetCondition(LiteExpression condition)
		{
			_Condition = condition;
			if (_Condition == null)
				return;
			_Condition.SetParent(this);
		}
		protected void SetTrueExpression(LiteExpression trueExpression)
		{
			_TrueExpression = trueExpression;
			if (_TrueExpression == null)
				return;
			_TrueExpression.SetParent(this);
		}
		protected void SetFalseExpression(LiteExpression falseExpression)
		{
			_FalseExpression = falseExpression;
			if (_FalseExpression == null)
				return;
			_FalseExpression.SetParent(this);
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			// The base has already copied flags, location and statement state; the children are
			// cloned only when the source is also a conditional expression.
			if (!(source is LiteConditionalExpression))
				return;
			LiteConditionalExpression assignmentExpressionSource = (LiteConditionalExpression)source;
			// The target is a fresh node from Clone, so skipping a null source child leaves that
			// slot null in the copy too.
			if (assignmentExpressionSource._Condition != null)
				SetCondition(assignmentExpressionSource._Condition.Clone(options) as LiteExpression);
			if (assignmentExpressionSource._TrueExpression != null)
				SetTrueExpression(assignmentExpressionSource._TrueExpression.Clone(options) as LiteExpression);
			if (assignmentExpressionSource._FalseExpression != null)
				SetFalseExpression(assignmentExpressionSource._FalseExpression.Clone(options) as LiteExpression);
		}
		#endregion
		#region Public methods
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteConditionalExpression node = new LiteConditionalExpression();
			node.CloneDataFrom(this, options);
			return node;
		}
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			if (resolver == null)
				return null;
			return resolver.Resolve(this);
		}
		#endregion
		public override LanguageElementType ElementType { get { return LanguageElementType.ConditionalExpression; } }
		public override int ImageIndex { get { return 107; } }
		#region IConditionalExpression Members
		public IExpression Condition { get { return _Condition; } }
		public IExpression TrueExpression
		{
			get { return _TrueExpression; }
		}
		public IExpression FalseExpression
		{
			get { return _FalseExpression; }
		}
		#endregion
	}
}
