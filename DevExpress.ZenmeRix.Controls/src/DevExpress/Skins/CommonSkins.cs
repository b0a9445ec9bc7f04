/*
 * Holds the name sets and skin shortcuts for common controls and forms, and maps a fixed group of
 * system colors to named color slots. CommonSkins and FormSkins each pass a provider to
 * SkinManager.Default with their own product id. CommonColors pairs two parallel lists by
 * position: the private KnownColor array and the names returned by GetSystemColorNames.
 * GetSystemColor reads that pairing from name to color, while GetSystemColorName and IsSystemColor
 * read it from color to name through a Hashtable built on first use.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel.Design;

namespace DevExpress.Skins {
	/// <summary>
	/// Summary description for CommonSkins.
	/// </summary>
	public class CommonSkins {
		public static Skin GetSkin(ISkinProvider provider) { return SkinManager.Default.GetSkin(SkinProductId.Common, provider); }

		#region skins
		public static string        SkinLabel = "Label";
		public static string        SkinLabelLine = "LabelLine";
		public static string        SkinLabelLineVert = "LabelLineVert";
		public static string        SkinSplitter = "Splitter";
		public static string        SkinSplitterHorz = "SplitterHorz";
		public static string        SkinButton = "Button";

		public static string        SkinTextBorder = "TextBorder";
		public static string        SkinSizeGrip = "SizeGrip";

		public static string        SkinScrollButton = "ScrollButton";
		public static string        SkinScrollButtonThumb = "ScrollThumbButton";
		public static string        SkinScrollButtonThumbVert = "ScrollThumbButtonVert";
		public static string        SkinScrollShaft = "ScrollShaft";
		public static string        SkinScrollShaftVert = "ScrollShaftVert";

		public static string        SkinGroupPanel = "GroupPanel";
		public static string        SkinGroupPanelNoBorder = "GroupPanelNoBorder";
		public static string        SkinGroupPanelTop = "GroupPanelTop";
		public static string        SkinGroupPanelCaptionTop = "GroupPanelCaptionTop";
		public static string        SkinGroupPanelBottom = "GroupPanelBottom";
		public static string        SkinGroupPanelCaptionBottom = "GroupPanelCaptionBottom";
		public static string        SkinGroupPanelRight = "GroupPanelRight";
		public static string        SkinGroupPanelCaptionRight = "GroupPanelCaptionRight";
		public static string        SkinGroupPanelLeft = "GroupPanelLeft";
		public static string        SkinGroupPanelCaptionLeft = "GroupPanelCaptionLeft";
		public static string		SkinGroupPanelExpandButton = "GroupExpandButton";

		public static string        SkinLayoutItemBackground = "LayoutItemBackground";
		/// <summary>
		/// Its value is the bare word Spacing, without the SkinLayoutItemBackground part that the
		/// field name carries.
		/// </summary>
		public static string        SkinLayoutItemBackgroundSpacingProperty = "Spacing";

		public static string		SkinToolTipWindow = "ToolTipWindow";
		public static string		SkinToolTipSeparator = "ToolTipSeparator";
		public static string		SkinToolTipItem = "ToolTipItem";
		public static string		SkinToolTipTitleItem = "ToolTipTitleItem";
		public static string		SkinForm = "Form";
		#endregion
	}

	public class FormSkins {
		/// <summary>
		/// Same pattern as CommonSkins.GetSkin, but passes SkinProductId.Form.
		/// </summary>
		public static Skin GetSkin(ISkinProvider provider) { return SkinManager.Default.GetSkin(SkinProductId.Form, provider); }
		#region Form Skin Parts
		public static string		SkinFormFrameLeft	= "FormFrameLeft";
		public static string		SkinFormFrameRight	= "FormFrameRight";
		public static string		SkinFormFrameBottom = "FormFrameBottom";
		public static string		SkinFormCaption		= "FormCaption";
		public static string		SkinFormButtonClose			= "FormButtonClose";
		public static string		SkinFormButtonMinimize		= "FormButtonMinimize";
		public static string		SkinFormButtonMaximize		= "FormButtonMaximize";
		public static string		SkinFormButtonHelp			= "FormButtonHelp";
		public static string		SkinFormButtonRestore		= "FormButtonRestore";

		public static string		OptInactiveColor			= "InactiveColor";

		public static string		OptTextShadowColor			= "TextShadowColor";
		#endregion
	}

	public class CommonColors {
		/// <summary>
		/// Order matters: entry i pairs with entry i of GetSystemColorNames, so both lists must
		/// keep the same length and order. For example, position 2, KnownColor.ControlDark, pairs
		/// with the DisabledControl name, and position 14, ControlDarkDark, pairs with ReadOnly.
		/// </summary>
		private static readonly KnownColor[] Colors = new KnownColor[] {
			KnownColor.Control, 
			KnownColor.ControlText, 
			KnownColor.ControlDark, 
			KnownColor.GrayText, 
			KnownColor.Window, 
			KnownColor.WindowText, 
			KnownColor.Highlight, 
			KnownColor.HighlightText,
			KnownColor.Info, 
			KnownColor.InfoText, 
			KnownColor.Menu, 
			KnownColor.MenuText, 
			KnownColor.InactiveCaption,
			KnownColor.InactiveCaptionText,
			KnownColor.ControlDarkDark
		};
		
		/// <summary>
		/// Stays null until ColorMapTable is first read, then keeps the KnownColor-to-name map for
		/// later reads.
		/// </summary>
		static Hashtable colorMapTable = null;
		/// <summary>
		/// A new array is built on every call, so a caller that changes its copy does not disturb
		/// the pairing used elsewhere. The HighligthText field appears at positions 7 and 13, so
		/// those two positions carry the same name.
		/// </summary>
		public static string[] GetSystemColorNames() {
			string[] colorList = new string[] {
				CommonColors.Control,
				CommonColors.ControlText, 
				CommonColors.DisabledControl,
				CommonColors.DisabledText, 
				CommonColors.Window,
				CommonColors.WindowText, 
				CommonColors.Highlight, 
				CommonColors.HighligthText,
				CommonColors.Info, 
				CommonColors.InfoText,
				CommonColors.Menu,
				CommonColors.MenuText,
				CommonColors.HideSelection,
				CommonColors.HighligthText,
				CommonColors.ReadOnly
			};
			return colorList;
		}
		protected static Hashtable ColorMapTable {
			get {
				// Built once: each Colors entry becomes a key whose value is the name at the same
				// position. Because position 13 also holds the HighlightText name,
				// KnownColor.InactiveCaptionText maps to that name too.
				if(colorMapTable == null) {
					string[] systemColors = CommonColors.GetSystemColorNames();
					colorMapTable = new Hashtable();
					for(int i = 0; i < Colors.Length; i++)
						colorMapTable[Colors[i]] = systemColors[i];
				}
				return colorMapTable;
			}
		}
		/// <summary>
		/// Finds the name's position and returns the KnownColor at that position; Array.IndexOf
		/// takes the first match. Example: Window sits at position 4 and gives KnownColor.Window.
		/// HighlightText matches position 7 first, so it gives KnownColor.HighlightText. An
		/// unlisted name gives Color.Empty.
		/// </summary>
		public static Color GetSystemColor(string name) {
			int index = Array.IndexOf(CommonColors.GetSystemColorNames(), name);
			if(index == -1) return Color.Empty;
			return Color.FromKnownColor(Colors[index]);
		}
		/// <summary>
		/// A color outside the fifteen mapped KnownColor values returns null when alwaysReturnColor
		/// is false, and falls back to the Control name when it is true. Example:
		/// KnownColor.ActiveCaption is not in the table, so the default overload yields Control.
		/// </summary>
		public static string GetSystemColorName(KnownColor color, bool alwaysReturnColor) {
			object str = ColorMapTable[color];
			if(str == null) {
				if(!alwaysReturnColor)
					return null;
				return Control;
			}
			return (string)str;
		}
		/// <summary>
		/// Uses the fallback form, so an unmapped color comes back as the Control name instead of
		/// null.
		/// </summary>
		public static string GetSystemColorName(KnownColor color) {
			return GetSystemColorName(color, true);
		}
		/// <summary>
		/// A color counts only if it was made from a KnownColor and that KnownColor is one of the
		/// mapped fifteen. Color.FromKnownColor(KnownColor.Window) gives true. Color.White is a
		/// known color but not mapped, so it gives false. A Color.FromArgb value is not a known
		/// color, so it gives false even when its channels match a system color.
		/// </summary>
		public static bool IsSystemColor(Color color) {
			if(!color.IsKnownColor) return false;
			return ColorMapTable.Contains(color.ToKnownColor());
		}
		public static string		 ReadOnly = "ReadOnly";
		public static string		       Control = "Control";
		public static string		   ControlText = "ControlText";
		public static string	   DisabledControl = "DisabledControl";
		public static string		   DisabledText = "DisabledText";
		public static string			    Window = "Window";
		public static string			WindowText = "WindowText";
		public static string			     Menu = "Menu";
		public static string			  MenuText = "MenuText";

		#region DevExpress official common color names
		public static string			HideSelection = "HideSelection";
		public static string            Highlight = "Highlight";
		/// <summary>
		/// The field name HighligthText differs from its value HighlightText, so code that refers
		/// to it must use the field name as written.
		/// </summary>
		public static string          HighligthText = "HighlightText";
		public static string			       Info = "Info";
		public static string			   InfoText = "InfoText";

		#endregion
	}

	public class CommonSkinsRegistration {

	}
}
