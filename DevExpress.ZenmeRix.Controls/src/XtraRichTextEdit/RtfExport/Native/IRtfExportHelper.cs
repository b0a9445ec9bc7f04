/*
 * An RTF exporter queries this helper for font and color indices and blended colors.
 */
using System.Drawing;
namespace DevExpress.ZenmeRix.Controls.XtraRichTextEdit.RtfExport.Native {
	public interface IRtfExportHelper {
		int GetFontNameIndex(string name);
		int DefaultFontIndex { get; }
		int GetColorIndex(Color backColor);
		Color BlendColor(Color color);
	}
}
