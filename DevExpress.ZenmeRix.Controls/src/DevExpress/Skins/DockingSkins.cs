/*
 * Names the docking skin elements and the tab header properties, and gives a shortcut to the
 * Docking skin. DockingSkins.GetSkin passes the provider to SkinManager.Default with
 * SkinProductId.Docking. TabSkinProperties has no such shortcut and only holds property names.
 */
namespace DevExpress.Skins {
	/// <summary>
	/// Summary description for DockingSkins.
	/// </summary>
	public class DockingSkins {
		public static Skin GetSkin(ISkinProvider provider) { return SkinManager.Default.GetSkin(SkinProductId.Docking, provider); }

		#region skins
		public static string			SkinTabHeaderBackground = "TabHeaderBackground";
		public static string			SkinTabHeader = "TabHeader";
		public static string			SkinTabHeaderHideBar = "TabHeaderHideBar";
		public static string			SkinTabHeaderLine = "TabHeaderLine";
		public static string			SkinHideBar = "HideBar";
		public static string			SkinHideBarBottom = "HideBarBottom";
		public static string			SkinHideBarLeft = "HideBarLeft";
		public static string			SkinHideBarRight = "HideBarRight";
		public static string			SkinDockWindowButton = "DockWindowButton";
		/// <summary>
		/// SkinDockWindow holds DockWindowCaption, and SkinFloatingWindow below holds
		/// FloatingWindowCaption, so in these two fields the value is not simply the field name
		/// without its prefix.
		/// </summary>
		public static string			SkinDockWindow = "DockWindowCaption";
		public static string			SkinDockWindowBorder = "DockWindowBorder";
		public static string			SkinFloatingWindow = "FloatingWindowCaption";
		public static string			SkinFloatingWindowBorder = "FloatingWindowBorder";

		public static string		SkinUnFocusCaptionColor = "UnFocusCaptionColor";
		public static string		TabHeaderLineHGrow = "TabHeaderLineHGrow";
		#endregion


	}

	/// <summary>
	/// Summary description for TabSkinProperties.
	/// </summary>
	public class TabSkinProperties {
		/// <summary>
		/// These are property names rather than element names, and neither the fields nor their
		/// values carry a Skin prefix.
		/// </summary>
		public static string		TabHeaderTextColor = "TabHeaderTextColor";
		public static string        TabHeaderTextColorActive = "TabHeaderTextColorActive";
		public static string		TabHeaderTextColorHot = "TabHeaderTextColorHot";
		public static string		TabHeaderTextColorDisabled = "TabHeaderTextColorDisabled";
		public static string		SelectedHeaderUpGrow = "SelectedHeaderUpGrow";
		public static string		SelectedHeaderHGrow = "SelectedHeaderHGrow";
		public static string		SelectedHeaderDownGrow = "SelectedHeaderDownGrow";
		public static string		RowIndentNear = "RowIndentNear";
		public static string		RowIndentFar = "RowIndentFar";
	}
}
