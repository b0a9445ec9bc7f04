using System;
using System.Drawing;

namespace DevExpress.ZenmeRix.Controls.Utils.Drawing {
	/// <summary>
	/// A tree's expand/collapse box: Bounds is its client area.
	/// </summary>
	public class OpenCloseButtonInfoArgs : ObjectInfoArgs {
		bool opened;
		AppearanceObject backAppearance;
		public OpenCloseButtonInfoArgs(GraphicsCache cache, Rectangle bounds, bool opened, AppearanceObject backAppearance, ObjectState state) : base(cache, bounds, state) {
			this.opened = opened;
			this.backAppearance = backAppearance;
		}
		public bool Opened { get { return opened; } }
		public AppearanceObject BackAppearance { get { return backAppearance; } }
	}
	/// <summary>
	/// Draws the box with a minus (opened) or plus; a 1-pixel frame and a 1-pixel gap surround the client area.
	/// </summary>
	public class OpenCloseButtonObjectPainter : ObjectPainter {
		public override Rectangle CalcObjectMinBounds(ObjectInfoArgs e) {
			return Rectangle.Inflate(e.Bounds, 2, 2);
		}
		public override void DrawObject(ObjectInfoArgs e) {
			OpenCloseButtonInfoArgs args = (OpenCloseButtonInfoArgs)e;
			Rectangle r = CalcObjectMinBounds(e);
			if(args.BackAppearance != null) args.BackAppearance.FillRectangle(e.Cache, r);
			Pen pen = SystemPens.ControlDarkDark;
			e.Graphics.DrawRectangle(pen, r.X, r.Y, r.Width - 1, r.Height - 1);
			int cx = r.X + r.Width / 2, cy = r.Y + r.Height / 2;
			e.Graphics.DrawLine(pen, e.Bounds.X, cy, e.Bounds.Right - 1, cy);
			if(!args.Opened) e.Graphics.DrawLine(pen, cx, e.Bounds.Y, cx, e.Bounds.Bottom - 1);
		}
	}
}
