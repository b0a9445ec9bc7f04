using System.Drawing;

namespace DevExpress.Skins.Info {
	/// <summary>
	/// The image of a skin element, by name, with how it fills a larger area.
	/// </summary>
	public class SkinImage {
		string imageName;
		Image image;
		Size imageSize = new Size(16, 16);
		SkinImageStretch stretch = SkinImageStretch.Stretch;
		public SkinImage(string imageName) { this.imageName = imageName; }
		public string ImageName { get { return imageName; } }
		public Image Image { get { return image; } set { image = value; } }
		public Size ImageSize { get { return imageSize; } set { imageSize = value; } }
		public SkinImageStretch Stretch { get { return stretch; } set { stretch = value; } }
		/// <summary>
		/// A transparent placeholder for an image whose data is absent.
		/// </summary>
		public static Image CreateBlank(Size size) { return new Bitmap(size.Width, size.Height); }
	}
}
