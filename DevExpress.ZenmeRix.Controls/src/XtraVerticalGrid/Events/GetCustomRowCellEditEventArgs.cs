/*
 * Declares the delegate that handlers choosing a custom editor for a row cell must match; they
 * receive the sender and a GetCustomRowCellEditEventArgs and return void.
 */
using DevExpress.ZenmeRix.Controls.Localization;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Controls.XtraEditors.Repository;
using DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Rows;
using DevExpress.ZenmeRix.Controls.Data;
using DevExpress.ZenmeRix.Controls.Utils;
namespace DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Events {
	public delegate void GetCustomRowCellEditEventHandler(object sender, GetCustomRowCellEditEventArgs e);
}
