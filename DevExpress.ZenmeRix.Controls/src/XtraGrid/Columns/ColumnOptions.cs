namespace DevExpress.ZenmeRix.Controls.XtraGrid.Columns {
	using System;
	
	/// <summary>
	/// Bits may be combined; CanFocused and ShowInCustomizationForm sit at 0x80 and 0x100.
	/// </summary>
	[Flags]
	public enum ColumnOptions {
		None = 0,
		CanFiltered = 0x000001,
		CanMoved = 0x000002,
		CanGrouped = 0x000004,
		CanResized = 0x000008,
		CanSorted = 0x000010,
		ReadOnly = 0x000020,
		FixedWidth = 0x000040,
		CanFocused = 0x000080,
		ShowInCustomizationForm = 0x000100,
		NonEditable = 0x000200
	};
}
