/*
 * Names the tab skin elements and gets the Tab skin from SkinManager.Default with
 * SkinProductId.Tab.
 */
namespace DevExpress.Skins {
	/// <summary>
	/// Summary description for TabSkins.
	/// </summary>
	public class TabSkins {
		public static Skin GetSkin(ISkinProvider provider) { return SkinManager.Default.GetSkin(SkinProductId.Tab, provider); }

		#region Skin Names
		public static string    SkinTabPane = "TabPane";
		public static string	SkinTabHeader = "TabHeader";
		public static string	SkinTabHeaderLine = "TabHeaderLine";
		#endregion
	}
}
