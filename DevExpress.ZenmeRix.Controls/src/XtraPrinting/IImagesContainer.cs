using System.Drawing;
namespace DevExpress.ZenmeRix.Controls.XtraPrinting {
	public interface IImagesContainer {
		bool ContainsImage(object key);
		Image GetImageByKey(object key);
		/// <summary>
		/// Takes both a key and an image; compare ContainsImage and GetImageByKey, which take only
		/// the key.
		/// </summary>
		Image GetImage(object key, Image image);
	}
}
