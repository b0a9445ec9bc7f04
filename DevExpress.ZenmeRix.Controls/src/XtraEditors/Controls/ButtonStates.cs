/*
 * Visual button states: None, hot-tracked, pushed, deep-pushed, disabled.
 */
namespace DevExpress.ZenmeRix.Controls.XtraEditors.Controls {
	public enum ButtonStates { None, Hottrack, Push, DeepPush, Disabled }
}
