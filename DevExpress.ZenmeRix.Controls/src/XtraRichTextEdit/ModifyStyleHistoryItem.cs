/*
 * Records a style edit for undo and redo. SaveOldInfo must run before the style is changed and
 * SaveNewInfo after it. Each call snapshots the base style data, the table style data through its
 * own nested item, and the parent style index. Undo and Redo replay those snapshots onto the style
 * and apply the parent index last.
 */
using System;
using DevExpress.ZenmeRix.Controls.XtraRichTextEdit.Utils;

namespace DevExpress.ZenmeRix.Controls.XtraRichTextEdit {
	#region ModifyStyleHistoryItem 
	public class ModifyStyleHistoryItem : StyleHistoryItem {
		int oldParentStyleIndex = -1;
		int newParentStyleIndex = -1;
		ModifyBaseStyleHistoryItem baseHistoryItem = new ModifyBaseStyleHistoryItem();
		ModifyTableStyleHistoryItem tableStyleHistoryItem = new ModifyTableStyleHistoryItem();
		public override HistoryOperation Operation { get { return HistoryOperation.ModifyStyle; } }
		public void SaveOldInfo(Style style) {
			// Only the old snapshot sets StyleIndex; SaveNewInfo leaves it as stored here.
			this.StyleIndex = style.DocumentManager.Styles.IndexOf(style);
			this.baseHistoryItem.SaveOldInfo(style);
			this.tableStyleHistoryItem.SaveOldInfo(style.TableStyle);
			this.oldParentStyleIndex = style.ParentStyleIndex;
		}
		public void SaveNewInfo(Style style) {
			this.baseHistoryItem.SaveNewInfo(style);
			this.tableStyleHistoryItem.SaveNewInfo(style.TableStyle);
			this.newParentStyleIndex = style.ParentStyleIndex;
		}
		protected override void Undo(Style style) {
			this.baseHistoryItem.Undo(style);
			this.tableStyleHistoryItem.Undo(style.TableStyle);
			style.SetParentStyleIndexCore(oldParentStyleIndex);
		}
		protected override void Redo(Style style) {
			this.baseHistoryItem.Redo(style);
			this.tableStyleHistoryItem.Redo(style.TableStyle);
			style.SetParentStyleIndexCore(newParentStyleIndex);
		}
	}
	#endregion
}
