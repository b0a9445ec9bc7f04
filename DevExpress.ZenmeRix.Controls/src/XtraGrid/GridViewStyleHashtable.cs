/*
 * Resolves a named style, returning the grid main view's appearance for that name when
 * useMainAppearances is set, and otherwise using the base lookup.
 */
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.ZenmeRix.Controls.XtraGrid.Views.Base;
namespace DevExpress.ZenmeRix.Controls.XtraGrid {
	internal class GridViewStyleHashtable : ViewStyleHashtable {
		GridControl grid;
		internal bool useMainAppearances;
		public GridViewStyleHashtable(GridControl grid) {
			this.grid = grid;			
		}
		BaseView MainView { get { return grid != null ? grid.MainView : null; } }
		protected override ViewStyle GetStyleCore(string styleName) {
			if(useMainAppearances && MainView != null) {
				AppearanceObject res = MainView.Appearance.GetAppearance(styleName);
				// A null appearance for the name also falls back to the base lookup.
				if(res != null) return new ViewStyleExAppearance(res);
			}
			return base.GetStyleCore(styleName);
		}
	}
}
