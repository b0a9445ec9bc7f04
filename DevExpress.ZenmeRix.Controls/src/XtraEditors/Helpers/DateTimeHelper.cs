/*
 * Clamps a date-time into a range, treating a DateTime.MinValue maximum as no upper bound.
 */
using System;

namespace DevExpress.ZenmeRix.Controls.XtraEditors.Helpers {
    public sealed class DateTimeHelper {
        DateTimeHelper() { }
        static DateTime AssignDatePart(DateTime target, DateTime source) {
            return new DateTime(source.Year, source.Month, source.Day, target.Hour, target.Minute,
                target.Second, target.Millisecond);
        }
        /// <summary>
        /// The date part is clamped first and the time is kept. For example, day 5 at 10:00 with a
        /// minimum of day 10 at 12:00 becomes day 10 at 10:00. That is still below the minimum, so
        /// the minimum is returned.
        /// </summary>
        public static DateTime FitDateTime(DateTime value, DateTime minValue, DateTime maxValue) {
            if(value.Date < minValue.Date) value = AssignDatePart(value, minValue);
            if(maxValue != DateTime.MinValue && value.Date > maxValue.Date) value = AssignDatePart(value, maxValue);
            if(value < minValue) value = minValue;
            if(maxValue != DateTime.MinValue && value > maxValue) value = maxValue;
            return value;
        }
    }
}
