/*
 * Byte-backed border placement values 1, 2 and 4; zero, the default, names no member.
 */
using System.Drawing.Design;
using DevExpress.ZenmeRix.Controls.Utils.Printing;
using DevExpress.ZenmeRix.Controls.Utils.Design;
namespace DevExpress.ZenmeRix.Controls.XtraPrinting {
	public enum BrickBorderStyle : byte {
		Inset = 1,
		Outset = 2,
		Center = 4
	}
}
