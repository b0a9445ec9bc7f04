/*
 * Enums that choose which split panels show and which panel, if any, is fixed.
 */
using System.Windows.Forms;
using System.Security.Permissions;
namespace DevExpress.ZenmeRix.Controls.XtraEditors {
	public enum SplitPanelVisibility {Both, Panel1, Panel2}
	public enum SplitFixedPanel { None, Panel1, Panel2 }
}
