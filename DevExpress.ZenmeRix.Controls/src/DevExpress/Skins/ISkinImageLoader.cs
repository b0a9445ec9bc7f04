/*
 * Declares the skin contracts: loading an Image for a named skin image, exposing a skin name, an
 * image provider that can check for reload and take a new path, and layout, stretch, offset and
 * product enums.
 */
using DevExpress.Skins.Info;
using System.Drawing;
namespace DevExpress.Skins {
	public interface ISkinImageLoader {
		Image Load(SkinImage image, string imageName);
	}
	public interface ISkinProvider {
		string SkinName { get; }
	}
	public interface ISkinImageProvider {
		Image GetImage();
		bool CheckReload();
		void UpdateProviderInfo(string newPath);
	}
	public enum SkinImageLayout {
		Horizontal,
		Vertical
	}
	public enum SkinImageStretch {
		Tile,
		NoResize,
		Stretch
	}
	public enum SkinOffsetKind {
		Default,
		Center,
		Near,
		Far
	}
	public enum SkinProductId {
		NavBar,
		Common,
		Editors,
		Tab,
		Grid,
		Bars,
		Docking,
		VGrid,
		Scheduler,
		NavPane,
		Form,
		Reports,
		Ribbon
	};
}
