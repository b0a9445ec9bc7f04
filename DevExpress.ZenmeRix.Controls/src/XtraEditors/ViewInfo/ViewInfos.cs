/*
 * Computes and paints editor and list box layouts. A view info's CalcViewInfo fills Bounds,
 * ContentRect and the appearances, and a painter later reads them through ControlGraphicsInfoArgs
 * to draw the background, the content and the focus. BaseListBoxViewInfo asks its owner control
 * and the owner's Model for the scroll bars, the content area and each item rectangle, and keeps
 * only the items that start above the content bottom. ScrollBarArrowPainter draws a triangle
 * inside a shrunken button rectangle. ListBoxDrawItemEventArgs carries one item's drawing data to
 * the owner's draw-item handlers.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.ZenmeRix.Controls.Utils.Drawing;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;
using DevExpress.ZenmeRix.Controls.XtraEditors.Repository;
using DevExpress.ZenmeRix.Controls.XtraEditors.ViewInfo;

namespace DevExpress.ZenmeRix.Controls.XtraEditors.ViewInfo {
	/// <summary>
	/// Where a control's parts are and how they look, computed by CalcViewInfo.
	/// </summary>
	public class BaseControlViewInfo {
		/// <summary>
		/// Starts as a fresh AppearanceObject, so the list box's CalcViewInfo can set colors on it
		/// without creating one first.
		/// </summary>
		AppearanceObject paintAppearance = new AppearanceObject();
		public Rectangle Bounds, ContentRect, FocusRect;
		public AppearanceObject PaintAppearance { get { return paintAppearance; } set { paintAppearance = value; } }
		/// <summary>
		/// The base layout has no border, so the content covers the whole bounds; Bounds must be
		/// set before this is called.
		/// </summary>
		public virtual void CalcViewInfo(Graphics g) { ContentRect = Bounds; }
	}
	public class BaseEditViewInfo : BaseControlViewInfo {
		RepositoryItem item;
		public object EditValue;
		public string ErrorIconText;
		public BaseEditViewInfo(RepositoryItem item) { this.item = item; }
		public RepositoryItem Item { get { return item; } }
		public override void CalcViewInfo(Graphics g) {
			// A border takes one pixel on each side: bounds 100x20 at (0,0) give content
			// (1,1,98,18). With NoBorder the content is the bounds.
			ContentRect = item.BorderStyle == BorderStyles.NoBorder ? Bounds : Rectangle.Inflate(Bounds, -1, -1);
		}
	}
	public class PopupBaseEditViewInfo : BaseEditViewInfo {
		public PopupBaseEditViewInfo(RepositoryItem item) : base(item) { }
	}
	public class PictureEditViewInfo : BaseEditViewInfo {
		public PictureEditViewInfo(RepositoryItem item) : base(item) { }
		public Image Image;
	}
	public class ControlGraphicsInfoArgs {
		BaseControlViewInfo viewInfo;
		GraphicsCache cache;
		Rectangle bounds;
		public ControlGraphicsInfoArgs(BaseControlViewInfo viewInfo, GraphicsCache cache, Rectangle bounds) {
			this.viewInfo = viewInfo;
			this.cache = cache;
			this.bounds = bounds;
		}
		public BaseControlViewInfo ViewInfo { get { return viewInfo; } }
		public GraphicsCache Cache { get { return cache; } }
		public Graphics Graphics { get { return cache.Graphics; } }
		public Rectangle Bounds { get { return bounds; } }
	}
	public class ScrollBarArrowArgs : ObjectInfoArgs {
		public Color NormalColor;
		public ScrollButton ScrollButton;
		public ScrollBarArrowArgs(GraphicsCache cache, Rectangle bounds, ObjectState state, ScrollButton button) : base(cache, bounds, state) {
			ScrollButton = button;
			// Arrows default to the system control-text color; callers may replace NormalColor
			// before drawing.
			NormalColor = SystemColors.ControlText;
		}
	}
	/// <summary>
	/// Draws a filled arrow pointing the args' ScrollButton direction.
	/// </summary>
	public class ScrollBarArrowPainter : ObjectPainter {
		public override void DrawObject(ObjectInfoArgs e) {
			// e must be a ScrollBarArrowArgs, or this cast throws InvalidCastException.
			ScrollBarArrowArgs args = (ScrollBarArrowArgs)e;
			// Shrinks each side by a quarter and keeps the middle half: a 16x16 button at (0,0)
			// gives r = (4,4,8,8) and center (8,8).
			Rectangle r = Rectangle.Inflate(args.Bounds, -args.Bounds.Width / 4, -args.Bounds.Height / 4);
			int cx = r.Left + r.Width / 2, cy = r.Top + r.Height / 2;
			Point[] points;
			// Each case lists the two base corners around the tip. For Left with r = (4,4,8,8) the
			// points are (12,4), (4,8) and (12,12).
			switch(args.ScrollButton) {
				case ScrollButton.Left: points = new Point[] { new Point(r.Right, r.Top), new Point(r.Left, cy), new Point(r.Right, r.Bottom) }; break;
				case ScrollButton.Right: points = new Point[] { new Point(r.Left, r.Top), new Point(r.Right, cy), new Point(r.Left, r.Bottom) }; break;
				case ScrollButton.Up: points = new Point[] { new Point(r.Left, r.Bottom), new Point(cx, r.Top), new Point(r.Right, r.Bottom) }; break;
				// Down, and any other ScrollButton value, draws a downward arrow.
				default: points = new Point[] { new Point(r.Left, r.Top), new Point(cx, r.Bottom), new Point(r.Right, r.Top) }; break;
			}
			e.Graphics.FillPolygon(e.Cache.GetSolidBrush(args.NormalColor), points);
		}
	}

	/// <summary>
	/// The visible items of a list box from its top index, laid out by its model.
	/// </summary>
	public class BaseListBoxViewInfo : BaseControlViewInfo {
		/// <summary>
		/// One visible row as laid out by CalcViewInfo; Index is the item's position in the owner,
		/// not its position in VisibleItems.
		/// </summary>
		public class ItemInfo {
			public Rectangle Bounds, TextRect;
			public DrawItemState State;
			public string Text;
			public AppearanceObject PaintAppearance;
			public object Item;
			public int Index;
		}
		BaseListBoxControl owner;
		ArrayList visibleItems = new ArrayList();
		/// <summary>
		/// Item text stays on one line, is centered vertically and is cut with an ellipsis when too
		/// wide; the constructor sets this up.
		/// </summary>
		StringFormat itemStrFormat = new StringFormat(StringFormatFlags.NoWrap);
		public ItemInfo SelectedItem;
		public BaseListBoxViewInfo(BaseListBoxControl owner) {
			this.owner = owner;
			itemStrFormat.LineAlignment = StringAlignment.Center;
			itemStrFormat.Trimming = StringTrimming.EllipsisCharacter;
		}
		public ArrayList VisibleItems { get { return visibleItems; } }
		public StringFormat ItemStrFormat { get { return itemStrFormat; } }
		/// <summary>
		/// At least 16 pixels, otherwise the font height plus 3: a 13-pixel font gives 16, an
		/// 18-pixel font gives 21.
		/// </summary>
		public int ItemHeight { get { return Math.Max(16, owner.Font.Height + 3); } }
		/// <summary>
		/// Rebuilds everything from the owner on each call; the previous VisibleItems, SelectedItem
		/// and FocusRect are dropped.
		/// </summary>
		public override void CalcViewInfo(Graphics g) {
			Bounds = owner.ClientRectangle;
			PaintAppearance.BackColor = owner.BackColor;
			PaintAppearance.ForeColor = owner.ForeColor;
			PaintAppearance.Font = owner.Font;
			// The model settles the scroll bars for these bounds before it is asked for the
			// content rect and the item rects.
			owner.Model.CalcScrollBarVisibility(Bounds);
			ContentRect = owner.Model.GetContentRect(Bounds);
			visibleItems.Clear();
			SelectedItem = null;
			FocusRect = Rectangle.Empty;
			Rectangle prev = Rectangle.Empty;
			// Walks from TopIndex. The model computes each rect from the previous one, starting
			// from Rectangle.Empty.
			for(int i = owner.TopIndex; i < owner.ItemCount; i++) {
				Rectangle r = owner.Model.GetItemRect(this, prev, i);
				// An item that starts at or below the content bottom ends the walk, so a partly
				// visible last row is kept. With a content bottom of 100 and 16-pixel rows from 0,
				// the rows at tops 0 to 96 are kept (7 rows) and the one at 112 is not.
				if(r.IsEmpty || r.Top >= ContentRect.Bottom) break;
				ItemInfo info = new ItemInfo();
				info.Index = i;
				info.Item = owner.GetItem(i);
				info.Text = owner.GetItemText(i);
				info.Bounds = r;
				info.TextRect = owner.GetItemTextRect(r);
				bool selected = owner.SelectedIndices.Contains(i);
				// Focus is added only for the selected index of a focused control; unselected rows
				// are always Default.
				info.State = selected ? DrawItemState.Selected | (owner.Focused && i == owner.SelectedIndex ? DrawItemState.Focus : 0) : DrawItemState.Default;
				info.PaintAppearance = new AppearanceObject();
				info.PaintAppearance.BackColor = selected ? SystemColors.Highlight : owner.BackColor;
				info.PaintAppearance.ForeColor = selected ? SystemColors.HighlightText : owner.ForeColor;
				info.PaintAppearance.Font = owner.Font;
				// SelectedItem stays null when the selected index is out of view.
				if(i == owner.SelectedIndex) SelectedItem = info;
				visibleItems.Add(info);
				prev = r;
			}
		}
		/// <summary>
		/// Custom drawing is handed to the owner's draw-item event.
		/// </summary>
		public void CustomDrawItem(ListBoxDrawItemEventArgs e) { owner.RaiseDrawItem(e); }
		public ItemInfo GetItemInfoByPoint(Point p) {
			// Returns the first visible item whose bounds hold the point, or null off the items or
			// before CalcViewInfo has run.
			foreach(ItemInfo info in visibleItems) if(info.Bounds.Contains(p)) return info;
			return null;
		}
		/// <summary>
		/// Black on light colors, white on dark ones.
		/// </summary>
		public static Color GetContrastColor(Color color) {
			// Brightness is weighted out of 255000. (200,200,200) scores 200000, which is above
			// 128000, so it gets black; (0,0,128) scores 14592, so it gets white.
			return color.R * 299 + color.G * 587 + color.B * 114 > 128000 ? Color.Black : Color.White;
		}
	}
}
namespace DevExpress.ZenmeRix.Controls.XtraEditors.Drawing {
	/// <summary>
	/// Paints a control from its view info: content, then the focus rectangle.
	/// </summary>
	public class BaseControlPainter {
		/// <summary>
		/// Content is drawn first so the focus rectangle lands on top; subclasses override the two
		/// steps, not their order.
		/// </summary>
		public void Draw(ControlGraphicsInfoArgs info) {
			DrawContent(info);
			DrawFocusRect(info);
		}
		/// <summary>
		/// Fills the whole args bounds with the view info's paint appearance; overrides call it
		/// first to get the background.
		/// </summary>
		protected virtual void DrawContent(ControlGraphicsInfoArgs info) { info.ViewInfo.PaintAppearance.FillRectangle(info.Cache, info.Bounds); }
		protected virtual void DrawFocusRect(ControlGraphicsInfoArgs info) { }
	}
	/// <summary>
	/// Draws the picture into the content area, stretched or clipped by the settings.
	/// </summary>
	public class BaseEditPainter : BaseControlPainter { }
	public class PictureEditPainter : BaseControlPainter {
		protected override void DrawContent(ControlGraphicsInfoArgs info) {
			base.DrawContent(info);
			// The cast throws if the view info isn't a PictureEditViewInfo.
			PictureEditViewInfo vi = (PictureEditViewInfo)info.ViewInfo;
			// With no image, only the background is left.
			if(vi.Image == null) return;
			// Stretch applies only to a RepositoryItemPictureEdit set to Stretch. Any other item
			// or mode draws the image at its own size, clipped to ContentRect.
			RepositoryItemPictureEdit item = vi.Item as RepositoryItemPictureEdit;
			if(item != null && item.SizeMode == PictureSizeMode.Stretch) info.Graphics.DrawImage(vi.Image, vi.ContentRect);
			else info.Graphics.DrawImageUnscaledAndClipped(vi.Image, vi.ContentRect);
		}
	}
}
namespace DevExpress.ZenmeRix.Controls.XtraEditors {
	/// <summary>
	/// One list box item's drawing data. The constructor fixes everything except Handled and
	/// ViewInfo, which callers set afterwards.
	/// </summary>
	public class ListBoxDrawItemEventArgs : EventArgs {
		GraphicsCache cache;
		AppearanceObject appearance;
		Rectangle bounds;
		object item;
		int index;
		DrawItemState state;
		public bool Handled;
		public BaseListBoxViewInfo ViewInfo;
		public ListBoxDrawItemEventArgs(GraphicsCache cache, AppearanceObject appearance, Rectangle bounds, object item, int index, DrawItemState state) {
			this.cache = cache;
			this.appearance = appearance;
			this.bounds = bounds;
			this.item = item;
			this.index = index;
			this.state = state;
		}
		public GraphicsCache Cache { get { return cache; } }
		public Graphics Graphics { get { return cache.Graphics; } }
		public AppearanceObject Appearance { get { return appearance; } }
		public Rectangle Bounds { get { return bounds; } }
		public object Item { get { return item; } }
		public int Index { get { return index; } }
		public DrawItemState State { get { return state; } }
	}
	public delegate void ListBoxDrawItemEventHandler(object sender, ListBoxDrawItemEventArgs e);
}
