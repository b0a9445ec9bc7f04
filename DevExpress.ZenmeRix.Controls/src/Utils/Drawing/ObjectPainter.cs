using System;
using System.Drawing;

namespace DevExpress.ZenmeRix.Controls.Utils.Drawing {
	public enum ObjectState { Normal = 0, Hot = 1, Pressed = 2, Disabled = 4, Selected = 8 }
	/// <summary>
	/// What a painter draws: bounds, state and the cache to draw on.
	/// </summary>
	public class ObjectInfoArgs {
		GraphicsCache cache;
		Rectangle bounds;
		ObjectState state;
		public ObjectInfoArgs() { }
		public ObjectInfoArgs(GraphicsCache cache, Rectangle bounds, ObjectState state) {
			this.cache = cache;
			this.bounds = bounds;
			this.state = state;
		}
		public GraphicsCache Cache { get { return cache; } set { cache = value; } }
		public Graphics Graphics { get { return cache == null ? null : cache.Graphics; } }
		public Rectangle Bounds { get { return bounds; } set { bounds = value; } }
		public ObjectState State { get { return state; } set { state = value; } }
	}
	public class ObjectPainter {
		public virtual void DrawObject(ObjectInfoArgs e) { }
		public virtual Rectangle CalcObjectMinBounds(ObjectInfoArgs e) { return e.Bounds; }
		/// <summary>
		/// Draws e with the painter on the given cache.
		/// </summary>
		public static void DrawObject(GraphicsCache cache, ObjectPainter painter, ObjectInfoArgs e) {
			if(e == null) return;
			GraphicsCache prev = e.Cache;
			e.Cache = cache;
			try { painter.DrawObject(e); } finally { e.Cache = prev; }
		}
	}
	/// <summary>
	/// A Graphics for measuring when no paint Graphics is at hand; nested Add/Release pairs share one.
	/// </summary>
	public class GraphicsInfo {
		Bitmap bitmap;
		Graphics graphics;
		int count;
		public Graphics AddGraphics(Graphics g) {
			if(count++ == 0) {
				if(g == null) {
					bitmap = new Bitmap(1, 1);
					g = Graphics.FromImage(bitmap);
				}
				graphics = g;
			}
			return graphics;
		}
		public void ReleaseGraphics() {
			if(--count > 0) return;
			if(bitmap != null) {
				graphics.Dispose();
				bitmap.Dispose();
				bitmap = null;
			}
			graphics = null;
		}
	}
	/// <summary>
	/// A bitmap and a Graphics drawing on it.
	/// </summary>
	public class BitmapGraphicsHelper : IDisposable {
		Bitmap bitmap;
		Graphics graphics;
		public BitmapGraphicsHelper(int width, int height) {
			bitmap = new Bitmap(Math.Max(1, width), Math.Max(1, height));
			graphics = Graphics.FromImage(bitmap);
		}
		public Bitmap Bitmap { get { return bitmap; } }
		public Graphics Graphics { get { return graphics; } }
		/// <summary>
		/// A copy of the bitmap that stays valid after Dispose.
		/// </summary>
		public Bitmap MemSafeBitmap { get { return new Bitmap(bitmap); } }
		public void Dispose() {
			graphics.Dispose();
			bitmap.Dispose();
		}
	}
}
