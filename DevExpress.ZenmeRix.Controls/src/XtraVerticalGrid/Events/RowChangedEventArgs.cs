/*
 * Declares the void delegate that row changed handlers match, taking the sender and a
 * RowChangedEventArgs.
 */
using DevExpress.ZenmeRix.Controls.Localization;
using DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Rows;
using DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Localization;
namespace DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Events {
	public delegate void RowChangedEventHandler(object sender, RowChangedEventArgs e);
}
