/*
 * Delegate signature for handlers that receive CustomDrawEventArgs for top-layer drawing.
 */
using DevExpress.ZenmeRix.Controls.XtraTreeList;

namespace DevExpress.ZenmeRix.Controls.XtraTreeList {
	public delegate void CustomDrawTopLayerEventHandler(object sender, CustomDrawEventArgs e);
}
