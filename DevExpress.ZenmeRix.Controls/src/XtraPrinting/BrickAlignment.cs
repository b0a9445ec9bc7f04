/*
 * Byte-backed alignment values; Near, Center and Far are separate bits 1, 2 and 4, and None is 0.
 */
using System.Drawing.Design;
using DevExpress.ZenmeRix.Controls.Utils.Design;
using DevExpress.ZenmeRix.Controls.Utils.Printing;
using DevExpress.ZenmeRix.Controls.Utils;
namespace DevExpress.ZenmeRix.Controls.XtraPrinting {
	public enum BrickAlignment : byte {
		None = 0,
		Near = 1,
		Center = 2,
		Far = 4
	}
}
