/*
 * Declares the void delegate that row changing handlers match, taking the sender and a
 * RowChangingEventArgs.
 */
using DevExpress.ZenmeRix.Controls.Localization;
using DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Rows;
using DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Localization;
namespace DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Events {
	public delegate void RowChangingEventHandler(object sender, RowChangingEventArgs e);
}
