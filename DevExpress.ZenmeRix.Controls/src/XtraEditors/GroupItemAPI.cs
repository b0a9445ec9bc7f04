/*
 * Declares the event handler delegate for custom drawing of a group caption.
 */
using System.Windows.Forms;
using System.Drawing.Design;
using System.Design;
using DevExpress.ZenmeRix.Controls.Utils.Drawing;
using DevExpress.ZenmeRix.Controls.Utils.Design;
namespace DevExpress.ZenmeRix.Controls.XtraEditors {
	public delegate void GroupCaptionCustomDrawEventHandler(object sender, GroupCaptionCustomDrawEventArgs e);
}
