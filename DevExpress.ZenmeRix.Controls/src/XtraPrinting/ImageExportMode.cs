/*
 * Chooses how image export output is split: a single file, a single file page by page, or several
 * files. Design-time display goes through EnumTypeConverter.
 */
using System.ComponentModel;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.ZenmeRix.Controls.XtraReports.UI;
using DevExpress.ZenmeRix.Controls.Utils.Design;
namespace DevExpress.ZenmeRix.Controls.XtraPrinting {
	[DevExpress.ZenmeRix.Controls.Utils.Design.ResourceFinderAttribute(typeof(DevExpress.ZenmeRix.Controls.Utils.ResFinder), "PropertyNamesRes")]
	[TypeConverter(typeof(EnumTypeConverter))]
	public enum ImageExportMode {
		SingleFile,
		SingleFilePageByPage,
		DifferentFiles
	}
}
