using System;
using System.Drawing;

namespace DevExpress.ZenmeRix.Controls.Utils {
	public static class AppearanceHelper {
		/// <summary>
		/// Fills destination from a list of appearances in priority order: for each value, the
		/// first appearance that uses it gives it.
		/// </summary>
		public static void Combine(AppearanceObject destination, AppearanceObject[] appearances) {
			AppearanceObject result = new AppearanceObject();
			for(int i = appearances.Length - 1; i >= 0; i--) {
				AppearanceObject app = appearances[i];
				if(app == null) continue;
				AppearanceOptions o = app.Options;
				if(o.UseBackColor) { result.BackColor = app.BackColor; result.BackColor2 = app.BackColor2; }
				if(o.UseForeColor) result.ForeColor = app.ForeColor;
				if(o.UseBorderColor) result.BorderColor = app.BorderColor;
				if(o.UseFont) result.Font = app.Font;
				if(o.UseImage) result.Image = app.Image;
				if(o.UseTextOptions) {
					result.TextOptions.Assign(app.TextOptions);
					result.Options.UseTextOptions = true;
				}
			}
			destination.Assign(result);
		}
	}
	public static class MemoryUtils {
		/// <summary>
		/// A copy of array with count empty places at its head.
		/// </summary>
		public static T[] IncreazeFromHead<T>(T[] array, int count) {
			T[] result = new T[array.Length + count];
			Array.Copy(array, 0, result, count, array.Length);
			return result;
		}
	}
}
