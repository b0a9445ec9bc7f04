/*
 * Declares the void handler signature taking the sender and a FocusedRowChangedEventArgs, for
 * focused row change events.
 */
using DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Rows;
using DevExpress.ZenmeRix.Controls.Localization;
using DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Localization;
namespace DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Events {
	public delegate void FocusedRowChangedEventHandler(object sender, FocusedRowChangedEventArgs e);
}
