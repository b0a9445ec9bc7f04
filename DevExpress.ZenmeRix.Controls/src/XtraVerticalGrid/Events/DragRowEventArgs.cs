/*
 * Declares the handler signature, sender plus DragRowEventArgs, for row drag processing.
 */
namespace DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Events {
	public delegate void ProcessDragRowEventHandler(object sender, DragRowEventArgs e);
}
