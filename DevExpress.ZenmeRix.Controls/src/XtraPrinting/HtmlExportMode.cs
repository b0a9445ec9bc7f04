/*
 * Chooses how HTML export output is split: a single file, a single file laid out page by page, or
 * several files. The attributes give the enum a type converter and a resource finder for its
 * property names.
 */
using System.ComponentModel;
using DevExpress.ZenmeRix.Controls.Utils;
using System.Drawing.Design;
using DevExpress.ZenmeRix.Controls.Utils.Design;
using DevExpress.ZenmeRix.Controls.Utils.Printing;
using DevExpress.ZenmeRix.Controls.Utils.Drawing;
namespace DevExpress.ZenmeRix.Controls.XtraPrinting {
	[DevExpress.ZenmeRix.Controls.Utils.Design.ResourceFinderAttribute(typeof(DevExpress.ZenmeRix.Controls.Utils.ResFinder), "PropertyNamesRes")]
	[TypeConverter(typeof(EnumTypeConverter))]
	public enum HtmlExportMode {
		SingleFile,
		SingleFilePageByPage,
		DifferentFiles
	}
}
