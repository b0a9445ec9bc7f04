/*
 * A boolean with a third value, Default, besides True and False.
 */
namespace DevExpress.ZenmeRix.Controls.Utils {
	public enum DefaultBoolean { True, False, Default }
}
