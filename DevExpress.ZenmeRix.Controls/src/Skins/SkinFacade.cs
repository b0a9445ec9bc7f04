using System.Drawing;
using System.IO;
using System.Reflection;
using DevExpress.Skins;
using DevExpress.Skins.Info;

namespace DevExpress.ZenmeRix.Controls.Skins {
	/// <summary>
	/// The skin manager under the name the control library imports.
	/// </summary>
	public static class SkinManager {
		public static DevExpress.Skins.SkinManager Default { get { return DevExpress.Skins.SkinManager.Default; } }
	}
	/// <summary>
	/// A skin whose images are resources named resourcePrefix + skin name + "." + image name
	/// (".png") in the given assembly, or come from the image loader when one is given. Images that
	/// are absent are blank placeholders.
	/// </summary>
	public class SkinBlobXmlCreator : SkinCreator {
		string resourcePrefix;
		Assembly assembly;
		ISkinImageLoader imageLoader;
		public SkinBlobXmlCreator(string skinName, string resourcePrefix, Assembly assembly, ISkinImageLoader imageLoader) : base(skinName) {
			this.resourcePrefix = resourcePrefix;
			this.assembly = assembly;
			this.imageLoader = imageLoader;
		}
		protected internal override Image LoadImage(SkinImage image) {
			if(imageLoader != null) return imageLoader.Load(image, image.ImageName);
			Stream stream = assembly.GetManifestResourceStream(resourcePrefix + Name + "." + image.ImageName + ".png");
			return stream == null ? null : Image.FromStream(stream);
		}
	}
}
