/*
 * Flag set of border sides combined by bitwise OR; for example Top|Left is 0x5.
 */
using System;
using DevExpress.ZenmeRix.Controls.Utils.Design;
using System.Drawing.Design;
namespace DevExpress.ZenmeRix.Controls.XtraReports.UI {
	[Serializable, Flags]
	public enum XRBorderSide_Utils {
		None = 0x0000,
		Top = 0x0001,
		Bottom = 0x0002,
		Left = 0x0004,
		Right = 0x0008,
	}
}
