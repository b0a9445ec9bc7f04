/*
 * Declares the handler delegate for ChangeEventArgs notifications.
 */
namespace DevExpress.ZenmeRix.Controls.XtraPrinting {
	public delegate void ChangeEventHandler(object sender, ChangeEventArgs e);
}
