using System;
using System.Drawing;

namespace DevExpress.ZenmeRix.Controls.Utils {
	/// <summary>
	/// The style options an appearance's Use flags stand for.
	/// </summary>
	public static class ViewStyleOptions {
		public const StyleOptions UseBackColor = StyleOptions.UseBackColor, UseFont = StyleOptions.UseFont, UseForeColor = StyleOptions.UseForeColor,
			UseImage = StyleOptions.UseImage,
			UseTextOptions = StyleOptions.UseHorzAlignment | StyleOptions.UseVertAlignment | StyleOptions.UseWordWrap | StyleOptions.UseDrawEndEllipsis;
	}
	/// <summary>
	/// Default colors of a painted element.
	/// </summary>
	public class AppearanceDefault {
		Color foreColor, backColor;
		public AppearanceDefault(Color foreColor, Color backColor) {
			this.foreColor = foreColor;
			this.backColor = backColor;
		}
		public Color ForeColor { get { return foreColor; } }
		public Color BackColor { get { return backColor; } }
	}
	/// <summary>
	/// Copies an old style's values that its options use into an appearance.
	/// </summary>
	public static class ViewStyleToAppearance {
		public static void Convert(AppearanceObject appearance, ViewStyle style) {
			StyleOptions o = style.Options;
			if((o & StyleOptions.UseBackColor) != 0) appearance.BackColor = style.BackColor;
			if((o & StyleOptions.UseForeColor) != 0) appearance.ForeColor = style.ForeColor;
			if((o & StyleOptions.UseFont) != 0 && style.Font != null) appearance.Font = style.Font;
			if((o & StyleOptions.UseImage) != 0) appearance.Image = style.Image;
			if((o & StyleOptions.UseHorzAlignment) != 0) appearance.TextOptions.HAlignment = style.HAlignment;
			if((o & StyleOptions.UseVertAlignment) != 0) appearance.TextOptions.VAlignment = style.VAlignment;
			if((o & ViewStyleOptions.UseTextOptions) != 0) appearance.Options.UseTextOptions = true;
		}
	}
}
