/*
 * Declares the void handler signature, taking a sender and a CustomDrawSeparatorEventArgs, used
 * for events that let code custom draw separators.
 */
using DevExpress.ZenmeRix.Controls.Localization;
using DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Rows;
using DevExpress.ZenmeRix.Controls.XtraVerticalGrid.ViewInfo;
using DevExpress.ZenmeRix.Controls.Utils.Drawing;
using DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Localization;
namespace DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Events {
	public delegate void CustomDrawSeparatorEventHandler(object sender, CustomDrawSeparatorEventArgs e);
}
