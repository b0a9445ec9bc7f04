/*
 * Holds the vertical grid control and its layout engine. VGridControlBase owns the rows, the data
 * source list and the display settings. LayoutChanged and BestFit drive BaseViewInfo, which
 * refreshes its resource cache, works out how many records fit beside the header panel, and asks
 * each row for a BaseRowViewInfo that computes the header, value and grid-line rectangles of that
 * row. GetCellValue reads a named property of a record object. CalcHitInfo maps a point to a row,
 * caption or value cell by walking the rectangles from the last layout. RectScaleScroller splits a
 * width among a multi-editor row's cells, and the appearance-list methods decide which style wins
 * for focused and disabled rows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.ZenmeRix.Controls.Utils.Drawing;
using DevExpress.ZenmeRix.Controls.XtraEditors.Repository;
using DevExpress.ZenmeRix.Controls.XtraEditors.ViewInfo;
using DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Painters;
using DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Rows;
using DevExpress.ZenmeRix.Controls.XtraVerticalGrid.ViewInfo;

namespace DevExpress.ZenmeRix.Controls.XtraVerticalGrid {
	/// <summary>
	/// The vertical grid's core: rows laid out top to bottom, one value column per record of DataSource.
	/// </summary>
	public class VGridControlBase : Control {
		/// <summary>
		/// Created in the constructor with this grid as owner, so every row added through it gets
		/// its back-reference.
		/// </summary>
		VGridRows rows;
		VGridAppearanceCollection appearance = new VGridAppearanceCollection();
		VGridOptionsView optionsView = new VGridOptionsView();
		VGridScrollStylesController scrollsStyle = new VGridScrollStylesController();
		ViewStyleHashtable styles = new ViewStyleHashtable();
		VGridPainter painter = new VGridPainter();
		PaintStyleParams paintStyleParams = new PaintStyleParams();
		/// <summary>
		/// Created on first use of ViewInfo; Dispose reads the field directly, so it never creates
		/// a view info just to release it.
		/// </summary>
		BaseViewInfo viewInfo;
		IList dataSource;
		object imageList;
		/// <summary>
		/// True only for the duration of the layout pass inside BestFit.
		/// </summary>
		bool bestFiting;
		/// <summary>
		/// Defaults: a 100-pixel header panel and 100-pixel record columns, first visible record 0,
		/// and focus on record 0, cell 0.
		/// </summary>
		int rowHeaderWidth = 100, recordWidth = 100, leftVisibleRecord, focusedRecord, focusedRecordCellIndex;
		BaseRow focusedRow;
		public VGridControlBase() { rows = new VGridRows(this); }
		public VGridRows Rows { get { return rows; } }
		public VGridAppearanceCollection Appearance { get { return appearance; } }
		public VGridOptionsView OptionsView { get { return optionsView; } }
		public VGridScrollStylesController ScrollsStyle { get { return scrollsStyle; } }
		public ViewStyleHashtable Styles { get { return styles; } }
		public VGridPainter Painter { get { return painter; } }
		public PaintStyleParams PaintStyleParams { get { return paintStyleParams; } }
		public object ImageList { get { return imageList; } set { imageList = value; } }
		/// <summary>
		/// Setting the source only stores it; the layout is not recomputed until LayoutChanged
		/// runs.
		/// </summary>
		public IList DataSource { get { return dataSource; } set { dataSource = value; } }
		public int RecordCount { get { return dataSource == null ? 0 : dataSource.Count; } }
		/// <summary>
		/// Negative header widths are stored as 0 and record widths below 1 as 1, so each record
		/// column keeps at least one pixel.
		/// </summary>
		public int RowHeaderWidth { get { return rowHeaderWidth; } set { rowHeaderWidth = Math.Max(0, value); } }
		public int RecordWidth { get { return recordWidth; } set { recordWidth = Math.Max(1, value); } }
		/// <summary>
		/// Clamped to the last record: with 5 records, 10 becomes 4 and -3 becomes 0. With no
		/// records, Min gives -1 and Max lifts it to 0. The clamp uses RecordCount at the moment of
		/// setting only.
		/// </summary>
		public int LeftVisibleRecord { get { return leftVisibleRecord; } set { leftVisibleRecord = Math.Max(0, Math.Min(value, RecordCount - 1)); } }
		public BaseRow FocusedRow { get { return focusedRow; } set { focusedRow = value; } }
		public int FocusedRecord { get { return focusedRecord; } set { focusedRecord = value; } }
		public int FocusedRecordCellIndex { get { return focusedRecordCellIndex; } set { focusedRecordCellIndex = value; } }
		public BaseViewInfo ViewInfo { get { if(viewInfo == null) viewInfo = new BaseViewInfo(this); return viewInfo; } }
		/// <summary>
		/// True while BestFit lays the rows out; multi-editor rows then size their captions to the text.
		/// </summary>
		public bool BestFiting { get { return bestFiting; } }
		/// <summary>
		/// Recalculates the layout from the current settings (resources first).
		/// </summary>
		public void LayoutChanged() {
			// The cache flag is set before CalcViewInfo, which calls CheckUpdate on the same cache
			// at its start.
			ViewInfo.RC.NeedsUpdate = true;
			ViewInfo.CalcViewInfo(ClientRectangle);
			Invalidate();
		}
		/// <summary>
		/// Widens the header panel to the widest row caption and lays the rows out at their caption widths.
		/// </summary>
		public void BestFit() {
			// Checked up front because the caption widths below are measured with this cache's
			// Graphics.
			ViewInfo.RC.CheckUpdate(this);
			int width = 0;
			foreach(BaseRow row in Rows) {
				// A fresh header info serves only for measuring; its Style is filled here because
				// CalcHeaderInfo is not run on it, and CaptionsWidth measures with Style's font.
				EditorRowHeaderInfo hi = row.CreateHeaderInfo();
				hi.Style.Assign(new AppearanceObject(row.Appearance, Appearance.RowHeaderPanel));
				// Rounded up before taking the maximum: captions measuring 61.3 and 80.2 give 81,
				// so RowHeaderWidth becomes 85 with the 4-pixel margin. With no rows the width
				// becomes 4.
				width = Math.Max(width, (int)Math.Ceiling(hi.CaptionsWidth));
			}
			RowHeaderWidth = width + 4;
			bestFiting = true;
			// The finally block clears the flag even if the layout throws, so BestFiting never
			// stays true after this call.
			try { LayoutChanged(); } finally { bestFiting = false; }
		}
		public VGridHitTest CalcHitInfo(Point pt) { return ViewInfo.CalcHitInfo(pt); }
		public object GetCellValue(BaseRow row, int recordIndex) { return GetCellValue(row, recordIndex, 0); }
		/// <summary>
		/// The value of the cell's field in the record (a property or a data view column).
		/// </summary>
		public object GetCellValue(BaseRow row, int recordIndex, int cellIndex) {
			// An out-of-range record yields null instead of throwing; with a null DataSource,
			// every record is out of range.
			if(recordIndex < 0 || recordIndex >= RecordCount) return null;
			MultiEditorRow multi = row as MultiEditorRow;
			// A multi-editor row reads the cell chosen by cellIndex, which must exist in its
			// collection or the indexer throws; other rows ignore cellIndex.
			RowProperties props = multi != null ? (RowProperties)multi.PropertiesCollection[cellIndex] : row.Properties;
			// Missing properties or an empty field name mean an unbound cell, which yields null.
			if(props == null || props.FieldName.Length == 0) return null;
			object record = dataSource[recordIndex];
			// The property is looked up through TypeDescriptor on every call, so a field name the
			// record lacks gives null rather than an error.
			PropertyDescriptor pd = TypeDescriptor.GetProperties(record)[props.FieldName];
			return pd == null ? null : pd.GetValue(record);
		}
		/// <summary>
		/// A cell counts as changed only in grids that track defaults (a property grid); this grid does not.
		/// </summary>
		public virtual bool IsCellDefaultValue(BaseRow row, int recordIndex, int cellIndex) { return true; }
		/// <summary>
		/// A null name returns null without consulting the table.
		/// </summary>
		public ViewStyle GetStyleByNameCore(string name) { return name == null ? null : styles[name]; }
		public void DoRowOperation(RowOperation operation) {
			foreach(BaseRow row in Rows) operation.Execute(row);
		}
		/// <summary>
		/// Moves the old named view styles of the rows (StyleName) into their appearances.
		/// </summary>
		public void ConvertStylesToAppearances() { DoRowOperation(new ConvertRowStyleToAppearance(this)); }
		protected override void Dispose(bool disposing) {
			// Only a view info that was actually created has a cache to release.
			if(disposing && viewInfo != null) viewInfo.RC.Dispose();
			base.Dispose(disposing);
		}
	}
	public class VGridRows : CollectionBase {
		VGridControlBase grid;
		public VGridRows(VGridControlBase grid) { this.grid = grid; }
		public BaseRow this[int index] { get { return (BaseRow)List[index]; } }
		public int Add(BaseRow row) {
			// The row is re-pointed at this grid; this call does not take it out of any other
			// list.
			row.grid = grid;
			return List.Add(row);
		}
		/// <summary>
		/// Runs after removal, so the removed row no longer reports a grid.
		/// </summary>
		protected override void OnRemoveComplete(int index, object value) { ((BaseRow)value).grid = null; }
	}
	public class VGridOptionsView {
		/// <summary>
		/// Display switches, all on by default.
		/// </summary>
		public bool ShowRows = true, ShowHorzLines = true, ShowVertLines = true;
	}
	public class VGridAppearanceCollection {
		/// <summary>
		/// The fields are readonly, so these appearance objects last for the grid's lifetime and
		/// only their settings change.
		/// </summary>
		public readonly AppearanceObject RecordValue = new AppearanceObject(), RowHeaderPanel = new AppearanceObject(),
			FocusedRow = new AppearanceObject(), FocusedRecord = new AppearanceObject(), ReadOnlyRecordValue = new AppearanceObject(),
			ModifiedRecordValue = new AppearanceObject(), DisabledRecordValue = new AppearanceObject(), DisabledRow = new AppearanceObject(),
			HorzLine = new AppearanceObject(), VertLine = new AppearanceObject(), Category = new AppearanceObject(),
			BandBorder = new AppearanceObject(), ExpandButton = new AppearanceObject();
	}
	/// <summary>
	/// What lies under a point of the grid.
	/// </summary>
	public class VGridHitTest {
		public Point Pt;
		/// <summary>
		/// Starts as None; CalcHitInfo replaces it with Empty, Row, HeaderCell or ValueCell.
		/// </summary>
		public HitInfoTypeEnum HitInfoType = HitInfoTypeEnum.None;
		public BaseRow Row;
		public RowCaptionInfo CaptionInfo;
		public RowValueInfo ValueInfo;
		public VGridHitTest(Point pt) { Pt = pt; }
	}
}
namespace DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Painters {
	public class VGridPaintStyle {
		ObjectPainter openCloseButtonPainter = new OpenCloseButtonObjectPainter();
		/// <summary>
		/// The expand and collapse buttons are both 18 by 18 pixels.
		/// </summary>
		public virtual Size ExplorerButtonExpandSize { get { return new Size(18, 18); } }
		public virtual Size ExplorerButtonCollapseSize { get { return new Size(18, 18); } }
		public ObjectPainter OpenCloseButtonPainter { get { return openCloseButtonPainter; } }
	}
	public class VGridPainter {
		VGridPaintStyle paintStyle = new VGridPaintStyle();
		public VGridPaintStyle PaintStyle { get { return paintStyle; } set { paintStyle = value; } }
	}
	public class PaintStyleParams {
		public Size TreeButClientSize = new Size(5, 5);
		public int SeparatorWidth = 1;
	}
}
namespace DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Utils {
	public class RectScaleScrollerArgs {
		public Rectangle Bounds;
		public MultiEditorRow Row;
		public int FirstCellIndex, Offset, SeparatorWidth;
		/// <summary>
		/// Values are sized by the cells' CellWidth, captions by their Width.
		/// </summary>
		public bool Values;
		/// <summary>
		/// Output of CalcCellRects: one rectangle per cell, starting at FirstCellIndex.
		/// </summary>
		public Rectangle[] Rects;
		public RectScaleScrollerArgs(Rectangle bounds, MultiEditorRow row, int firstCellIndex, int offset, int separatorWidth, bool values) {
			Bounds = bounds;
			Row = row;
			FirstCellIndex = firstCellIndex;
			Offset = offset;
			SeparatorWidth = separatorWidth;
			Values = values;
		}
	}
	/// <summary>
	/// Shares a bounds' width among a multi-editor row's cells in proportion to their widths,
	/// from FirstCellIndex on and shifted left by Offset; the last cell takes the rounding rest.
	/// </summary>
	public class RectScaleScroller {
		public static readonly RectScaleScroller Instance = new RectScaleScroller();
		public virtual void CalcCellRects(RectScaleScrollerArgs args) {
			// Cells before FirstCellIndex are skipped; a start index at or past the cell count
			// leaves Rects empty.
			int count = args.Row.RowPropertiesCount - args.FirstCellIndex;
			args.Rects = new Rectangle[Math.Max(0, count)];
			if(count <= 0) return;
			long total = 0;
			for(int i = 0; i < count; i++) total += GetWidth(args, i);
			// The separators between cells are subtracted first, and Offset is added because the
			// whole run starts Offset pixels left of the bounds.
			int space = Math.Max(0, args.Bounds.Width + args.Offset - (count - 1) * args.SeparatorWidth);
			int x = args.Bounds.X - args.Offset;
			for(int i = 0; i < count; i++) {
				// Example: bounds at X 0 and 200 wide, no offset, separator 1, cell widths 100,
				// 100 and 50. The total is 250 and the space 198, so the first two cells get
				// 198*100/250 = 79 each, at x 0 and 80. The last cell runs from 160 to the right
				// edge, 40 pixels, and so absorbs the truncation.
				int width = i == count - 1 ? args.Bounds.Right - x : (int)(space * GetWidth(args, i) / total);
				// The rectangle's width is floored at 0.
				args.Rects[i] = new Rectangle(x, args.Bounds.Y, Math.Max(0, width), args.Bounds.Height);
				x += width + args.SeparatorWidth;
			}
		}
		int GetWidth(RectScaleScrollerArgs args, int i) {
			MultiEditorRowProperties p = args.Row.PropertiesCollection[args.FirstCellIndex + i];
			// Values selects CellWidth; otherwise the caption Width is used.
			return args.Values ? p.CellWidth : p.Width;
		}
	}
}
namespace DevExpress.ZenmeRix.Controls.XtraVerticalGrid.ViewInfo {
	/// <summary>
	/// Old view styles into appearances, the way the tree list converts them.
	/// </summary>
	public class AppearanceConverter {
		public static void ConvertToAppearance(ViewStyle style, AppearanceObject appearance) {
			DevExpress.ZenmeRix.Controls.XtraTreeList.ViewInfo.AppearanceConverter.ConvertAppearance(style, appearance);
		}
	}
	/// <summary>
	/// How a multi-editor row splits its cells: a line, a string, or nothing.
	/// </summary>
	public class SeparatorInfo {
		public SeparatorKind SeparatorKind = SeparatorKind.None;
		/// <summary>
		/// The constructor never sets this, so it stays 0 unless a caller assigns it.
		/// </summary>
		public int SeparatorWidth;
		public string SeparatorString = string.Empty;
		public SeparatorInfo(BaseRow row) {
			MultiEditorRow multi = row as MultiEditorRow;
			// Rows other than multi-editor rows keep no separator and an empty string.
			if(multi == null) return;
			SeparatorKind = multi.SeparatorKind;
			SeparatorString = multi.SeparatorString;
		}
	}
	/// <summary>
	/// The grid's layout: a header panel on the left, then one value column per visible record;
	/// rows top to bottom.
	/// </summary>
	public class BaseViewInfo {
		VGridControlBase grid;
		/// <summary>
		/// Owned by this view info and released in VGridControlBase.Dispose.
		/// </summary>
		VGridResourceCache rc = new VGridResourceCache();
		List<BaseRowViewInfo> rowsViewInfo = new List<BaseRowViewInfo>();
		/// <summary>
		/// When set, layout starts at record 0 and lays out every record, whatever the width.
		/// </summary>
		public bool isPrinting;
		public Rectangle ViewRect;
		public int VisibleValuesCount;
		public BaseViewInfo(VGridControlBase grid) { this.grid = grid; }
		public VGridControlBase Grid { get { return grid; } }
		public VGridResourceCache RC { get { return rc; } }
		public Graphics Graphics { get { return rc.Graphics; } }
		public VGridAppearanceCollection PaintAppearance { get { return grid.Appearance; } }
		public List<BaseRowViewInfo> RowsViewInfo { get { return rowsViewInfo; } }
		public int HeaderWidth { get { return grid.RowHeaderWidth; } }
		public int RecordWidth { get { return grid.RecordWidth; } }
		public static Size CalcTextSize(AppearanceObject app, Graphics g, string s, int width) {
			// A null appearance uses the default font, a null string is measured as empty, and a
			// positive width wraps the text at that width. Size.Ceiling rounds up, so 40.2 by 13.1
			// becomes 41 by 14.
			Font font = app == null ? AppearanceObject.DefaultFont : app.GetFont();
			SizeF size = width > 0 ? g.MeasureString(s ?? string.Empty, font, width) : g.MeasureString(s ?? string.Empty, font);
			return Size.Ceiling(size);
		}
		public virtual void CalcViewInfo(Rectangle bounds) {
			// Resources are checked before anything reads line widths or fonts from them.
			rc.CheckUpdate(grid);
			ViewRect = bounds;
			// Row layouts are rebuilt from scratch on every call; entries from earlier passes are
			// discarded.
			rowsViewInfo.Clear();
			int first = isPrinting ? 0 : grid.LeftVisibleRecord;
			int fit = Math.Max(1, (bounds.Width - HeaderWidth - rc.VertLineWidth) / (RecordWidth + rc.VertLineWidth));
			// Capped by the records left from the first visible one: 5 records starting at 4 show
			// 1, and no records show 0.
			VisibleValuesCount = Math.Max(0, isPrinting ? grid.RecordCount : Math.Min(fit, grid.RecordCount - first));
			// Every row gets one height: the taller of the header and value text heights, plus 4
			// pixels and the horizontal line below.
			int rowHeight = Math.Max(rc.CalcMinHeight(PaintAppearance.RowHeaderPanel), rc.CalcMinHeight(PaintAppearance.RecordValue)) + 4 + rc.HorzLineWidth;
			int y = bounds.Y;
			for(int i = 0; i < grid.Rows.Count; i++) {
				BaseRow row = grid.Rows[i];
				BaseRowViewInfo ri = row.CreateViewInfo();
				// The next row, or null for the last row, tells the row whether to add horizontal
				// lines under its values.
				ri.CalcRowViewInfo(this, new Rectangle(bounds.X, y, bounds.Width, rowHeight), i + 1 < grid.Rows.Count ? grid.Rows[i + 1] : null);
				rowsViewInfo.Add(ri);
				y += rowHeight;
			}
		}
		public virtual Rectangle GetValueRect(int index, BaseRowViewInfo ri) {
			return new Rectangle(ri.ValuesRect.X + index * (RecordWidth + rc.VertLineWidth), ri.ValuesRect.Y, RecordWidth, ri.ValuesRect.Height);
		}
		public virtual VGridHitTest CalcHitInfo(Point pt) {
			VGridHitTest ht = new VGridHitTest(pt);
			// Empty marks a point outside every row; Row stays null in that case.
			ht.HitInfoType = HitInfoTypeEnum.Empty;
			foreach(BaseRowViewInfo ri in rowsViewInfo) {
				if(!ri.RowRect.Contains(pt)) continue;
				ht.Row = ri.Row;
				ht.HitInfoType = HitInfoTypeEnum.Row;
				// The first row containing the point decides. Points left of ValuesRect.X,
				// including the vertical line between header and values, go to the header test.
				return pt.X < ri.ValuesRect.X ? ri.CalcHeaderHitTest(pt, ht) : ri.CalcValuesHitTest(pt, ht);
			}
			return ht;
		}
	}
	public class BaseRowViewInfo {
		BaseRow row;
		EditorRowHeaderInfo headerInfo;
		public Rectangle RowRect, HeaderRect, ValuesRect;
		/// <summary>
		/// The grid lines of the value cells.
		/// </summary>
		public ArrayList LinesInfo = new ArrayList();
		public BaseRowViewInfo(BaseRow row) {
			this.row = row;
			// The header info comes from the row's factory, so a multi-editor row gets its own
			// header layout.
			headerInfo = row.CreateHeaderInfo();
		}
		public BaseRow Row { get { return row; } }
		public VGridControlBase Grid { get { return row.Grid; } }
		public EditorRowHeaderInfo HeaderInfo { get { return headerInfo; } }
		/// <summary>
		/// Read from the grid on every call, so it reflects scrolling done after the layout.
		/// </summary>
		public int FirstVisibleRecordIndex { get { return Grid.LeftVisibleRecord; } }
		public virtual void CalcRowViewInfo(BaseViewInfo vi, Rectangle bounds, BaseRow nextRow) {
			RowRect = bounds;
			LinesInfo.Clear();
			// The header leaves out the horizontal line at the bottom of the row.
			HeaderRect = new Rectangle(bounds.X, bounds.Y, vi.HeaderWidth, bounds.Height - vi.RC.HorzLineWidth);
			// Values start after the vertical line to the right of the header: with the row at X
			// 0, a 100-pixel header and a 1-pixel line put them at X 101.
			ValuesRect = Rectangle.FromLTRB(HeaderRect.Right + vi.RC.VertLineWidth, bounds.Y, bounds.Right, HeaderRect.Bottom);
			headerInfo.CalcHeaderInfo(vi, HeaderRect);
			CalcValuesInfo(vi, nextRow);
		}
		/// <summary>
		/// A base row has no value cells; the two hit tests below also return ht unchanged.
		/// </summary>
		protected virtual void CalcValuesInfo(BaseViewInfo vi, BaseRow nextRow) { }
		protected internal virtual VGridHitTest CalcHeaderHitTest(Point pt, VGridHitTest ht) { return ht; }
		protected internal virtual VGridHitTest CalcValuesHitTest(Point pt, VGridHitTest ht) { return ht; }
	}
	/// <summary>
	/// Layout of a row's values: one cell per visible record.
	/// </summary>
	public class EditorRowViewInfo : BaseRowViewInfo {
		List<RowValueInfo> valuesInfo = new List<RowValueInfo>();
		public EditorRowViewInfo(BaseRow row) : base(row) { }
		public List<RowValueInfo> ValuesInfo { get { return valuesInfo; } }
		public bool CanResized { get { return (Row.Options & RowOptions.CanResized) != 0; } }
		protected override void CalcValuesInfo(BaseViewInfo vi, BaseRow nextRow) {
			ValuesInfo.Clear();
			for(int i = 0; i < vi.VisibleValuesCount; i++) {
				Rectangle r = vi.GetValueRect(i, this);
				// The record index is the first visible record plus i, or just i when printing,
				// matching the start CalcViewInfo used; the cell index is always 0 for this row
				// type.
				ValuesInfo.Add(CalcRowValueInfo(Row.Properties, r, Point.Empty, vi, (vi.isPrinting ? 0 : FirstVisibleRecordIndex) + i, 0));
				AddRectValueLines(r, vi, i == 0, i == vi.VisibleValuesCount - 1, nextRow);
			}
		}
		protected RowValueInfo CalcRowValueInfo(RowProperties props, Rectangle r, Point offset, BaseViewInfo vi, int recordIndex, int cellIndex) {
			RowValueInfo rv = new RowValueInfo();
			rv.Row = Row;
			rv.RowCellIndex = cellIndex;
			rv.RecordIndex = recordIndex;
			rv.RowViewInfo = this;
			// The offset moves the stored bounds, which the editor view info then reuses.
			r.Offset(offset);
			rv.Bounds = r;
			// Focus is decided before the appearance list is built, because that list depends on
			// it.
			rv.Focused = IsRowCellFocused(rv);
			RepositoryItem item = props == null ? null : props.RowEdit;
			// A cell without an editor gets a plain BaseEditViewInfo, so Bounds and EditValue can
			// still be set on it.
			rv.EditorViewInfo = item == null ? new BaseEditViewInfo(null) : DevExpress.ZenmeRix.Controls.XtraEditors.Registrator.EditorRegistrationInfo.Default.CreateViewInfo(item);
			rv.EditorViewInfo.Bounds = r;
			rv.EditorViewInfo.EditValue = GetRowCellValue(rv);
			AppearanceHelper.Combine(rv.Style, GetRowValueAppearanceList(vi, rv));
			return rv;
		}
		/// <summary>
		/// A line right of each cell and one under it; the first cell also gets the line between
		/// header and values; the last row's bottom line is the band border.
		/// </summary>
		protected void AddRectValueLines(Rectangle bounds, BaseViewInfo vi, bool first, bool last, BaseRow nextRow) {
			// With both line widths 1 and a cell at X 101, 100 wide and 20 high: the first cell
			// adds a line at X 100, and every cell adds one at X 201, each 21 high to meet the
			// line below. When a next row exists, the bottom line is 101 wide, or 100 for the last
			// cell. Zero line widths add nothing.
			int vert = vi.RC.VertLineWidth, horz = vi.RC.HorzLineWidth;
			if(first && vert > 0) LinesInfo.Add(new Rectangle(bounds.X - vert, bounds.Y, vert, bounds.Height + horz));
			if(vert > 0) LinesInfo.Add(new Rectangle(bounds.Right, bounds.Y, vert, bounds.Height + horz));
			if(nextRow != null && horz > 0) LinesInfo.Add(new Rectangle(bounds.X, bounds.Bottom, bounds.Width + (last ? 0 : vert), horz));
		}
		protected virtual AppearanceObject[] GetRowValueAppearanceList(BaseViewInfo vi, RowValueInfo rv) { return GetRowValueAppearanceListCore(vi, rv); }
		/// <summary>
		/// Highest priority first: disabled or focused, then the row's own, then the record value.
		/// </summary>
		protected AppearanceObject[] GetRowValueAppearanceListCore(BaseViewInfo vi, RowValueInfo rv) {
			// Disabled wins over focused; with neither state, the list holds only two entries.
			AppearanceObject state = !Row.Enabled ? vi.PaintAppearance.DisabledRecordValue : rv.Focused ? vi.PaintAppearance.FocusedRecord : null;
			if(state == null) return new AppearanceObject[] { Row.Appearance, vi.PaintAppearance.RecordValue };
			return new AppearanceObject[] { state, Row.Appearance, vi.PaintAppearance.RecordValue };
		}
		protected bool IsRowCellDefaultValue(RowValueInfo rv) { return Grid.IsCellDefaultValue(Row, rv.RecordIndex, rv.RowCellIndex); }
		protected virtual bool IsRowCellFocused(RowValueInfo rv) {
			// All three must match: the grid's focused row, the absolute record index and the cell
			// index.
			return Grid.FocusedRow == Row && Grid.FocusedRecord == rv.RecordIndex && Grid.FocusedRecordCellIndex == rv.RowCellIndex;
		}
		/// <summary>
		/// Always reads cell 0 of the record through GetCellValue.
		/// </summary>
		protected virtual object GetRowCellValue(RowValueInfo rv) { return Grid.GetCellValue(Row, rv.RecordIndex); }
		protected virtual RowProperties GetRowProperties(RowValueInfo rv) { return rv.Properties; }
		protected internal override VGridHitTest CalcHeaderHitTest(Point pt, VGridHitTest ht) {
			// The first caption rectangle holding the point wins; if none holds it, the type stays
			// Row.
			foreach(RowCaptionInfo ci in HeaderInfo.CaptionsInfo) {
				if(!ci.CaptionRect.Contains(pt)) continue;
				ht.HitInfoType = HitInfoTypeEnum.HeaderCell;
				ht.CaptionInfo = ci;
				break;
			}
			return ht;
		}
		protected internal override VGridHitTest CalcValuesHitTest(Point pt, VGridHitTest ht) {
			// A point in the values area past the last record cell keeps the type Row and leaves
			// ValueInfo null.
			foreach(RowValueInfo rv in ValuesInfo) {
				if(!rv.Bounds.Contains(pt)) continue;
				ht.HitInfoType = HitInfoTypeEnum.ValueCell;
				ht.ValueInfo = rv;
				break;
			}
			return ht;
		}
	}
	/// <summary>
	/// Layout of a row's header: its caption cells.
	/// </summary>
	public class EditorRowHeaderInfo {
		BaseRow row;
		public Rectangle HeaderCellsRect;
		public bool DraftCalculation;
		public AppearanceObject Style = new AppearanceObject();
		public ArrayList CaptionsInfo = new ArrayList();
		public ArrayList LinesInfo = new ArrayList();
		public EditorRowHeaderInfo(BaseRow row) { this.row = row; }
		public BaseRow Row { get { return row; } }
		public VGridControlBase Grid { get { return row.Grid; } }
		/// <summary>
		/// Measured on demand with the grid's resource Graphics, so the row must belong to a grid.
		/// </summary>
		internal float CaptionsWidth { get { return GetCaptionsWidth(); } }
		public virtual void CalcHeaderInfo(BaseViewInfo vi, Rectangle headerCellsRect) {
			HeaderCellsRect = headerCellsRect;
			CaptionsInfo.Clear();
			LinesInfo.Clear();
			// The header's own style ignores focus (useFocused is false), while the captions use
			// the focused style.
			AppearanceHelper.Combine(Style, GetRowHeaderAppearanceList(vi, false, Row.Properties));
			CalcRowCaptionsInfo(vi);
		}
		protected virtual float GetCaptionsWidth() { return GetCaptionWidth(Grid.ViewInfo.RC.Graphics, Row.Properties); }
		protected virtual void CalcRowCaptionsInfo(BaseViewInfo vi) {
			// A plain row has one caption spanning the whole header area, followed by a line at
			// its right edge.
			CaptionsInfo.Add(CalcCaptionInfo(Row.Properties, HeaderCellsRect, vi));
			AddRightVertLine(HeaderCellsRect, vi);
		}
		protected int GetCaptionWidth(Graphics g, RowProperties properties) { return GetTextWidth(g, properties == null ? string.Empty : properties.Caption); }
		/// <summary>
		/// A width of 0 means no wrapping, so the result is the single-line width of the caption in
		/// Style's font.
		/// </summary>
		protected virtual int GetTextWidth(Graphics graphics, string caption) { return BaseViewInfo.CalcTextSize(Style, graphics, caption, 0).Width; }
		protected RowCaptionInfo CalcCaptionInfo(RowProperties properties, Rectangle r, BaseViewInfo vi) {
			RowCaptionInfo ci = new RowCaptionInfo();
			ci.Row = Row;
			ci.Caption = properties == null ? string.Empty : properties.Caption;
			ci.CaptionRect = r;
			// The text is inset 2 pixels on each side, so a 100-pixel cell leaves 96 for text.
			ci.CaptionTextRect = Rectangle.Inflate(r, -2, 0);
			// A caption counts as focused whenever its row is the focused row, whatever record is
			// focused.
			ci.Focused = Grid.FocusedRow == Row;
			CalcCaptionAppearance(ci, vi, properties);
			return ci;
		}
		protected virtual void CalcCaptionAppearance(RowCaptionInfo captionInfo, BaseViewInfo vi, RowProperties properties) {
			AppearanceHelper.Combine(captionInfo.Style, GetRowHeaderAppearanceList(vi, true, properties));
		}
		protected void AddRightVertLine(Rectangle r, BaseViewInfo vi) {
			// No line is added when vertical lines have zero width.
			if(vi.RC.VertLineWidth > 0) LinesInfo.Add(new Rectangle(r.Right, r.Top, vi.RC.VertLineWidth, r.Height));
		}
		/// <summary>
		/// Highest priority first: the focused (when asked) or disabled row, the row's own, the header panel.
		/// </summary>
		protected AppearanceObject[] GetRowHeaderAppearanceList(BaseViewInfo vi, bool useFocused, RowProperties properties) {
			// Disabled wins over focused, and focus counts only when useFocused is set.
			AppearanceObject state = !Row.Enabled ? vi.PaintAppearance.DisabledRow : useFocused && Grid.FocusedRow == Row ? vi.PaintAppearance.FocusedRow : null;
			if(state == null) return new AppearanceObject[] { Row.Appearance, vi.PaintAppearance.RowHeaderPanel };
			return new AppearanceObject[] { state, Row.Appearance, vi.PaintAppearance.RowHeaderPanel };
		}
	}
}
