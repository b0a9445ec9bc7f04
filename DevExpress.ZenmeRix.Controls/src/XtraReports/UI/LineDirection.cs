/*
 * Serializable line orientation: two diagonals, Slant and BackSlant, plus horizontal and vertical.
 * EnumTypeConverter handles it in designers.
 */
using System;
using System.Drawing.Design;
using DevExpress.ZenmeRix.Controls.Utils.Design;
namespace DevExpress.ZenmeRix.Controls.XtraReports.UI {
	 [DevExpress.ZenmeRix.Controls.Utils.Design.ResourceFinderAttribute(typeof(DevExpress.ZenmeRix.Controls.Utils.ResFinder), "PropertyNamesRes")]
	[System.ComponentModel.TypeConverter(typeof(EnumTypeConverter))]
	[Serializable]
	public enum LineDirection {
		Slant,
		BackSlant,
		Horizontal,
		Vertical
	}
}
