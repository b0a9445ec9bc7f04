/*
 * Bits that enable column and footer context menus, combinable with OR.
 */
using System;

namespace DevExpress.ZenmeRix.Controls.XtraTreeList {
	[Flags]
	public enum MenuOptionsFlags {
		None = 0,
		EnableColumnMenu = 1,
		EnableFooterMenu = 2,
	}
}
