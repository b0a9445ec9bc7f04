/*
 * Column capability bits that combine with bitwise OR; None clears all of them.
 */
using System;

namespace DevExpress.ZenmeRix.Controls.XtraTreeList.Columns {
	[Flags]
	public enum ColumnOptions {
		None = 0,
		CanMoved = 1,
		CanResized = 2,
		CanSorted = 4,
		ReadOnly = 8,
		FixedWidth = 16,
		CanFocused = 32,
		ShowInCustomizationForm = 64,
		CanMovedToCustomizationForm = 128,
		NonEditable = 256
	}
}
