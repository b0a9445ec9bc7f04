/*
 * Groups the skin element names for bars, menus and dock window buttons, and gives a shortcut to
 * the Bars skin. GetSkin passes the provider to SkinManager.Default together with
 * SkinProductId.Bars. The string fields are plain names with no logic of their own, and nothing in
 * this class reads them.
 */
namespace DevExpress.Skins {
	/// <summary>
	/// Summary description for BarSkins.
	/// </summary>
	public class BarSkins {
		/// <summary>
		/// Nothing is cached here: each call goes through SkinManager.Default, so the result
		/// follows whatever that manager holds for the given provider at that moment.
		/// </summary>
		public static Skin GetSkin(ISkinProvider provider) { return SkinManager.Default.GetSkin(SkinProductId.Bars, provider); }

		#region skins
		/// <summary>
		/// The name fields are static but not readonly, so an assignment anywhere changes the value
		/// that every later reader of that field sees.
		/// </summary>
		public static string			SkinDock = "Dock";
		
		public static string			SkinBar = "Bar";
		public static string			SkinBarVertical = "BarVertical";

		public static string			SkinBarCustomize = "BarCustomize";
		public static string		    SkinMainMenuCustomize = "MainMenuCustomize";
		public static string		    SkinMainMenuDrag = "MainMenuDrag";
		public static string			SkinBarCustomizeVertical = "BarCustomizeVertical";

		public static string			SkinBarDrag = "BarDrag";
		public static string			SkinBarDragVertical = "BarDragVertical";

		public static string			SkinBarSeparator = "BarSeparator";
		public static string			SkinBarVerticalSeparator = "BarVerticalSeparator";

		public static string			SkinPopupMenu = "PopupMenu";
		public static string			SkinPopupMenuSeparator = "PopupMenuSeparator";
		public static string			SkinPopupMenuSideStrip = "PopupMenuSideStrip";
		public static string			SkinPopupMenuSideStripNonRecent = "PopupMenuSideStripNonRecent";
		public static string			SkinPopupMenuLinkSelected = "PopupMenuLinkSelected";
		public static string		    SkinPopupMenuCheck = "PopupMenuCheck";
		public static string            SkinPopupMenuExpandButton = "PopupMenuExpandButton";

		public static string		    SkinLinkBorderPainter = "LinkBorderPainter";

		public static string			SkinMainMenu = "MainMenu";
		public static string			SkinMainMenuVertical = "MainMenuVertical";

		public static string			SkinFloatingBar = "FloatingBar";
		public static string			SkinStatusBar = "StatusBar";

		public static string			SkinLinkSelected = "LinkSelected";
		public static string			SkinMainMenuLinkSelected = "MainMenuLinkSelected";

		public static string SkinDockWindowButtonsHot = "DockWindowButtonsHot";
		public static string SkinDockWindowButtonsPressed = "DockWindowButtonsPressed";
		public static string SkinDockWindowButtons = "DockWindowButtons";

		/// <summary>
		/// Unlike the Skin-prefixed fields, whose values drop the prefix, this value repeats the
		/// whole field name, Color prefix included.
		/// </summary>
		public static string			ColorLinkDisabledForeColor = "ColorLinkDisabledForeColor";
		#endregion

	}
}
