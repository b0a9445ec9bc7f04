/*
 * Options for drawing a control: WM_PAINT or WM_PRINT, optionally recursive, to a metafile or
 * bitmap.
 */
namespace DevExpress.ZenmeRix.Controls.XtraReports.UI {
	public enum WinControlDrawMethod_Utils { UseWMPaint, UseWMPrint, UseWMPaintRecursive, UseWMPrintRecursive }
	public enum WinControlImageType_Utils { Metafile, Bitmap }
}
