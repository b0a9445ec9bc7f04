/*
 * Declares the handler signature for record validation events; a handler receives the sender and a
 * ValidateRecordEventArgs and returns void.
 */
using DevExpress.ZenmeRix.Controls.Localization;
using DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Rows;
using DevExpress.ZenmeRix.Controls.Data;
using DevExpress.ZenmeRix.Controls.XtraEditors.DXErrorProvider;
using DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Localization;
namespace DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Events {
	public delegate void ValidateRecordEventHandler(object sender, ValidateRecordEventArgs e);
}
