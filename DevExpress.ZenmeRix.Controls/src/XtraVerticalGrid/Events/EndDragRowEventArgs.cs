/*
 * Declares the delegate that handlers of end-of-row-drag events match: sender plus
 * EndDragRowEventArgs, void return.
 */
using DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Rows;
using DevExpress.ZenmeRix.Controls.XtraVerticalGrid.ViewInfo;
using DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Localization;
namespace DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Events {
	public delegate void EndDragRowEventHandler(object sender, EndDragRowEventArgs e);
}
