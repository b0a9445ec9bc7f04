/*
 * Evaluates criteria trees against objects in memory. ExpressionEvaluator visits each node, reads
 * property values through an EvaluatorContextDescriptor and returns the node's value, with null
 * standing for unknown; Fit turns the result into a yes or no. The default descriptor follows
 * dotted property paths through type descriptors, and EvaluatorProperty parses the outer-scope
 * prefixes of a property name.
 */
using System;
using System.Collections;
using System.ComponentModel;

namespace DevExpress.ZenmeRix.Controls.Data.Filtering.Helpers {
	/// <summary>
	/// A property reference of a criteria: "^." prefixes climb to outer scopes (UpDepth).
	/// </summary>
	public class EvaluatorProperty {
		public readonly int UpDepth;
		public readonly string PropertyPath;
		EvaluatorProperty(int upDepth, string path) {
			UpDepth = upDepth;
			PropertyPath = path;
		}
		public static EvaluatorProperty Create(OperandProperty property) {
			string path = property.PropertyName ?? string.Empty;
			int depth = 0;
			// Each leading "^." adds one level, so "^.^.Name" gives depth 2 and path "Name"; a
			// null name gives an empty path.
			while(path.StartsWith("^.")) {
				depth++;
				path = path.Substring(2);
			}
			return new EvaluatorProperty(depth, path);
		}
	}
	/// <summary>
	/// How an evaluator reads a property path of an object.
	/// </summary>
	public abstract class EvaluatorContextDescriptor {
		public abstract object GetPropertyValue(object source, EvaluatorProperty property);
	}
	/// <summary>
	/// Reads dotted property paths through the objects' type descriptors.
	/// </summary>
	public class EvaluatorContextDescriptorDefault : EvaluatorContextDescriptor {
		public override object GetPropertyValue(object source, EvaluatorProperty property) {
			object value = source;
			// Walks the path one name at a time: a null on the way yields null, an unknown name
			// throws with the full path as message.
			foreach(string name in property.PropertyPath.Split('.')) {
				if(value == null) return null;
				PropertyDescriptor pd = TypeDescriptor.GetProperties(value)[name];
				if(pd == null) throw new DevExpress.ZenmeRix.Controls.Data.Filtering.Exceptions.InvalidPropertyPathException(property.PropertyPath);
				value = pd.GetValue(value);
			}
			return value;
		}
	}
	public interface ICriteriaTypeResolver {
		Type Resolve(CriteriaOperator criteria);
	}
	/// <summary>
	/// Evaluates a criteria on an object: comparisons, logic, In, Between, IsNull and the text functions.
	/// </summary>
	public class ExpressionEvaluator : IClientCriteriaVisitor {
		EvaluatorContextDescriptor descriptor;
		CriteriaOperator criteria;
		/// <summary>
		/// The object of the running Evaluate; property nodes read from it, so one evaluator
		/// handles one object at a time.
		/// </summary>
		object current;
		public ExpressionEvaluator(EvaluatorContextDescriptor descriptor, CriteriaOperator criteria) {
			this.descriptor = descriptor;
			this.criteria = criteria;
		}
		public object Evaluate(object theObject) {
			if(ReferenceEquals(criteria, null)) return null;
			current = theObject;
			return criteria.Accept(this);
		}
		/// <summary>
		/// True when the object meets the criteria; a null criteria takes everything.
		/// </summary>
		public bool Fit(object theObject) {
			if(ReferenceEquals(criteria, null)) return true;
			object res = Evaluate(theObject);
			// Anything but a true bool, null included, counts as not fitting.
			return res is bool && (bool)res;
		}
		object Eval(CriteriaOperator op) { return ReferenceEquals(op, null) ? null : op.Accept(this); }
		/// <summary>
		/// Nulls first; numbers of different types compare by value.
		/// </summary>
		public static int Compare(object a, object b) {
			if(a == null) return b == null ? 0 : -1;
			if(b == null) return 1;
			// Different convertible non-string types compare as decimals, so int 5 and double 5.0
			// give 0; a type without a decimal conversion, such as DateTime against int, throws.
			if(a.GetType() != b.GetType() && a is IConvertible && b is IConvertible && !(a is string) && !(b is string))
				return Convert.ToDecimal(a).CompareTo(Convert.ToDecimal(b));
			IComparable ca = a as IComparable;
			if(ca != null) return ca.CompareTo(b);
			// Non-comparable values: equal gives 0, otherwise their texts are compared ordinally.
			return Equals(a, b) ? 0 : string.CompareOrdinal(a.ToString(), b.ToString());
		}
		static bool AreEqual(object a, object b) {
			if(a == null || b == null) return a == null && b == null;
			// Same types, or a non-comparable left value, use Equals; mixed types go through
			// Compare, so int 5 equals long 5, and a failing comparison counts as unequal.
			if(a.GetType() == b.GetType() || !(a is IComparable)) return Equals(a, b);
			try { return Compare(a, b) == 0; } catch(Exception) { return false; }
		}
		public object Visit(BinaryOperator theOperator) {
			object l = Eval(theOperator.LeftOperand), r = Eval(theOperator.RightOperand);
			switch(theOperator.OperatorType) {
			// Equality answers even for nulls, so null Equal null is true.
			case BinaryOperatorType.Equal: return AreEqual(l, r);
			case BinaryOperatorType.NotEqual: return !AreEqual(l, r);
			}
			// Any other operator with a null side gives null, which Fit treats as false.
			if(l == null || r == null) return null;
			switch(theOperator.OperatorType) {
			case BinaryOperatorType.Greater: return Compare(l, r) > 0;
			case BinaryOperatorType.Less: return Compare(l, r) < 0;
			case BinaryOperatorType.GreaterOrEqual: return Compare(l, r) >= 0;
			case BinaryOperatorType.LessOrEqual: return Compare(l, r) <= 0;
			case BinaryOperatorType.Plus:
				// Plus concatenates when either side is a string, so "a" + 1 gives "a1"; otherwise
				// arithmetic is in decimal, and dividing by zero throws.
				if(l is string || r is string) return l.ToString() + r.ToString();
				return Convert.ToDecimal(l) + Convert.ToDecimal(r);
			case BinaryOperatorType.Minus: return Convert.ToDecimal(l) - Convert.ToDecimal(r);
			case BinaryOperatorType.Multiply: return Convert.ToDecimal(l) * Convert.ToDecimal(r);
			case BinaryOperatorType.Divide: return Convert.ToDecimal(l) / Convert.ToDecimal(r);
			case BinaryOperatorType.Modulo: return Convert.ToDecimal(l) % Convert.ToDecimal(r);
			}
			throw new NotSupportedException(theOperator.OperatorType.ToString());
		}
		public object Visit(UnaryOperator theOperator) {
			object v = Eval(theOperator.Operand);
			switch(theOperator.OperatorType) {
			case UnaryOperatorType.IsNull: return v == null;
			// Not passes null through and throws for a non-bool value.
			case UnaryOperatorType.Not: return v == null ? null : (object)!(bool)v;
			case UnaryOperatorType.Minus: return v == null ? null : (object)(-Convert.ToDecimal(v));
			case UnaryOperatorType.Plus: return v;
			}
			throw new NotSupportedException(theOperator.OperatorType.ToString());
		}
		public object Visit(InOperator theOperator) {
			object v = Eval(theOperator.LeftOperand);
			foreach(CriteriaOperator op in theOperator.Operands)
				if(AreEqual(v, Eval(op))) return true;
			return false;
		}
		public object Visit(GroupOperator theOperator) {
			bool and = theOperator.OperatorType == GroupOperatorType.And;
			foreach(CriteriaOperator op in theOperator.Operands) {
				object v = Eval(op);
				// A non-bool value counts as false.
				bool b = v is bool && (bool)v;
				// Stops at the first value that breaks the group: a false in an And gives false, a
				// true in an Or gives true; an empty And is true and an empty Or false.
				if(and != b) return !and;
			}
			return and;
		}
		public object Visit(BetweenOperator theOperator) {
			object v = Eval(theOperator.TestExpression);
			if(v == null) return null;
			// Bounds are inclusive and a null bound sorts first, so a null begin always passes and
			// a null end always fails.
			return Compare(v, Eval(theOperator.BeginExpression)) >= 0 && Compare(v, Eval(theOperator.EndExpression)) <= 0;
		}
		public object Visit(OperandValue theOperand) { return theOperand.Value; }
		public object Visit(OperandProperty theOperand) {
			return descriptor.GetPropertyValue(current, EvaluatorProperty.Create(theOperand));
		}
		public object Visit(FunctionOperator theOperator) {
			CriteriaOperatorCollection ops = theOperator.Operands;
			switch(theOperator.OperatorType) {
			// Only a boolean true picks the second operand.
			case FunctionOperatorType.Iif: return true.Equals(Eval(ops[0])) ? Eval(ops[1]) : Eval(ops[2]);
			// With one operand IsNull tests for null; with two it returns the first non-null of
			// them.
			case FunctionOperatorType.IsNull: return ops.Count == 1 ? (object)(Eval(ops[0]) == null) : (Eval(ops[0]) ?? Eval(ops[1]));
			}
			object s = Eval(ops[0]);
			// The text functions return null for a null first operand.
			if(s == null) return null;
			switch(theOperator.OperatorType) {
			case FunctionOperatorType.Len: return s.ToString().Length;
			case FunctionOperatorType.Upper: return s.ToString().ToUpper();
			case FunctionOperatorType.Lower: return s.ToString().ToLower();
			case FunctionOperatorType.Trim: return s.ToString().Trim();
			case FunctionOperatorType.Concat:
				string res = string.Empty;
				// The loop includes the first operand, and null parts add nothing: Concat('a',
				// null, 'b') gives "ab".
				foreach(CriteriaOperator op in ops) res += Eval(op);
				return res;
			}
			throw new NotSupportedException(theOperator.OperatorType.ToString());
		}
		public object Visit(AggregateOperand theOperand) {
			throw new NotSupportedException("Aggregates are not evaluated in memory.");
		}
	}
}
namespace DevExpress.ZenmeRix.Controls.Data.Filtering.Exceptions {
	[Serializable]
	public class InvalidPropertyPathException : Exception {
		public InvalidPropertyPathException(string message) : base(message) { }
		protected InvalidPropertyPathException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
	}
}
namespace DevExpress.ZenmeRix.Controls.Xpo.Helpers {
	public static class ListHelper {
		public static System.Collections.Generic.List<object> FromCollection(System.Collections.ICollection collection) {
			// Copies the collection's items in enumeration order into a list sized to Count.
			System.Collections.Generic.List<object> res = new System.Collections.Generic.List<object>(collection.Count);
			foreach(object o in collection) res.Add(o);
			return res;
		}
	}
}
