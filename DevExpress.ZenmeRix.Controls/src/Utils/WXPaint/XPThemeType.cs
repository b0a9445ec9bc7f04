/*
 * Lists Windows XP visual style color schemes; Unknown is the default value.
 */
namespace DevExpress.ZenmeRix.Controls.Utils.WXPaint {
	public enum XPThemeType { Unknown, NormalColor, Homestead, Metallic }
}
