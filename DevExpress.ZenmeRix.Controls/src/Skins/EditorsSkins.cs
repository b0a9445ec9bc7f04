/*
 * Looks up the editors skin for a look-and-feel and paints skin elements: a SkinElementInfo pairs
 * an element with target bounds, and SkinElementPainter draws the element's image scaled to those
 * bounds.
 */
using System.Drawing;
using DevExpress.Skins;
using DevExpress.ZenmeRix.Controls.LookAndFeel;
using DevExpress.ZenmeRix.Controls.Utils.Drawing;

namespace DevExpress.ZenmeRix.Controls.Skins {
	public class EditorsSkins {
		public static string SkinEditorButton = "EditorButton";
		public static string SkinDateEditClockFace = "DateEditClockFace";
		public static string SkinDateEditClockGlass = "DateEditClockGlass";
		/// <summary>
		/// Asks the default skin manager for the editors product's skin that matches the given
		/// look-and-feel.
		/// </summary>
		public static Skin GetSkin(UserLookAndFeel lookAndFeel) { return DevExpress.Skins.SkinManager.Default.GetSkin(SkinProductId.Editors, lookAndFeel); }
	}
	/// <summary>
	/// A skin element to draw into bounds.
	/// </summary>
	public class SkinElementInfo : ObjectInfoArgs {
		SkinElement element;
		public SkinElementInfo(SkinElement element, Rectangle bounds) {
			this.element = element;
			Bounds = bounds;
		}
		public SkinElement Element { get { return element; } }
	}
	/// <summary>
	/// Draws a skin element's image stretched over its bounds.
	/// </summary>
	public class SkinElementPainter : ObjectPainter {
		/// <summary>
		/// One shared instance serves every caller, since DrawObject keeps nothing between calls.
		/// </summary>
		static SkinElementPainter defaultPainter = new SkinElementPainter();
		public static SkinElementPainter Default { get { return defaultPainter; } }
		public override void DrawObject(ObjectInfoArgs e) {
			SkinElementInfo info = e as SkinElementInfo;
			// Arguments of another type and empty bounds draw nothing instead of failing.
			if(info == null || info.Bounds.IsEmpty) return;
			e.Graphics.DrawImage(info.Element.GetImage(), info.Bounds);
		}
	}
}
