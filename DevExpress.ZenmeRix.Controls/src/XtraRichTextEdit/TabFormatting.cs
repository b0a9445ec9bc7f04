/*
 * Keeps a paragraph's tab stops as an index into the document's tab formatting cache, handing out
 * and taking in copies so the cached entry is never shared with callers. ParagraphTabFormatting
 * reports its own tabs as its effective tabs.
 */
namespace DevExpress.ZenmeRix.Controls.XtraRichTextEdit {
	using System;
	using DevExpress.ZenmeRix.Controls.XtraRichTextEdit.Model;
	using DevExpress.ZenmeRix.Controls.XtraRichTextEdit.Utils;
	public abstract class TabFormatting {
		#region Fields
		int formattingInfoIndex;
		#endregion
		#region Properties
		protected internal abstract DocumentManager DocumentManager { get; }
		internal int FormattingInfoIndex { get { return formattingInfoIndex; } set { formattingInfoIndex = value; } }
		TabFormattingInfoCache TabFormattingInfoCache { get { return DocumentManager.TabFormattingInfoCache; } }
		internal TabFormattingInfo FormattingInfo { get { return TabFormattingInfoCache[formattingInfoIndex]; } }
		#endregion
		public TabFormattingInfo GetOwnTabs() {
			// Returns a clone, so edits by the caller do not change the cached entry.
			return FormattingInfo.Clone();
		}
		public void SetOwnTabs(TabFormattingInfo tabs) {
			if (tabs == null)
				Exceptions.ThrowArgumentException("tabs", tabs);
			// Tabs equal to the current ones cause no change and no notifications; otherwise a
			// clone is stored, so later edits to the passed object have no effect here.
			if (!tabs.Equals(FormattingInfo)) {
				OnChanging();
				this.formattingInfoIndex = TabFormattingInfoCache.GetItemIndex(tabs.Clone());
				OnChanged();
			}
		}
		protected virtual void OnChanging() {
		}
		protected virtual void OnChanged() {
		}
		public abstract TabFormattingInfo GetTabs();	
		protected TabFormatting() {
		}
	}
	public class ParagraphTabFormatting : TabFormatting {
		DocumentManager documentManager;
		public ParagraphTabFormatting(DocumentManager documentManager) {
			if (documentManager == null)
				Exceptions.ThrowArgumentException("documentManager", documentManager);
			this.documentManager = documentManager;
		}
		#region Properties
		protected internal override DocumentManager DocumentManager { get { return documentManager; } }
		#endregion
		public override TabFormattingInfo GetTabs() {
			return GetOwnTabs();
		}
	}
}
