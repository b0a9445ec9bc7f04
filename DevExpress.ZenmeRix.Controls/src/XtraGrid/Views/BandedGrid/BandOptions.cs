namespace DevExpress.ZenmeRix.Controls.XtraGrid.Views.BandedGrid {
	using System;

	/// <summary>
	/// Values 0x1 and 0x4 are unused; CanMoved and CanResized match the ColumnOptions bits of the
	/// same names.
	/// </summary>
	[Flags]
	public enum BandOptions : int {
		None = 0,
		CanMoved = 0x000002,
		CanResized = 0x000008,
		CanPressed = 0x000010,
		CanHotTracked = 0x000020,
		FixedWidth = 0x000040,
		ShowInCustomizationForm = 0x000080,
	}
}
