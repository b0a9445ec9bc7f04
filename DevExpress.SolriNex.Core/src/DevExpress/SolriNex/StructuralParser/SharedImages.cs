/*
 * Supplies 16 by 16 icons cut from three embedded bitmap strips: a color set, a blue set and a
 * white set. Each strip becomes an image list on first use and is cached in a static field. Draw
 * paints from the selected list, which is color unless UseMonochromeImages switched it to blue;
 * HighlightDraw always uses the white set. Drawing skips icons whose corners are all clipped and
 * trims hidden columns on the left before painting.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

using CR_Diagnostics = DevExpress.SolriNex.Diagnostics;

namespace DevExpress.SolriNex.StructuralParser
{
	public sealed class SharedImages
	{
		private SharedImages()
		{
		}

		const string RES_BASE_NAME = "DevExpress.SolriNex.StructuralParser.Images.";

		const string RES_SOURCEMODEL = "SourceModel.bmp";
		const string RES_SOURCEMODELBLUE = "SourceModelBlue.bmp";
		const string RES_SOURCEMODELWHITE = "SourceModelWhite.bmp";

		private static ImageList _SelectedImageList;
		private static ImageList _SourceModel;
		private static ImageList _SourceModelBlue;
		private static ImageList _SourceModelWhite;

		/// <summary>
		/// The strip is cut into 16-pixel-wide tiles from the left, so a 48-pixel-wide bitmap
		/// yields three images and leftover columns are dropped; lime pixels are treated as
		/// transparent.
		/// </summary>
		private static ImageList CreateImageList(string resourceName)
		{
			ImageList list = new ImageList();
			list.ColorDepth = ColorDepth.Depth32Bit;
			list.ImageSize = new Size(16, 16);
			list.TransparentColor = Color.Lime;
			using(Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(RES_BASE_NAME + resourceName))
			{
				using(Bitmap bitmap = new Bitmap(stream))
				{
					int count = bitmap.Width / 16;
					for(int i = 0; i < count; i++)
						list.Images.Add(bitmap.Clone(new Rectangle(i * 16, 0, 16, 16), PixelFormat.Format32bppRgb));
				}
			}
			return list;
		}

		/// <summary>
		/// Tests only the four corners of the 16 by 16 box, so an icon counts as visible if any
		/// corner lies in the clip region.
		/// </summary>
		private static bool IsImageVisible(Graphics graphics, int x, int y)
		{
			return graphics.IsVisible(x, y)
				|| graphics.IsVisible(x + 16, y + 16)
				|| graphics.IsVisible(x + 16, y)
				|| graphics.IsVisible(x, y + 16);
		}

		private static void Draw(Graphics graphics, int x, int y, ImageList imageList, int imageIndex)
		{
			Bitmap bitmap = (Bitmap)imageList.Images[imageIndex];

			// x, y, width, height
			int ix = 0;
			int iw = bitmap.Width;
			int ih = bitmap.Height;

			int px = x;
			int py = y;
			int pw = px + iw;
			int ph = py + ih;

			int nix = ix;
			int niw = iw;
			bool isVisible = false;
			// Rows are scanned top down, and in each row columns are counted left to right until
			// the first visible pixel. The first row with a visible pixel decides the crop: four
			// hidden columns in a 16-wide icon give nix 4 and niw 12. Rows with no visible pixel
			// reset the counters.
			for(int dy = py; dy < ph; dy++)
			{
				for(int dx = px; dx < pw; dx++)
				{
					if(graphics.IsVisible(dx, dy))
					{
						isVisible = true;
						break;
					}
					else
					{
						nix++;
						niw--;
					}
				}
				if(isVisible)
					break;
				else
				{
					nix = ix;
					niw = iw;
				}
			}
			if(!isVisible)
				return;
			ix = nix;
			iw = niw;
			px += ix;
			// Nothing is drawn when the hidden part is at least as wide as the rest; for example,
			// ix 8 and iw 8 return early.
			if((iw <= 0) || (ix >= iw))
				return;
			try
			{
				using(Bitmap cropedBitmap = bitmap.Clone(new Rectangle(ix, 0, iw, ih), bitmap.PixelFormat))
				{
					graphics.DrawImage(cropedBitmap, px, y);
				}
			}
			catch(OutOfMemoryException)
			{
				// A failed crop is logged with the crop rectangle, and the icon is skipped.
				CR_Diagnostics.UserInterface.Log.SendError("Error creating clipped bitmap. X = {0}, Y = {1}, Width = {2}, Height = {3}", ix, 0, iw, ih);
			}
		}

		private static ImageList SourceModel
		{
			get
			{
				if(_SourceModel == null)
				{
					_SourceModel = CreateImageList(RES_SOURCEMODEL);
				}
				return _SourceModel;
			}
		}
		private static ImageList SourceModelBlue
		{
			get
			{
				if(_SourceModelBlue == null)
				{
					_SourceModelBlue = CreateImageList(RES_SOURCEMODELBLUE);
				}
				return _SourceModelBlue;
			}
		}
		private static ImageList SourceModelWhite
		{
			get
			{
				if(_SourceModelWhite == null)
				{
					_SourceModelWhite = CreateImageList(RES_SOURCEMODELWHITE);
				}
				return _SourceModelWhite;
			}
		}

		public static void Draw(Graphics graphics, int x, int y, int imageIndex)
		{
			if(IsImageVisible(graphics, x, y))
			{
				Draw(graphics, x, y, SharedImages.List, imageIndex);
			}
		}
		public static void HighlightDraw(Graphics graphics, int x, int y, int imageIndex)
		{
			if(IsImageVisible(graphics, x, y))
			{
				Draw(graphics, x, y, SharedImages.HighlightList, imageIndex);
			}
		}

		/// <summary>
		/// Builds all three lists at once; otherwise the lazy properties build each one on first
		/// access.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static void PrepareImages()
		{
			_SourceModel = CreateImageList(RES_SOURCEMODEL);
			_SourceModelBlue = CreateImageList(RES_SOURCEMODELBLUE);
			_SourceModelWhite = CreateImageList(RES_SOURCEMODELWHITE);
		}
		public static void UseColorImages()
		{
			_SelectedImageList = SharedImages.SourceModel;
		}
		public static void UseMonochromeImages()
		{
			_SelectedImageList = SharedImages.SourceModelBlue;
		}

		public static ImageList List
		{
			get
			{
				if(_SelectedImageList == null)
				{
					_SelectedImageList = SharedImages.SourceModel;
				}
				return _SelectedImageList;
			}
		}

		public static ImageList HighlightList
		{
			get
			{
				return SharedImages.SourceModelWhite;
			}
		}
	}
}
