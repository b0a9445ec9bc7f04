/*
 * Lays out the header of a multi-editor row, which shows one caption per property side by side
 * with separators between them. Each pass first sizes the separator: either the vertical line
 * width from the resource cache, or the measured separator string capped so every caption keeps 15
 * pixels. It then splits HeaderCellsRect into cells, either by measured caption widths spread over
 * the spare space (best fit, written back to the properties) or through RectScaleScroller.
 * Non-empty cells become RowCaptionInfo entries, and the gaps between cells go to SeparatorRects,
 * which MultiEditorRowViewInfo uses for hit testing.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.XtraEditors.Repository;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Painters;
using DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Rows;
using DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Utils;
namespace DevExpress.ZenmeRix.Controls.XtraVerticalGrid.ViewInfo {
	public class MultiEditorRowHeaderInfo : EditorRowHeaderInfo { 
		/// <summary>
		/// Gaps between adjacent header cells, rebuilt on each layout pass; MultiEditorRowViewInfo
		/// walks them for hit testing and pairs separator i with CaptionsInfo[i].
		/// </summary>
		internal ArrayList SeparatorRects;
		internal SeparatorInfo separatorInfo;
		public MultiEditorRowHeaderInfo(DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Rows.BaseRow row) : base(row) {
			SeparatorRects = new ArrayList();
			separatorInfo = new SeparatorInfo(Row);
		}
		protected int PropertiesCount { 
			get { return Row.PropertiesCollection.Count; }
		}
		/// <summary>
		/// Sums each caption's measured width plus one separator per gap; for example, captions of
		/// 40, 50 and 30 with a 5 pixel separator give 120 + 2 * 5 = 130. SeparatorInfo is rebuilt
		/// from Row first, and its width is recomputed before use.
		/// </summary>
		protected override float GetCaptionsWidth() {
			separatorInfo = new SeparatorInfo(Row);
			Graphics g = Grid.ViewInfo.RC.Graphics;
			CalcSeparatorWidth(g, Grid.ViewInfo.RC.separatorWidth);
			float result = 0;
			for(int i = 0; i < PropertiesCount; i++) {
				result += GetCaptionWidth(g, GetRowProperties(i));
			}
			return result + (PropertiesCount - 1) * separatorInfo.SeparatorWidth;
		}
		protected override void CalcRowCaptionsInfo(BaseViewInfo vi) {
			CalcSeparatorWidth(vi.Graphics, vi.RC.separatorWidth);
			Rectangle[] cells;
			if(Grid.BestFiting && !DraftCalculation) {
				cells = FitRects(HeaderCellsRect);
				SaveWidth(cells);
			} else {
				RectScaleScrollerArgs args = new RectScaleScrollerArgs(HeaderCellsRect, Row, 0, 0, separatorInfo.SeparatorWidth, false);
				cells = CalcCellRects(args);
			}
			if(cells != null) {
				for(int i = 0; i < cells.Length; i ++) {
					Rectangle r = cells[i];
					// Empty cells get no caption info, so positions in CaptionsInfo can differ
					// from property indexes; RowCellIndex keeps the property index.
					if(r.IsEmpty) continue;
					RowCaptionInfo caption = CalcCaptionInfo(GetRowProperties(i), r, vi);
					caption.RowCellIndex = i;
					CaptionsInfo.Add(caption);
				}
				if(cells.Length > 0) AddRightVertLine(HeaderCellsRect, vi);
				CalcSeparatorRects(ref cells);
			}
		}
		private void SaveWidth(Rectangle[] rects) {
			for(int i = 0; i < PropertiesCount; i ++)
				((MultiEditorRowProperties)GetRowProperties(i)).SetWidth(rects[i].Width);
		}
		/// <summary>
		/// Worked example: header 200 wide, captions 40, 50 and 30, separator 5. Laid out at X 0,
		/// 45 and 100, the captions need 130, so each cell gains (200 - 130) / 3 = 23. Shifting
		/// cell k right by 23 * k keeps the 5 pixel gaps and gives rights of 63, 141 and 199. The
		/// last step widens the final cell by the 1 pixel lost to integer division.
		/// </summary>
		private Rectangle[] FitRects(Rectangle headerCellsRect) {
			Rectangle[] cells = new Rectangle[PropertiesCount];
			Point pt = headerCellsRect.Location;
			for(int i = 0; i < cells.Length; i ++) {
				cells[i] = new Rectangle(pt, new Size(GetCaptionWidth(Grid.ViewInfo.RC.Graphics, GetRowProperties(i)), HeaderCellsRect.Height));
				pt.X = cells[i].Right + separatorInfo.SeparatorWidth;
			}
			int diff = (headerCellsRect.Width - (int)GetCaptionsWidth()) / cells.Length;
			ResizeRects(diff, ref cells);
			int heightDif = headerCellsRect.Right - cells[cells.Length - 1].Right;
			if(heightDif > 0) cells[cells.Length - 1].Width += heightDif;
			return cells;
		}
		private void ResizeRects(int diff, ref Rectangle[] rects) {
			if(diff == 0) return;
			int index = 0;
			for(int i = 0; i < rects.Length; i ++) {
				rects[i].X += diff * index;
				rects[i].Width += diff;
				index ++;
			}
		}
		protected override int GetTextWidth(Graphics graphics, string caption) {
			return Math.Max(base.GetTextWidth(graphics, caption), 15);
		}
		RowProperties GetRowProperties(int index) {
			if(Row.PropertiesCollection.Count == 0) return MultiEditorRowViewInfo.NullProperties;
			return Row.PropertiesCollection[index];
		}
		protected override void CalcCaptionAppearance(RowCaptionInfo captionInfo, BaseViewInfo vi, RowProperties properties) {
			AppearanceObject[] styles = GetRowHeaderAppearanceList(vi, true, properties);
			AppearanceHelper.Combine(captionInfo.Style, styles);
		}
		Rectangle[] CalcCellRects(RectScaleScrollerArgs args) {
			// For zero width, hidden rows or no properties, every cell gets the whole bounds, and
			// at least one cell is returned.
			if(args.Bounds.Width == 0 || !Grid.OptionsView.ShowRows || Row.RowPropertiesCount == 0) {
				Rectangle[] rects = new Rectangle[Math.Max(1, Row.RowPropertiesCount)];
				for(int i = 0; i < rects.Length; i ++)
					rects[i] = args.Bounds;
				return rects;
			}
			RectScaleScroller.Instance.CalcCellRects(args);
			return args.Rects;
		}
		protected virtual void CalcSeparatorRects(ref Rectangle[] headerCells) {
			SeparatorRects.Clear();
			MultiEditorRowViewInfo.AddSeparatorRects(SeparatorRects, separatorInfo.SeparatorKind, ref headerCells);
		}
		protected virtual void CalcSeparatorWidth(Graphics g, int separatorWidth) {
			switch(separatorInfo.SeparatorKind) {
			case SeparatorKind.None: break;
			case SeparatorKind.VertLine:
				separatorInfo.SeparatorWidth = separatorWidth;
				break;
			case SeparatorKind.String:
				separatorInfo.SeparatorWidth = BaseViewInfo.CalcTextSize(Style, g, separatorInfo.SeparatorString, 0).Width + 4;
				separatorInfo.SeparatorWidth = Math.Min(SeparatorMaxWidth, separatorInfo.SeparatorWidth);
				break;
			}
		}
		/// <summary>
		/// This is the largest separator that still leaves 15 pixels per caption. For example,
		/// width 200 with 3 properties gives (200 - 45) / 2 = 77. With fewer than two properties
		/// there is no gap, so the result is 0.
		/// </summary>
		internal int SeparatorMaxWidth {
			get {
				if(Row.PropertiesCollection.Count < 2) return 0;
				int minSize = Row.PropertiesCollection.Count * 15;
				return (HeaderCellsRect.Width - minSize) / (Row.PropertiesCollection.Count - 1);
			}
		}
		protected MultiEditorRow Row { get { return (MultiEditorRow)base.Row; } }
	}
}
