/*
 * Picks a base StringFormat: Default, GenericDefault or GenericTypographic.
 */
using System.Drawing.Design;
namespace DevExpress.ZenmeRix.Controls.XtraPrinting {
	public enum BrickStringFormatPrototypeKind { Default, GenericDefault, GenericTypographic }
}
