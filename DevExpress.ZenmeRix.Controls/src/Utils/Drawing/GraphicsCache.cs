using System;
using System.Collections;
using System.Drawing;

namespace DevExpress.ZenmeRix.Controls.Utils.Drawing {
	/// <summary>
	/// A Graphics with the pens and brushes it has handed out, kept by color until Dispose.
	/// </summary>
	public class GraphicsCache : IDisposable {
		Graphics graphics;
		Hashtable brushes = new Hashtable(), pens = new Hashtable();
		DevExpress.ZenmeRix.Controls.Utils.Paint.XPaint paint = DevExpress.ZenmeRix.Controls.Utils.Paint.XPaint.Graphics;
		public GraphicsCache(Graphics graphics) { this.graphics = graphics; }
		public Graphics Graphics { get { return graphics; } }
		/// <summary>
		/// The primitives fills go through (a print paint while printing).
		/// </summary>
		public DevExpress.ZenmeRix.Controls.Utils.Paint.XPaint Paint { get { return paint; } set { paint = value; } }
		public Brush GetSolidBrush(Color color) {
			Brush brush = (Brush)brushes[color];
			if(brush == null) brushes[color] = brush = new SolidBrush(color);
			return brush;
		}
		public Pen GetPen(Color color) { return GetPen(color, 1); }
		public Pen GetPen(Color color, int width) {
			string key = color.ToArgb() + ":" + width;
			Pen pen = (Pen)pens[key];
			if(pen == null) pens[key] = pen = new Pen(color, width);
			return pen;
		}
		public void FillRectangle(Brush brush, Rectangle bounds) { paint.FillRectangle(graphics, brush, bounds); }
		public void Dispose() {
			foreach(Brush b in brushes.Values) b.Dispose();
			foreach(Pen p in pens.Values) p.Dispose();
			brushes.Clear();
			pens.Clear();
		}
	}
}
