/*
 * Declares the interfaces for printed bricks and scriptable objects, and converts lengths between
 * graphics units. GraphicsDpi maps a GraphicsUnit to how many of that unit fit in an inch, and
 * GraphicsUnitConverter rescales a value by the ratio of two such counts.
 */
using System;
using System.Collections;
using System.Drawing;

namespace DevExpress.ZenmeRix.Controls.XtraPrinting {
	/// <summary>
	/// A printed piece of a page.
	/// </summary>
	public interface IBrick {
		void Draw(Graphics g, RectangleF rect);
		Hashtable GetProperties();
		void SetProperties(Hashtable properties);
		void SetProperties(object[,] properties);
	}
	/// <summary>
	/// Named properties and methods of a brick, for scripting.
	/// </summary>
	public interface IAccessible {
		object GetProperty(string name);
		void SetProperty(string name, object value);
		object InvokeMethod(string name, object[] args);
	}
	/// <summary>
	/// Units per inch of each graphics unit (a screen's display unit is its pixel).
	/// </summary>
	public static class GraphicsDpi {
		public const float Display = 96f, Inch = 1f, Document = 300f, Millimeter = 25.4f, Pixel = 96f, Point = 72f;
		/// <summary>
		/// World, and any other unit not listed here, falls to the default, which gives the pixel
		/// count of 96.
		/// </summary>
		public static float GetGraphicsDpi(GraphicsUnit unit) {
			switch(unit) {
				case GraphicsUnit.Inch: return Inch;
				case GraphicsUnit.Document: return Document;
				case GraphicsUnit.Millimeter: return Millimeter;
				case GraphicsUnit.Point: return Point;
				case GraphicsUnit.Display: return Display;
				default: return Pixel;
			}
		}
	}
	public static class GraphicsUnitConverter {
		/// <summary>
		/// Multiplies before dividing, so 72 points in document units is 72 * 300 / 72 = 300; a
		/// fromDpi of 0 gives infinity or NaN under float rules.
		/// </summary>
		public static float Convert(float value, float fromDpi, float toDpi) { return value * toDpi / fromDpi; }
		public static float Convert(float value, GraphicsUnit from, GraphicsUnit to) {
			return Convert(value, GraphicsDpi.GetGraphicsDpi(from), GraphicsDpi.GetGraphicsDpi(to));
		}
		public static PointF Convert(PointF p, float fromDpi, float toDpi) { return new PointF(Convert(p.X, fromDpi, toDpi), Convert(p.Y, fromDpi, toDpi)); }
		public static SizeF Convert(SizeF s, float fromDpi, float toDpi) { return new SizeF(Convert(s.Width, fromDpi, toDpi), Convert(s.Height, fromDpi, toDpi)); }
		/// <summary>
		/// Location and size are scaled with the same ratio, so the rectangle keeps its
		/// proportions.
		/// </summary>
		public static RectangleF Convert(RectangleF r, float fromDpi, float toDpi) { return new RectangleF(Convert(r.Location, fromDpi, toDpi), Convert(r.Size, fromDpi, toDpi)); }
	}
}
