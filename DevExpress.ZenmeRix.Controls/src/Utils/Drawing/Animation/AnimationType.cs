/*
 * Declares three animation kinds a caller can choose: Default, Simple or Cycle.
 */
namespace DevExpress.ZenmeRix.Controls.Utils.Drawing.Animation {
	public enum AnimationType {
		Default,
		Simple,
		Cycle
	}
}
