/*
 * Declares the delegate type that handlers of cell value change notifications must match,
 * receiving the sender object and a CellValueChangedEventArgs instance.
 */
using DevExpress.ZenmeRix.Controls.XtraEditors.Repository;
using DevExpress.ZenmeRix.Controls.Localization;
using DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Rows;
using DevExpress.ZenmeRix.Controls.XtraVerticalGrid.ViewInfo;
using DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Localization;
namespace DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Events {
	public delegate void CellValueChangedEventHandler(object sender, CellValueChangedEventArgs e);
}
