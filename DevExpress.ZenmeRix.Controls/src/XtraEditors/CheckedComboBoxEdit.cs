/*
 * A combo-box editor whose drop-down is a checked list with OK and Cancel buttons, built on first
 * open. On each open the list is rebuilt from Properties.Items only when the repository reports a
 * collection change, and its checks can then be derived from EditValue, either by splitting a
 * separated string or by testing flag bits. An optional show-all entry at index 0 is kept in step
 * through item-check events, with a lock flag so its own updates do not re-enter. An accepting
 * close copies the list's checks back into Properties, and any other close marks the collection
 * changed so the next open rebuilds the list.
 */
namespace DevExpress.ZenmeRix.Controls.XtraEditors {
	using System;
	using System.Windows.Forms;
	using System.Drawing;
	using DevExpress.ZenmeRix.Controls.XtraEditors.DXErrorProvider;
	using DevExpress.ZenmeRix.Controls.XtraEditors.ViewInfo;
	using DevExpress.ZenmeRix.Controls.XtraEditors.Drawing;
	using DevExpress.ZenmeRix.Controls.XtraEditors.Repository;
	using DevExpress.ZenmeRix.Controls.Data;
	using DevExpress.ZenmeRix.Controls.XtraEditors.Controls.Internal;
	using DevExpress.ZenmeRix.Data.Async;
	using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;

	[System.ComponentModel.DesignerAttribute("DevExpress.ZenmeRix.Controls.XtraEditors.Design.CheckedComboBoxEditDesigner, DevExpress.ZenmeRix.Controls.XtraEditors.v6.3.Design"),
	System.ComponentModel.DescriptionAttribute("Displays a check item list in a drop-down window."),
	ToolboxBitmap(typeof(BaseEdit), "Bitmaps256.CheckedComboBoxEdit.bmp")
	]
	public class CheckedComboBoxEdit : PopupContainerEdit {
		private CheckedListBoxControl listBox;
		private SimpleButton sbCancel, sbOK;
		private PanelControl panel, splitter;
		/// <summary>
		/// The show-all entry when one was added, otherwise null, which makes UpdateShowAll return
		/// at once.
		/// </summary>
		private CheckedListBoxItem showElement = null;
		# region ctors
		public CheckedComboBoxEdit() : base() {
		}
		/// <summary>
		/// Starting height of a newly built pop-up; CalcPopupHeight only ever lowers it.
		/// </summary>
		protected virtual int DefaultPopupHeight { get { return 151; } }
		protected override void OnHandleCreated(EventArgs e) {
			base.OnHandleCreated(e);
			if(!IsDesignMode && EditValue == null) Properties.SynchronizeEditValue();
		}
		protected override void DoShowPopup() {
			if(Properties.PopupControl == null) {
				Properties.PopupControl = CreatePopupCheckListControl();
				if(Properties.PopupFormMinSize == Size.Empty) {
					// The pop-up is widened to the editor's width only when no minimum pop-up size
					// is configured.
					Properties.PopupControl.Width = Math.Max(Properties.PopupControl.Width, Width);
					Properties.PopupControl.Height = DefaultPopupHeight;
				}
			}
			// Items are rebuilt before checks are derived from EditValue, so a fresh list is not
			// left with stale checks.
			SynchronizingItems();
			if(Properties.SynchronizeEditValueWithCheckedItems) DoSynchronizeEditValueWithCheckedItems();
			listBox.SelectedIndex = 0; 
			CalcPopupHeight();
			base.DoShowPopup();
		}
		public override bool DoValidate(PopupCloseMode closeMode) {
			// An open pop-up is closed first, so an accepting close copies the checks into Properties
			// before base validation runs.
			if(IsPopupOpen) DoClosePopup(closeMode);
			return base.DoValidate(closeMode);
		}
		void CalcPopupHeight() {
			// For 5 items of height 18 with a 31-pixel button panel this gives 94 + 31 = 125,
			// below 151, so the pop-up shrinks; with 10 items the sum of 215 exceeds it and the
			// height stays.
			int setHeight = listBox.ItemCount * listBox.ViewInfo.ItemHeight + 4;
			setHeight += sbOK.Parent.Height;
			if(Properties.PopupControl.Height > setHeight) Properties.PopupControl.Height = setHeight;
		}
		static bool UpdateCheckItem(CheckedListBoxItem item, bool val) {
			bool res = false;
			if(val && item.CheckState != CheckState.Checked) {
				item.CheckState = CheckState.Checked;
				res = true;
			}
			if(!val && item.CheckState != CheckState.Unchecked) {
				item.CheckState = CheckState.Unchecked;
				res = true;
			}
			return res;
		}
		/// <summary>
		/// Each name is compared as it is and with leading whitespace removed, so splitting "A, B"
		/// on ',' still matches B; trailing spaces are not removed.
		/// </summary>
		static bool HasValue(string[] names, object val) {
			string v2 = string.Format("{0}", val);
			foreach(string str in names) if(str.Equals(v2) || str.TrimStart().Equals(v2)) {
					return true;
				}
			return false;
		}
		/// <summary>
		/// Returns true when any item's check state changed, which callers use to refresh the
		/// show-all entry.
		/// </summary>
		internal static bool DoSynchronizeEditValueWithCheckedItems(CheckedListBoxItemCollection lbItems, RepositoryItemCheckedComboBoxEdit p, object value) {
			lbItems.BeginUpdate();
			bool showUpdatedF = false;
			try {
				if(!p.IsFlags) {
					// A value of "A,B" with separator ',' yields the names A and B; each item is
					// checked exactly when its formatted value is one of them.
					string[] names = string.Format("{0}", value).Split(p.SeparatorChar);
					foreach(CheckedListBoxItem item in lbItems) {
						// Items with a null value keep their current state.
						if(item.Value == null) continue;
						if(UpdateCheckItem(item, HasValue(names, item.Value))) showUpdatedF = true;
					}
				} 
				else {
					// A null, empty-string, DBNull or non-convertible value leaves this at 0,
					// which unchecks every entry.
					int valInt = 0;
					try {
						if(value != null && !string.Empty.Equals(value) && value != System.DBNull.Value) 
							valInt = Convert.ToInt32(value);
					} catch { }
					foreach(CheckedListBoxItem item in lbItems) {
						// The show-all entry is skipped because its value is not a number.
						if(item.Value is ShowAllElement) continue;
						// An entry is checked when all of its bits are set. For value 5, entries 1
						// and 4 are checked and 2 is not; an entry of 3 is not, since bit 2 is clear.
						int itemValue = Convert.ToInt32(item.Value);
						if(UpdateCheckItem(item, itemValue != 0 && (valInt & itemValue) == itemValue)) showUpdatedF = true;
					}
				}
			} finally {
				lbItems.EndUpdate();
			}
			return showUpdatedF;
		}
		void DoSynchronizeEditValueWithCheckedItems() {
			// Index -1 makes the show-all entry recompute its own state from the items.
			if(DoSynchronizeEditValueWithCheckedItems(listBox.Items, Properties, EditValue)) UpdateShowAll(-1);
		}
		#endregion
		protected override void Dispose(bool disposing) {
			if(disposing) {
				// Handlers are detached only for pop-up controls that were created.
				if(sbOK != null) sbOK.Click -= new EventHandler(OnClickOK);
				if(sbCancel != null) sbCancel.Click -= new EventHandler(OnClickCancel);
				if(listBox != null) listBox.ItemCheck -= new Controls.ItemCheckEventHandler(OnItemCheck);
			}
			base.Dispose(disposing);
		}
		void SynchronizingItems() {
			// Nothing changed since the last sync, so the current list and its checks are kept.
			if(!Properties.collectionChanged) return;
			listBox.Items.BeginUpdate();
			listBox.Items.Clear();
			listBox.HighlightedItemStyle = Properties.HighlightedItemStyle;
			showElement = null;
			if(Properties.ShowAllItemVisible) {
				// Added first so it sits at index 0, which UpdateShowAll relies on.
				showElement = new CheckedListBoxItem((new ShowAllElement(listBox, Properties.ShowAllItemCaption)));
				listBox.Items.Add(showElement);
			}
			foreach(CheckedListBoxItem item in Properties.Items) {
				// Copies are added, so checking in the pop-up leaves Properties.Items untouched
				// until an accepting close.
				listBox.Items.Add(new CheckedListBoxItem(item.Value, item.CheckState, item.Enabled));
			}
			listBox.Items.EndUpdate();
			UpdateShowAll();
			Properties.ClearCollectionChanged();
		}
		bool lockUpdateShowAllOnCheckItemEvent = false;
		void UpdateShowAll() {
			UpdateShowAll(-1);
		}
		/// <summary>
		/// Index 0 means the show-all entry itself was toggled, so it pushes its state to all
		/// items; any other index makes it recompute its state from the items.
		/// </summary>
		void UpdateShowAll(int index) {
			if(showElement == null) return;
			lockUpdateShowAllOnCheckItemEvent = true;
			try {
				ShowAllElement val = showElement.Value as ShowAllElement;
				// Returning here still runs the finally block, so the lock is always released.
				if(val == null) return;
				if(index == 0) val.UpdateCheckStateItems();
				else val.UpdateCheckStateElement();
			} finally {
				lockUpdateShowAllOnCheckItemEvent = false;
			}
		}
		#region Public properties
		public override string EditorTypeName { get { return "CheckedComboBoxEdit"; } }
		[System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
		public new RepositoryItemCheckedComboBoxEdit Properties {
			get { return base.Properties as RepositoryItemCheckedComboBoxEdit; }
		}
		#endregion
		/// <summary>
		/// Builds the list filling the pop-up above a bottom panel whose buttons dock right.
		/// </summary>
		PopupContainerControl CreatePopupCheckListControl() {
			listBox = new CheckedListBoxControl();
			listBox.HighlightedItemStyle = Properties.HighlightedItemStyle;
			sbCancel = new SimpleButton();
			sbOK = new SimpleButton();
			int padding = 4;
			PopupContainerControl popup = new PopupContainerControl();
			sbOK.Text = Localizer.Active.GetLocalizedString(StringId.OK);
			sbCancel.Text = Localizer.Active.GetLocalizedString(StringId.Cancel);;
			panel = new PanelControl();
			splitter = new PanelControl();
			panel.Padding = new Padding(padding);
			panel.BorderStyle = BorderStyles.NoBorder;
			panel.Parent = popup;
			listBox.Parent = popup;
			sbCancel.Parent = panel;
			sbOK.Parent = panel;

			splitter.BorderStyle = BorderStyles.NoBorder;
			splitter.Width = padding;
			splitter.Parent = panel;
			
			panel.Dock = DockStyle.Bottom;
			listBox.Dock = DockStyle.Fill;
			sbCancel.Dock = DockStyle.Right;
			sbOK.Dock = DockStyle.Right;
			splitter.Dock = DockStyle.Right;

			// Brought to the front so the fill-docked list takes only the space left by the bottom
			// panel.
			listBox.BringToFront();
			listBox.TabIndex = 0;
			sbOK.TabIndex = 0;
			splitter.TabIndex = 1;
			sbCancel.TabIndex = 2;

			// Docking lays out back-most controls first, so these calls put Cancel at the right
			// edge, the gap panel next to it and OK to its left.
			splitter.SendToBack();
			sbCancel.SendToBack();

			// A single click toggles an item's check.
			listBox.CheckOnClick = true;

			CalcButtonsSize(sbOK, sbCancel, panel, padding);

			sbOK.Click += new EventHandler(OnClickOK);
			sbCancel.Click += new EventHandler(OnClickCancel);
			listBox.ItemCheck += new Controls.ItemCheckEventHandler(OnItemCheck);
			SyncLookAndFeel();			
			return popup;
		}
		internal void SyncLookAndFeel() {
			// Before the pop-up is built there are no controls to style.
			if(listBox == null) return;
			sbCancel.LookAndFeel.Assign(Properties.LookAndFeel);
			sbOK.LookAndFeel.Assign(Properties.LookAndFeel);
			listBox.LookAndFeel.Assign(Properties.LookAndFeel);
			panel.LookAndFeel.Assign(Properties.LookAndFeel);
			splitter.LookAndFeel.Assign(Properties.LookAndFeel);
		}
		void OnClickOK(object sender, EventArgs e) {
			ClosePopup(PopupCloseMode.ButtonClick);
		}
		void OnClickCancel(object sender, EventArgs e) { 
			ClosePopup(PopupCloseMode.Cancel);
		}
		void OnItemCheck(object sender, Controls.ItemCheckEventArgs e) {
			if(lockUpdateShowAllOnCheckItemEvent) return;
			UpdateShowAll(e.Index);
		}
		void CalcButtonsSize(SimpleButton button1, SimpleButton button2, PanelControl panel, int padding) {
			// Both buttons get the larger height and the larger width plus four paddings: best
			// sizes 60x22 and 70x24 with padding 4 give 86x24 each and a 32-pixel panel.
			Size siz1 = button1.CalcBestSize(), siz2 = button2.CalcBestSize();
			siz1.Height = Math.Max(siz1.Height, siz2.Height);
			siz1.Width = Math.Max(siz1.Width, siz2.Width) + padding * 4;
			panel.Height = siz1.Height + padding * 2;
			button1.Size = button2.Size = siz1;
		}
		protected override void DoClosePopup(PopupCloseMode closeMode) {
			// Cancelling sets the changed flag instead, so the next open rebuilds the list from
			// Properties.Items and drops unaccepted checks.
			if(IsAcceptCloseMode(closeMode)) Properties.SynchronizingItems(listBox.Items);
			else Properties.SetCollectionChanged();
			base.DoClosePopup(closeMode);
		}
		public virtual void SetEditValue(object value) {
			this.EditValue = value;
			// The new value is stored first, then the repository items' checks are updated to
			// match it.
			Properties.SynchronizeItemsWithEditValue();
		}
	}
}
