using DevExpress.ZenmeRix.Controls.Skins;
using DevExpress.ZenmeRix.Controls.Skins.Info;

namespace DevExpress.ZenmeRix.Controls.UserSkins {
	/// <summary>
	/// Defines some custom skins whose data is embedded in this assembly.
	/// Call Register before using any of these skins.
	/// </summary>
	public class BonusSkins {
		/// <summary>
		/// Registers all the bonus skins in the DevExpress skin manager.
		/// </summary>
		public static void Register() {
			// Every skin passes the same "SkinData." prefix and this assembly, where its embedded
			// data is read from. A name here must match that skin's resources under the prefix, so
			// renaming a skin means renaming its resources too.
			SkinManager.Default.RegisterSkin(new SkinBlobXmlCreator("Coffee", "SkinData.", typeof(BonusSkins).Assembly, null));
			SkinManager.Default.RegisterSkin(new SkinBlobXmlCreator("Liquid Sky", "SkinData.", typeof(BonusSkins).Assembly, null));
			SkinManager.Default.RegisterSkin(new SkinBlobXmlCreator("London Liquid Sky", "SkinData.", typeof(BonusSkins).Assembly, null));
			SkinManager.Default.RegisterSkin(new SkinBlobXmlCreator("Glass Oceans", "SkinData.", typeof(BonusSkins).Assembly, null));
			SkinManager.Default.RegisterSkin(new SkinBlobXmlCreator("Stardust", "SkinData.", typeof(BonusSkins).Assembly, null));
			SkinManager.Default.RegisterSkin(new SkinBlobXmlCreator("Xmas 2008 Blue", "SkinData.", typeof(BonusSkins).Assembly, null));
			SkinManager.Default.RegisterSkin(new SkinBlobXmlCreator("Valentine", "SkinData.", typeof(BonusSkins).Assembly, null));
			SkinManager.Default.RegisterSkin(new SkinBlobXmlCreator("McSkin", "SkinData.", typeof(BonusSkins).Assembly, null));
			SkinManager.Default.RegisterSkin(new SkinBlobXmlCreator("Summer 2008", "SkinData.", typeof(BonusSkins).Assembly, null));
		}
	}
}
