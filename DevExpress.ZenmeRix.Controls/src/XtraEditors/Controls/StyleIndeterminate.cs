/*
 * Three styles for an indeterminate state; Unchecked is the default value.
 */
namespace DevExpress.ZenmeRix.Controls.XtraEditors.Controls {
	public enum StyleIndeterminate { Unchecked, Inactive, InactiveChecked }
}
