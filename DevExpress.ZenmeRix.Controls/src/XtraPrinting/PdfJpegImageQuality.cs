/*
 * JPEG quality levels for PDF export. The underlying integers run 10, 25, 50, 75 and 100, so a
 * cast gives a 0–100 quality number; default(PdfJpegImageQuality) is 0, which names no member.
 */
using System.ComponentModel;
using System.Drawing.Printing;
using DevExpress.ZenmeRix.Controls.Utils;
using System.Drawing.Drawing2D;
using DevExpress.ZenmeRix.Controls.Utils.Design;
namespace DevExpress.ZenmeRix.Controls.XtraPrinting {
	[DevExpress.ZenmeRix.Controls.Utils.Design.ResourceFinderAttribute(typeof(DevExpress.ZenmeRix.Controls.Utils.ResFinder), "PropertyNamesRes")]
	[TypeConverter(typeof(EnumTypeConverter))]
	public enum PdfJpegImageQuality {
		Lowest = 10,
		Low = 25,
		Medium = 50,
		High = 75,
		Highest = 100
	}
}
