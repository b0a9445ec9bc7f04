/*
 * Declares the delegate that handlers of invalid record exception events must match, receiving the
 * sender and an InvalidRecordExceptionEventArgs and returning nothing.
 */
using DevExpress.ZenmeRix.Controls.XtraEditors.Repository;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.Localization;
using DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Rows;
using DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Localization;
namespace DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Events {
	public delegate void InvalidRecordExceptionEventHandler(object sender, InvalidRecordExceptionEventArgs e);
}
