/*
 * Bits for selection and focus appearance, combinable with OR.
 */
using System;

namespace DevExpress.ZenmeRix.Controls.XtraTreeList {
	[Flags]
	public enum SelectionOptionsFlags {
		None = 0,
		InvertSelection = 1,
		EnableAppearanceFocusedRow = 2,
		EnableAppearanceFocusedCell = 4,
	}
}
