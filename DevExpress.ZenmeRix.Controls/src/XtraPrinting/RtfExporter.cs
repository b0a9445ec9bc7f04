/*
 * Declares RTF export modes, either a single file or a single file page by page, and a visual
 * brick contract whose content is read and set as an RTF string.
 */
using System.ComponentModel;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.ZenmeRix.Controls.Utils.Design;
namespace DevExpress.ZenmeRix.Controls.XtraPrinting {
	[DevExpress.ZenmeRix.Controls.Utils.Design.ResourceFinderAttribute(typeof(DevExpress.ZenmeRix.Controls.Utils.ResFinder), "PropertyNamesRes")]
	[TypeConverter(typeof(EnumTypeConverter))]
	public enum RtfExportMode {
		SingleFile,
		SingleFilePageByPage
	}
	#region RtfText Brick
	public interface IRichTextBrick : IVisualBrick {
		string RtfText { get; set; }
	}
	#endregion
}
