/*
 * Defines the handler signature, sender plus CustomDataEventArgs, for custom data events.
 */
namespace DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Events {
	public delegate void CustomDataEventHandler(object sender, CustomDataEventArgs e);
}
