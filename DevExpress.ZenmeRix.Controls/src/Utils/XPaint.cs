using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.ZenmeRix.Controls.Utils.Paint {
	/// <summary>
	/// Drawing primitives shared by the painters.
	/// </summary>
	public class XPaint {
		static XPaint graphics = new XPaint();
		public static XPaint Graphics { get { return graphics; } }
		public virtual void DrawFocusRectangle(System.Drawing.Graphics g, Rectangle r, Color foreColor, Color backColor) {
			ControlPaint.DrawFocusRectangle(g, r, foreColor, backColor);
		}
		public virtual void FillRectangle(System.Drawing.Graphics g, Brush brush, Rectangle r) { g.FillRectangle(brush, r); }
	}
	/// <summary>
	/// The primitives for printing: no focus rectangles on paper.
	/// </summary>
	public class XPrintPaint : XPaint {
		public override void DrawFocusRectangle(System.Drawing.Graphics g, Rectangle r, Color foreColor, Color backColor) { }
	}
}
