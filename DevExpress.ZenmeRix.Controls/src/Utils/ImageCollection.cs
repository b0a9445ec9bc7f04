using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;

namespace DevExpress.ZenmeRix.Controls.Utils {
	public class ImageCollectionImages : CollectionBase {
		public Image this[int index] { get { return (Image)List[index]; } }
		public int Add(Image image) { return AddCore(image); }
		protected internal int AddCore(Image image) { return List.Add(image); }
	}
	/// <summary>
	/// A list of images of one size; its design-time form is an ImageCollectionStreamer.
	/// </summary>
	public class ImageCollection : Component {
		Size imageSize = new Size(16, 16);
		ImageCollectionImages images = new ImageCollectionImages();
		public Size ImageSize { get { return imageSize; } set { imageSize = value; } }
		public ImageCollectionImages Images { get { return images; } }
		/// <summary>
		/// The image size of an ImageList or ImageCollection; anything else has no images.
		/// </summary>
		public static Size GetImageListSize(object images) {
			System.Windows.Forms.ImageList list = images as System.Windows.Forms.ImageList;
			if(list != null) return list.ImageSize;
			ImageCollection collection = images as ImageCollection;
			return collection == null ? Size.Empty : collection.ImageSize;
		}
	}
}
