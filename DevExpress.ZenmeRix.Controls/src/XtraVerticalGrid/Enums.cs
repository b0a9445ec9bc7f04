/*
 * Declares vertical grid option sets: three [Flags] enums whose members are distinct powers of
 * two, combined with bitwise OR, and one plain two-value paint style enum.
 */
using System;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.ZenmeRix.Controls.XtraEditors.ViewInfo;
using DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Localization;
using DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Rows;

namespace DevExpress.ZenmeRix.Controls.XtraVerticalGrid {
	/// <summary>
	/// Each member owns one bit, so Editable | UseTabKey is 513; test a flag with (value &amp;
	/// flag) != 0.
	/// </summary>
	[Flags]
	public enum BehaviorOptionsFlags {
		None = 0,
		Editable = 1,
		AutoSelectAllInEditor = 2,
		SmartExpand = 4,
		RecordsMouseWheel = 8,
		ResizeRowHeaders = 16,
		ResizeHeaderPanel = 32,
		ResizeRowValues = 64,
		DragRowHeaders = 128,
		PreserveChildRows = 256,
		UseTabKey = 512,
		UseEnterAsTab = 1024,
		AutoFocusNewRecord = 2048,
		UseDefaultEditorsCollection = 4096
	}

	/// <summary>
	/// Not flags: a value is one member; DotNet is 0, the default.
	/// </summary>
	public enum PaintStyle {
		DotNet,
		Style3D
	}

	[Flags]
	public enum ViewOptionsFlags {
		None = 0,
		AutoCalcPreviewLineCount = 1,
		AutoScaleBands = 2,
		ShowButtons = 4,
		ShowRows = 8,
		ShowSummaryFooter = 16,
		ShowHorzLines = 32,
		ShowVertLines = 64,
		ShowRecordPreview = 128,
		ShowFocusedFrame = 256,
		ShowEmptyRowImage = 512,
		ScaleRowHeaderPanel = 1024,
		HideRootCategories = 2048
	}
}

namespace DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Rows {
	/// <summary>
	/// All eight bits together make 255.
	/// </summary>
	[Flags]
	public enum RowOptions {
		None = 0,
		CanMoved = 1,
		CanResized = 2,
		CanSorted = 4,
		CanFiltered = 8,
		CanFocused = 16,
		ShowInCustomizationForm = 32,
		CanMovedToCustomizationForm = 64,
		DblClickExpanding = 128
	}
}
