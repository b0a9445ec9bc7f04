/*
 * Paints a list box by filling the content area with the background colour and then drawing each
 * visible item, with drawing clipped to the content rectangle. Each item is first offered to the
 * view info's custom-draw hook, and default drawing runs only if no handler marks it handled.
 * Default drawing fills the item bounds and, for a selected item, draws a bar over its text area
 * with a focus rectangle when focused. It then draws the indented text. The control's own focus
 * rectangle is drawn only when the view info supplies a non-empty one.
 */
namespace DevExpress.ZenmeRix.Controls.XtraEditors.Drawing {
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Windows.Forms;
    using System;
    using DevExpress.ZenmeRix.Controls.XtraEditors.ViewInfo;
    using DevExpress.ZenmeRix.Controls.Utils.Paint;
    using DevExpress.ZenmeRix.Controls.LookAndFeel;
    using DevExpress.ZenmeRix.Controls.LookAndFeel.Helpers;
public class BasePainterListBox : BaseControlPainter {
        /// <summary>
        /// Pixels trimmed from each side of an item's text rectangle before the text is drawn.
        /// </summary>
        protected const int fHorzTextIndent= 2;
        protected override void DrawContent(ControlGraphicsInfoArgs info) {
            info.Graphics.FillRectangle(info.ViewInfo.PaintAppearance.GetBackBrush(info.Cache), info.ViewInfo.ContentRect);
            DrawVisibleItems(info);
        }
        protected virtual void DrawVisibleItems(ControlGraphicsInfoArgs info) {
            Region clip = info.Graphics.Clip;
            BaseListBoxViewInfo vi = info.ViewInfo as BaseListBoxViewInfo;
            // Limits drawing to the content rectangle so a partly visible last item is cut at the
            // content edge; the caller's clip saved above is put back after the loop.
            info.Graphics.Clip = new Region(info.ViewInfo.ContentRect);
            for(int i = 0; i < vi.VisibleItems.Count; i++)
                DrawItem(info, (BaseListBoxViewInfo.ItemInfo)vi.VisibleItems[i]);
            info.Graphics.Clip = clip;
        }
        protected void DrawItem(ControlGraphicsInfoArgs info, BaseListBoxViewInfo.ItemInfo itemInfo) {
            ListBoxDrawItemEventArgs e = CreateDrawItemEventArgs(info, itemInfo);
            ((BaseListBoxViewInfo)info.ViewInfo).CustomDrawItem(e);
            // A handler that sets Handled replaces the whole default drawing of the item,
            // background included.
            if(!e.Handled)
                DrawItemCore(info, itemInfo, e);
        }
        protected virtual void DrawItemCore(ControlGraphicsInfoArgs info, BaseListBoxViewInfo.ItemInfo itemInfo, ListBoxDrawItemEventArgs e) {
            // Shrinks only the width: a text rectangle at X 10 and width 100 becomes X 12 and
            // width 96.
            Rectangle textRect = Rectangle.Inflate(itemInfo.TextRect, -fHorzTextIndent,0);
            BaseListBoxViewInfo vi = info.ViewInfo as BaseListBoxViewInfo;
            // The full item bounds are filled first, so the selection bar and text are drawn on
            // top of it.
            e.Appearance.FillRectangle(info.Cache, itemInfo.Bounds);
            if((itemInfo.State  & DrawItemState.Selected) != 0)
                DrawItemBar(info, itemInfo, e);
            e.Appearance.DrawString(info.Cache, itemInfo.Text, textRect, e.Appearance.Font, vi.ItemStrFormat);            
        }
        protected virtual void DrawItemBar(ControlGraphicsInfoArgs info, BaseListBoxViewInfo.ItemInfo itemInfo, ListBoxDrawItemEventArgs e) {
            // The bar covers only TextRect, not the whole item bounds, and a focus frame is
            // requested only when the state carries the Focus flag.
            DrawBar(info, itemInfo.TextRect, (itemInfo.State  & DrawItemState.Focus) != 0, e);
        }
        protected virtual void DrawBar(ControlGraphicsInfoArgs info, Rectangle barBounds, bool focused, ListBoxDrawItemEventArgs e) {
            BaseControlViewInfo vi = info.ViewInfo;
            e.Appearance.FillRectangle(e.Cache, barBounds);
            if(focused)
                XPaint.Graphics.DrawFocusRectangle(info.Graphics, 
                    barBounds, 
                    e.Appearance.BackColor, BaseListBoxViewInfo.GetContrastColor(e.Appearance.BackColor)); 
        }
        protected ListBoxDrawItemEventArgs CreateDrawItemEventArgs(ControlGraphicsInfoArgs info, BaseListBoxViewInfo.ItemInfo itemInfo) {
            ListBoxDrawItemEventArgs ea = new ListBoxDrawItemEventArgs(
                info.Cache,
                itemInfo.PaintAppearance,
                itemInfo.Bounds,
                itemInfo.Item,
                itemInfo.Index,
                itemInfo.State);
            // The view info is attached with an as-cast, so it is null when the control's view
            // info is not a list box view info.
            ea.ViewInfo = info.ViewInfo as BaseListBoxViewInfo;
            return ea;
        }

        protected override void DrawFocusRect(ControlGraphicsInfoArgs info) {
            BaseControlViewInfo focusViewInfo = info.ViewInfo;
            if (!focusViewInfo.FocusRect.IsEmpty) {
                ControlPaint.DrawFocusRectangle(info.Graphics, focusViewInfo.FocusRect);
            }
        }
    }
}
