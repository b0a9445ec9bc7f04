using System;

namespace DevExpress.SolriNex.Menus {
	using Debug = DevExpress.SolriNex.Diagnostics.Menus.Debug;
	using Log = DevExpress.SolriNex.Diagnostics.Menus.Log;
	using TextDocument = EnvDTE.TextDocument;
	using Object = System.Object;

	/// <summary>
	/// Translates between the add-in's enums and the Office Mso enums in both directions. Any value
	/// without a mapping becomes Int32.MinValue cast to the target enum, so callers see an
	/// out-of-range value rather than an exception.
	/// </summary>
	internal sealed class EnumConverter {

		// Prevent instances from being created
		private EnumConverter(){
		}

		public static BarPosition ToBarPosition(Microsoft.Office.Core.MsoBarPosition value) {
			switch(value) {
				case Microsoft.Office.Core.MsoBarPosition.msoBarBottom:
					return BarPosition.Bottom;
				case Microsoft.Office.Core.MsoBarPosition.msoBarFloating:
					return BarPosition.Floating;
				case Microsoft.Office.Core.MsoBarPosition.msoBarLeft:
					return BarPosition.Left;
				case Microsoft.Office.Core.MsoBarPosition.msoBarMenuBar:
					return BarPosition.MenuBar;
				case Microsoft.Office.Core.MsoBarPosition.msoBarPopup:
					return BarPosition.Popup;
				case Microsoft.Office.Core.MsoBarPosition.msoBarRight:
					return BarPosition.Right;
				case Microsoft.Office.Core.MsoBarPosition.msoBarTop:
					return BarPosition.Top;
				default:
					return (BarPosition) Int32.MinValue;
			}
		}

		public static BarProtection ToBarProtection(Microsoft.Office.Core.MsoBarProtection value) {
			// Each Mso protection is matched as a single value, so combined flags fall to the
			// default instead of being split into their parts.
			switch((Microsoft.Office.Core.MsoBarProtection) value) {
				case Microsoft.Office.Core.MsoBarProtection.msoBarNoChangeDock:
					return BarProtection.ChangeDock;
				case Microsoft.Office.Core.MsoBarProtection.msoBarNoChangeVisible:
					return BarProtection.ChangeVisible;
				case Microsoft.Office.Core.MsoBarProtection.msoBarNoCustomize:
					return BarProtection.Customize;
				case Microsoft.Office.Core.MsoBarProtection.msoBarNoHorizontalDock:
					return BarProtection.HorizontalDock;
				case Microsoft.Office.Core.MsoBarProtection.msoBarNoMove:
					return BarProtection.Move;
				case Microsoft.Office.Core.MsoBarProtection.msoBarNoProtection:
					return BarProtection.NoProtection;
				case Microsoft.Office.Core.MsoBarProtection.msoBarNoResize:
					return BarProtection.Resize;
				case Microsoft.Office.Core.MsoBarProtection.msoBarNoVerticalDock:
					return BarProtection.VerticalDock;
				default:
					return (BarProtection) Int32.MinValue;
			}
		}

		public static BarType ToBarType(Microsoft.Office.Core.MsoBarType value) {
			switch(value) {
				case Microsoft.Office.Core.MsoBarType.msoBarTypeMenuBar:
					return BarType.MenuBar;
				case Microsoft.Office.Core.MsoBarType.msoBarTypeNormal:
					return BarType.Normal;
				case Microsoft.Office.Core.MsoBarType.msoBarTypePopup:
					return BarType.Popup;
				default:
					return (BarType) Int32.MinValue;
			}
		}

		public static ButtonHyperlinkType ToButtonHyperlinkType(Microsoft.Office.Core.MsoCommandBarButtonHyperlinkType value) {
			switch(value) {
				case Microsoft.Office.Core.MsoCommandBarButtonHyperlinkType.msoCommandBarButtonHyperlinkInsertPicture:
					return ButtonHyperlinkType.Document;
				case Microsoft.Office.Core.MsoCommandBarButtonHyperlinkType.msoCommandBarButtonHyperlinkNone:
					return ButtonHyperlinkType.None;
				case Microsoft.Office.Core.MsoCommandBarButtonHyperlinkType.msoCommandBarButtonHyperlinkOpen:
					return ButtonHyperlinkType.OpenFile;
				default:
					return (ButtonHyperlinkType) Int32.MinValue;
			}
		}

		public static ButtonState ToButtonState(Microsoft.Office.Core.MsoButtonState value) {
			// Compared as Int32, so the default branch catches any raw value the interop returns,
			// including values outside the declared members.
			switch((Int32) value) {
				case (Int32) Microsoft.Office.Core.MsoButtonState.msoButtonDown:
					return ButtonState.Down;
				case (Int32) Microsoft.Office.Core.MsoButtonState.msoButtonMixed:
					return ButtonState.Mixed;
				case (Int32) Microsoft.Office.Core.MsoButtonState.msoButtonUp:
					return ButtonState.Up;
				default:
					return (ButtonState) Int32.MinValue;
			}
		}

		public static ButtonStyle ToButtonStyle(Microsoft.Office.Core.MsoButtonStyle value) {
			switch(value) {
				case Microsoft.Office.Core.MsoButtonStyle.msoButtonAutomatic:
					return ButtonStyle.Automatic;
				case Microsoft.Office.Core.MsoButtonStyle.msoButtonCaption:
					return ButtonStyle.Caption;
				case Microsoft.Office.Core.MsoButtonStyle.msoButtonIcon:
					return ButtonStyle.Icon;
				case Microsoft.Office.Core.MsoButtonStyle.msoButtonIconAndCaption:
					return ButtonStyle.IconAndCaption;
				case Microsoft.Office.Core.MsoButtonStyle.msoButtonIconAndCaptionBelow:
					return ButtonStyle.IconAndCaptionBelow;
				case Microsoft.Office.Core.MsoButtonStyle.msoButtonIconAndWrapCaption:
					return ButtonStyle.IconAndWrapCaption;
				case Microsoft.Office.Core.MsoButtonStyle.msoButtonIconAndWrapCaptionBelow:
					return ButtonStyle.IconAndWrapCaptionBelow;
				case Microsoft.Office.Core.MsoButtonStyle.msoButtonWrapCaption:
					return ButtonStyle.WrapCaption;
				default:
					return (ButtonStyle) Int32.MinValue;
			}
		}

		public static ComboStyle ToComboStyle(Microsoft.Office.Core.MsoComboStyle value) {
			switch(value) {
				case Microsoft.Office.Core.MsoComboStyle.msoComboLabel:
					return ComboStyle.Label;
				case Microsoft.Office.Core.MsoComboStyle.msoComboNormal:
					return ComboStyle.Normal;
				default:
					return (ComboStyle) Int32.MinValue;
			}
		}

		public static ControlOLEUsage ToControlOLEUsage(Microsoft.Office.Core.MsoControlOLEUsage value) {
			switch(value) {
				case Microsoft.Office.Core.MsoControlOLEUsage.msoControlOLEUsageBoth:
					return ControlOLEUsage.Both;
				case Microsoft.Office.Core.MsoControlOLEUsage.msoControlOLEUsageClient:
					return ControlOLEUsage.Client;
				case Microsoft.Office.Core.MsoControlOLEUsage.msoControlOLEUsageNeither:
					return ControlOLEUsage.Neither;
				case Microsoft.Office.Core.MsoControlOLEUsage.msoControlOLEUsageServer:
					return ControlOLEUsage.Server;
				default:
					return (ControlOLEUsage) Int32.MinValue;
			}
		}

		public static ControlType ToControlType(Microsoft.Office.Core.MsoControlType value) {
			// Int32.MinValue is the marker that ToMsoControlType produces for ControlType.Any, so
			// it maps back to Any. That makes Any survive a round trip.
			if ((Int32) value == Int32.MinValue) {
				return ControlType.Any;
			}

			switch(value) {
				case Microsoft.Office.Core.MsoControlType.msoControlActiveX:
					return ControlType.ActiveX;
				case Microsoft.Office.Core.MsoControlType.msoControlAutoCompleteCombo:
					return ControlType.AutoCompleteCombo;
				case Microsoft.Office.Core.MsoControlType.msoControlButton:
					return ControlType.Button;
				case Microsoft.Office.Core.MsoControlType.msoControlButtonDropdown:
					return ControlType.ButtonDropdown;
				case Microsoft.Office.Core.MsoControlType.msoControlButtonPopup:
					return ControlType.ButtonPopup;
				case Microsoft.Office.Core.MsoControlType.msoControlComboBox:
					return ControlType.ComboBox;
				case Microsoft.Office.Core.MsoControlType.msoControlCustom:
					return ControlType.Custom;
				case Microsoft.Office.Core.MsoControlType.msoControlDropdown:
					return ControlType.Dropdown;
				case Microsoft.Office.Core.MsoControlType.msoControlEdit:
					return ControlType.Edit;
				case Microsoft.Office.Core.MsoControlType.msoControlExpandingGrid:
					return ControlType.ExpandingGrid;
				case Microsoft.Office.Core.MsoControlType.msoControlGauge:
					return ControlType.Gauge;
				case Microsoft.Office.Core.MsoControlType.msoControlGenericDropdown:
					return ControlType.GenericDropdown;
				case Microsoft.Office.Core.MsoControlType.msoControlGraphicCombo:
					return ControlType.GraphicCombo;
				case Microsoft.Office.Core.MsoControlType.msoControlGraphicDropdown:
					return ControlType.GraphicDropdown;
				case Microsoft.Office.Core.MsoControlType.msoControlGraphicPopup:
					return ControlType.GraphicPopup;
				case Microsoft.Office.Core.MsoControlType.msoControlGrid:
					return ControlType.Grid;
				case Microsoft.Office.Core.MsoControlType.msoControlLabel:
					return ControlType.Label;
				case Microsoft.Office.Core.MsoControlType.msoControlLabelEx:
					return ControlType.LabelEx;
				case Microsoft.Office.Core.MsoControlType.msoControlOCXDropdown:
					return ControlType.OCXDropdown;
				case Microsoft.Office.Core.MsoControlType.msoControlPane:
					return ControlType.Pane;
				case Microsoft.Office.Core.MsoControlType.msoControlPopup:
					return ControlType.Popup;
				case Microsoft.Office.Core.MsoControlType.msoControlSpinner:
					return ControlType.Spinner;
				case Microsoft.Office.Core.MsoControlType.msoControlSplitButtonMRUPopup:
					return ControlType.SplitButtonMRUPopup;
				case Microsoft.Office.Core.MsoControlType.msoControlSplitButtonPopup:
					return ControlType.SplitButtonPopup;
				case Microsoft.Office.Core.MsoControlType.msoControlSplitDropdown:
					return ControlType.SplitDropdown;
				case Microsoft.Office.Core.MsoControlType.msoControlSplitExpandingGrid:
					return ControlType.SplitExpandingGrid;
				case Microsoft.Office.Core.MsoControlType.msoControlWorkPane:
					return ControlType.WorkPane;
				default:
					return (ControlType) Int32.MinValue;
			}
		}

		public static OLEMenuGroup ToOLEMenuGroup(Microsoft.Office.Core.MsoOLEMenuGroup value) {
			switch((Int32) value) {
				case (Int32) Microsoft.Office.Core.MsoOLEMenuGroup.msoOLEMenuGroupContainer:
					return OLEMenuGroup.Container;
				case (Int32) Microsoft.Office.Core.MsoOLEMenuGroup.msoOLEMenuGroupEdit:
					return OLEMenuGroup.Edit;
				case (Int32) Microsoft.Office.Core.MsoOLEMenuGroup.msoOLEMenuGroupFile:
					return OLEMenuGroup.File;
				case (Int32) Microsoft.Office.Core.MsoOLEMenuGroup.msoOLEMenuGroupHelp:
					return OLEMenuGroup.Help;
				case (Int32) Microsoft.Office.Core.MsoOLEMenuGroup.msoOLEMenuGroupNone:
					return OLEMenuGroup.None;
				case (Int32) Microsoft.Office.Core.MsoOLEMenuGroup.msoOLEMenuGroupObject:
					return OLEMenuGroup.Object;
				case (Int32) Microsoft.Office.Core.MsoOLEMenuGroup.msoOLEMenuGroupWindow:
					return OLEMenuGroup.Window;
				default:
					return (OLEMenuGroup) Int32.MinValue;
			}
		}

		[System.CLSCompliant(false)]
		public static Microsoft.Office.Core.MsoBarPosition ToMsoBarPosition(BarPosition value) {
			switch(value) {
				case BarPosition.Bottom:
					return Microsoft.Office.Core.MsoBarPosition.msoBarBottom;
				case BarPosition.Floating:
					return Microsoft.Office.Core.MsoBarPosition.msoBarFloating;
				case BarPosition.Left:
					return Microsoft.Office.Core.MsoBarPosition.msoBarLeft;
				case BarPosition.MenuBar:
					return Microsoft.Office.Core.MsoBarPosition.msoBarMenuBar;
				case BarPosition.Popup:
					return Microsoft.Office.Core.MsoBarPosition.msoBarPopup;
				case BarPosition.Right:
					return Microsoft.Office.Core.MsoBarPosition.msoBarRight;
				case BarPosition.Top:
					return Microsoft.Office.Core.MsoBarPosition.msoBarTop;
				default:
					return (Microsoft.Office.Core.MsoBarPosition) Int32.MinValue;
			}
		}

		[System.CLSCompliant(false)]
		public static Microsoft.Office.Core.MsoBarProtection ToMsoBarProtection(BarProtection value) {
			switch(value) {
				case BarProtection.ChangeDock:
					return Microsoft.Office.Core.MsoBarProtection.msoBarNoChangeDock;
				case BarProtection.ChangeVisible:
					return Microsoft.Office.Core.MsoBarProtection.msoBarNoChangeVisible;
				case BarProtection.Customize:
					return Microsoft.Office.Core.MsoBarProtection.msoBarNoCustomize;
				case BarProtection.HorizontalDock:
					return Microsoft.Office.Core.MsoBarProtection.msoBarNoHorizontalDock;
				case BarProtection.Move:
					return Microsoft.Office.Core.MsoBarProtection.msoBarNoMove;
				case BarProtection.NoProtection:
					return Microsoft.Office.Core.MsoBarProtection.msoBarNoProtection;
				case BarProtection.Resize:
					return Microsoft.Office.Core.MsoBarProtection.msoBarNoResize;
				case BarProtection.VerticalDock:
					return Microsoft.Office.Core.MsoBarProtection.msoBarNoVerticalDock;
				default:
					return (Microsoft.Office.Core.MsoBarProtection) Int32.MinValue;
			}
		}

		[System.CLSCompliant(false)]
		public static Microsoft.Office.Core.MsoBarType ToMsoBarType(BarType value) {
			switch(value) {
				case BarType.MenuBar:
					return Microsoft.Office.Core.MsoBarType.msoBarTypeMenuBar;
				case BarType.Normal:
					return Microsoft.Office.Core.MsoBarType.msoBarTypeNormal;
				case BarType.Popup:
					return Microsoft.Office.Core.MsoBarType.msoBarTypePopup;
				default:
					return (Microsoft.Office.Core.MsoBarType) Int32.MinValue;
			}
		}

		[System.CLSCompliant(false)]
		public static Microsoft.Office.Core.MsoCommandBarButtonHyperlinkType ToMsoCommandBarButtonHyperlinkType(ButtonHyperlinkType value) {
			switch(value) {
				case ButtonHyperlinkType.Document:
					return Microsoft.Office.Core.MsoCommandBarButtonHyperlinkType.msoCommandBarButtonHyperlinkInsertPicture;
				case ButtonHyperlinkType.None:
					return Microsoft.Office.Core.MsoCommandBarButtonHyperlinkType.msoCommandBarButtonHyperlinkNone;
				case ButtonHyperlinkType.OpenFile:
					return Microsoft.Office.Core.MsoCommandBarButtonHyperlinkType.msoCommandBarButtonHyperlinkOpen;
				default:
					return (Microsoft.Office.Core.MsoCommandBarButtonHyperlinkType) Int32.MinValue;
			}
		}

		[System.CLSCompliant(false)]
		public static Microsoft.Office.Core.MsoButtonState ToMsoButtonState(ButtonState value) {
			switch(value) {
				case ButtonState.Down:
					return Microsoft.Office.Core.MsoButtonState.msoButtonDown;
				case ButtonState.Mixed:
					return Microsoft.Office.Core.MsoButtonState.msoButtonMixed;
				case ButtonState.Up:
					return Microsoft.Office.Core.MsoButtonState.msoButtonUp;
				default:
					return (Microsoft.Office.Core.MsoButtonState) Int32.MinValue;
			}
		}

		[System.CLSCompliant(false)]
		public static Microsoft.Office.Core.MsoButtonStyle ToMsoButtonStyle(ButtonStyle value) {
			switch(value) {
				case ButtonStyle.Automatic:
					return Microsoft.Office.Core.MsoButtonStyle.msoButtonAutomatic;
				case ButtonStyle.Caption:
					return Microsoft.Office.Core.MsoButtonStyle.msoButtonCaption;
				case ButtonStyle.Icon:
					return Microsoft.Office.Core.MsoButtonStyle.msoButtonIcon;
				case ButtonStyle.IconAndCaption:
					return Microsoft.Office.Core.MsoButtonStyle.msoButtonIconAndCaption;
				case ButtonStyle.IconAndCaptionBelow:
					return Microsoft.Office.Core.MsoButtonStyle.msoButtonIconAndCaptionBelow;
				case ButtonStyle.IconAndWrapCaption:
					return Microsoft.Office.Core.MsoButtonStyle.msoButtonIconAndWrapCaption;
				case ButtonStyle.IconAndWrapCaptionBelow:
					return Microsoft.Office.Core.MsoButtonStyle.msoButtonIconAndWrapCaptionBelow;
				case ButtonStyle.WrapCaption:
					return Microsoft.Office.Core.MsoButtonStyle.msoButtonWrapCaption;
				default:
					return (Microsoft.Office.Core.MsoButtonStyle) Int32.MinValue;
			}
		}

		[System.CLSCompliant(false)]
		public static Microsoft.Office.Core.MsoComboStyle ToMsoComboStyle(ComboStyle value) {
			switch(value) {
				case ComboStyle.Label:
					return Microsoft.Office.Core.MsoComboStyle.msoComboLabel;
				case ComboStyle.Normal:
					return Microsoft.Office.Core.MsoComboStyle.msoComboNormal;
				default:
					return (Microsoft.Office.Core.MsoComboStyle) Int32.MinValue;
			}
		}

		[System.CLSCompliant(false)]
		public static Microsoft.Office.Core.MsoControlOLEUsage ToMsoControlOLEUsage(ControlOLEUsage value) {
			switch(value) {
				case ControlOLEUsage.Both:
					return Microsoft.Office.Core.MsoControlOLEUsage.msoControlOLEUsageBoth;
				case ControlOLEUsage.Client:
					return Microsoft.Office.Core.MsoControlOLEUsage.msoControlOLEUsageClient;
				case ControlOLEUsage.Neither:
					return Microsoft.Office.Core.MsoControlOLEUsage.msoControlOLEUsageNeither;
				case ControlOLEUsage.Server:
					return Microsoft.Office.Core.MsoControlOLEUsage.msoControlOLEUsageServer;
				default:
					return (Microsoft.Office.Core.MsoControlOLEUsage) Int32.MinValue;
			}
		}

		/// <summary>
		/// ControlType.Any has no Mso equivalent and falls to the default Int32.MinValue. Find
		/// checks for Any before this call, but FindByCaption passes that value into its type
		/// comparison.
		/// </summary>
		[System.CLSCompliant(false)]
		public static Microsoft.Office.Core.MsoControlType ToMsoControlType(ControlType value) {
			switch(value) {
				case ControlType.ActiveX:
					return Microsoft.Office.Core.MsoControlType.msoControlActiveX;
				case ControlType.AutoCompleteCombo:
					return Microsoft.Office.Core.MsoControlType.msoControlAutoCompleteCombo;
				case ControlType.Button:
					return Microsoft.Office.Core.MsoControlType.msoControlButton;
				case ControlType.ButtonDropdown:
					return Microsoft.Office.Core.MsoControlType.msoControlButtonDropdown;
				case ControlType.ButtonPopup:
					return Microsoft.Office.Core.MsoControlType.msoControlButtonPopup;
				case ControlType.ComboBox:
					return Microsoft.Office.Core.MsoControlType.msoControlComboBox;
				case ControlType.Custom:
					return Microsoft.Office.Core.MsoControlType.msoControlCustom;
				case ControlType.Dropdown:
					return Microsoft.Office.Core.MsoControlType.msoControlDropdown;
				case ControlType.Edit:
					return Microsoft.Office.Core.MsoControlType.msoControlEdit;
				case ControlType.ExpandingGrid:
					return Microsoft.Office.Core.MsoControlType.msoControlExpandingGrid;
				case ControlType.Gauge:
					return Microsoft.Office.Core.MsoControlType.msoControlGauge;
				case ControlType.GenericDropdown:
					return Microsoft.Office.Core.MsoControlType.msoControlGenericDropdown;
				case ControlType.GraphicCombo:
					return Microsoft.Office.Core.MsoControlType.msoControlGraphicCombo;
				case ControlType.GraphicDropdown:
					return Microsoft.Office.Core.MsoControlType.msoControlGraphicDropdown;
				case ControlType.GraphicPopup:
					return Microsoft.Office.Core.MsoControlType.msoControlGraphicPopup;
				case ControlType.Grid:
					return Microsoft.Office.Core.MsoControlType.msoControlGrid;
				case ControlType.Label:
					return Microsoft.Office.Core.MsoControlType.msoControlLabel;
				case ControlType.LabelEx:
					return Microsoft.Office.Core.MsoControlType.msoControlLabelEx;
				case ControlType.OCXDropdown:
					return Microsoft.Office.Core.MsoControlType.msoControlOCXDropdown;
				case ControlType.Pane:
					return Microsoft.Office.Core.MsoControlType.msoControlPane;
				case ControlType.Popup:
					return Microsoft.Office.Core.MsoControlType.msoControlPopup;
				case ControlType.Spinner:
					return Microsoft.Office.Core.MsoControlType.msoControlSpinner;
				case ControlType.SplitButtonMRUPopup:
					return Microsoft.Office.Core.MsoControlType.msoControlSplitButtonMRUPopup;
				case ControlType.SplitButtonPopup:
					return Microsoft.Office.Core.MsoControlType.msoControlSplitButtonPopup;
				case ControlType.SplitDropdown:
					return Microsoft.Office.Core.MsoControlType.msoControlSplitDropdown;
				case ControlType.SplitExpandingGrid:
					return Microsoft.Office.Core.MsoControlType.msoControlSplitExpandingGrid;
				case ControlType.WorkPane:
					return Microsoft.Office.Core.MsoControlType.msoControlWorkPane;
				default:
					// Int32.MinValue is the unmapped marker that ToControlType reads back as
					// ControlType.Any.
					return (Microsoft.Office.Core.MsoControlType) Int32.MinValue;
			}
		}

		[System.CLSCompliant(false)]
		public static Microsoft.Office.Core.MsoOLEMenuGroup ToMsoOLEMenuGroup(OLEMenuGroup value) {
			switch(value) {
				case OLEMenuGroup.Container:
					return Microsoft.Office.Core.MsoOLEMenuGroup.msoOLEMenuGroupContainer;
				case OLEMenuGroup.Edit:
					return Microsoft.Office.Core.MsoOLEMenuGroup.msoOLEMenuGroupEdit;
				case OLEMenuGroup.File:
					return Microsoft.Office.Core.MsoOLEMenuGroup.msoOLEMenuGroupFile;
				case OLEMenuGroup.Help:
					return Microsoft.Office.Core.MsoOLEMenuGroup.msoOLEMenuGroupHelp;
				case OLEMenuGroup.None:
					return Microsoft.Office.Core.MsoOLEMenuGroup.msoOLEMenuGroupNone;
				case OLEMenuGroup.Object:
					return Microsoft.Office.Core.MsoOLEMenuGroup.msoOLEMenuGroupObject;
				case OLEMenuGroup.Window:
					return Microsoft.Office.Core.MsoOLEMenuGroup.msoOLEMenuGroupWindow;
				default:
					return (Microsoft.Office.Core.MsoOLEMenuGroup) Int32.MinValue;
			}
		}

	}
}
