/*
 * Copies legacy view styles into appearance objects. Properties whose Use flag is off are reset to
 * their empty defaults, and appearances that already hold serializable settings are left alone.
 */
namespace DevExpress.ZenmeRix.Controls.XtraTreeList.ViewInfo {
	using System.Drawing;
	using DevExpress.ZenmeRix.Controls.Utils;
	
	public class AppearanceConverter {
		public static void ConvertAppearance(ViewStyle style, AppearanceObject destinationAppearance) {
			// A null style leaves the destination untouched.
			if(style == null) return;
			ViewStyleToAppearance.Convert(destinationAppearance, style);
			// After the full copy, each property whose Use option bit is clear is reset: colors to
			// Color.Empty, the font to the default font, horizontal alignment to Default.
			if((style.Options & ViewStyleOptions.UseBackColor) == 0)
				destinationAppearance.BackColor = Color.Empty;
			if((style.Options & ViewStyleOptions.UseFont) == 0)
				destinationAppearance.Font = AppearanceObject.DefaultFont;
			if((style.Options & ViewStyleOptions.UseForeColor) == 0)
				destinationAppearance.ForeColor = Color.Empty;
			if((style.Options & ViewStyleOptions.UseTextOptions) == 0)
				destinationAppearance.TextOptions.HAlignment = HorzAlignment.Default;
		}
		public static void ConvertAppearances(ViewStyleHashtable styles, TreeListBaseAppearanceCollection destinationAppearance) {
			foreach(System.Collections.DictionaryEntry de in styles) {
				AppearanceObject ao = destinationAppearance.GetAppearance(de.Key.ToString());
				// Converts an entry only when no appearance exists for its key or the existing one
				// has nothing to serialize. A value that is not a ViewStyle arrives as null.
				if(ao == null || !ao.ShouldSerialize())
					destinationAppearance.Convert(de.Key.ToString(), de.Value as ViewStyle,
						AppearanceName.GetStyleDefaultsByName(de.Key.ToString()));
			}
		}
	}
}
