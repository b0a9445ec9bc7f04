/*
 * Holds a style's tab settings. It relies on the owning style for the document manager and the
 * parent chain, and passes change notifications to handlers attached through the Changing and
 * Changed events.
 */
using System;
using DevExpress.ZenmeRix.Controls.XtraRichTextEdit.Utils;

namespace DevExpress.ZenmeRix.Controls.XtraRichTextEdit {
	#region TabStyle
	public class TabStyle : TabFormatting {
		#region Fields
		StyleBase owner;
		EventHandler onChanging;
		EventHandler onChanged;
		#endregion
		#region Constructor
		public TabStyle(StyleBase owner) {
			// A null owner is rejected at construction because DocumentManager and ParentStyle
			// both dereference it.
			if (owner == null)
				Exceptions.ThrowArgumentException("owner", owner);
			this.owner = owner;
		}
		#endregion
		protected internal override DocumentManager DocumentManager { get { return owner.DocumentManager; } }
		/// <summary>
		/// Returns null when the owner has no parent style.
		/// </summary>
		TabStyle ParentStyle { get { return owner.ParentStyle != null ? owner.ParentStyle.TabStyle : null; } }
		#region Events
		public event EventHandler Changing { add { onChanging += value; } remove { onChanging -= value; } }
		public event EventHandler Changed { add { onChanged += value; } remove { onChanged -= value; } }
		protected override void OnChanging() {
			RaiseOnChanging();
		}
		void RaiseOnChanging() {
			if (onChanging != null)
				onChanging(this, EventArgs.Empty);
		}
		protected override void OnChanged() {
			if (onChanged != null)
				onChanged(this, EventArgs.Empty);
		}
		#endregion
		/// <summary>
		/// With no parent style, the style's own tabs are returned. Otherwise this style's
		/// FormattingInfo is combined with the parent's FormattingInfo through Merge.
		/// </summary>
		public override TabFormattingInfo GetTabs() {
			TabStyle parent = this.ParentStyle;
			if (parent == null)
				return GetOwnTabs();
			return TabFormattingInfo.Merge(this.FormattingInfo, parent.FormattingInfo);
		}
		public void BeginUpdate() {
		}
		public void EndUpdate() {
		}
	}
	#endregion
}
