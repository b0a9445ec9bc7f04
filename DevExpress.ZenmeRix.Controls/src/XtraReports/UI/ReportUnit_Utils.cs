/*
 * Measurement units: hundredths of an inch or tenths of a millimeter.
 */
using System.Drawing.Design;
using System.Drawing.Printing;
namespace DevExpress.ZenmeRix.Controls.XtraReports.UI {
	public enum ReportUnit_Utils {
		HundredthsOfAnInch,
		TenthsOfAMillimeter
	}
}
