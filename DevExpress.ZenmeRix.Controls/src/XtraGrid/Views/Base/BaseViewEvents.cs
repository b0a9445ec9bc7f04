/*
 * Declares three event handler delegate types: for working out a hint's size, for custom drawing
 * of a hint, and for getting a hint. Each takes the sender plus its matching event-arguments
 * class.
 */
namespace DevExpress.ZenmeRix.Controls.XtraGrid.Views.Base {
	using System.Windows.Forms;
	using System.Drawing.Design;

	using DevExpress.ZenmeRix.Controls.Utils;
	using DevExpress.ZenmeRix.Controls.XtraEditors;

	using DevExpress.ZenmeRix.Controls.Data;

	using DevExpress.ZenmeRix.Controls.XtraGrid.Helpers;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Columns;

	public delegate void BaseCalcHintSizeEventHandler(object sender, BaseCalcHintSizeEventArgs e);
	public delegate void BaseCustomDrawHintEventHandler(object sender, BaseCustomDrawHintEventArgs e);
	public delegate void BaseGetHintEventHandler(object sender, BaseGetHintEventArgs e);
}
