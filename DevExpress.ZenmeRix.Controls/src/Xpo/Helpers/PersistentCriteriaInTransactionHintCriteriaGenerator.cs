/*
 * Builds hint criteria for a persistent condition when some classes have been changed in the
 * transaction. The condition is walked with the base eliminator. Any property reached through a
 * changed class becomes Indeterminate; other properties and constant values are cloned unchanged.
 * GetHintCollection expands the condition, derives this hint, and returns either an XPCursor or an
 * eagerly fetched object collection.
 */
using System;
using DevExpress.ZenmeRix.Controls.Data.Filtering;
using DevExpress.ZenmeRix.Controls.Data.Filtering.Helpers;
using DevExpress.ZenmeRix.Controls.Xpo;
using DevExpress.ZenmeRix.Controls.Xpo.Metadata;
using DevExpress.ZenmeRix.Controls.Xpo.Metadata.Helpers;

namespace DevExpress.ZenmeRix.Controls.Xpo.Helpers {
	public class PersistentCriteriaInTransactionHintCriteriaGenerator : UnknownCriteriaEleminatorBase {
		/// <summary>
		/// The classes touched in the transaction. They are passed unchanged into every nested
		/// generator created by ProcessInContext.
		/// </summary>
		readonly System.Collections.ICollection ChangedClassInfos;
		PersistentCriteriaInTransactionHintCriteriaGenerator(XPClassInfo[] upLevels, System.Collections.ICollection changedClassInfos) : base(upLevels) {
			ChangedClassInfos = changedClassInfos;
		}
		protected override ExpandedCriteriaHolder ProcessInContext(XPClassInfo[] upLevels, CriteriaOperator operand) {
			return new PersistentCriteriaInTransactionHintCriteriaGenerator(upLevels, ChangedClassInfos).Process(operand);
		}
		/// <summary>
		/// True when any changed class is the tested class or is assignable to it, for example a
		/// changed subclass of a referenced class.
		/// </summary>
		bool IsClassInfoChanged(XPClassInfo testClassInfo) {
			foreach(XPClassInfo ci in ChangedClassInfos) {
				if(ci.IsAssignableTo(testClassInfo)) return true;
			}
			return false;
		}
		protected override object Visit(OperandProperty theOperand) {
			// In a nested context (more than one level), a change to the class at position 0 makes
			// the property's value uncertain.
			if(UpLevelsClassInfos.Length > 1 && IsClassInfoChanged(UpLevelsClassInfos[0])) {//non-local property
				return ExpandedCriteriaHolder.Indeterminate(theOperand);
			}
			EvaluatorProperty prop = EvaluatorProperty.Create(theOperand);
			// UpDepth selects which enclosing class the property path starts from.
			MemberInfoCollection mpath = new MemberInfoCollection(UpLevelsClassInfos[prop.UpDepth], prop.PropertyPath);
			// Stops before the last member, so only the intermediate reference hops are checked;
			// the final member itself is not.
			for(int i = 0; i < mpath.Count - 1; ++i) {
				if(IsClassInfoChanged(mpath[i].ReferenceType)) {
					return ExpandedCriteriaHolder.Indeterminate(theOperand);
				}
			}
			return new ExpandedCriteriaHolder((CriteriaOperator)theOperand.Clone());
		}
		protected override object Visit(OperandValue theOperand) {
			return new ExpandedCriteriaHolder((CriteriaOperator)theOperand.Clone());
		}

		static CriteriaOperator GetHintCriteria(XPClassInfo objType, System.Collections.ICollection touchedClasses, CriteriaOperator pc) {
			return new PersistentCriteriaInTransactionHintCriteriaGenerator(new XPClassInfo[] { objType }, touchedClasses).Process(pc).ExpandedCriteria;
		}
		/// <summary>
		/// An expansion that is always false yields an empty array without touching storage.
		/// </summary>
		public static System.Collections.ICollection GetHintCollection(Session session, XPClassInfo objType, System.Collections.ICollection touchedClasses, CriteriaOperator condition, bool selectDeleted) {
			ExpandedCriteriaHolder helper = PersistentCriterionExpander.Expand(session, objType, condition);
			if(helper.IsFalse) {
				return new object[0];
			}
			CriteriaOperator pc = helper.ExpandedCriteria;
			CriteriaOperator hintCriteria = GetHintCriteria(objType, touchedClasses, pc);
			// A cursor is returned only when the hint criteria came back null while the expanded
			// criteria did not. Otherwise GetObjects runs the hint criteria eagerly, honouring
			// selectDeleted.
			if(Object.Equals(hintCriteria, null) && (!Object.Equals(pc, hintCriteria))) {
				return new XPCursor(session, objType, hintCriteria) {
					SelectDeleted = selectDeleted
				};
			}
			return session.GetObjects(objType, hintCriteria, null, 0, selectDeleted, false);
		}
	}
}
