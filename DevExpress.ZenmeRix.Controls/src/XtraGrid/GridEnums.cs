/*
 * Enumerations that choose whether a column filters, groups or sorts by its value, its display
 * text or another listed mode.
 */
namespace DevExpress.ZenmeRix.Controls.XtraGrid {
	public enum ColumnFilterMode {
		Value,
		DisplayText
	}

	public enum ColumnGroupInterval {
		Default,
		Value,
		Date,
		DateMonth,
		DateYear,
		DateRange,
		Alphabetical
	}

	public enum ColumnSortMode {
		Default,
		Value,
		DisplayText,
		Custom
	}
}
