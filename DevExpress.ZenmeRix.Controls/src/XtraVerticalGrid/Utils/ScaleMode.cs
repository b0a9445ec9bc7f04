/*
 * Declares two scale modes; Truncate, listed first, is the default value.
 */
namespace DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Utils {
	public enum ScaleMode { Truncate, Add }
}
