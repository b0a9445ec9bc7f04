/*
 * Keeps a list box's scrolling and its mouse and keyboard selection state. ListBoxModel owns one
 * scroll bar, the top index, and a timer that drives auto-scrolling. Keys, clicks and drags become
 * indices or deltas that go to the current SelectionHelper, which is replaced whenever the
 * selection mode changes. A left-button press on an item turns the timer on. From then on, pointer
 * moves extend the selection, and each tick steps the current item while the pointer is above or
 * below the content; the pointer's distance from the edge sets the tick rate. When hot tracking is
 * on, hovering moves the selection provisionally, and MouseUp commits it. SingleColumnModel stacks
 * items in one vertical column beside a vertical scroll bar. It measures items either at the
 * uniform ItemHeight or through a size helper when item measuring is assigned.
 */
namespace DevExpress.ZenmeRix.Controls.XtraEditors.ListControls {
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using DevExpress.ZenmeRix.Controls.XtraEditors;
    using DevExpress.ZenmeRix.Controls.XtraEditors.ViewInfo;
    using DevExpress.ZenmeRix.Controls.Utils.Drawing;
    using DevExpress.ZenmeRix.Controls.Native;

    public abstract class ListBoxModel : IDisposable {
        /// <summary>
        /// Timer intervals in milliseconds: the fast rate when the pointer is far past the content
        /// edge, and the slow rate otherwise.
        /// </summary>
        protected const int smallDelay = 30;
        protected const int bigDelay = 120;
        /// <summary>
        /// Created by the derived class before it calls InitScrollBar; Dispose removes it from the
        /// list box and disposes it.
        /// </summary>
        protected internal ScrollBarBase fScrollBar;
        protected int fTopIndex;
        protected BaseListBoxControl fListBox;
        protected Timer fTimer;
        protected bool fLockScroll;
        private SelectionHelper selectionHelper;
        private GraphicsInfo ginfo = new GraphicsInfo();
        /// <summary>
        /// The selection index as last set outside hot tracking; MouseUp compares it with the
        /// hovered selection to decide whether to commit a change.
        /// </summary>
        private int realSelectedIndex;

        protected ListBoxModel(BaseListBoxControl listBox){
            fScrollBar = null;
            fTopIndex = 0;
            fListBox = listBox;
            fLockScroll = false;
            fTimer = new Timer();
            // A new Windows Forms timer starts disabled; MouseDown enables it, and SetDefaultState
            // disables it.
            fTimer.Interval = bigDelay;
            fTimer.Tick += new EventHandler(OnTimer);
            
            this.selectionHelper = new XtraEditors.ListControls.SelectionHelper(fListBox);
            // Reads the list box's SelectedIndex, so the list box must already be able to answer
            // it while the model is being built.
            this.realSelectedIndex = SelectedIndex;
        }
        public virtual void Dispose() {
            // Unhooks the tick handler before disposing the timer, so a queued tick cannot reach a
            // disposed model.
            fTimer.Tick -= new EventHandler(OnTimer);
            fTimer.Dispose();
            if (fScrollBar != null) {
                fListBox.Controls.Remove(fScrollBar);
                fScrollBar.Dispose();
                fScrollBar = null;
            }
        }

        protected GraphicsInfo GInfo {
            get {
                return ginfo;
            }
        }

        /// <summary>
        /// Must run after fScrollBar is assigned. The scroll bar's events are wired here, its hover
        /// changes make the list box recalculate its view state, and its look and feel follows the
        /// list box.
        /// </summary>
        protected virtual void InitScrollBar() {
            fListBox.Controls.Add(fScrollBar);
            fScrollBar.Parent = fListBox;
            fScrollBar.Scroll += new ScrollEventHandler(OnScroll);
            fScrollBar.MouseEnter += new EventHandler(ScrollBar_MouseHotPositionChanged);
            fScrollBar.MouseLeave += new EventHandler(ScrollBar_MouseHotPositionChanged);
            fScrollBar.LookAndFeel.ParentLookAndFeel = fListBox.LookAndFeel;
            fScrollBar.ScrollBarAutoSize = true;
        }
        protected virtual void OnScroll(object sender, ScrollEventArgs e) {
            // SetTopIndexCore runs with the lock set, so scroll events raised meanwhile are not
            // turned back into TopIndex assignments.
            if (fLockScroll) return;
            TopIndex = e.NewValue;
        }
        /// <summary>
        /// Sets the page size to the number of visible items, then pulls TopIndex back if the
        /// scroll value lies past the last full page. For example, with Maximum 19 and LargeChange
        /// 5 the last valid top is 15, so a value of 18 becomes 15.
        /// </summary>
        protected virtual void CheckDecreaseScrollPositionCore(int visibleCount) {
            fScrollBar.LargeChange = visibleCount;
            if (fScrollBar.Value > fScrollBar.Maximum - fScrollBar.LargeChange + 1) {
                TopIndex = fScrollBar.Maximum - fScrollBar.LargeChange + 1;
            }
        }
        public virtual void CheckDecreaseScrollPosition() {
            // An empty list gives a Maximum of -1, which is raised to 0.
            fScrollBar.Maximum = Math.Max(0, Maximum);
        }
        public virtual void CheckColumnWidthOnListChanged() {
        }

        public virtual void SpaceDown() {
            this.SelectionHelper.SpaceDown();
        }

        /// <summary>
        /// Turns a key into a relative move; keys not listed give a delta of 0, which is still
        /// passed on. Home gives minus the selected index so the move lands on 0. With 10 items and
        /// index 3, End gives a delta of 7.
        /// </summary>
        public virtual void Navigate( Keys keyCode) {
            int delta = 0;
            switch (keyCode) {
                case Keys.Left:
                case Keys.Up: delta = -1; break;
                case Keys.Right:
                case Keys.Down: delta = 1; break;
                case Keys.Prior: delta = -fScrollBar.LargeChange; break;
                case Keys.Next: delta = fScrollBar.LargeChange; break;
                case Keys.Home: delta = -SelectedIndex; break;
                case Keys.End: delta = fListBox.ItemCount - SelectedIndex; break;
            }
            NavigateCurrent(delta);
        }
        protected virtual void NavigateCurrent( int delta) {
            this.SelectionHelper.NavigateCurrent(delta);
        }
        public virtual void MouseDown(MouseEventArgs e) {
            // Only a left-button press on a list box that holds mouse capture starts drag
            // selection.
            if ((e.Button & System.Windows.Forms.MouseButtons.Left) == 0 || !fListBox.Capture) return;
            BaseListBoxViewInfo.ItemInfo item = fListBox.ViewInfo.GetItemInfoByPoint(new Point(e.X, e.Y));
            if (item != null) {
                this.SelectionHelper.MouseDown(item.Index);
                // An enabled timer marks drag mode; MouseMove and SetDefaultState rely on this
                // flag.
                fTimer.Enabled = true;
            }
        }
        public virtual void MouseMove(MouseEventArgs e) {
            // Pointer movement matters only while dragging or when hot tracking is possible.
            if (!fTimer.Enabled && !CanHotTrack) return;
            // The pointer is adjusted first, so a point beside the rows still resolves to the row
            // at that height.
            Point pt = GetHotTrackPoint(new Point(e.X, e.Y));
            BaseListBoxViewInfo.ItemInfo item = fListBox.ViewInfo.GetItemInfoByPoint(pt);
            if (fTimer.Enabled) {
                if (item != null) {
                    this.SelectionHelper.MouseMove(item.Index);
                }
                // Each move retunes the auto-scroll speed from the pointer's distance past the
                // content edge.
                CheckChangeScrollDelay(pt);
            } else {
                // Hot tracking moves the selection internally to the hovered item and tells the
                // helper; it repaints only the old and new item bounds.
                if (item != null && item != fListBox.ViewInfo.SelectedItem) {
                    fListBox.InternalSetSelectedIndex(item.Index);
                    this.SelectionHelper.SelectedIndexChanged(item.Index);
                    // The old bounds are captured before SelectedItem is replaced, so the
                    // previously highlighted row is repainted too.
                    Rectangle oldBounds = fListBox.ViewInfo.SelectedItem == null ? Rectangle.Empty : fListBox.ViewInfo.SelectedItem.Bounds;
                    fListBox.ViewInfo.SelectedItem = item;
                    if (!oldBounds.IsEmpty)
                        fListBox.Invalidate(oldBounds);                        
                    fListBox.Invalidate(fListBox.ViewInfo.SelectedItem.Bounds);
                }
            }
        }
        public virtual void MouseUp(MouseEventArgs e) {
            // Ends drag mode first, then commits any selection that hot tracking moved away from
            // realSelectedIndex.
            SetDefaultState();
            if (CanHotTrack) 
                if (realSelectedIndex != SelectedIndex)
                    fListBox.ChangeSelectedItem(realSelectedIndex, SelectedIndex);
        }
        public virtual void MouseWheel(int delta) {
            // A positive delta scrolls up; with 3 wheel lines TopIndex drops by 3, and the setter
            // clamps the result.
            TopIndex += delta > 0 ? -WheelChange : WheelChange;
        }
        void ScrollBar_MouseHotPositionChanged(object sender, EventArgs e) {
            fListBox.RecalcViewInfoState();
        }

        internal bool IsScrollBarVisible(ScrollBarType scrollBarType) {
            // The model has a single scroll bar, so a request for any other type reports it as
            // hidden.
            if (this.fScrollBar.ScrollBarType != scrollBarType)
                return false;
            return this.fScrollBar.Visible;
        }

        internal ScrollBarBase GetScrollBar(ScrollBarType scrollBarType) {
            if (this.fScrollBar.ScrollBarType != scrollBarType)
                return null;
            return this.fScrollBar;
        }

        public virtual void LostFocus() {
            SetDefaultState();
        }
        public virtual void LostCapture() {
            SetDefaultState();
        }
        /// <summary>
        /// Shared reset for mouse up, focus loss and capture loss: stops auto-scrolling and ends
        /// the helper's mouse tracking.
        /// </summary>
        protected virtual void SetDefaultState() {
            fTimer.Enabled = false;
            this.SelectionHelper.MouseUp();
        }

        public virtual void SelectionModeChanged( int position) {
            // Collapses the selection to the single position before the helper for the new mode is
            // created.
            fListBox.SelectedIndices.SetSingle(position);

            UpdateSelectionHelper(position);
        }

        /// <summary>
        /// Replaces the helper outright, so any anchor or state held by the old one is dropped;
        /// only Current is carried over as the given position.
        /// </summary>
        public virtual void UpdateSelectionHelper(int position){
            switch (fListBox.SelectionMode) {
                case SelectionMode.MultiSimple:
                    this.selectionHelper = new MultiSimpleSelectionHelper(fListBox);
                    break;
                case SelectionMode.MultiExtended:
                    this.selectionHelper = new MultiExtendedSelectionHelper(fListBox);
                    break;
                default:
                    this.selectionHelper = new DevExpress.ZenmeRix.Controls.XtraEditors.ListControls.SelectionHelper(fListBox);
                    break;
            }
            this.SelectionHelper.Current = position;
        }

        public virtual void SelectedIndexChanged(int selectedIndex) {
            this.SelectionHelper.SelectedIndexChanged(selectedIndex);
            // realSelectedIndex is updated only while hot tracking is possible, so hover-driven
            // changes in other modes do not move it.
            if (CanHotTrack)
                realSelectedIndex = selectedIndex;
        }

        protected Point ToClient( Point pt) { return fListBox.PointToClient(pt); }

        public virtual int TopIndex { 
            get { return fTopIndex; }
            set {
                // The value is first limited to the range 0 through ItemCount; SetTopIndexCore
                // narrows it further so the last page stays full.
                if( value < 0) value = 0;
                if( value > fListBox.ItemCount) value = fListBox.ItemCount;
                if (value != TopIndex) {
                    // The lock is cleared in finally, so a failing layout cannot leave scroll
                    // events ignored for good.
                    fLockScroll = true;
                    try { 
                        SetTopIndexCore(value);
                    } finally {
                        fLockScroll = false;
                    }
                }
            }
        }
        protected int ItemHeight {
            get { return fListBox.ViewInfo.ItemHeight; }
        }
        public int SelectedIndex {
            get { return fListBox.SelectedIndex; }
        }

        public SelectionHelper SelectionHelper {
            get { return selectionHelper; }
        }

        public bool IsRightToLeft {
            get { 
                return fListBox.RightToLeft == RightToLeft.Yes; 
            }
        }
        
        public abstract int ColumnWidth {
            get; 
            set;
        }
        public abstract int Maximum { get; }
        /// <summary>
        /// The distance in pixels past the content edge beyond which auto-scrolling switches to the
        /// fast interval; by default, one item height.
        /// </summary>
        protected virtual int ChangeDelayDistance { get { return ItemHeight; } }
        /// <summary>
        /// Hot tracking needs an enabled list box with HotTrackItems on and single selection.
        /// </summary>
        protected virtual bool CanHotTrack { get { return fListBox.Enabled && fListBox.HotTrackItems && fListBox.SelectionMode == SelectionMode.One; } }

        protected abstract void CheckChangeScrollDelay(Point pt);
        protected abstract void SetTopIndexCore(int arg);
        protected abstract void OnTimer(object sender, EventArgs e);
        protected abstract bool IsNeededScrollBar(Rectangle wndRect);
        protected abstract int WheelChange { get; }
        protected abstract int GetVisibleItemsCount(Rectangle wndRect);
        public  abstract Rectangle GetContentRect(Rectangle wndRect);
        public abstract Rectangle GetItemRect(BaseListBoxViewInfo vi, Rectangle prevRect, int index);
        public abstract void CalcScrollBarVisibility(Rectangle wndRect);
        public abstract void MakeItemVisible(int itemIndex);
        protected abstract Point GetHotTrackPoint(Point ptMouse);
    }

    public class SingleColumnModel : ListBoxModel {
        /// <summary>
        /// Null when the list box supplies no size helper; in that case every item uses the full
        /// content width and ItemHeight.
        /// </summary>
        ItemSizeHelper _itemSizeHelper;
        public SingleColumnModel(BaseListBoxControl listBox) : base(listBox) {
            _itemSizeHelper = fListBox.CreateSizeHelper();            
            // The vertical scroll bar must exist before InitScrollBar adds it to the list box.
            fScrollBar = new VScrollBar();
            InitScrollBar();
        }
        public override Rectangle GetContentRect(Rectangle wndRect) {
            if(IsNeededScrollBar(wndRect)) {
                // Content narrows by the scroll bar's width; in right-to-left layout the bar sits
                // on the left, so the content also shifts right.
                wndRect.Width -= fScrollBar.Width;
                if(IsRightToLeft)
                    wndRect.X += fScrollBar.Width;
            }
            return wndRect;
        }

        /// <summary>
        /// The first item starts at the content's top-left corner, and each later item is stacked
        /// below the previous one with its width. An item is still produced while the previous
        /// bottom is within the content, so the last one may be partly visible. Returning Empty
        /// ends the layout.
        /// </summary>
        public override Rectangle GetItemRect(BaseListBoxViewInfo vi, Rectangle prevRect, int index) {
            Size itemSize = GetItemSize(index, vi.ContentRect.Width); 
            if (prevRect.IsEmpty) {
                return new Rectangle(vi.ContentRect.Location, itemSize);
            } else {
                if (prevRect.Bottom > vi.ContentRect.Bottom)
                    return Rectangle.Empty;
                return new Rectangle(prevRect.Left, prevRect.Bottom, prevRect.Width, itemSize.Height);
            }
        }
        public override void CalcScrollBarVisibility(Rectangle wndRect) {
            fScrollBar.Visible = IsNeededScrollBar(wndRect); 
            if (fScrollBar.Visible) {
                // Docks the bar to the right edge, or to the left edge in right-to-left layout, at
                // full window height.
                fScrollBar.Location = new Point(IsRightToLeft ? wndRect.Left : wndRect.Right - fScrollBar.Width, wndRect.Top);
                fScrollBar.Size = new Size(fScrollBar.Width, wndRect.Height);
            }
        }

        protected override void OnTimer(object sender, EventArgs e) {
            Point pt = ToClient(Control.MousePosition);
            int delta = 0;
            // Each tick moves the current item one step toward the pointer while it is above or
            // below the content; inside the content the delta is 0.
            if (pt.Y < fListBox.ViewInfo.ContentRect.Top) delta = -1;
            if (pt.Y >= fListBox.ViewInfo.ContentRect.Bottom) delta = 1;
            this.SelectionHelper.NavigateCurrent(delta);
        }

        protected virtual Size GetItemSize(int index, int width) { 
            // Without a helper, the size is the given width by ItemHeight. With one, the measured
            // size is used, and a zero measured width falls back to the given width.
            if (_itemSizeHelper == null)
                return new Size(width, ItemHeight);
            Graphics g = GInfo.AddGraphics(null);
            Size itemSize = Size.Empty;
            try {
                itemSize = _itemSizeHelper.GetItemSize(new MeasureItemEventArgs(g, index, ItemHeight));
                if (itemSize.Width == 0)
                    itemSize.Width = width;
            }
            finally {
                GInfo.ReleaseGraphics();
            }
            return itemSize;
        }

        public override void CheckDecreaseScrollPosition() {
            base.CheckDecreaseScrollPosition();
            // After updating Maximum, sets the page size to the number of items that fit when the
            // last item is at the bottom.
            CheckDecreaseScrollPositionCore(GetVisibleItemsFromBottom(Maximum));
        }
        public override void MakeItemVisible(int itemIndex) {
            // Indices outside 0 through Maximum are ignored.
            if(itemIndex > Maximum || itemIndex < 0) return;
            if(itemIndex < TopIndex) TopIndex = itemIndex;
            int visibleCount = GetVisibleItemsFromBottom(itemIndex);
            // Scrolls down just enough for the item to be the last visible one. For example, if 5
            // items fit ending at item 20, TopIndex becomes 16.
            if(itemIndex >= TopIndex + visibleCount) TopIndex = itemIndex - visibleCount + 1;
            if(!fScrollBar.Visible || itemIndex - visibleCount < TopIndex) 
                fListBox.LayoutChanged();
        }

        protected override int GetVisibleItemsCount(Rectangle wndRect){
           
            // With uniform heights the count is whole rows that fit, capped by the item count; a
            // height of 100 with ItemHeight 18 gives 5.
            if (ItemsHaveSameHeight)
                return Math.Min(fListBox.ItemCount, wndRect.Height/ItemHeight);

            int totalHeight = 0, index = 0;
            Graphics g = GInfo.AddGraphics(null);
            try {
                // Adds measured heights from the first item and stops before the first item that
                // would overflow, so only whole items are counted.
                for( ; index < fListBox.ItemCount; index++) {
                    int itemHeight = GetItemSize(index, 0).Height;
                    if (totalHeight + itemHeight > wndRect.Height)
                        return index;
                    totalHeight += itemHeight;
                }
            }
            finally {
                GInfo.ReleaseGraphics();
            }
            return index;
        }

        protected virtual int GetVisibleItemsFromBottom(int itemIndex) {
            Graphics g = GInfo.AddGraphics(null);
            try{
                int count = 0, totalHeight = 0;
                // Walks backward from itemIndex, adding heights until the content height is
                // exceeded. With heights of 20 and a height of 50, the sums are 20, 40 and then
                // 60, giving 2. At least 1 is returned even if a single item is taller than the
                // content.
                for (int i = itemIndex; i > -1; i--) {
                    totalHeight += GetItemSize(i, fListBox.ViewInfo.ContentRect.Width).Height;
                    if (totalHeight > fListBox.ViewInfo.ContentRect.Height)
                        return Math.Max(1, count);
                    count++;
                }
                return Math.Max(1, count);
            }
         finally{
                    GInfo.ReleaseGraphics();
            }
        }

        protected override void SetTopIndexCore(int arg) {
            // The largest allowed top is ItemCount minus the items that fit at the bottom; with 20
            // items and 5 fitting, that is 15. The scroll bar and layout then follow the stored
            // value.
            fTopIndex = Math.Max(0, Math.Min(arg, fListBox.ItemCount - GetVisibleItemsFromBottom(Maximum)));
            fScrollBar.Value = TopIndex;            
            fListBox.LayoutChanged();
        }
        protected override bool IsNeededScrollBar(Rectangle wndRect){
            // A scrolled list always keeps its bar. A window narrower than the bar gets none.
            // Otherwise the bar appears once the total item height exceeds the window: 10 items of
            // 18 give 180, which is more than 150, so the bar is shown.
            if (TopIndex > 0)
                return true;
            if (wndRect.Width < fScrollBar.Width) 
                return false;

            if (ItemsHaveSameHeight)
                return fListBox.ItemCount * ItemHeight > wndRect.Height;
            
            int totalHeight = 0;
            Graphics g = GInfo.AddGraphics(null);
            try {
                for (int i = 0; i < fListBox.ItemCount; i++) {
                    totalHeight += GetItemSize(i, 0).Height;
                    if (totalHeight > wndRect.Height) return true;
                }
            }
            finally {
                GInfo.ReleaseGraphics();
            }
            return false;
        }
        protected override Point GetHotTrackPoint(Point ptMouse) {
            Rectangle rect = fListBox.ViewInfo.ContentRect;
            if(rect.Contains(ptMouse)) return ptMouse;
            // A point beside the rows, but within the content's height, is moved just inside the
            // left edge; points above or below are left as they are.
            if(ptMouse.Y >= fListBox.ViewInfo.ContentRect.Top)
                if(ptMouse.Y < fListBox.ViewInfo.ContentRect.Bottom)
                    ptMouse.X  = fListBox.ViewInfo.ContentRect.Left + 1;
            return ptMouse;
        }
        protected override void CheckChangeScrollDelay(Point pt) {
            int delta = 0;
            if (pt.Y < fListBox.ViewInfo.ContentRect.Top) {
                // The distance past the top or bottom edge; with ItemHeight 18, a pointer 25
                // pixels below gives the 30 ms interval.
                delta = fListBox.ViewInfo.ContentRect.Top - pt.Y;
            }
            if (pt.Y >= fListBox.ViewInfo.ContentRect.Bottom) {
                delta = pt.Y - fListBox.ViewInfo.ContentRect.Bottom;
            }
            fTimer.Interval = delta > ChangeDelayDistance ? smallDelay : bigDelay;
        }
        protected override int WheelChange { get { return SystemInformation.MouseWheelScrollLines; } }
        public override int ColumnWidth { 
            get { return fListBox.ViewInfo.ContentRect.Width; }
            // The assigned value is ignored; the column width always follows the content width.
            set {}
        }
        /// <summary>
        /// The last item index, which is -1 for an empty list.
        /// </summary>
        public override int Maximum { get { return fListBox.ItemCount - 1;} }
        private bool ItemsHaveSameHeight {
            // Heights count as uniform only when the list box reports no MeasureItem handler.
            get { return !fListBox.MeasureItemAssigned; }
        }
    }
}
