/*
 * Wraps an expanded filter criteria with a three-way outcome. A null criteria means always true,
 * the fixed 1 == 2 comparison means always false, and a non-null cause string marks a result that
 * must be evaluated later. Indeterminate holders also carry null criteria, so IsTrue is true for
 * them as well; callers must check RequiresPostProcessing first.
 */
using DevExpress.ZenmeRix.Controls.Data.Filtering;
using System;
namespace DevExpress.ZenmeRix.Controls.Xpo.Helpers
{
    public class ExpandedCriteriaHolder
    {
        /// <summary>
        /// A comparison of two unequal constants, so it never matches; IsFalse tests against it
        /// with Object.Equals.
        /// </summary>
        public readonly static CriteriaOperator AlwaysFalseCriteria = new OperandValue(1) == new OperandValue(2);
        private readonly static CriteriaOperator NullOperandValue = new OperandValue(null);
        public readonly CriteriaOperator ExpandedCriteria;
        public readonly string PostProcessingCause;
        /// <summary>
        /// Any non-null cause counts, including the empty string.
        /// </summary>
        public bool RequiresPostProcessing
        {
            get { return PostProcessingCause != null; }
        }
        public ExpandedCriteriaHolder(CriteriaOperator expandedCriteria) : this(expandedCriteria, null) { }
        public ExpandedCriteriaHolder(CriteriaOperator expandedCriteria, string postProcessingCause)
        {
            this.ExpandedCriteria = expandedCriteria;
            this.PostProcessingCause = postProcessingCause;
        }
        public bool IsTrue
        {
            get { return Object.ReferenceEquals(ExpandedCriteria, null); }
        }
        public bool IsFalse
        {
            get { return Object.Equals(ExpandedCriteria, AlwaysFalseCriteria); }
        }
        public bool IsNullValue
        {
            get { return Object.Equals(ExpandedCriteria, NullOperandValue); }
        }

        public static readonly ExpandedCriteriaHolder True = new ExpandedCriteriaHolder(null);
        public static readonly ExpandedCriteriaHolder False = new ExpandedCriteriaHolder(AlwaysFalseCriteria);
        public static ExpandedCriteriaHolder Indeterminate(string causeProperty)
        {
            return new ExpandedCriteriaHolder(null, causeProperty);
        }
        public static ExpandedCriteriaHolder Indeterminate(OperandProperty indeterminateProperty)
        {
            // A null property name becomes the empty string, so RequiresPostProcessing still
            // reports true.
            return Indeterminate(indeterminateProperty.PropertyName ?? string.Empty);
        }
    }
}
