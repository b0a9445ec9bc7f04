/*
 * Drawn list box controls and the parts they route input through. BaseListBoxControl passes keys,
 * mouse and wheel to its ListBoxModel. It keeps the focused item in selectedIndex and the chosen
 * items in an ascending SelectedIndexCollection, and it recomputes its view info and repaints
 * through LayoutChanged unless BeginUpdate holds it. The selection helpers move the selection in
 * the single, MultiSimple and MultiExtended styles by writing SelectedIndices and SelectedIndex
 * back on the control. CheckedListBoxControl adds a check box per item, drawn by
 * CheckedListBoxPainter, and turns item-changed notices from its collection into ItemCheck.
 * ScrollBarBase wraps a WinForms scroll bar and clamps the values written to it.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.Utils.Drawing;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;
using DevExpress.ZenmeRix.Controls.XtraEditors.Drawing;
using DevExpress.ZenmeRix.Controls.XtraEditors.ListControls;
using DevExpress.ZenmeRix.Controls.XtraEditors.ViewInfo;

namespace DevExpress.ZenmeRix.Controls.XtraEditors {
	/// <summary>
	/// A scroll bar of the library: a WinForms scroll bar of its ScrollBarType inside.
	/// </summary>
	public class ScrollBarBase : BaseControl {
		/// <summary>
		/// The wrapped WinForms bar, filling this control; Value, Maximum and LargeChange pass
		/// through to it.
		/// </summary>
		ScrollBar bar;
		bool scrollBarAutoSize;
		public event ScrollEventHandler Scroll;
		protected ScrollBarBase(ScrollBar bar) {
			this.bar = bar;
			bar.Dock = DockStyle.Fill;
			// Re-raises the inner bar's Scroll with this wrapper as sender, so handlers never see
			// the inner bar.
			bar.Scroll += delegate(object s, ScrollEventArgs e) { if(Scroll != null) Scroll(this, e); };
			Controls.Add(bar);
			// Starts at the system vertical bar width whatever the orientation; ScrollBarAutoSize
			// applies the horizontal height.
			Width = SystemInformation.VerticalScrollBarWidth;
		}
		public ScrollBarType ScrollBarType { get { return bar is System.Windows.Forms.VScrollBar ? ScrollBarType.Vertical : ScrollBarType.Horizontal; } }
		public bool ScrollBarAutoSize {
			get { return scrollBarAutoSize; }
			set {
				scrollBarAutoSize = value;
				// Turning auto size off keeps the current size; turning it on sets only the thin
				// side, the width of a vertical bar or the height of a horizontal one.
				if(!value) return;
				if(ScrollBarType == ScrollBarType.Vertical) Width = SystemInformation.VerticalScrollBarWidth;
				else Height = SystemInformation.HorizontalScrollBarHeight;
			}
		}
		/// <summary>
		/// Clamped into [Minimum, Maximum] before it reaches the inner bar; e.g. with Minimum 0 and
		/// Maximum 50, setting 70 stores 50 and setting -3 stores 0.
		/// </summary>
		public int Value { get { return bar.Value; } set { bar.Value = Math.Max(bar.Minimum, Math.Min(value, bar.Maximum)); } }
		public int Maximum { get { return bar.Maximum; } set { bar.Maximum = value; } }
		/// <summary>
		/// Kept at 1 or more: a value of 0 or below is stored as 1.
		/// </summary>
		public int LargeChange { get { return bar.LargeChange; } set { bar.LargeChange = Math.Max(1, value); } }
	}

	/// <summary>
	/// Gives the size of an item, asking the list's MeasureItem handlers when there are any.
	/// </summary>
	public class ItemSizeHelper {
		BaseListBoxControl listBox;
		public ItemSizeHelper(BaseListBoxControl listBox) { this.listBox = listBox; }
		/// <summary>
		/// Handlers may overwrite ItemWidth and ItemHeight; with no handler the size is whatever e
		/// held when passed in.
		/// </summary>
		public Size GetItemSize(MeasureItemEventArgs e) {
			listBox.RaiseMeasureItem(e);
			return new Size(e.ItemWidth, e.ItemHeight);
		}
	}

	/// <summary>
	/// A list of items drawn by the library and laid out and scrolled by its ListBoxModel: keys and
	/// the mouse move the selection, the model keeps it in view and shows the scroll bar when the
	/// items overflow.
	/// </summary>
	public abstract class BaseListBoxControl : BaseControl {
		/// <summary>
		/// Indices of the selected items. Toggle inserts in order and SetRange fills upward, so the
		/// entries stay ascending and SelectedItems yields items in list order.
		/// </summary>
		public class SelectedIndexCollection : CollectionBase {
			public int this[int index] { get { return (int)List[index]; } }
			public bool Contains(int position) { return List.Contains(position); }
			public void SetSingle(int position) {
				List.Clear();
				// A negative position, meaning no selection, leaves the collection empty.
				if(position >= 0) List.Add(position);
			}
			public void Toggle(int position) {
				if(Contains(position)) { List.Remove(position); return; }
				// Finds the first entry not less than position so the insert keeps ascending
				// order; e.g. toggling 4 into {1, 3, 7} stops at i = 2 and gives {1, 3, 4, 7}.
				int i = 0;
				while(i < Count && this[i] < position) i++;
				List.Insert(i, position);
			}
			public void SetRange(int from, int to) {
				List.Clear();
				// The order of the ends does not matter: SetRange(5, 2) gives {2, 3, 4, 5}.
				for(int i = Math.Min(from, to); i <= Math.Max(from, to); i++) List.Add(i);
			}
		}
		/// <summary>
		/// Layout, scrolling and input handling go through here; set in the constructor to a
		/// SingleColumnModel.
		/// </summary>
		ListBoxModel model;
		BaseListBoxViewInfo viewInfo;
		/// <summary>
		/// selectedIndex is the focused item, -1 for none; lockUpdate counts nested BeginUpdate
		/// calls and holds back LayoutChanged while above zero.
		/// </summary>
		int selectedIndex = -1, lockUpdate;
		SelectionMode selectionMode = SelectionMode.One;
		bool hotTrackItems;
		SelectedIndexCollection selectedIndices = new SelectedIndexCollection();
		public event EventHandler SelectedIndexChanged;
		public event MeasureItemEventHandler MeasureItem;
		public event ListBoxDrawItemEventHandler DrawItem;
		protected BaseListBoxControl() {
			// UserPaint with AllPaintingInWmPaint and double buffering leaves all drawing to
			// OnPaint; ResizeRedraw repaints on resize; Selectable lets the control take focus.
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.ResizeRedraw | ControlStyles.Selectable | ControlStyles.OptimizedDoubleBuffer, true);
			BackColor = SystemColors.Window;
			viewInfo = new BaseListBoxViewInfo(this);
			// LayoutChanged does nothing while model is null, as it is until this line runs.
			model = new SingleColumnModel(this);
		}
		protected override Size DefaultSize { get { return new Size(120, 95); } }
		public abstract int ItemCount { get; }
		protected internal abstract object GetItem(int index);
		/// <summary>
		/// A null item shows as an empty string.
		/// </summary>
		protected internal virtual string GetItemText(int index) { object item = GetItem(index); return item == null ? string.Empty : item.ToString(); }
		/// <summary>
		/// The whole item bounds by default; CheckedListBoxControl narrows it to leave room for the
		/// check box.
		/// </summary>
		protected internal virtual Rectangle GetItemTextRect(Rectangle itemBounds) { return itemBounds; }
		/// <summary>
		/// Called on every paint, so each paint draws with a new painter.
		/// </summary>
		protected virtual BasePainterListBox CreatePainter() { return new BasePainterListBox(); }
		internal ListBoxModel Model { get { return model; } }
		public BaseListBoxViewInfo ViewInfo { get { return viewInfo; } }
		public SelectedIndexCollection SelectedIndices { get { return selectedIndices; } }
		/// <summary>
		/// Built fresh on each read, in the order of SelectedIndices.
		/// </summary>
		public object[] SelectedItems { get { ArrayList items = new ArrayList(); foreach(int index in selectedIndices) items.Add(GetItem(index)); return items.ToArray(); } }
		public bool MeasureItemAssigned { get { return MeasureItem != null; } }
		public bool HotTrackItems { get { return hotTrackItems; } set { hotTrackItems = value; } }
		public SelectionMode SelectionMode {
			get { return selectionMode; }
			// Only a real change reaches the model, which is given the current focused index.
			set { if(selectionMode == value) return; selectionMode = value; model.SelectionModeChanged(selectedIndex); }
		}
		public int TopIndex { get { return model.TopIndex; } set { model.TopIndex = value; } }
		public int SelectedIndex {
			get { return selectedIndex; }
			set {
				// Out-of-range values fall back to -1; e.g. with 5 items, setting 5 gives -1, and
				// on an empty list every value gives -1.
				if(value < -1 || value >= ItemCount) value = -1;
				// Setting the same index again raises no event.
				if(value == selectedIndex) return;
				int old = selectedIndex;
				// State is stored first, then the model is told, then the item is scrolled into
				// view, and the event comes last, so handlers see the final index and layout.
				InternalSetSelectedIndex(value);
				model.SelectedIndexChanged(value);
				if(value >= 0) model.MakeItemVisible(value);
				ChangeSelectedItem(old, value);
			}
		}
		/// <summary>
		/// In the multi-selection modes the index is the focused item only; the selection helper keeps the selected ones.
		/// </summary>
		public void InternalSetSelectedIndex(int index) {
			selectedIndex = index;
			// In the single style the selected set mirrors the focused index, and SetSingle(-1)
			// empties it.
			if(selectionMode != SelectionMode.MultiSimple && selectionMode != SelectionMode.MultiExtended) selectedIndices.SetSingle(index);
			LayoutChanged();
		}
		public void ChangeSelectedItem(int oldIndex, int newIndex) {
			// The old and new indices are not passed on; handlers read SelectedIndex.
			if(SelectedIndexChanged != null) SelectedIndexChanged(this, EventArgs.Empty);
		}
		public ItemSizeHelper CreateSizeHelper() { return new ItemSizeHelper(this); }
		internal void RaiseMeasureItem(MeasureItemEventArgs e) { if(MeasureItem != null) MeasureItem(this, e); }
		internal void RaiseDrawItem(ListBoxDrawItemEventArgs e) { if(DrawItem != null) DrawItem(this, e); }
		public void RecalcViewInfoState() { Invalidate(); }
		public void BeginUpdate() { lockUpdate++; }
		/// <summary>
		/// Each BeginUpdate needs one EndUpdate; the layout held back in between runs once when the
		/// count returns to zero.
		/// </summary>
		public void EndUpdate() { if(--lockUpdate == 0) LayoutChanged(); }
		public override void LayoutChanged() {
			// Skipped inside BeginUpdate/EndUpdate and before the model exists.
			if(lockUpdate != 0 || model == null) return;
			GraphicsInfo info = new GraphicsInfo();
			// The view info is computed with a graphics taken from GraphicsInfo and released right
			// after; the repaint follows.
			viewInfo.CalcViewInfo(info.AddGraphics(null));
			info.ReleaseGraphics();
			Invalidate();
		}
		protected void OnItemsChanged() {
			// Walks backwards so RemoveAt does not shift entries not yet checked; e.g. with 3
			// items left, {1, 4, 5} becomes {1}.
			for(int i = selectedIndices.Count - 1; i >= 0; i--) if(selectedIndices[i] >= ItemCount) selectedIndices.RemoveAt(i);
			// A focused index past the end moves to the last item, or to -1 when the list is
			// empty, without raising SelectedIndexChanged.
			if(selectedIndex >= ItemCount) InternalSetSelectedIndex(ItemCount - 1);
			model.CheckDecreaseScrollPosition();
			LayoutChanged();
		}
		protected override void OnResize(EventArgs e) { base.OnResize(e); LayoutChanged(); }
		protected override void OnFontChanged(EventArgs e) { base.OnFontChanged(e); LayoutChanged(); }
		protected override void OnPaint(PaintEventArgs e) {
			// The cache wraps the paint Graphics and is disposed after the painter draws from the
			// view info.
			using(GraphicsCache cache = new GraphicsCache(e.Graphics))
				CreatePainter().Draw(new ControlGraphicsInfoArgs(viewInfo, cache, ClientRectangle));
		}
		protected override bool IsInputKey(Keys keyData) {
			// Modifiers are masked off, so Shift+Down counts too; these keys then reach OnKeyDown
			// instead of moving focus to another control.
			switch(keyData & Keys.KeyCode) {
				case Keys.Up: case Keys.Down: case Keys.Left: case Keys.Right: case Keys.Prior: case Keys.Next: case Keys.Home: case Keys.End: return true;
			}
			return base.IsInputKey(keyData);
		}
		protected override void OnKeyDown(KeyEventArgs e) {
			base.OnKeyDown(e);
			// Space goes to SpaceDown; every other key, used or not, goes to Navigate.
			if(e.KeyCode == Keys.Space) model.SpaceDown();
			else model.Navigate(e.KeyCode);
		}
		protected override void OnMouseDown(MouseEventArgs e) {
			base.OnMouseDown(e);
			// Capture keeps moves and the release coming to this control after the pointer leaves
			// it, so a drag can go on outside the bounds.
			if(CanFocus) Focus();
			Capture = true;
			model.MouseDown(e);
		}
		protected override void OnMouseMove(MouseEventArgs e) { base.OnMouseMove(e); model.MouseMove(e); }
		protected override void OnMouseUp(MouseEventArgs e) {
			base.OnMouseUp(e);
			// The model sees the release before capture is dropped.
			model.MouseUp(e);
			Capture = false;
		}
		protected override void OnMouseWheel(MouseEventArgs e) { base.OnMouseWheel(e); model.MouseWheel(e.Delta); }
		protected override void OnLostFocus(EventArgs e) { base.OnLostFocus(e); model.LostFocus(); LayoutChanged(); }
		protected override void Dispose(bool disposing) {
			// The model is disposed only on an explicit Dispose, not from a finalizer.
			if(disposing) model.Dispose();
			base.Dispose(disposing);
		}
	}

	/// <summary>
	/// A list of check items. Clicking an item (with CheckOnClick) or Space toggles its check;
	/// every change of an item's check raises ItemCheck.
	/// </summary>
	public class CheckedListBoxControl : BaseListBoxControl {
		CheckedListBoxItemCollection items = new CheckedListBoxItemCollection();
		HighlightStyle highlightedItemStyle;
		bool checkOnClick;
		public event DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ItemCheckEventHandler ItemCheck;
		/// <summary>
		/// Every change to the item collection comes through OnItemsListChanged.
		/// </summary>
		public CheckedListBoxControl() { items.ListChanged += new ListChangedEventHandler(OnItemsListChanged); }
		public CheckedListBoxItemCollection Items { get { return items; } }
		public HighlightStyle HighlightedItemStyle { get { return highlightedItemStyle; } set { highlightedItemStyle = value; Invalidate(); } }
		public bool CheckOnClick { get { return checkOnClick; } set { checkOnClick = value; } }
		public override int ItemCount { get { return items.Count; } }
		protected internal override object GetItem(int index) { return items[index]; }
		protected internal override Rectangle GetItemTextRect(Rectangle itemBounds) {
			// Shifts the text right by the check size plus 4 pixels; e.g. bounds at X 0 and width
			// 100 give text from X 17 with width 83. The width never goes below 0.
			return new Rectangle(itemBounds.X + CheckSize + 4, itemBounds.Y, Math.Max(0, itemBounds.Width - CheckSize - 4), itemBounds.Height);
		}
		/// <summary>
		/// The same 13 pixels the painter uses for the box.
		/// </summary>
		internal int CheckSize { get { return 13; } }
		protected override BasePainterListBox CreatePainter() { return new CheckedListBoxPainter(); }
		void OnItemsListChanged(object sender, ListChangedEventArgs e) {
			// An ItemChanged notice with a valid index raises ItemCheck with the item's current
			// CheckState, whatever changed, and repaints without a new layout; any other change,
			// such as an add or removal, goes through OnItemsChanged to trim the selection and
			// relayout.
			if(e.ListChangedType == ListChangedType.ItemChanged && e.NewIndex >= 0) {
				if(ItemCheck != null) ItemCheck(this, new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ItemCheckEventArgs(e.NewIndex, items[e.NewIndex].CheckState));
				Invalidate();
				return;
			}
			OnItemsChanged();
		}
		public void ToggleItem(int index) {
			CheckedListBoxItem item = items[index];
			// Disabled items are never toggled.
			if(!item.Enabled) return;
			// Both Unchecked and Indeterminate become Checked; only Checked becomes Unchecked.
			item.CheckState = item.CheckState == CheckState.Checked ? CheckState.Unchecked : CheckState.Checked;
		}
		protected override void OnKeyDown(KeyEventArgs e) {
			base.OnKeyDown(e);
			// Runs after the base handler has already passed Space to the model, then toggles the
			// focused item.
			if(e.KeyCode == Keys.Space && SelectedIndex >= 0) ToggleItem(SelectedIndex);
		}
		protected override void OnMouseUp(MouseEventArgs e) {
			// The hit test uses the view info as it stands before the base handler passes the
			// release to the model.
			BaseListBoxViewInfo.ItemInfo item = ViewInfo.GetItemInfoByPoint(e.Location);
			base.OnMouseUp(e);
			// Left button only; without CheckOnClick, only a release left of the text, over the
			// check box area, toggles.
			if(item != null && e.Button == MouseButtons.Left && (CheckOnClick || e.X < item.TextRect.X)) ToggleItem(item.Index);
		}
	}
}
namespace DevExpress.ZenmeRix.Controls.XtraEditors.Drawing {
	/// <summary>
	/// The list box painting with a check box before each item's text.
	/// </summary>
	public class CheckedListBoxPainter : BasePainterListBox {
		protected override void DrawItemCore(ControlGraphicsInfoArgs info, BaseListBoxViewInfo.ItemInfo itemInfo, ListBoxDrawItemEventArgs e) {
			base.DrawItemCore(info, itemInfo, e);
			CheckedListBoxItem item = (CheckedListBoxItem)itemInfo.Item;
			// A 13-pixel box 2 pixels in from the item's left edge, centred vertically; e.g. an
			// item 17 pixels high at Y 34 gives a box at Y 36.
			Rectangle box = new Rectangle(itemInfo.Bounds.X + 2, itemInfo.Bounds.Y + (itemInfo.Bounds.Height - 13) / 2, 13, 13);
			// Indeterminate draws as a check marked Inactive, so it shows as a greyed check.
			ButtonState state = item.CheckState == CheckState.Checked ? ButtonState.Checked : item.CheckState == CheckState.Indeterminate ? ButtonState.Checked | ButtonState.Inactive : ButtonState.Normal;
			// Disabled items add Inactive on top of their check state.
			if(!item.Enabled) state |= ButtonState.Inactive;
			ControlPaint.DrawCheckBox(info.Graphics, box, state | ButtonState.Flat);
		}
	}
}
namespace DevExpress.ZenmeRix.Controls.XtraEditors.ListControls {
	/// <summary>
	/// The list box's vertical scroll bar.
	/// </summary>
	public class VScrollBar : ScrollBarBase {
		public VScrollBar() : base(new System.Windows.Forms.VScrollBar()) { }
	}
	/// <summary>
	/// Moves the single selection of a list: Current follows the selected index.
	/// </summary>
	public class SelectionHelper {
		BaseListBoxControl listBox;
		/// <summary>
		/// Mirrors the focused index, kept in step by SelectedIndexChanged; -1 means none.
		/// </summary>
		int current;
		public SelectionHelper(BaseListBoxControl listBox) {
			this.listBox = listBox;
			current = listBox.SelectedIndex;
		}
		protected BaseListBoxControl ListBox { get { return listBox; } }
		public int Current { get { return current; } set { current = value; } }
		public virtual void SpaceDown() { }
		public virtual void NavigateCurrent(int delta) {
			if(listBox.ItemCount == 0 || delta == 0) return;
			// With nothing focused, movement counts from 0, and the target is clamped to [0,
			// ItemCount - 1]; e.g. current -1 with delta 1 gives 1, and current 3 with delta -10
			// gives 0.
			NavigateTo(Math.Max(0, Math.Min(listBox.ItemCount - 1, Math.Max(current, 0) + delta)));
		}
		/// <summary>The keys reached the item: it becomes the selected one.</summary>
		protected virtual void NavigateTo(int index) { listBox.SelectedIndex = index; }
		public virtual void MouseDown(int index) { listBox.SelectedIndex = index; }
		/// <summary>
		/// In the single style every move the model reports selects the item under it; the
		/// SelectedIndex setter ignores repeats.
		/// </summary>
		public virtual void MouseMove(int index) { listBox.SelectedIndex = index; }
		public virtual void MouseUp() { }
		public virtual void SelectedIndexChanged(int index) { current = index; }
		/// <summary>
		/// After a change of the selected indices: focuses the item and tells of the change.
		/// </summary>
		protected void SelectionChanged(int index) {
			// When the focused index differs, the SelectedIndex setter does the layout and raises
			// the event; otherwise both are done here, so a change to the set alone still repaints
			// and notifies.
			if(listBox.SelectedIndex != index) { listBox.SelectedIndex = index; return; }
			listBox.LayoutChanged();
			listBox.ChangeSelectedItem(index, index);
		}
	}
	/// <summary>
	/// A click or Space toggles the item; the keys move the focus only.
	/// </summary>
	public class MultiSimpleSelectionHelper : SelectionHelper {
		public MultiSimpleSelectionHelper(BaseListBoxControl listBox) : base(listBox) { }
		/// <summary>
		/// Space acts like a click on the focused item and toggles it.
		/// </summary>
		public override void SpaceDown() { if(Current >= 0) MouseDown(Current); }
		/// <summary>
		/// The toggle changes only the set; the focused index then moves to the item.
		/// </summary>
		public override void MouseDown(int index) { ListBox.SelectedIndices.Toggle(index); SelectionChanged(index); }
	}
	/// <summary>
	/// A click or an arrow selects the item alone, Ctrl+click toggles it, Shift+click, Shift+arrow and a drag
	/// select the range from the last item clicked or reached without Shift.
	/// </summary>
	public class MultiExtendedSelectionHelper : SelectionHelper {
		/// <summary>
		/// anchor starts Shift ranges: the last item reached without Shift, -1 until there is one.
		/// dragging is true from mouse down to mouse up.
		/// </summary>
		int anchor = -1;
		bool dragging;
		public MultiExtendedSelectionHelper(BaseListBoxControl listBox) : base(listBox) { }
		/// <summary>
		/// During a drag, keys extend the range as if Shift were held; otherwise only the real
		/// Shift state is passed on, so Ctrl with an arrow selects just the item reached.
		/// </summary>
		protected override void NavigateTo(int index) { Select(index, dragging ? Keys.Shift : Control.ModifierKeys & Keys.Shift); }
		/// <summary>
		/// The actual modifiers are passed, so Ctrl toggles and Shift extends.
		/// </summary>
		public override void MouseDown(int index) { Select(index, Control.ModifierKeys); dragging = true; }
		/// <summary>
		/// Moving onto a new item extends the range from the anchor.
		/// </summary>
		public override void MouseMove(int index) { if(index != Current) Select(index, Keys.Shift); }
		public override void MouseUp() { dragging = false; }
		void Select(int index, Keys keys) {
			// Shift with no anchor yet falls to the else branch and sets one; e.g. anchor 2 and
			// Shift to 5 give {2, 3, 4, 5}.
			if((keys & Keys.Shift) != 0 && anchor >= 0) ListBox.SelectedIndices.SetRange(anchor, index);
			else {
				if((keys & Keys.Control) != 0) ListBox.SelectedIndices.Toggle(index);
				else ListBox.SelectedIndices.SetSingle(index);
				// Only selections made without Shift move the anchor, so a later Shift range
				// starts here.
				anchor = index;
			}
			SelectionChanged(index);
		}
	}
}
