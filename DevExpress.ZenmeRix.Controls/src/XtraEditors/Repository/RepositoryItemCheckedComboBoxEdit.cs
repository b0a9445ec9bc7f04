/*
 * Holds the settings and checkable items of a checked combo box editor, and converts between the
 * checked items and the editor value. Items are either filled in by the user or, after SetFlags,
 * built from the nonzero members of an enum type. When IsFlags is true, GetCheckedItems ORs the
 * checked values into that enum type; otherwise it joins them into a separator-delimited string.
 * Changes to the item list or to the appearance properties set collectionChanged, except during
 * SynchronizingItems, which copies check states back from a popup list whose first entry may be
 * the show-all element. ShowAllElement keeps that first entry's check state in step with the
 * entries after it.
 */
using System;
using System.Drawing.Design;
using System.ComponentModel;
using System.Windows.Forms;
using System.Security.Permissions;
using DevExpress.ZenmeRix.Controls.Data;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;
using System.Windows.Forms.VisualStyles;
using DevExpress.ZenmeRix.Controls.Painters;
using System.ComponentModel.Design.Serialization;
using System.ComponentModel.Design;
namespace DevExpress.ZenmeRix.Controls.XtraEditors.Repository {
	public class RepositoryItemCheckedComboBoxEdit : RepositoryItemPopupContainerEdit {
		/// <summary>
		/// Starts true, so the first check of this flag treats the list as changed;
		/// ClearCollectionChanged resets it.
		/// </summary>
		internal bool collectionChanged = true;
		CheckedListBoxItemCollection items;
		bool showAllItemVisible = true;
		Type flags = null;
		char separatorChar = ',';
		/// <summary>
		/// True only while SynchronizingItems runs, so that any ListChanged raised by its
		/// check-state copies does not set collectionChanged.
		/// </summary>
		bool itemSynchronizing;
		bool synchronizeEditValueWithCheckedItems = true;
		HighlightStyle highlightedItemStyle;
		string showAllItemCaption;
		public RepositoryItemCheckedComboBoxEdit() : base() {
			items = CreateItemCollection();
			showAllItemCaption = Localizer.Active.GetLocalizedString(StringId.FilterShowAll);
			items.ListChanged += new ListChangedEventHandler(OnChangeList);
		}
		protected override void Dispose(bool disposing) {
			if(disposing && items != null) {
				items.ListChanged -= new ListChangedEventHandler(OnChangeList);
			}
			base.Dispose(disposing);
		}
		void OnChangeList(object sender, ListChangedEventArgs e) {
			if(itemSynchronizing) return;
			SetCollectionChanged();
		}
		internal void ClearCollectionChanged() { collectionChanged = false; }
		internal void SetCollectionChanged() { collectionChanged = true; }
		CheckedListBoxItemCollection CreateItemCollection() { return new CheckedListBoxItemCollection(); }
		public override string EditorTypeName { get { return "CheckedComboBoxEdit"; } }
		/// <summary>
		/// When the source is not a RepositoryItemCheckedComboBoxEdit, only the base settings are
		/// copied. BeginUpdate and EndUpdate bracket the whole copy, and EndUpdate runs even if
		/// copying throws.
		/// </summary>
		public override void Assign(RepositoryItem item) {
			RepositoryItemCheckedComboBoxEdit source = item as RepositoryItemCheckedComboBoxEdit;
			BeginUpdate();
			try {
				base.Assign(item);
				if(source != null) {
					this.showAllItemVisible = source.ShowAllItemVisible;
					this.highlightedItemStyle = source.highlightedItemStyle;
					this.separatorChar = source.SeparatorChar;
					this.synchronizeEditValueWithCheckedItems = source.SynchronizeEditValueWithCheckedItems;
					// The source's collection instance is taken over, so both items share one
					// list; collectionChanged marks the list for rebuilding, and later changes of
					// the shared list mark it again.
					this.items.ListChanged -= new ListChangedEventHandler(OnChangeList);
					this.items = source.Items;
					this.items.ListChanged += new ListChangedEventHandler(OnChangeList);
					this.collectionChanged = true;
					// CreateFlagsItems is not called here, because the item list was already taken
					// from the source.
					this.flags = source.flags;
					this.showAllItemCaption = source.ShowAllItemCaption;
				}
			}
			finally {
				EndUpdate();
			}
		}
		[DefaultValue(true), Category("Appearance"), DXDescription("DevExpress.ZenmeRix.Controls.XtraEditors.Repository.RepositoryItemCheckedComboBoxEdit,ShowAllItemVisible")]
		public virtual bool ShowAllItemVisible {
			get { return showAllItemVisible; }
			set {
				if(ShowAllItemVisible == value) return;
				showAllItemVisible = value;
				OnPropertiesChanged();
				SetCollectionChanged();
			}
		}
		protected virtual void ResetShowAllItemCaption() {
			ShowAllItemCaption = Localizer.Active.GetLocalizedString(StringId.FilterShowAll);
		}
		/// <summary>
		/// The caption is serialized only when it differs from the active localized default.
		/// </summary>
		protected virtual bool ShouldSerializeShowAllItemCaption() {
			return ShowAllItemCaption != Localizer.Active.GetLocalizedString(StringId.FilterShowAll);
		}
		[Localizable(true), DXDescription("DevExpress.ZenmeRix.Controls.XtraEditors.Repository.RepositoryItemCheckedComboBoxEdit,ShowAllItemCaption")]
		[Category("Appearance")]
		public virtual string ShowAllItemCaption {
			get { return showAllItemCaption; }
			set {
				if(ShowAllItemCaption == value) return;
				showAllItemCaption = value;
				OnPropertiesChanged();
				SetCollectionChanged();
			}
		}
		[DefaultValue(HighlightStyle.Default), Category("Appearance"), DXDescription("DevExpress.ZenmeRix.Controls.XtraEditors.Repository.RepositoryItemCheckedComboBox,HighlightedItemStyle")]
		public virtual HighlightStyle HighlightedItemStyle {
			get { return highlightedItemStyle; }
			set {
				if(HighlightedItemStyle == value) return;
				highlightedItemStyle = value;
				OnPropertiesChanged();
				SetCollectionChanged();
			}
		}
		[DefaultValue(','), Category("Format"), DXDescription("DevExpress.ZenmeRix.Controls.XtraEditors.Repository.RepositoryItemCheckedComboBoxEdit,SeparatorChar")]
		public virtual char SeparatorChar {
			get { return separatorChar; }
			set {
				if(SeparatorChar == value) return;
				separatorChar = value;
				OnPropertiesChanged();
				// The joined text of a non-flags value depends on the separator, so the edit value
				// is rebuilt.
				SynchronizeEditValue();
			}
		}
		[DefaultValue(true), Category("Behavior"), DXDescription("DevExpress.ZenmeRix.Controls.XtraEditors.Repository.RepositoryItemCheckedComboBoxEdit,SynchronizeEditValueWithCheckedItems")]
		public virtual bool SynchronizeEditValueWithCheckedItems {
			get { return synchronizeEditValueWithCheckedItems; }
			set {
				if(SynchronizeEditValueWithCheckedItems == value) return;
				synchronizeEditValueWithCheckedItems = value;
				OnPropertiesChanged();
				SynchronizeEditValue();
			}
		}
		/// <summary>
		/// Pushes the owner's current EditValue into the check states of Items, and does nothing
		/// when synchronization is off.
		/// </summary>
		internal void SynchronizeItemsWithEditValue() {
			if (!SynchronizeEditValueWithCheckedItems) return;
			CheckedComboBoxEdit.DoSynchronizeEditValueWithCheckedItems(Items, this, OwnerEdit.EditValue);
		}
		internal void SynchronizeEditValue() {
			if (!SynchronizeEditValueWithCheckedItems) return;
			// Without an owner editor there is no value to update, so nothing happens.
			if (OwnerEdit != null) OwnerEdit.EditValue = GetCheckedItems();
		}
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
		public override PopupContainerControl PopupControl {
			get { return base.PopupControl; }
			set { 
				base.PopupControl = value; 
			}
		}
		[DXDescription("DevExpress.ZenmeRix.Controls.XtraEditors.BaseCheckedListBoxControl,Items"),
		Localizable(true)]
		[Category("Data"), Editor("System.Windows.Forms.Design.CollectionEditor, System.Design", typeof(UITypeEditor)), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public CheckedListBoxItemCollection Items { get { return items; } }
		/// <summary>
		/// The popup list is offset by CustomItemsShift. For example, with the show-all item
		/// visible, Items[0] takes its state from popup entry 1. The popup list must hold at least
		/// Items.Count plus the shift entries.
		/// </summary>
		internal void SynchronizingItems(CheckedListBoxItemCollection checkedListBoxItemCollection) {
			itemSynchronizing = true;
			for(int i = 0; i < Items.Count; i++) {
				Items[i].CheckState = checkedListBoxItemCollection[i + CustomItemsShift].CheckState;
			}
			itemSynchronizing = false;
		}
		/// <summary>
		/// This is 1 when the show-all element occupies the first slot of the popup list.
		/// </summary>
		int CustomItemsShift {
			get { return ShowAllItemVisible ? 1 : 0; }
		}
		internal object GetCheckedItems() {
			if(!IsFlags) {
				string res = string.Empty;
				for(int i = 0, count = Items.Count; i < count; i++) 
				if(Items[i].CheckState == CheckState.Checked)
					res += string.Format("{0}{1} ", Items[i].Value, SeparatorChar);
				// Each checked value adds the value, the separator and a space, and the last two
				// characters are trimmed. For example, "A" and "B" checked with ',' give "A, B, ",
				// which becomes "A, B". When nothing is checked, the result is an empty string.
				if(res.Length > 2) res = res.Substring(0, res.Length - 2);
				return res;
			}
			// Each checked value goes through Convert.ToInt32 and is ORed in. For example, checked
			// values 1 and 4 give 5, which is then turned into the enum type stored in flags.
			int result = 0;
			for(int i = 0, count = Items.Count; i < count; i++) {
				if(Items[i].CheckState == CheckState.Checked) {
					result |= Convert.ToInt32(Items[i].Value);
				}
			}
			return Enum.ToObject(flags, result);
		}
		protected internal override void PreQueryDisplayText(QueryDisplayTextEventArgs e) {
			base.PreQueryDisplayText(e);
			if(IsFlags) {
				try {
					if(e.EditValue != null && e.EditValue != DBNull.Value) {
						// The text is replaced only when it is the plain number of the value. For
						// example, a value of 5 shown as "5" becomes the enum's own text for 5.
						if(e.DisplayText == Convert.ToInt32(e.EditValue).ToString()) 
							e.DisplayText = Enum.ToObject(flags, e.EditValue).ToString();
					}
					// A zero value means no flags are set, so it is shown as empty text.
					if("0".Equals(e.DisplayText)) {
						e.DisplayText = string.Empty;
					}
				}
				catch(Exception) {
					// Any failure while converting the value or the text leaves the display text
					// empty.
					e.DisplayText = string.Empty;
				}
			}
		}
		protected internal override void PreQueryResultValue(QueryResultValueEventArgs e) {
			base.PreQueryResultValue(e);
			// This overrides whatever value the base produced with the value computed from the
			// current check states.
			if(this.SynchronizeEditValueWithCheckedItems)
				e.Value = GetCheckedItems();
		}
		/// <summary>
		/// Passing null clears flags and leaves the existing items untouched, because
		/// CreateFlagsItems returns early.
		/// </summary>
		public void SetFlags(Type enumType) { flags = enumType; CreateFlagsItems(); }
		void CreateFlagsItems() {
			if(!IsFlags) return;
			items.Clear();
			// Zero members are skipped, because ORing zero adds nothing. Clearing the list first
			// replaces any items that were there before.
			foreach(object value in Enum.GetValues(flags))
				if(0 != Convert.ToInt32(value))
					items.Add(value);
		}
		internal bool IsFlags { get { return flags != null; } }
		protected override void OnLookAndFeelChanged(object sender, EventArgs e) {
			base.OnLookAndFeelChanged(sender, e);
			// The look and feel is passed on only when the owner is a CheckedComboBoxEdit.
			CheckedComboBoxEdit edit = this.OwnerEdit as CheckedComboBoxEdit;
			if(edit != null)
				edit.SyncLookAndFeel();
		}
	}
}

namespace DevExpress.ZenmeRix.Controls.XtraEditors.Controls {	
	/// <summary>
	/// Treats items[0] of the control as the show-all entry and every entry from index 1 on as a
	/// real item.
	/// </summary>
	class ShowAllElement {
		CheckedListBoxItemCollection items;
		CheckedListBoxControl control;
		string caption = string.Empty;
		public ShowAllElement(CheckedListBoxControl control, string caption) { 
			this.items = control.Items;
			this.control = control;
			this.caption = caption;
		}
		public override string ToString() {
			// A null or empty caption falls back to the localized show-all text.
			return caption == null || caption == string.Empty? Localizer.Active.GetLocalizedString(StringId.FilterShowAll) : caption; 
		}
		public void UpdateCheckStateElement() {
			this.items[0].CheckState = ItemsCheckStyle();
		}
		public void UpdateCheckStateItems() {
			CheckState state = items[0].CheckState;
			// BeginUpdate and EndUpdate batch the changes. Disabled items keep their own state.
			control.BeginUpdate();
			for(int i = 1; i < this.items.Count;i ++) {
				if(!this.items[i].Enabled) continue;
				this.items[i].CheckState = state;
			}
			control.EndUpdate();
		}
		CheckState ItemsCheckStyle() {
			// With no real items the result is Unchecked. Otherwise items[1] is the reference, and
			// any enabled later item that differs from it gives Indeterminate. For example,
			// Checked, Checked, Unchecked gives Indeterminate.
			if(items.Count < 2) return CheckState.Unchecked;
			CheckState state = items[1].CheckState;
			for(int i = 2; i < items.Count; i ++) {
				CheckedListBoxItem item = items[i];
				if(item.Enabled && item.CheckState != state) return CheckState.Indeterminate;
			}
			return state;
		}
	}
}
