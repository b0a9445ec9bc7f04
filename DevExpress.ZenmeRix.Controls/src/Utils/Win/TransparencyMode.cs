/*
 * Declares two color-key transparency modes: transparent or opaque.
 */
using DevExpress.ZenmeRix.Controls.Utils.WXPaint;
namespace DevExpress.ZenmeRix.Controls.Utils.Win {
	public enum TransparencyMode {
		ColorKeyTransparent,
		ColorKeyOpaque,
	}
}
