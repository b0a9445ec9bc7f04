/*
 * Display option bits for the tree list view. Each member is a single power of two, so any set of
 * options combines with OR.
 */
using System;

namespace DevExpress.ZenmeRix.Controls.XtraTreeList {
	[Flags]
	public enum ViewOptionsFlags {
		None = 0,
		AutoCalcPreviewLineCount = 1,
		AutoWidth = 2,
		ShowButtons = 4,
		ShowColumns = 8,
		ShowSummaryFooter = 0x10,
		ShowRowFooterSummary = 0x20,
		ShowHorzLines = 0x40,
		ShowIndicator = 0x80,
		ShowPreview = 0x100,
		ShowRoot = 0x200,
		ShowVertLines = 0x400,
		ShowIndentAsRowStyle = 0x800,
		ShowFocusedFrame = 0x1000,
		EnableAppearanceOddRow = 0x2000,
		EnableAppearanceEvenRow = 0x4000
	}
}
