/*
 * Builds the value area of a multi-editor row, splitting each record's value rectangle into one
 * cell per property with separators between them. For every visible record, RectScaleScroller
 * divides the rectangle using the separator width already computed by MultiEditorRowHeaderInfo,
 * together with the FirstRowCellIndex and Offset left by the previous call. Each non-empty cell
 * becomes a RowValueInfo, and the gaps become SeparatorRects. Hit testing checks those separators,
 * in the header and in the values, before falling back to base row logic. A row with no properties
 * gets a single cell and a null value.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.Data;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.ZenmeRix.Controls.XtraEditors.ViewInfo;
using DevExpress.ZenmeRix.Controls.XtraEditors.Repository;
using DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Events;
using DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Painters;
using DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Rows;
using DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Utils;
namespace DevExpress.ZenmeRix.Controls.XtraVerticalGrid.ViewInfo {
	public class MultiEditorRowViewInfo : EditorRowViewInfo {
		private static RowProperties nullProperties = new RowProperties();
		internal ArrayList SeparatorRects;
		/// <summary>
		/// Position within the properties, passed into RectScaleScroller and overwritten with what
		/// it returns, so each visible record's call starts from the values the previous call
		/// produced.
		/// </summary>
		public int FirstRowCellIndex, Offset;
		public MultiEditorRowViewInfo(DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Rows.BaseRow row) : base(row) {
			SeparatorRects = new ArrayList();
			FirstRowCellIndex = Offset = 0;
		}
		protected override void CalcValuesInfo(BaseViewInfo vi, DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Rows.BaseRow nextRow) {
			ValuesInfo.Clear();
			SeparatorRects.Clear();
			// Read from the header info, so the header's separator width must be computed before
			// values are laid out.
			int sepWidth = HeaderInfo.separatorInfo.SeparatorWidth;
			for(int i = 0; i < vi.VisibleValuesCount; i++) {
				RectScaleScrollerArgs args = new RectScaleScrollerArgs(vi.GetValueRect(i, this), Row, FirstRowCellIndex, Offset, sepWidth, true);
				Rectangle[] rects = CalcCellRects(args);
				FirstRowCellIndex = args.FirstCellIndex;
				Offset = args.Offset;
				if(rects != null) {
					for(int j = 0; j < rects.Length; j ++) {
						Rectangle r = rects[j];
						if(r.IsEmpty) continue;
						// Cell j of this record maps to property FirstRowCellIndex + j; when
						// printing, the record index counts from zero instead of from the first
						// visible record.
						RowValueInfo rv = CalcRowValueInfo(GetRowProperties(FirstRowCellIndex + j), 
							r, Point.Empty, vi, 
							(vi.isPrinting ? 0 : FirstVisibleRecordIndex) + i, 
							FirstRowCellIndex + j);
						ValuesInfo.Add(rv);
					}
					AddSeparatorRects(SeparatorRects, HeaderInfo.separatorInfo.SeparatorKind, ref rects);
				}
				AddRectValueLines(args.Bounds, vi, i == 0, i == vi.VisibleValuesCount - 1, nextRow);
			}
		}
		RowProperties GetRowProperties(int index) {
			if(Row.PropertiesCollection.Count == 0) return NullProperties;
			return Row.PropertiesCollection[index];
		}
		Rectangle[] CalcCellRects(RectScaleScrollerArgs args) {
			if(Row.RowPropertiesCount == 0) {
				Rectangle[] rs = new Rectangle[1];
				rs[0] =  args.Bounds;
				return rs;
			}
			RectScaleScroller.Instance.CalcCellRects(args);
			return args.Rects;
		}
		protected override RowProperties GetRowProperties(RowValueInfo rv) {
			if(rv != null && rv.Properties != null) return base.GetRowProperties(rv);
			MultiEditorRowProperties res = new MultiEditorRowProperties();
			res.sink = Row;
			return res;
		}
		protected override AppearanceObject[] GetRowValueAppearanceList(BaseViewInfo vi, RowValueInfo rv) {
			AppearanceObject[] res = GetRowValueAppearanceListCore(vi, rv);
			// Both extra appearances are written into slot 0 of the grown array, with
			// ModifiedRecordValue written after ReadOnlyRecordValue.
			if(GetRowProperties(rv).DrawReadOnly) {
				res = MemoryUtils.IncreazeFromHead(res, 1);
				res[0] = vi.PaintAppearance.ReadOnlyRecordValue;
			}
			if(!IsRowCellDefaultValue(rv)) {
				res = MemoryUtils.IncreazeFromHead(res, 1);
				res[0] = vi.PaintAppearance.ModifiedRecordValue;
			}
			return res;
		}
		protected override bool IsRowCellFocused(RowValueInfo rv) {
			if(Row.RowPropertiesCount == 0) return false;
			return base.IsRowCellFocused(rv);
		}
		protected internal virtual AppearanceObject GetMultiEditorValuesSeparatorStyle(RowValueInfo rv, AppearanceObject style, VGridAppearanceCollection paintAppearance) {
			// Unfocused cells keep the passed style. A focused cell in an enabled row uses
			// FocusedRecord, and one in a disabled row gets a new appearance built from
			// DisabledRecordValue and FocusedRecord.
			if(rv.Focused) {
				if(Row.Enabled) return paintAppearance.FocusedRecord;
				style = new AppearanceObject(paintAppearance.DisabledRecordValue, paintAppearance.FocusedRecord);
			}
			return style;
		}
		protected internal override VGridHitTest CalcHeaderHitTest(Point pt, VGridHitTest ht) {
			if(CanResized) {
				for(int i = 0; i < HeaderInfo.SeparatorRects.Count; i++) {
					if(CheckHitTestSeparatorWidth((Rectangle)HeaderInfo.SeparatorRects[i]).Contains(pt)) {
						ht.HitInfoType = HitInfoTypeEnum.MultiEditorCellSeparator;
						ht.CaptionInfo = (RowCaptionInfo)HeaderInfo.CaptionsInfo[i];
						return ht;
					}
				}
			}
			return base.CalcHeaderHitTest(pt, ht);
		}
		protected internal override VGridHitTest CalcValuesHitTest(Point pt, VGridHitTest ht) {
			if(CanResized) {
				for(int i = 0; i < SeparatorRects.Count; i++) {
					if(CheckHitTestSeparatorWidth((Rectangle)SeparatorRects[i]).Contains(pt)) {
						ht.HitInfoType = HitInfoTypeEnum.MultiEditorCellSeparator;
						// Each record has n - 1 separators and n values, where n is
						// RowPropertiesCount, so separator i belongs to record i / (n - 1) and
						// sits right of value i + record. With 3 properties, separator 3 gives
						// record 1 and value 4, the second cell of the second record.
						int recIndex = i / (Row.RowPropertiesCount - 1);
						ht.ValueInfo = ValuesInfo[i + recIndex];
						return ht;
					}
				}
			}
			return base.CalcValuesHitTest(pt, ht);
		}
		/// <summary>
		/// Widens separators narrower than 4 pixels around their centre; for example, width 1 at X
		/// 100 becomes X 99 with width 4.
		/// </summary>
		protected virtual Rectangle CheckHitTestSeparatorWidth(Rectangle r) {
			if(r.Width < 4) {
				r.X -= (4 - r.Width) / 2;
				r.Width = 4;
			}
			return r;
		}
		/// <summary>
		/// Spans from each cell's right edge to the next cell's left edge at the left cell's
		/// height; n cells give n - 1 rectangles.
		/// </summary>
		internal static void AddSeparatorRects(ArrayList sepRects, SeparatorKind sepKind, ref Rectangle[] valueCells) {
			for(int i = 0; i < valueCells.Length - 1; i ++) {
				sepRects.Add(new Rectangle(valueCells[i].Right, valueCells[i].Top, 
					valueCells[i + 1].Left - valueCells[i].Right, valueCells[i].Height));
			}
		}
		protected override object GetRowCellValue(RowValueInfo rv) {
			if(Row.RowPropertiesCount == 0) return null;
			return Grid.GetCellValue(Row, rv.RecordIndex, rv.RowCellIndex);
		}
		protected MultiEditorRow Row { get { return (MultiEditorRow)base.Row; } }
		internal MultiEditorRowHeaderInfo HeaderInfo { get { return (MultiEditorRowHeaderInfo)base.HeaderInfo;} }
		protected internal static RowProperties NullProperties { get { return nullProperties; } }
	}
}
