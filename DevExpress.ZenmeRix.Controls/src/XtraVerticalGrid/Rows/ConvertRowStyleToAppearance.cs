/*
 * A row operation that copies the grid's style, named by the row, into that row's appearance.
 */
namespace DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Rows {
	using DevExpress.ZenmeRix.Controls.XtraVerticalGrid.ViewInfo;
	internal class ConvertRowStyleToAppearance : RowOperation {
		private VGridControlBase grid;
		public ConvertRowStyleToAppearance(VGridControlBase grid) {
			this.grid = grid;
		}
		public override void Execute(BaseRow row) {
			// Rows attached to no grid are skipped, so their appearance stays unchanged.
			if(row.Grid == null) return;
			AppearanceConverter.ConvertToAppearance(Grid.GetStyleByNameCore(row.StyleName), row.Appearance);
		}
		protected VGridControlBase Grid { get { return grid; } }
	}
}
