/*
 * Static helpers for bitmaps and rectangles: copying a screen area from a Graphics into a new
 * bitmap, cloning bitmaps, and shifting, clipping or growing rectangles. None of them keep state.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

namespace Refactor_ReorderAttributes
{
	public class GraphicUtils
	{
		public GraphicUtils()
		{ 
		}
		/// <summary>
		/// Copies rect from gr's device context into a new bitmap of rect's size with BitBlt. Both
		/// HDCs are released after the copy, and the caller owns the returned bitmap and must
		/// dispose it.
		/// </summary>
		public static Bitmap GetBitmapFromGraphics(Graphics gr, Rectangle rect)
		{
			//Create empty Bitmap object with given dimensions
			Bitmap resBitmap = new Bitmap(rect.Width, rect.Height);

			//Create Graphics object based on empty Bitmap
			using (Graphics grBitmap = Graphics.FromImage(resBitmap))
			{
				IntPtr dc = gr.GetHdc();
				IntPtr dcBitmap = grBitmap.GetHdc();
				DevExpress.SolriNex.Win32.NativeMethods.BitBlt((DevExpress.SolriNex.Win32.HDC)dcBitmap, 0, 0, rect.Width, rect.Height, (DevExpress.SolriNex.Win32.HDC)dc, rect.X, rect.Y);
				gr.ReleaseHdc(dc);
				grBitmap.ReleaseHdc(dcBitmap);
			}
			return resBitmap;
		}
		public static Bitmap CopyBitmap(Bitmap bm)
		{
			return CopyBitmap(bm, new Rectangle(0, 0, bm.Width, bm.Height));
		}
		/// <summary>
		/// The clone is always converted to 24-bit RGB, which drops any alpha channel.
		/// </summary>
		public static Bitmap CopyBitmap(Bitmap bm, Rectangle rect)
		{
			Bitmap bitmap = bm.Clone(rect, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
			return bitmap;
		}
		public static Point CorrectPoint(Point correctPoint, int left, int top)
		{
			int pointX = correctPoint.X - left;
			int pointY = correctPoint.Y - top;
			return new Point(pointX, pointY);
		}
		public static Rectangle CorrectRectangle(Rectangle rect, int left, int top)
		{
			Point p = new Point(left, top);
			return CorrectRectangle(rect, p);
		}
		/// <summary>
		/// Moves rect into coordinates relative to p and trims the part that falls left of or above
		/// it. For rect (5, 5, 20, 10) and p (10, 0), x is -5, so the width becomes 15 and x
		/// becomes 0, giving (0, 5, 15, 10).
		/// </summary>
		public static Rectangle CorrectRectangle(Rectangle rect, Point p)
		{
			Size size = rect.Size;
			int x = rect.X - p.X;
			if (x < 0)
			{
				size.Width += x;
				x = 0;
			}
			int y = rect.Y - p.Y;
			if (y < 0)
			{
				size.Height += y;
				y = 0;
			}
			return new Rectangle(new Point(x, y), size);
		}
		public static Rectangle OffsetRect(Rectangle rect, int xValue, int yValue)
		{
			int rectLeft = rect.Left + xValue;
			int rectTop = rect.Top + yValue;
			int rectWidth = rect.Width;
			int rectHeigth = rect.Height;

			return new Rectangle(new Point(rectLeft, rectTop), new Size(rectWidth, rectHeigth));
		}
		/// <summary>
		/// Only the height grows, by value, which may be negative; position and width stay the
		/// same.
		/// </summary>
		public static Rectangle IncRectangleHeight(Rectangle rect, int value)
		{
			int  rectLeft, rectTop, rectWidth, rectHeigth;

			rectLeft = rect.Left;
			rectTop = rect.Top;
			rectWidth = rect.Width;
			rectHeigth = rect.Height + value;
			return new Rectangle(new Point(rectLeft, rectTop), new Size(rectWidth, rectHeigth));
		}

	}
}
