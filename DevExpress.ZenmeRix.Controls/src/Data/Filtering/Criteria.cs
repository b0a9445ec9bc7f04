/*
 * Builds filter expressions as trees of criteria nodes: operand nodes hold values or property
 * names, operator nodes hold child criteria. Visitors walk a tree through Accept, which calls the
 * Visit overload for the node's type; property and aggregate nodes need a client visitor. ToString
 * gives each tree a text form that also defines equality and hashing, and Clone copies a tree so
 * the copy can be changed alone.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace DevExpress.ZenmeRix.Controls.Data.Filtering {
	/// <summary>
	/// One Visit per node kind that every visitor must handle; OperandProperty and AggregateOperand
	/// are left to IClientCriteriaVisitor.
	/// </summary>
	public interface ICriteriaVisitor {
		object Visit(BetweenOperator theOperator);
		object Visit(BinaryOperator theOperator);
		object Visit(UnaryOperator theOperator);
		object Visit(InOperator theOperator);
		object Visit(GroupOperator theOperator);
		object Visit(OperandValue theOperand);
		object Visit(FunctionOperator theOperator);
	}
	/// <summary>
	/// A visitor of criteria on objects' properties.
	/// </summary>
	public interface IClientCriteriaVisitor : ICriteriaVisitor {
		object Visit(OperandProperty theOperand);
		object Visit(AggregateOperand theOperand);
	}
	/// <summary>
	/// A visitor of criteria on tables' columns.
	/// </summary>
	public interface IQueryCriteriaVisitor : ICriteriaVisitor {
		object Visit(DevExpress.ZenmeRix.Controls.Xpo.DB.QueryOperand theOperand);
		object Visit(DevExpress.ZenmeRix.Controls.Xpo.DB.QuerySubQueryContainer theOperand);
	}

	/// <summary>
	/// A node of a filter expression. Two criteria are equal when they have the same type and the
	/// same text; == and != build comparison criteria, so test for null with ReferenceEquals.
	/// </summary>
	public abstract class CriteriaOperator : ICloneable {
		/// <summary>
		/// Each node calls back the Visit overload for its own type and returns what the visitor
		/// returns.
		/// </summary>
		public abstract object Accept(ICriteriaVisitor visitor);
		public static CriteriaOperator And(CriteriaOperator left, CriteriaOperator right) {
			// A null side drops out, so And(null, x) is x and And(null, null) is null;
			// ReferenceEquals avoids the overloaded ==.
			if(ReferenceEquals(left, null)) return right;
			if(ReferenceEquals(right, null)) return left;
			return new GroupOperator(GroupOperatorType.And, left, right);
		}
		public static CriteriaOperator And(params CriteriaOperator[] operands) {
			// Folds left from null, so And(a, b, c) gives a group (a And b) nested inside a group
			// with c, null entries are skipped and an empty array gives null.
			CriteriaOperator res = null;
			foreach(CriteriaOperator op in operands) res = And(res, op);
			return res;
		}
		public static CriteriaOperator Or(CriteriaOperator left, CriteriaOperator right) {
			if(ReferenceEquals(left, null)) return right;
			if(ReferenceEquals(right, null)) return left;
			return new GroupOperator(GroupOperatorType.Or, left, right);
		}
		/// <summary>
		/// These build a comparison node and return a non-null object, so they can't test a
		/// criteria for null.
		/// </summary>
		public static BinaryOperator operator ==(CriteriaOperator left, CriteriaOperator right) { return new BinaryOperator(left, right, BinaryOperatorType.Equal); }
		public static BinaryOperator operator !=(CriteriaOperator left, CriteriaOperator right) { return new BinaryOperator(left, right, BinaryOperatorType.NotEqual); }
		public UnaryOperator IsNull() { return new UnaryOperator(UnaryOperatorType.IsNull, this); }
		public override bool Equals(object obj) {
			// Equality by type and text: two OperandValue nodes of 1 both print "Int32#1" and are
			// equal, while an int 1 and a long 1 print differently and are not.
			return obj != null && obj.GetType() == GetType() && obj.ToString() == ToString();
		}
		/// <summary>
		/// Hashes the same text Equals compares, so equal criteria hash alike.
		/// </summary>
		public override int GetHashCode() { return ToString().GetHashCode(); }
		/// <summary>
		/// A shallow copy, enough for nodes without children; nodes with child criteria override it
		/// to copy them too.
		/// </summary>
		public virtual object Clone() { return MemberwiseClone(); }
		/// <summary>
		/// Null operands print as "null", so trees with missing parts still print.
		/// </summary>
		internal static string ToString(CriteriaOperator op) { return ReferenceEquals(op, null) ? "null" : op.ToString(); }
		protected static CriteriaOperator CloneOperand(CriteriaOperator op) { return ReferenceEquals(op, null) ? null : (CriteriaOperator)op.Clone(); }
	}
	public class CriteriaOperatorCollection : List<CriteriaOperator> {
		public CriteriaOperatorCollection Clone() {
			CriteriaOperatorCollection res = new CriteriaOperatorCollection();
			// Each entry is cloned and null entries stay null, keeping positions unchanged.
			foreach(CriteriaOperator op in this) res.Add(ReferenceEquals(op, null) ? null : (CriteriaOperator)op.Clone());
			return res;
		}
		public override string ToString() {
			string[] parts = new string[Count];
			for(int i = 0; i < Count; i++) parts[i] = CriteriaOperator.ToString(this[i]);
			// Entries are separated by ", ", as in function argument lists.
			return string.Join(", ", parts);
		}
	}
	public class OperandValue : CriteriaOperator {
		object value;
		public OperandValue() { }
		public OperandValue(object value) { this.value = value; }
		public object Value { get { return value; } set { this.value = value; } }
		public override object Accept(ICriteriaVisitor visitor) { return visitor.Visit(this); }
		public override string ToString() {
			if(value == null) return "null";
			// Strings are quoted with inner quotes doubled, so O'Neil prints as 'O''Neil'.
			if(value is string) return "'" + ((string)value).Replace("'", "''") + "'";
			// Formattable values print with the type name and invariant culture, so 1.5 prints as
			// "Double#1.5" on any machine.
			if(value is IFormattable) return value.GetType().Name + "#" + ((IFormattable)value).ToString(null, CultureInfo.InvariantCulture);
			return value.GetType().Name + "#" + value;
		}
	}
	public class OperandProperty : CriteriaOperator {
		string propertyName;
		public OperandProperty() { }
		public OperandProperty(string propertyName) { this.propertyName = propertyName; }
		public string PropertyName { get { return propertyName; } set { propertyName = value; } }
		/// <summary>
		/// Casts the visitor, so a visitor without IClientCriteriaVisitor throws
		/// InvalidCastException here.
		/// </summary>
		public override object Accept(ICriteriaVisitor visitor) { return ((IClientCriteriaVisitor)visitor).Visit(this); }
		public override string ToString() { return "[" + propertyName + "]"; }
	}
	public enum Aggregate { Exists, Count, Max, Min, Avg, Sum }
	/// <summary>
	/// An aggregate over a collection property's elements that meet a condition.
	/// </summary>
	public class AggregateOperand : CriteriaOperator {
		public OperandProperty CollectionProperty;
		public CriteriaOperator Condition, AggregatedExpression;
		public Aggregate AggregateType;
		public AggregateOperand(OperandProperty collectionProperty, CriteriaOperator aggregatedExpression, Aggregate type, CriteriaOperator condition) {
			CollectionProperty = collectionProperty;
			AggregatedExpression = aggregatedExpression;
			AggregateType = type;
			Condition = condition;
		}
		public override object Accept(ICriteriaVisitor visitor) { return ((IClientCriteriaVisitor)visitor).Visit(this); }
		/// <summary>
		/// Prints as collection[condition].Type(expression), e.g. "[Orders][[Total] Greater
		/// Int32#5].Count(null)".
		/// </summary>
		public override string ToString() { return ToString(CollectionProperty) + "[" + ToString(Condition) + "]." + AggregateType + "(" + ToString(AggregatedExpression) + ")"; }
	}
	public enum BinaryOperatorType { Equal, NotEqual, Greater, Less, LessOrEqual, GreaterOrEqual, Like, BitwiseAnd, BitwiseOr, BitwiseXor, Divide, Modulo, Multiply, Plus, Minus }
	public class BinaryOperator : CriteriaOperator {
		CriteriaOperator leftOperand, rightOperand;
		BinaryOperatorType operatorType;
		public BinaryOperator(CriteriaOperator leftOperand, CriteriaOperator rightOperand, BinaryOperatorType type) {
			this.leftOperand = leftOperand;
			this.rightOperand = rightOperand;
			this.operatorType = type;
		}
		public BinaryOperator(string propertyName, object value) : this(propertyName, value, BinaryOperatorType.Equal) { }
		public BinaryOperator(string propertyName, object value, BinaryOperatorType type)
			: this(new OperandProperty(propertyName), value as CriteriaOperator ?? new OperandValue(value), type) { }
		public CriteriaOperator LeftOperand { get { return leftOperand; } set { leftOperand = value; } }
		public CriteriaOperator RightOperand { get { return rightOperand; } set { rightOperand = value; } }
		public BinaryOperatorType OperatorType { get { return operatorType; } set { operatorType = value; } }
		public override object Accept(ICriteriaVisitor visitor) { return visitor.Visit(this); }
		/// <summary>
		/// Deep copy: both operand subtrees are cloned.
		/// </summary>
		public override object Clone() { return new BinaryOperator(CloneOperand(leftOperand), CloneOperand(rightOperand), operatorType); }
		/// <summary>
		/// Prints infix with the enum name, e.g. "[Age] Greater Int32#30".
		/// </summary>
		public override string ToString() { return ToString(leftOperand) + " " + operatorType + " " + ToString(rightOperand); }
	}
	public enum UnaryOperatorType { Not, IsNull, Minus, Plus, BitwiseNot }
	public class UnaryOperator : CriteriaOperator {
		CriteriaOperator operand;
		UnaryOperatorType operatorType;
		public UnaryOperator(UnaryOperatorType type, CriteriaOperator operand) {
			this.operatorType = type;
			this.operand = operand;
		}
		public CriteriaOperator Operand { get { return operand; } set { operand = value; } }
		public UnaryOperatorType OperatorType { get { return operatorType; } set { operatorType = value; } }
		public override object Accept(ICriteriaVisitor visitor) { return visitor.Visit(this); }
		public override object Clone() { return new UnaryOperator(operatorType, CloneOperand(operand)); }
		/// <summary>
		/// Prints as Type(operand), e.g. "IsNull([Name])".
		/// </summary>
		public override string ToString() { return operatorType + "(" + ToString(operand) + ")"; }
	}
	/// <summary>
	/// "The property is null".
	/// </summary>
	public class NullOperator : UnaryOperator {
		public NullOperator(string propertyName) : base(UnaryOperatorType.IsNull, new OperandProperty(propertyName)) { }
		public NullOperator(CriteriaOperator operand) : base(UnaryOperatorType.IsNull, operand) { }
		/// <summary>
		/// Cloning keeps the NullOperator type, which matters because Equals compares types.
		/// </summary>
		public override object Clone() { return new NullOperator(CloneOperand(Operand)); }
	}
	public class BetweenOperator : CriteriaOperator {
		public CriteriaOperator TestExpression, BeginExpression, EndExpression;
		public BetweenOperator(CriteriaOperator test, CriteriaOperator begin, CriteriaOperator end) {
			TestExpression = test;
			BeginExpression = begin;
			EndExpression = end;
		}
		public override object Accept(ICriteriaVisitor visitor) { return visitor.Visit(this); }
		public override object Clone() { return new BetweenOperator(CloneOperand(TestExpression), CloneOperand(BeginExpression), CloneOperand(EndExpression)); }
		public override string ToString() { return ToString(TestExpression) + " Between(" + ToString(BeginExpression) + ", " + ToString(EndExpression) + ")"; }
	}
	public enum FunctionOperatorType { Iif, IsNull, Len, Substring, Upper, Lower, Concat, Trim, Custom }
	public class FunctionOperator : CriteriaOperator {
		FunctionOperatorType operatorType;
		CriteriaOperatorCollection operands = new CriteriaOperatorCollection();
		public FunctionOperator(FunctionOperatorType type, params CriteriaOperator[] operands) {
			this.operatorType = type;
			// The operands are copied into the node's own collection, so later changes to the
			// passed array don't reach it.
			this.operands.AddRange(operands);
		}
		public FunctionOperatorType OperatorType { get { return operatorType; } }
		public CriteriaOperatorCollection Operands { get { return operands; } }
		public override object Accept(ICriteriaVisitor visitor) { return visitor.Visit(this); }
		/// <summary>
		/// Clones each operand, then passes the clones as the params array.
		/// </summary>
		public override object Clone() { return new FunctionOperator(operatorType, operands.Clone().ToArray()); }
		/// <summary>
		/// The collection prints its entries comma-separated, e.g. "Concat([First], ' ', [Last])".
		/// </summary>
		public override string ToString() { return operatorType + "(" + operands + ")"; }
	}
	public class InOperator : CriteriaOperator {
		CriteriaOperator leftOperand;
		CriteriaOperatorCollection operands = new CriteriaOperatorCollection();
		public InOperator(CriteriaOperator leftOperand, params CriteriaOperator[] operands) {
			this.leftOperand = leftOperand;
			this.operands.AddRange(operands);
		}
		/// <summary>
		/// The values may be criteria or plain values.
		/// </summary>
		public InOperator(string propertyName, ICollection values) {
			leftOperand = new OperandProperty(propertyName);
			// Each value becomes an OperandValue unless it is already a criteria; the collection's
			// enumeration order is kept.
			foreach(object value in values) operands.Add(value as CriteriaOperator ?? new OperandValue(value));
		}
		public CriteriaOperator LeftOperand { get { return leftOperand; } set { leftOperand = value; } }
		public CriteriaOperatorCollection Operands { get { return operands; } }
		public override object Accept(ICriteriaVisitor visitor) { return visitor.Visit(this); }
		public override object Clone() { return new InOperator(CloneOperand(leftOperand), operands.Clone().ToArray()); }
		public override string ToString() { return ToString(leftOperand) + " In(" + operands + ")"; }
	}
	public enum GroupOperatorType { And, Or }
	public class GroupOperator : CriteriaOperator {
		GroupOperatorType operatorType;
		CriteriaOperatorCollection operands = new CriteriaOperatorCollection();
		/// <summary>
		/// Without a type the group is an And.
		/// </summary>
		public GroupOperator(params CriteriaOperator[] operands) : this(GroupOperatorType.And, operands) { }
		public GroupOperator(GroupOperatorType type, params CriteriaOperator[] operands) {
			this.operatorType = type;
			this.operands.AddRange(operands);
		}
		public GroupOperatorType OperatorType { get { return operatorType; } set { operatorType = value; } }
		public CriteriaOperatorCollection Operands { get { return operands; } }
		public override object Accept(ICriteriaVisitor visitor) { return visitor.Visit(this); }
		public override object Clone() { return new GroupOperator(operatorType, operands.Clone().ToArray()); }
		/// <summary>
		/// Joins operands with the type name inside parentheses, e.g. "([A] Equal Int32#1 And [B]
		/// Equal 'x')"; an empty group prints "()".
		/// </summary>
		public override string ToString() {
			StringBuilder sb = new StringBuilder("(");
			for(int i = 0; i < operands.Count; i++) {
				if(i > 0) sb.Append(" " + operatorType + " ");
				sb.Append(ToString(operands[i]));
			}
			return sb.Append(")").ToString();
		}
	}
}
