/*
 * Names the navigation pane skin elements and options, and gets the NavPane skin from
 * SkinManager.Default with SkinProductId.NavPane.
 */
namespace DevExpress.Skins {
	/// <summary>
	/// Summary description for NavPaneSkins.
	/// </summary>
	public class NavPaneSkins {
		public static Skin GetSkin(ISkinProvider provider) { return SkinManager.Default.GetSkin(SkinProductId.NavPane, provider); }

		#region skins
		public static string         SkinCaption = "Caption";
		public static string			SkinItem = "Item";
		public static string			SkinItemSelected = "ItemSelected";
		public static string			SkinGroupButton = "GroupButton";
		public static string			SkinGroupButtonSelected = "GroupButtonSelected";
		public static string			SkinGroupClient = "GroupClient";
		public static string			SkinOverflowPanel = "OverflowPanel";
		public static string			SkinOverflowPanelItem = "OverflowPanelItem";
		public static string			SkinOverflowPanelExpandItem = "OverflowPanelExpandItem";
		public static string			SkinSplitter = "Splitter";
		/// <summary>
		/// SkinScrollUp and SkinScrollDown hold values that end in Button, a word their field names
		/// lack.
		/// </summary>
		public static string			SkinScrollUp = "ScrollUpButton";
		public static string		    SkinScrollDown = "ScrollDownButton";
		#endregion

		#region options
		/// <summary>
		/// Option names are kept apart from element names: their fields use the Opt prefix, but
		/// their values carry no prefix.
		/// </summary>
		public static string			OptGroupRequireOffset = "GroupRequireOffset";
		public static string			OptGroupClientTopIndent = "GroupClientTopIndent";
		public static string			OptFontSize = "FontSize";
		#endregion
	}
}
