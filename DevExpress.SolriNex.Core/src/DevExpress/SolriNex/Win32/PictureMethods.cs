using System;
using System.Drawing;

namespace DevExpress.SolriNex.Win32
{
	public sealed partial class NativeMethods
	{
		/// <summary>
		/// An OLE picture of the bitmap (OleCreatePictureIndirect, written in managed code: ole32 is
		/// absent under Mono on Linux). The picture owns a copy of the bitmap and a real bitmap handle.
		/// </summary>
		public static stdole.StdPicture OleCreatePictureIndirect(Bitmap bmp)
		{
			if (bmp == null)
				throw new ArgumentNullException("bmp");
			return new BitmapPicture(bmp);
		}

		sealed class BitmapPicture : stdole.StdPicture
		{
			const short PICTYPE_NONE = 0;
			const short PICTYPE_BITMAP = 1;
			readonly Bitmap _Bitmap;
			readonly IntPtr _Handle;

			public BitmapPicture(Bitmap bmp)
			{
				_Bitmap = new Bitmap(bmp);
				_Handle = _Bitmap.GetHbitmap();
			}
			/// <summary>The handle fits the picture's 32-bit Handle only on a 32-bit process; else the
			/// picture tells that it holds none (PICTYPE_NONE).</summary>
			bool HandleFits { get { long h = _Handle.ToInt64(); return h >= int.MinValue && h <= int.MaxValue; } }
			public int Handle { get { return HandleFits ? (int)_Handle.ToInt64() : 0; } }
			public int hPal { get { return 0; } set { } }
			public short Type { get { return HandleFits ? PICTYPE_BITMAP : PICTYPE_NONE; } }
			/// <summary>HIMETRIC units, as OLE pictures give them (96 dpi).</summary>
			public int Width { get { return _Bitmap.Width * 2540 / 96; } }
			public int Height { get { return _Bitmap.Height * 2540 / 96; } }
			public void Render(int hdc, int x, int y, int cx, int cy, int xSrc, int ySrc, int cxSrc, int cySrc, IntPtr prcWBounds)
			{
				throw new NotImplementedException();
			}
		}
	}
}
