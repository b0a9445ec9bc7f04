/*
 * Declares the delegate that event handlers for custom drawing of row value cells must match. A
 * handler returns void and receives the object raising the event together with a
 * CustomDrawRowValueCellEventArgs.
 */
using DevExpress.ZenmeRix.Controls.Utils.Drawing;
using DevExpress.ZenmeRix.Controls.XtraEditors.Repository;
using DevExpress.ZenmeRix.Controls.XtraEditors.ViewInfo;
using DevExpress.ZenmeRix.Controls.Localization;
using DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Painters;
using DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Rows;
using DevExpress.ZenmeRix.Controls.XtraVerticalGrid.ViewInfo;
using DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Localization;
namespace DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Events {
	public delegate void CustomDrawRowValueCellEventHandler(object sender, CustomDrawRowValueCellEventArgs e);
}
