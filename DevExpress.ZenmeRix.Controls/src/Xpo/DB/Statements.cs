using System;
using DevExpress.ZenmeRix.Controls.Data.Filtering;

namespace DevExpress.ZenmeRix.Controls.Xpo.DB {
	/// <summary>
	/// A column of a query's table, by the alias the query gives the table.
	/// </summary>
	public class QueryOperand : CriteriaOperator {
		public string ColumnName, NodeAlias;
		public QueryOperand(string columnName, string nodeAlias) {
			ColumnName = columnName;
			NodeAlias = nodeAlias;
		}
		public override object Accept(ICriteriaVisitor visitor) { return ((IQueryCriteriaVisitor)visitor).Visit(this); }
		public override string ToString() { return NodeAlias + ".{" + ColumnName + "}"; }
	}
	/// <summary>
	/// An aggregate over the rows of a joined node.
	/// </summary>
	public class QuerySubQueryContainer : CriteriaOperator {
		public JoinNode Node;
		public CriteriaOperator AggregateProperty;
		public Aggregate AggregateFunction;
		public QuerySubQueryContainer(JoinNode node, CriteriaOperator aggregateProperty, Aggregate aggregateFunction) {
			Node = node;
			AggregateProperty = aggregateProperty;
			AggregateFunction = aggregateFunction;
		}
		public override object Accept(ICriteriaVisitor visitor) { return ((IQueryCriteriaVisitor)visitor).Visit(this); }
		public override string ToString() { return AggregateFunction + "(" + (Node == null ? "" : Node.Alias) + ", " + ToString(AggregateProperty) + ")"; }
	}
	/// <summary>
	/// A table of a query under its alias, joined on Condition.
	/// </summary>
	public class JoinNode {
		public string TableName, Alias;
		public CriteriaOperator Condition;
		public JoinNode() { }
		public JoinNode(string tableName, string alias, CriteriaOperator condition) {
			TableName = tableName;
			Alias = alias;
			Condition = condition;
		}
	}
	/// <summary>
	/// A statement parameter, numbered by Tag, with its value.
	/// </summary>
	public class ParameterValue : OperandValue {
		int tag;
		public ParameterValue(int tag) { this.tag = tag; }
		public int Tag { get { return tag; } }
		public override string ToString() { return "@p" + tag + "=" + base.ToString(); }
	}
}
