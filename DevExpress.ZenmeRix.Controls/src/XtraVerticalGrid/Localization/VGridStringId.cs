using DevExpress.ZenmeRix.Controls.Localization;

namespace DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Localization {
	/// <summary>
	/// Identifiers for the vertical grid's localizable interface texts. Members have no explicit
	/// values, so each one's number is its position; inserting or reordering members shifts every
	/// later value, which matters wherever these ids are stored or compared as integers.
	/// </summary>
	public enum VGridStringId {
		/// <summary>
		/// Gets the RowCustomizationText string.
		/// </summary>
		RowCustomizationText,
		/// <summary>
		/// Gets the RowCustomizationNewCategoryFormText string.
		/// </summary>
		RowCustomizationNewCategoryFormText,
		/// <summary>
		/// Gets the RowCustomizationNewCategoryFormLabelText string.
		/// </summary>
		RowCustomizationNewCategoryFormLabelText,
		/// <summary>
		/// Gets the RowCustomizationNewCategoryText string.
		/// </summary>
		RowCustomizationNewCategoryText,
		/// <summary>
		/// Gets the RowCustomizationDeleteCategoryText string.
		/// </summary>
		RowCustomizationDeleteCategoryText,
		/// <summary>
		/// Gets the RowCustomizationTabPageCategoriesText string.
		/// </summary>
		RowCustomizationTabPageCategoriesText,
		/// <summary>
		/// Gets the RowCustomizationTabPageRowsText string.
		/// </summary>
		RowCustomizationTabPageRowsText,
		/// <summary>
		/// Gets the InvalidRecordExceptionText string.
		/// </summary>
		InvalidRecordExceptionText,
		/// <summary>
		/// Gets the StyleCreatorName string.
		/// </summary>
		StyleCreatorName
	}
}
