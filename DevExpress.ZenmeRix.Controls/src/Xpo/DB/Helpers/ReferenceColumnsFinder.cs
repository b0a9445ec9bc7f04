/*
 * Collects the column pairs that tie a joined node to its parent by scanning the join condition
 * for equalities between a column of one node and a column of the other. FindJoinReferences is the
 * only entry point: it builds a finder for the two aliases, visits the condition and returns the
 * pairs found. Only Equal comparisons reached through nested And groups are recorded, and every
 * other node contributes nothing.
 */
using DevExpress.ZenmeRix.Controls.Xpo.DB;
using DevExpress.ZenmeRix.Controls.Data.Filtering;
using System.Collections.Generic;
namespace DevExpress.ZenmeRix.Controls.Xpo.DB.Helpers {
	/// <summary>
	/// As filled by ReferenceColumnsFinder, NodeColumn holds the parent node's column and
	/// SubNodeColumn the sub node's, whichever side of the equality each appeared on.
	/// </summary>
	public class ReferenceElement {
		public readonly QueryOperand NodeColumn;
		public readonly QueryOperand SubNodeColumn;
		public ReferenceElement(QueryOperand nodeColumn, QueryOperand subNodeColumn) {
			NodeColumn = nodeColumn;
			SubNodeColumn = subNodeColumn;
		}
	}
	public class ReferenceColumnsFinder : DevExpress.ZenmeRix.Controls.Data.Filtering.IQueryCriteriaVisitor {
		readonly string SubNodeAlias;
		readonly string ParentNodeAlias;
		private readonly List<ReferenceElement> References = new List<ReferenceElement>();
		private ReferenceColumnsFinder(string subNodeAlias, string parentNodeAlias) {
			this.SubNodeAlias = subNodeAlias;
			this.ParentNodeAlias = parentNodeAlias;
		}
		#region ICriteriaVisitor Members
		object ICriteriaVisitor.Visit(BetweenOperator theOperator) {
			return null;
		}
		private void ProcessBinary(BinaryOperator theOperator) {
			if(theOperator.OperatorType != BinaryOperatorType.Equal)
				return;
			QueryOperand left = theOperator.LeftOperand as QueryOperand;
			QueryOperand right = theOperator.RightOperand as QueryOperand;
			if(object.ReferenceEquals(left, null) || object.ReferenceEquals(right, null))
				return;
			// Operands are matched by alias in either order and stored as (parent, sub); if both
			// aliases are equal, the first branch wins. Comparisons between two columns of the
			// same node or of unrelated nodes are ignored, and so is any non-column operand,
			// because the casts above return null for it.
			if(this.SubNodeAlias == left.NodeAlias && this.ParentNodeAlias == right.NodeAlias) {
				References.Add(new ReferenceElement(right, left));
				return;
			}
			if(this.ParentNodeAlias == left.NodeAlias && this.SubNodeAlias == right.NodeAlias) {
				References.Add(new ReferenceElement(left, right));
				return;
			}
		}
		object ICriteriaVisitor.Visit(BinaryOperator theOperator) {
			ProcessBinary(theOperator);
			return null;
		}
		object ICriteriaVisitor.Visit(UnaryOperator theOperator) {
			return null;
		}
		object ICriteriaVisitor.Visit(InOperator theOperator) {
			return null;
		}
		object ICriteriaVisitor.Visit(GroupOperator theOperator) {
			// Only And groups are descended, so equalities under an Or are never collected. Nested
			// And groups recurse through SearchAt.
			if(theOperator.OperatorType != GroupOperatorType.And)
				return null;
			int length = theOperator.Operands.Count;
			for(int i = 0; i < length; i++) {
				SearchAt(theOperator.Operands[i]);
			}
			return null;
		}
		object ICriteriaVisitor.Visit(OperandValue theOperand) {
			return null;
		}
		object ICriteriaVisitor.Visit(FunctionOperator theOperator) {
			return null;
		}
		#endregion
		#region IQueryCriteriaVisitor Members
		object DevExpress.ZenmeRix.Controls.Data.Filtering.IQueryCriteriaVisitor.Visit(QueryOperand theOperand) {
			return null;
		}
		object DevExpress.ZenmeRix.Controls.Data.Filtering.IQueryCriteriaVisitor.Visit(QuerySubQueryContainer theOperand) {
			return null;
		}
		#endregion
		private void SearchAt(CriteriaOperator criteria) {
			if(object.ReferenceEquals(criteria, null))
				return;
			criteria.Accept(this);
		}
		public static ReferenceElement[] FindJoinReferences(JoinNode subNode, JoinNode parentNode) {
			ReferenceColumnsFinder refFinder = new ReferenceColumnsFinder(subNode.Alias, parentNode.Alias);
			// A null condition leaves the list empty, so the result is an empty array rather than
			// null. Repeated equalities are kept as separate elements.
			refFinder.SearchAt(subNode.Condition);
			return refFinder.References.ToArray();
		}
	}
}
