/*
 * Enumerates three docking choices: Ask, AutoDock and Never.
 */
namespace DevExpress.ZenmeRix.Controls.Utils.Design {
	public enum DockingBehavior {
		Ask,
		AutoDock,
		Never
	}
}
