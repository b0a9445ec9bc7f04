/*
 * Four flag enumerations set a grid view's behavior, context menus, printing and on-screen
 * display. Each declares None as zero and otherwise uses distinct single bits, so options combine
 * with bitwise OR and are tested with a mask.
 */
namespace DevExpress.ZenmeRix.Controls.XtraGrid.Views.Grid {
	using System;
	/// <summary>
	/// The 25 members fill bits 0 through 24 with no gaps, up to AutoFocusNewRow at 0x01000000. For
	/// example, Editable | MultiSelect gives 0x10 | 0x400 = 0x410.
	/// </summary>
	[Flags]
	public enum BehaviorOptionsFlags {
		None = 0,
		AllowExpandEmptyDetails = 0x00000001,
		AllowFilter = 0x00000002,
		AllowZoomDetail = 0x00000004,
		AutoZoomDetail = 0x00000008,
		Editable = 0x00000010,
		EnableDetailToolTip = 0x00000020,
		EnableMasterViewMode = 0x00000040,
		SmartDetailHeight = 0x00000080,
		SmartVertScrollBar = 0x00000100,
		ShowAllTableValuesInFilterPopup = 0x00000200,
		MultiSelect = 0x00000400,
		AutoSelectAllInEditor = 0x00000800,
		UseTabKey = 0x00001000,
		EnterMoveNextColumn = 0x00002000,
		KeepGroupExpandedOnSorting = 0x00004000,
		UseFastDraw = 0x00008000,
		UseNewCustomFilterDialog = 0x00010000,
		AllowSort = 0x00020000,
		AllowGroup = 0x00040000,
		AllowOnlyOneMasterRowExpanded = 0x00080000,
		AutoUpdateTotalSummary = 0x00100000,
		AutoMoveRowFocus = 0x00200000,
		AllowRowSizing = 0x00400000,
		RowAutoHeight = 0x00800000,
		AutoFocusNewRow = 0x01000000,
	}

	/// <summary>
	/// Three menu bits; enabling all three gives 0x7.
	/// </summary>
	[Flags]
	public enum MenuOptionsFlags {
		None = 0,
		EnableColumnMenu = 0x00000001,
		EnableFooterMenu = 0x00000002,
		EnableGroupPanelMenu = 0x00000004,
	}

	/// <summary>
	/// Twelve bits from 0x1 to 0x800 with no gaps; setting every print option gives 0xFFF.
	/// </summary>
	[Flags]
	public enum PrintOptionsFlags {
		None = 0,
		AutoWidth = 0x00000001,
		ExpandAllGroups = 0x00000002,
		ExpandAllDetails = 0x00000004,
		PrintDetails = 0x00000008,
		PrintFooter = 0x00000010,
		PrintFilterInfo = 0x00000020,
		PrintGroupFooter = 0x00000040,
		PrintHeader = 0x00000080,
		PrintHorzLines = 0x00000100,
		PrintPreview = 0x00000200,
		PrintVertLines = 0x00000400,
		UsePrintStyles = 0x00000800,
	}

	/// <summary>
	/// Sixteen bits from 0x1 to 0x8000 with no gaps; setting every display option gives 0xFFFF.
	/// </summary>
	[Flags]
	public enum ViewOptionsFlags {
		None = 0x00000000,
		AutoCalcPreviewLineCount = 0x00000001,
		AutoWidth = 0x00000002,
		ShowColumns = 0x00000004,
		ShowFilterPanel = 0x00000008,
		ShowFooter = 0x00000010,
		ShowGroupedColumns = 0x00000020,
		ShowGroupPanel = 0x00000040,
		ShowHorzLines = 0x00000080,
		ShowIndicator = 0x00000100,
		ShowNewItemRow = 0x00000200,
		ShowPreview = 0x00000400,
		ShowVertLines = 0x00000800,
		ShowDetailButtons = 0x00001000,
		SingleFocusStyle = 0x00002000,
		ShowDetailTabs = 0x00004000,
		ShowChildrenInGroupPanel = 0x00008000,
	}
}
