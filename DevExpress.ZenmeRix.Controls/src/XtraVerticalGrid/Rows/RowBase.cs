/*
 * Declares three row enums: which kind of filter applies, how a separator is shown, and the sort
 * direction.
 */
using System;
using System.ComponentModel.Design;
using DevExpress.ZenmeRix.Controls.Data;
using DevExpress.ZenmeRix.Controls.Data.Filtering.Helpers;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.ZenmeRix.Controls.ViewInfo;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;
using DevExpress.ZenmeRix.Controls.XtraEditors.Repository;
using DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Data;
using DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Scrolling;
using DevExpress.ZenmeRix.Controls.XtraVerticalGrid.ViewInfo;
using DevExpress.ZenmeRix.Controls.XtraEditors;

namespace DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Rows {
	public enum RowFilterType { None, Custom, Value }
	/// <summary>
	/// None is not listed first, so a default-initialized SeparatorKind equals VertLine rather than
	/// None.
	/// </summary>
	public enum SeparatorKind {  VertLine, String, None }
	public enum RowSortOrder { None, Ascending, Descending }
}
