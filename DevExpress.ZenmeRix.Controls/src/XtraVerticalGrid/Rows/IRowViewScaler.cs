/*
 * Declares a contract for getting a cell view rectangle width from row properties.
 */
using DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Data;

namespace DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Rows {
	public interface IRowViewScaler {
		int GetCellViewRectWidth(RowProperties props, int commonWidth, bool calcValue);
	}
}
