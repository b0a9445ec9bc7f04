/*
 * Scroll bar hit-test results, plus the pressed or hot-tracked state of each part.
 */
namespace DevExpress.ZenmeRix.Controls.XtraEditors.ViewInfo {
	public enum ScrollBarHitTest { IncButton, DecButton, Thumb, IncArea, DecArea, None }
	public enum ScrollBarState { Normal, IncButtonPressed, DecButtonPressed, ThumbPressed, IncAreaPressed, DecAreaPressed, IncButtonHot, DecButtonHot, ThumbHot }
}
