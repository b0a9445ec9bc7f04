/*
 * Declares the void handler signature, sender plus IndexChangedEventArgs, for index change
 * notifications.
 */
using DevExpress.ZenmeRix.Controls.Localization;
using DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Rows;
using DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Localization;
namespace DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Events {
	public delegate void IndexChangedEventHandler(object sender, IndexChangedEventArgs e);
}
