/*
 * Declares the handler signature for serialization-check events: a void method taking the sender
 * and a CheckSerializeEventArgs.
 */
using DevExpress.ZenmeRix.Controls.XtraEditors.Repository;
using DevExpress.ZenmeRix.Controls;
using DevExpress.ZenmeRix.Controls.Localization;
using DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Localization;
using DevExpress.ZenmeRix.Controls.Utils.Serializing;
namespace DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Blending {
	public delegate void CheckSerializeEventHandler(object sender, CheckSerializeEventArgs e);
}
