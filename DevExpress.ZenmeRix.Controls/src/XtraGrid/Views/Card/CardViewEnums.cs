/*
 * Three flag sets for card views, covering behavior, printing and display. Within each enum the
 * members are distinct single bits that combine with bitwise OR, and none of the three declares a
 * zero member.
 */
namespace DevExpress.ZenmeRix.Controls.XtraGrid.Views.Card {
	using System;
	[Flags]
	public enum CardBehaviorOptionsFlags {
		AutoHorzWidth = 0x00000001,
		Editable = 0x00000002,
		Sizeable = 0x00000004,
		UseTabKey = 0x00000008,
		FieldAutoHeight = 0x00000010,
		AutoFocusNewCard = 0x00000020,
	}

	[Flags]
	public enum CardPrintOptionsFlags {
		AutoHorzWidth = 0x00000001,
		PrintCardCaption = 0x00000002,
		PrintEmptyFields = 0x00000004,
		PrintSelectedCardOnly = 0x00000008,
		UsePrintStyles = 0x00000010,
	}

	[Flags]
	public enum CardViewOptionsFlags {
		ShowCardCaption = 0x00000001,
		ShowEmptyFields = 0x00000002,
		ShowHorzScrollBar = 0x00000004,
		ShowLines = 0x00000008,
	}
}
