/*
 * Extracts the primary-key values that a criteria tree pins down. The visitor returns a private
 * sentinel for the key column, the raw value for constants, and an ArrayList of key values for
 * Equal, In and group nodes that constrain the key. Every other node returns null, which means
 * there is no usable key list. Find runs the visit only when the table has a single-column primary
 * key.
 */
using System.Collections;
using System.Data;
using DevExpress.ZenmeRix.Controls.Data.Filtering;

namespace DevExpress.ZenmeRix.Controls.Xpo.DB.Helpers {
    public class KeyFinder : IClientCriteriaVisitor {
        /// <summary>
        /// Sentinel compared by reference: an operand that resolves to it is the primary-key
        /// column, not a value.
        /// </summary>
        static object key = new object();
        DataTable table;
   	    object Process(CriteriaOperator criteria) {
            if (object.ReferenceEquals(criteria, null))
                return null;
           	return criteria.Accept(this);
   	    }
        #region CriteriaVisitor
        object ICriteriaVisitor.Visit(FunctionOperator theOperator) {
           	return null;
        }
        object ICriteriaVisitor.Visit(OperandValue theOperand) {
            return theOperand.Value;
   	    }
        /// <summary>
        /// An And group skips operands that yield no list and merges the rest, extending the first
        /// list found in place. An Or group returns null at the first such operand. Example: [Id] =
        /// 1 Or [Id] In (2, 3) gives [1, 2, 3], and adding Or [Name] = 'x' gives null.
        /// </summary>
        object ICriteriaVisitor.Visit(GroupOperator theOperator) {
            int length = theOperator.Operands.Count;
            ArrayList list=null;
            for(int i = 0; i < length; i++) {
                object obj = Process(theOperator.Operands[i]);
                ArrayList objList = obj as ArrayList;
                if(objList != null) {
                    if(list == null)
                        list = objList;
                    else
                        list.AddRange(objList);
                } else if(theOperator.OperatorType == GroupOperatorType.Or) {
                    return null;
                }
            }
           	return list;
        }
        object ICriteriaVisitor.Visit(InOperator theOperator) {
            object left = Process(theOperator.LeftOperand);
            // Only an In over the key column counts. Null constants are dropped, and an In left
            // with no values yields null.
            if(left != key) return null;
            int length = theOperator.Operands.Count;
            ArrayList list = new ArrayList(length);
            for(int i = 0; i < length; i++) {
                object obj = Process(theOperator.Operands[i]);
                if(obj != null) {
                    list.Add(obj);
                }
            }
            if(list.Count > 0) return list;
            return null;
        }
        object ICriteriaVisitor.Visit(UnaryOperator theOperator) {
           	return null;
        }
        object ICriteriaVisitor.Visit(BinaryOperator theOperator) {
            if(theOperator.OperatorType != BinaryOperatorType.Equal) 
                return null;
            object left = Process(theOperator.LeftOperand);
			object right = Process(theOperator.RightOperand);
            // Either side may hold the key, so 5 = [Id] and [Id] = 5 both give [5]. A null
            // constant on the other side gives null.
            if(left == key && right != null) {
                ArrayList list = new ArrayList(1);
                list.Add(right);
                return list;
            } else if(right == key && left != null) {
                ArrayList list = new ArrayList(1);
                list.Add(left);
                return list;
            }
            return null;
        }
		object ICriteriaVisitor.Visit(BetweenOperator theOperator) {
            return null;
		}
		#endregion
		public KeyFinder(DataTable table) {
            this.table = table;
        }
		public IList Find(CriteriaOperator criteria) {
            // A missing or composite key cannot be matched by a single value, so null is returned
            // without visiting.
            if (table.PrimaryKey == null || table.PrimaryKey.Length != 1) return null;
            return (IList)Process(criteria);
		}
        object IClientCriteriaVisitor.Visit(OperandProperty theOperand) {
            // Compared by name against the single key column that Find checked.
            if (table.PrimaryKey[0].ColumnName == theOperand.PropertyName) return key;
            return null;
        }
        object IClientCriteriaVisitor.Visit(AggregateOperand theOperand) {
            return null;
        }
	}
}
