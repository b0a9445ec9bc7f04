/*
 * Converts values between the add-in's own menu enums and the Mso enums of the Office CommandBars
 * interop, with one static method per enum and per direction. Each method is a single switch with
 * no shared state, so the methods can be called in any order and by any number of callers. The
 * To<X> methods turn values read from COM into add-in values, as MenuBar70's Position, Protection
 * and Type getters do. The ToMso<X> methods build the values sent to COM, as its Position and
 * Protection setters and its Add, Insert, Find and FindByCaption calls do. For every member a pair
 * maps, the two methods are exact inverses, so ToBarPosition(ToMsoBarPosition(BarPosition.Left))
 * returns Left.
 */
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

		/// <summary>
		/// Seven Mso positions map to the BarPosition member with the same suffix; for example,
		/// msoBarFloating becomes Floating. MenuBar70.Position returns the bar's current placement
		/// through this method.
		/// </summary>
		public static BarPosition ToBarPosition(Microsoft.VisualStudio.CommandBars.MsoBarPosition value) {
			switch(value) {
				// Case order has no effect here, because each label is a distinct constant and the
				// switch matches exactly one of them or falls to the default.
				case Microsoft.VisualStudio.CommandBars.MsoBarPosition.msoBarBottom:
					return BarPosition.Bottom;
				case Microsoft.VisualStudio.CommandBars.MsoBarPosition.msoBarFloating:
					return BarPosition.Floating;
				case Microsoft.VisualStudio.CommandBars.MsoBarPosition.msoBarLeft:
					return BarPosition.Left;
				case Microsoft.VisualStudio.CommandBars.MsoBarPosition.msoBarMenuBar:
					return BarPosition.MenuBar;
				case Microsoft.VisualStudio.CommandBars.MsoBarPosition.msoBarPopup:
					return BarPosition.Popup;
				case Microsoft.VisualStudio.CommandBars.MsoBarPosition.msoBarRight:
					return BarPosition.Right;
				case Microsoft.VisualStudio.CommandBars.MsoBarPosition.msoBarTop:
					return BarPosition.Top;
				// An Mso position missing from the list above, or any raw integer cast to
				// MsoBarPosition, lands here. C# enum casts and switches do not check that a value
				// is a declared member.
				default:
					return (BarPosition) Int32.MinValue;
			}
		}

		/// <summary>
		/// Eight protection values are mapped, and the "No" prefix is dropped from each Mso name
		/// except one. For example, msoBarNoResize becomes Resize, while msoBarNoProtection becomes
		/// NoProtection.
		/// </summary>
		public static BarProtection ToBarProtection(Microsoft.VisualStudio.CommandBars.MsoBarProtection value) {
			// Each Mso protection is matched as a single value, so combined flags fall to the
			// default instead of being split into their parts.
			switch((Microsoft.VisualStudio.CommandBars.MsoBarProtection) value) {
				case Microsoft.VisualStudio.CommandBars.MsoBarProtection.msoBarNoChangeDock:
					return BarProtection.ChangeDock;
				case Microsoft.VisualStudio.CommandBars.MsoBarProtection.msoBarNoChangeVisible:
					return BarProtection.ChangeVisible;
				case Microsoft.VisualStudio.CommandBars.MsoBarProtection.msoBarNoCustomize:
					return BarProtection.Customize;
				case Microsoft.VisualStudio.CommandBars.MsoBarProtection.msoBarNoHorizontalDock:
					return BarProtection.HorizontalDock;
				case Microsoft.VisualStudio.CommandBars.MsoBarProtection.msoBarNoMove:
					return BarProtection.Move;
				// This is the only pair whose add-in name keeps the "No" from the Mso name, so
				// NoProtection is not named the same way as the seven other members.
				case Microsoft.VisualStudio.CommandBars.MsoBarProtection.msoBarNoProtection:
					return BarProtection.NoProtection;
				case Microsoft.VisualStudio.CommandBars.MsoBarProtection.msoBarNoResize:
					return BarProtection.Resize;
				case Microsoft.VisualStudio.CommandBars.MsoBarProtection.msoBarNoVerticalDock:
					return BarProtection.VerticalDock;
				// A combined value, such as two protections or'ed together, therefore comes back
				// from MenuBar70.Protection as (BarProtection)Int32.MinValue, even though each
				// part alone would map.
				default:
					return (BarProtection) Int32.MinValue;
			}
		}

		/// <summary>
		/// Only three bar kinds are recognised: msoBarTypeNormal, msoBarTypeMenuBar and
		/// msoBarTypePopup map to Normal, MenuBar and Popup. MenuBar70.Type reads through this
		/// method.
		/// </summary>
		public static BarType ToBarType(Microsoft.VisualStudio.CommandBars.MsoBarType value) {
			switch(value) {
				case Microsoft.VisualStudio.CommandBars.MsoBarType.msoBarTypeMenuBar:
					return BarType.MenuBar;
				case Microsoft.VisualStudio.CommandBars.MsoBarType.msoBarTypeNormal:
					return BarType.Normal;
				case Microsoft.VisualStudio.CommandBars.MsoBarType.msoBarTypePopup:
					return BarType.Popup;
				default:
					// MenuBar70.Type returns the converted value directly, so through that
					// property this marker reaches the caller unchanged.
					return (BarType) Int32.MinValue;
			}
		}

		/// <summary>
		/// Three hyperlink kinds map one to one. ToMsoCommandBarButtonHyperlinkType pairs the same
		/// members in reverse, so a value that came from here converts back to the same Mso member.
		/// </summary>
		public static ButtonHyperlinkType ToButtonHyperlinkType(Microsoft.VisualStudio.CommandBars.MsoCommandBarButtonHyperlinkType value) {
			switch(value) {
				case Microsoft.VisualStudio.CommandBars.MsoCommandBarButtonHyperlinkType.msoCommandBarButtonHyperlinkInsertPicture:
					return ButtonHyperlinkType.Document;
				case Microsoft.VisualStudio.CommandBars.MsoCommandBarButtonHyperlinkType.msoCommandBarButtonHyperlinkNone:
					return ButtonHyperlinkType.None;
				case Microsoft.VisualStudio.CommandBars.MsoCommandBarButtonHyperlinkType.msoCommandBarButtonHyperlinkOpen:
					return ButtonHyperlinkType.OpenFile;
				default:
					return (ButtonHyperlinkType) Int32.MinValue;
			}
		}

		/// <summary>
		/// Three states map by name: msoButtonUp, msoButtonDown and msoButtonMixed become Up, Down
		/// and Mixed.
		/// </summary>
		public static ButtonState ToButtonState(Microsoft.VisualStudio.CommandBars.MsoButtonState value) {
			// Compared as Int32, so the default branch catches any raw value the interop returns,
			// including values outside the declared members.
			switch((Int32) value) {
				case (Int32) Microsoft.VisualStudio.CommandBars.MsoButtonState.msoButtonDown:
					return ButtonState.Down;
				case (Int32) Microsoft.VisualStudio.CommandBars.MsoButtonState.msoButtonMixed:
					return ButtonState.Mixed;
				case (Int32) Microsoft.VisualStudio.CommandBars.MsoButtonState.msoButtonUp:
					return ButtonState.Up;
				// Reached by every raw integer that matches none of the three Mso constants above.
				default:
					return (ButtonState) Int32.MinValue;
			}
		}

		/// <summary>
		/// Eight styles map to the ButtonStyle member without the msoButton prefix; for example,
		/// msoButtonIconAndWrapCaptionBelow becomes IconAndWrapCaptionBelow.
		/// </summary>
		public static ButtonStyle ToButtonStyle(Microsoft.VisualStudio.CommandBars.MsoButtonStyle value) {
			switch(value) {
				case Microsoft.VisualStudio.CommandBars.MsoButtonStyle.msoButtonAutomatic:
					return ButtonStyle.Automatic;
				case Microsoft.VisualStudio.CommandBars.MsoButtonStyle.msoButtonCaption:
					return ButtonStyle.Caption;
				case Microsoft.VisualStudio.CommandBars.MsoButtonStyle.msoButtonIcon:
					return ButtonStyle.Icon;
				case Microsoft.VisualStudio.CommandBars.MsoButtonStyle.msoButtonIconAndCaption:
					return ButtonStyle.IconAndCaption;
				case Microsoft.VisualStudio.CommandBars.MsoButtonStyle.msoButtonIconAndCaptionBelow:
					return ButtonStyle.IconAndCaptionBelow;
				case Microsoft.VisualStudio.CommandBars.MsoButtonStyle.msoButtonIconAndWrapCaption:
					return ButtonStyle.IconAndWrapCaption;
				case Microsoft.VisualStudio.CommandBars.MsoButtonStyle.msoButtonIconAndWrapCaptionBelow:
					return ButtonStyle.IconAndWrapCaptionBelow;
				case Microsoft.VisualStudio.CommandBars.MsoButtonStyle.msoButtonWrapCaption:
					return ButtonStyle.WrapCaption;
				default:
					return (ButtonStyle) Int32.MinValue;
			}
		}

		/// <summary>
		/// Two combo styles map, msoComboNormal to Normal and msoComboLabel to Label, and any other
		/// value takes the default.
		/// </summary>
		public static ComboStyle ToComboStyle(Microsoft.VisualStudio.CommandBars.MsoComboStyle value) {
			switch(value) {
				case Microsoft.VisualStudio.CommandBars.MsoComboStyle.msoComboLabel:
					return ComboStyle.Label;
				case Microsoft.VisualStudio.CommandBars.MsoComboStyle.msoComboNormal:
					return ComboStyle.Normal;
				default:
					return (ComboStyle) Int32.MinValue;
			}
		}

		/// <summary>
		/// Four OLE usage values map by name. ToMsoControlOLEUsage covers the same four in reverse,
		/// so a mapped value survives a round trip.
		/// </summary>
		public static ControlOLEUsage ToControlOLEUsage(Microsoft.VisualStudio.CommandBars.MsoControlOLEUsage value) {
			switch(value) {
				case Microsoft.VisualStudio.CommandBars.MsoControlOLEUsage.msoControlOLEUsageBoth:
					return ControlOLEUsage.Both;
				case Microsoft.VisualStudio.CommandBars.MsoControlOLEUsage.msoControlOLEUsageClient:
					return ControlOLEUsage.Client;
				case Microsoft.VisualStudio.CommandBars.MsoControlOLEUsage.msoControlOLEUsageNeither:
					return ControlOLEUsage.Neither;
				case Microsoft.VisualStudio.CommandBars.MsoControlOLEUsage.msoControlOLEUsageServer:
					return ControlOLEUsage.Server;
				default:
					return (ControlOLEUsage) Int32.MinValue;
			}
		}

		/// <summary>
		/// Twenty-seven Mso control types map to the ControlType member with the same suffix, and
		/// the Int32.MinValue marker is handled first. ControlType.Any has no case of its own in
		/// the switch.
		/// </summary>
		public static ControlType ToControlType(Microsoft.VisualStudio.CommandBars.MsoControlType value) {
			// Int32.MinValue is the marker that ToMsoControlType produces for ControlType.Any, so
			// it maps back to Any. That makes Any survive a round trip.
			if ((Int32) value == Int32.MinValue) {
				// ToMsoControlType turns every unmapped ControlType into this same marker, not
				// only Any. As a result, any ControlType outside the 27 mapped members that is
				// sent out and read back here returns as Any, not as itself.
				return ControlType.Any;
			}

			// The early return runs before this switch, so the marker is settled as Any whichever
			// case or default would otherwise have matched it.
			switch(value) {
				// A new control type needs a case here and a matching case in ToMsoControlType.
				// Without both, a value read from COM will not convert back to the same Mso
				// member.
				case Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlActiveX:
					return ControlType.ActiveX;
				case Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlAutoCompleteCombo:
					return ControlType.AutoCompleteCombo;
				case Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlButton:
					return ControlType.Button;
				case Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlButtonDropdown:
					return ControlType.ButtonDropdown;
				case Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlButtonPopup:
					return ControlType.ButtonPopup;
				case Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlComboBox:
					return ControlType.ComboBox;
				case Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlCustom:
					return ControlType.Custom;
				case Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlDropdown:
					return ControlType.Dropdown;
				case Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlEdit:
					return ControlType.Edit;
				case Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlExpandingGrid:
					return ControlType.ExpandingGrid;
				case Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlGauge:
					return ControlType.Gauge;
				case Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlGenericDropdown:
					return ControlType.GenericDropdown;
				case Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlGraphicCombo:
					return ControlType.GraphicCombo;
				case Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlGraphicDropdown:
					return ControlType.GraphicDropdown;
				case Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlGraphicPopup:
					return ControlType.GraphicPopup;
				case Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlGrid:
					return ControlType.Grid;
				case Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlLabel:
					return ControlType.Label;
				case Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlLabelEx:
					return ControlType.LabelEx;
				case Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlOCXDropdown:
					return ControlType.OCXDropdown;
				case Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlPane:
					return ControlType.Pane;
				case Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlPopup:
					return ControlType.Popup;
				case Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlSpinner:
					return ControlType.Spinner;
				case Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlSplitButtonMRUPopup:
					return ControlType.SplitButtonMRUPopup;
				case Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlSplitButtonPopup:
					return ControlType.SplitButtonPopup;
				case Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlSplitDropdown:
					return ControlType.SplitDropdown;
				case Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlSplitExpandingGrid:
					return ControlType.SplitExpandingGrid;
				case Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlWorkPane:
					return ControlType.WorkPane;
				// Only values that are neither the marker nor one of the 27 listed constants reach
				// this point.
				default:
					return (ControlType) Int32.MinValue;
			}
		}

		/// <summary>
		/// Seven menu groups map by name; for example, msoOLEMenuGroupWindow becomes Window.
		/// ToMsoOLEMenuGroup pairs the same seven in reverse.
		/// </summary>
		public static OLEMenuGroup ToOLEMenuGroup(Microsoft.VisualStudio.CommandBars.MsoOLEMenuGroup value) {
			// Each label is cast to Int32 to match the Int32 switch expression, so the cases
			// compare raw numbers rather than enum members.
			switch((Int32) value) {
				case (Int32) Microsoft.VisualStudio.CommandBars.MsoOLEMenuGroup.msoOLEMenuGroupContainer:
					return OLEMenuGroup.Container;
				case (Int32) Microsoft.VisualStudio.CommandBars.MsoOLEMenuGroup.msoOLEMenuGroupEdit:
					return OLEMenuGroup.Edit;
				case (Int32) Microsoft.VisualStudio.CommandBars.MsoOLEMenuGroup.msoOLEMenuGroupFile:
					return OLEMenuGroup.File;
				case (Int32) Microsoft.VisualStudio.CommandBars.MsoOLEMenuGroup.msoOLEMenuGroupHelp:
					return OLEMenuGroup.Help;
				case (Int32) Microsoft.VisualStudio.CommandBars.MsoOLEMenuGroup.msoOLEMenuGroupNone:
					return OLEMenuGroup.None;
				case (Int32) Microsoft.VisualStudio.CommandBars.MsoOLEMenuGroup.msoOLEMenuGroupObject:
					return OLEMenuGroup.Object;
				case (Int32) Microsoft.VisualStudio.CommandBars.MsoOLEMenuGroup.msoOLEMenuGroupWindow:
					return OLEMenuGroup.Window;
				default:
					return (OLEMenuGroup) Int32.MinValue;
			}
		}

		/// <summary>
		/// CLSCompliant(false) is set on each ToMso&lt;X&gt; method, all of which return an interop
		/// enum. None of the To&lt;X&gt; methods above carry it; they only take an interop enum as
		/// a parameter.
		/// </summary>
		[System.CLSCompliant(false)]
		public static Microsoft.VisualStudio.CommandBars.MsoBarPosition ToMsoBarPosition(BarPosition value) {
			// These are the same seven pairs as in ToBarPosition, run in the other direction, and
			// the MenuBar70.Position setter calls this method.
			switch(value) {
				case BarPosition.Bottom:
					return Microsoft.VisualStudio.CommandBars.MsoBarPosition.msoBarBottom;
				case BarPosition.Floating:
					return Microsoft.VisualStudio.CommandBars.MsoBarPosition.msoBarFloating;
				case BarPosition.Left:
					return Microsoft.VisualStudio.CommandBars.MsoBarPosition.msoBarLeft;
				case BarPosition.MenuBar:
					return Microsoft.VisualStudio.CommandBars.MsoBarPosition.msoBarMenuBar;
				case BarPosition.Popup:
					return Microsoft.VisualStudio.CommandBars.MsoBarPosition.msoBarPopup;
				case BarPosition.Right:
					return Microsoft.VisualStudio.CommandBars.MsoBarPosition.msoBarRight;
				case BarPosition.Top:
					return Microsoft.VisualStudio.CommandBars.MsoBarPosition.msoBarTop;
				default:
					// The Position setter assigns this result straight to the COM bar, so an
					// unmapped BarPosition reaches Bar.Position as Int32.MinValue with no check on
					// the add-in side.
					return (Microsoft.VisualStudio.CommandBars.MsoBarPosition) Int32.MinValue;
			}
		}

		[System.CLSCompliant(false)]
		public static Microsoft.VisualStudio.CommandBars.MsoBarProtection ToMsoBarProtection(BarProtection value) {
			// This is the inverse of ToBarProtection over the same eight members and is used by
			// the MenuBar70.Protection setter. A BarProtection value that is not exactly one
			// member, such as two combined, takes the default.
			switch(value) {
				case BarProtection.ChangeDock:
					return Microsoft.VisualStudio.CommandBars.MsoBarProtection.msoBarNoChangeDock;
				case BarProtection.ChangeVisible:
					return Microsoft.VisualStudio.CommandBars.MsoBarProtection.msoBarNoChangeVisible;
				case BarProtection.Customize:
					return Microsoft.VisualStudio.CommandBars.MsoBarProtection.msoBarNoCustomize;
				case BarProtection.HorizontalDock:
					return Microsoft.VisualStudio.CommandBars.MsoBarProtection.msoBarNoHorizontalDock;
				case BarProtection.Move:
					return Microsoft.VisualStudio.CommandBars.MsoBarProtection.msoBarNoMove;
				case BarProtection.NoProtection:
					return Microsoft.VisualStudio.CommandBars.MsoBarProtection.msoBarNoProtection;
				case BarProtection.Resize:
					return Microsoft.VisualStudio.CommandBars.MsoBarProtection.msoBarNoResize;
				case BarProtection.VerticalDock:
					return Microsoft.VisualStudio.CommandBars.MsoBarProtection.msoBarNoVerticalDock;
				default:
					return (Microsoft.VisualStudio.CommandBars.MsoBarProtection) Int32.MinValue;
			}
		}

		/// <summary>
		/// The three bar kinds map back by name: Normal, MenuBar and Popup become msoBarTypeNormal,
		/// msoBarTypeMenuBar and msoBarTypePopup.
		/// </summary>
		[System.CLSCompliant(false)]
		public static Microsoft.VisualStudio.CommandBars.MsoBarType ToMsoBarType(BarType value) {
			switch(value) {
				case BarType.MenuBar:
					return Microsoft.VisualStudio.CommandBars.MsoBarType.msoBarTypeMenuBar;
				case BarType.Normal:
					return Microsoft.VisualStudio.CommandBars.MsoBarType.msoBarTypeNormal;
				case BarType.Popup:
					return Microsoft.VisualStudio.CommandBars.MsoBarType.msoBarTypePopup;
				default:
					return (Microsoft.VisualStudio.CommandBars.MsoBarType) Int32.MinValue;
			}
		}

		/// <summary>
		/// This mirrors ToButtonHyperlinkType over its three pairs, and any other
		/// ButtonHyperlinkType value yields the Int32.MinValue marker.
		/// </summary>
		[System.CLSCompliant(false)]
		public static Microsoft.VisualStudio.CommandBars.MsoCommandBarButtonHyperlinkType ToMsoCommandBarButtonHyperlinkType(ButtonHyperlinkType value) {
			switch(value) {
				case ButtonHyperlinkType.Document:
					return Microsoft.VisualStudio.CommandBars.MsoCommandBarButtonHyperlinkType.msoCommandBarButtonHyperlinkInsertPicture;
				case ButtonHyperlinkType.None:
					return Microsoft.VisualStudio.CommandBars.MsoCommandBarButtonHyperlinkType.msoCommandBarButtonHyperlinkNone;
				case ButtonHyperlinkType.OpenFile:
					return Microsoft.VisualStudio.CommandBars.MsoCommandBarButtonHyperlinkType.msoCommandBarButtonHyperlinkOpen;
				default:
					return (Microsoft.VisualStudio.CommandBars.MsoCommandBarButtonHyperlinkType) Int32.MinValue;
			}
		}

		[System.CLSCompliant(false)]
		public static Microsoft.VisualStudio.CommandBars.MsoButtonState ToMsoButtonState(ButtonState value) {
			// This mirrors ToButtonState, but the switch is on the enum itself rather than on
			// Int32. An undeclared ButtonState value still reaches the default, because a C#
			// switch over an enum compares the underlying number.
			switch(value) {
				case ButtonState.Down:
					return Microsoft.VisualStudio.CommandBars.MsoButtonState.msoButtonDown;
				case ButtonState.Mixed:
					return Microsoft.VisualStudio.CommandBars.MsoButtonState.msoButtonMixed;
				case ButtonState.Up:
					return Microsoft.VisualStudio.CommandBars.MsoButtonState.msoButtonUp;
				default:
					return (Microsoft.VisualStudio.CommandBars.MsoButtonState) Int32.MinValue;
			}
		}

		/// <summary>
		/// This mirrors ToButtonStyle over the same eight styles, each gaining the msoButton
		/// prefix; for example, WrapCaption becomes msoButtonWrapCaption.
		/// </summary>
		[System.CLSCompliant(false)]
		public static Microsoft.VisualStudio.CommandBars.MsoButtonStyle ToMsoButtonStyle(ButtonStyle value) {
			switch(value) {
				case ButtonStyle.Automatic:
					return Microsoft.VisualStudio.CommandBars.MsoButtonStyle.msoButtonAutomatic;
				case ButtonStyle.Caption:
					return Microsoft.VisualStudio.CommandBars.MsoButtonStyle.msoButtonCaption;
				case ButtonStyle.Icon:
					return Microsoft.VisualStudio.CommandBars.MsoButtonStyle.msoButtonIcon;
				case ButtonStyle.IconAndCaption:
					return Microsoft.VisualStudio.CommandBars.MsoButtonStyle.msoButtonIconAndCaption;
				case ButtonStyle.IconAndCaptionBelow:
					return Microsoft.VisualStudio.CommandBars.MsoButtonStyle.msoButtonIconAndCaptionBelow;
				case ButtonStyle.IconAndWrapCaption:
					return Microsoft.VisualStudio.CommandBars.MsoButtonStyle.msoButtonIconAndWrapCaption;
				case ButtonStyle.IconAndWrapCaptionBelow:
					return Microsoft.VisualStudio.CommandBars.MsoButtonStyle.msoButtonIconAndWrapCaptionBelow;
				case ButtonStyle.WrapCaption:
					return Microsoft.VisualStudio.CommandBars.MsoButtonStyle.msoButtonWrapCaption;
				default:
					return (Microsoft.VisualStudio.CommandBars.MsoButtonStyle) Int32.MinValue;
			}
		}

		/// <summary>
		/// This mirrors ToComboStyle: Normal and Label map back, and every other value becomes the
		/// marker.
		/// </summary>
		[System.CLSCompliant(false)]
		public static Microsoft.VisualStudio.CommandBars.MsoComboStyle ToMsoComboStyle(ComboStyle value) {
			switch(value) {
				case ComboStyle.Label:
					return Microsoft.VisualStudio.CommandBars.MsoComboStyle.msoComboLabel;
				case ComboStyle.Normal:
					return Microsoft.VisualStudio.CommandBars.MsoComboStyle.msoComboNormal;
				default:
					return (Microsoft.VisualStudio.CommandBars.MsoComboStyle) Int32.MinValue;
			}
		}

		/// <summary>
		/// This mirrors ToControlOLEUsage over the four usages Both, Client, Neither and Server.
		/// </summary>
		[System.CLSCompliant(false)]
		public static Microsoft.VisualStudio.CommandBars.MsoControlOLEUsage ToMsoControlOLEUsage(ControlOLEUsage value) {
			switch(value) {
				case ControlOLEUsage.Both:
					return Microsoft.VisualStudio.CommandBars.MsoControlOLEUsage.msoControlOLEUsageBoth;
				case ControlOLEUsage.Client:
					return Microsoft.VisualStudio.CommandBars.MsoControlOLEUsage.msoControlOLEUsageClient;
				case ControlOLEUsage.Neither:
					return Microsoft.VisualStudio.CommandBars.MsoControlOLEUsage.msoControlOLEUsageNeither;
				case ControlOLEUsage.Server:
					return Microsoft.VisualStudio.CommandBars.MsoControlOLEUsage.msoControlOLEUsageServer;
				default:
					return (Microsoft.VisualStudio.CommandBars.MsoControlOLEUsage) Int32.MinValue;
			}
		}

		/// <summary>
		/// ControlType.Any has no Mso equivalent and falls to the default Int32.MinValue. Find
		/// checks for Any before this call, but FindByCaption passes that value into its type
		/// comparison.
		/// </summary>
		[System.CLSCompliant(false)]
		public static Microsoft.VisualStudio.CommandBars.MsoControlType ToMsoControlType(ControlType value) {
			// Add and Insert in MenuBar70 box this result and pass it as the first argument to
			// Controls.Add without testing for Any. ControlType.Any therefore reaches that call as
			// Int32.MinValue.
			switch(value) {
				case ControlType.ActiveX:
					return Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlActiveX;
				case ControlType.AutoCompleteCombo:
					return Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlAutoCompleteCombo;
				case ControlType.Button:
					return Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlButton;
				case ControlType.ButtonDropdown:
					return Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlButtonDropdown;
				case ControlType.ButtonPopup:
					return Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlButtonPopup;
				case ControlType.ComboBox:
					return Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlComboBox;
				case ControlType.Custom:
					return Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlCustom;
				case ControlType.Dropdown:
					return Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlDropdown;
				case ControlType.Edit:
					return Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlEdit;
				case ControlType.ExpandingGrid:
					return Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlExpandingGrid;
				case ControlType.Gauge:
					return Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlGauge;
				case ControlType.GenericDropdown:
					return Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlGenericDropdown;
				case ControlType.GraphicCombo:
					return Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlGraphicCombo;
				case ControlType.GraphicDropdown:
					return Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlGraphicDropdown;
				case ControlType.GraphicPopup:
					return Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlGraphicPopup;
				case ControlType.Grid:
					return Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlGrid;
				case ControlType.Label:
					return Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlLabel;
				case ControlType.LabelEx:
					return Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlLabelEx;
				case ControlType.OCXDropdown:
					return Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlOCXDropdown;
				case ControlType.Pane:
					return Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlPane;
				case ControlType.Popup:
					return Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlPopup;
				case ControlType.Spinner:
					return Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlSpinner;
				case ControlType.SplitButtonMRUPopup:
					return Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlSplitButtonMRUPopup;
				case ControlType.SplitButtonPopup:
					return Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlSplitButtonPopup;
				case ControlType.SplitDropdown:
					return Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlSplitDropdown;
				case ControlType.SplitExpandingGrid:
					return Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlSplitExpandingGrid;
				case ControlType.WorkPane:
					return Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlWorkPane;
				default:
					// Int32.MinValue is the unmapped marker that ToControlType reads back as
					// ControlType.Any.
					return (Microsoft.VisualStudio.CommandBars.MsoControlType) Int32.MinValue;
			}
		}

		/// <summary>
		/// This mirrors ToOLEMenuGroup over its seven groups. Unlike that method, this switch is on
		/// the enum itself, which matches the same values because a C# enum switch compares the
		/// underlying number.
		/// </summary>
		[System.CLSCompliant(false)]
		public static Microsoft.VisualStudio.CommandBars.MsoOLEMenuGroup ToMsoOLEMenuGroup(OLEMenuGroup value) {
			switch(value) {
				case OLEMenuGroup.Container:
					return Microsoft.VisualStudio.CommandBars.MsoOLEMenuGroup.msoOLEMenuGroupContainer;
				case OLEMenuGroup.Edit:
					return Microsoft.VisualStudio.CommandBars.MsoOLEMenuGroup.msoOLEMenuGroupEdit;
				case OLEMenuGroup.File:
					return Microsoft.VisualStudio.CommandBars.MsoOLEMenuGroup.msoOLEMenuGroupFile;
				case OLEMenuGroup.Help:
					return Microsoft.VisualStudio.CommandBars.MsoOLEMenuGroup.msoOLEMenuGroupHelp;
				case OLEMenuGroup.None:
					return Microsoft.VisualStudio.CommandBars.MsoOLEMenuGroup.msoOLEMenuGroupNone;
				case OLEMenuGroup.Object:
					return Microsoft.VisualStudio.CommandBars.MsoOLEMenuGroup.msoOLEMenuGroupObject;
				case OLEMenuGroup.Window:
					return Microsoft.VisualStudio.CommandBars.MsoOLEMenuGroup.msoOLEMenuGroupWindow;
				// Any OLEMenuGroup outside the seven listed members, including one cast from a raw
				// integer, becomes the marker.
				default:
					return (Microsoft.VisualStudio.CommandBars.MsoOLEMenuGroup) Int32.MinValue;
			}
		}

	}
}
