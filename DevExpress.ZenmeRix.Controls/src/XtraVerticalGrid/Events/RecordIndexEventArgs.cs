/*
 * Declares the handler signature, sender plus RecordIndexEventArgs, for record index events.
 */
using DevExpress.ZenmeRix.Controls.Localization;
using DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Localization;
namespace DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Events {
	public delegate void RecordIndexEventHandler(object sender, RecordIndexEventArgs e);
}
