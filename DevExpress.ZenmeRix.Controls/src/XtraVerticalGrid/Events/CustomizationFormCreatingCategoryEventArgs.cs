/*
 * Declares the void handler signature, sender plus CustomizationFormCreatingCategoryEventArgs, for
 * category creation events of the customization form.
 */
using DevExpress.ZenmeRix.Controls.Localization;
using DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Rows;
using DevExpress.ZenmeRix.Controls.XtraVerticalGrid.ViewInfo;
using DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Localization;
namespace DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Events {
	public delegate void CustomizationFormCreatingCategoryEventHandler(object sender, CustomizationFormCreatingCategoryEventArgs e);
}
