/*
 * Single-method contract that receives an array of items as a replacement.
 */
namespace DevExpress.ZenmeRix.Controls.Utils.Design {
	public interface ICollectionEditorSupport {
		void ReplaceItems(object[] items);
	}
}
