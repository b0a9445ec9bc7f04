/*
 * Holds the per-cell layout results of the vertical grid and a shared drawing resource cache.
 * RowCellInfo and its caption and value subclasses are plain field holders filled during row
 * layout; RowValueInfo resolves its properties through RowCellIndex for multi-editor rows.
 * VGridResourceCache keeps brushes, line widths, button and image sizes and a screen Graphics, and
 * recomputes them in CheckUpdate only while NeedsUpdate is set. VGridCellToolTipInfo identifies a
 * cell by row, record and cell object, with value equality.
 */
using System;
using System.Drawing;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Controls.XtraEditors.ViewInfo;
using DevExpress.ZenmeRix.Controls.XtraEditors.Repository;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.ZenmeRix.Controls.Utils.Drawing;
using DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Editors;
using DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Events;
using DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Rows;
using DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Painters;
using DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Utils;
using DevExpress.ZenmeRix.Controls.Data;
using DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Localization;
namespace DevExpress.ZenmeRix.Controls.XtraVerticalGrid.ViewInfo {
	#region RowCellInfo
	public class RowCellInfo {
		public BaseRow Row;
		/// <summary>
		/// Property index within a multi-editor row; RowValueInfo.Properties uses it to pick the
		/// entry from PropertiesCollection.
		/// </summary>
		public int RowCellIndex;
		public AppearanceObject Style;
		public RowCellInfo() : this(null, 0) {}
		public RowCellInfo(BaseRow row, int rowCellIndex) { 
			Row = row;
			RowCellIndex = rowCellIndex;
			Style = new AppearanceObject();
		}
	}
	#endregion
	#region RowCaptionInfo
	public class RowCaptionInfo : RowCellInfo {
		public Rectangle CaptionRect;
		public Rectangle CaptionTextRect;
		public Rectangle FilterButtonRect;
		public Rectangle SortShapeRect;
		public Rectangle ImageRect;
		public Rectangle FocusRect;
		public bool Focused;
		public bool Pressed;
		public bool HotTrack;
		public int ImageIndex;
		public string Caption;
		public RowCaptionInfo() : base() {
			CaptionRect = CaptionTextRect = FilterButtonRect = SortShapeRect = ImageRect = FocusRect = Rectangle.Empty;
			Focused = Pressed = HotTrack = false;
			ImageIndex = -1;
			Caption = string.Empty;
		}
	}
	#endregion
	#region RowValueInfo
	public class RowValueInfo : RowCellInfo {
		public BaseEditViewInfo EditorViewInfo;
		public bool Focused, DrawFocusFrame;
		public int RecordIndex;
		public Rectangle Bounds;
		public BaseRowViewInfo RowViewInfo;
		/// <summary>
		/// Dereferences EditorViewInfo, which the constructor leaves null, so it can only be read
		/// after an editor view info is attached.
		/// </summary>
		public RepositoryItem Item { get { return EditorViewInfo.Item; } }
		public RowValueInfo() {
			EditorViewInfo = null;
			Focused = DrawFocusFrame = false;
			RecordIndex = -1;
			Bounds = Rectangle.Empty;
			RowViewInfo = null;
		}
		/// <summary>
		/// For a MultiEditorRow, returns the property at RowCellIndex; for any other row, returns
		/// the row's single Properties.
		/// </summary>
		public RowProperties Properties {
			get {
				if(Row is MultiEditorRow)
					return ((MultiEditorRow)Row).PropertiesCollection[RowCellIndex];
				return Row.Properties;
			}
		}
		public bool IsValidErrorIconText { get { 
			return EditorViewInfo.ErrorIconText != null && EditorViewInfo.ErrorIconText.Length > 0;
		} }
	}
	#endregion
	#region VGridResourceCache
	public class VGridResourceCache : IDisposable {
		/// <summary>
		/// Starts true so the first CheckUpdate builds everything; setting it back to true makes
		/// the next CheckUpdate rebuild.
		/// </summary>
		public bool NeedsUpdate = true;
		public Brush RowHorzLineBrush = null, RowVertLineBrush = null, CategoryHorzLineBrush = null, CategoryVertLineBrush = null, BandBorderBrush = null;
		/// <summary>
		/// Created for the desktop window handle (IntPtr.Zero) so text can be measured without a
		/// control, and released in Dispose.
		/// </summary>
		public Graphics Graphics = Graphics.FromHwnd(IntPtr.Zero);
		public int HorzLineWidth = 0, VertLineWidth = 0;
		public int separatorWidth = 0;
		public Size imageSize = Size.Empty, treeButSize = Size.Empty;
		/// <summary>
		/// These fields are static, so the explorer button sizes are shared by every cache and
		/// overwritten by whichever grid updates last.
		/// </summary>
		public static Size explButCollapse, explButExpand;
		VGridScrollStylesController scrollStyles;
		public virtual void Dispose() {
			if(Graphics != null) {
				Graphics.Dispose();
				Graphics = null;
			}
			DestroyBrushes();
		}
		void DestroyBrushes() {
			if(RowHorzLineBrush == null) return;
			RowHorzLineBrush.Dispose();
			RowVertLineBrush.Dispose();
			CategoryHorzLineBrush.Dispose();
			CategoryVertLineBrush.Dispose();
			BandBorderBrush.Dispose();
			RowHorzLineBrush = RowVertLineBrush = CategoryHorzLineBrush = CategoryVertLineBrush = BandBorderBrush = null;
		}
		public Color ScrollBarColor { get { return scrollStyles.BackColor; } }
		/// <summary>
		/// Rebuilds brushes first, then sizes, then separator and tree button parameters, and
		/// finally stores the grid's scroll styles; ScrollBarColor needs this to have run once.
		/// </summary>
		public void CheckUpdate(VGridControlBase grid) {
			if(!NeedsUpdate) return;
			CreateBrushes(grid);
			CalcLayoutSizes(grid);
			CalcParamValues(grid);
			scrollStyles = grid.ScrollsStyle;
			NeedsUpdate = false;
		}
		void CreateBrushes(VGridControlBase grid) {
			DestroyBrushes();
			RowHorzLineBrush = CreateLineBrush(grid.ViewInfo.PaintAppearance.HorzLine);
			RowVertLineBrush = CreateLineBrush(grid.ViewInfo.PaintAppearance.VertLine);
			CategoryHorzLineBrush = CreateLineBrush(grid.ViewInfo.PaintAppearance.Category.BorderColor);
			CategoryVertLineBrush = CreateLineBrush(grid.ViewInfo.PaintAppearance.Category.BorderColor);
			BandBorderBrush = CreateLineBrush(grid.ViewInfo.PaintAppearance.BandBorder);
		}
		/// <summary>
		/// When both colours are set, the brush is a 50 percent hatch of BackColor and BackColor2;
		/// when one is empty, the other is used as a solid colour.
		/// </summary>
		Brush CreateLineBrush(AppearanceObject lineStyle) {
			Color back = lineStyle.BackColor;
			if(back.IsEmpty) return CreateLineBrush(lineStyle.BackColor2);
			if(lineStyle.BackColor2.IsEmpty) return CreateLineBrush(lineStyle.BackColor);
			return new System.Drawing.Drawing2D.HatchBrush(System.Drawing.Drawing2D.HatchStyle.Percent50, lineStyle.BackColor, lineStyle.BackColor2);
		}
		Brush CreateLineBrush(Color color) {
			return new SolidBrush(color);
		}
		void CalcLayoutSizes(VGridControlBase grid) {
			HorzLineWidth = grid.OptionsView.ShowHorzLines ? 1 : 0;
			VertLineWidth = grid.OptionsView.ShowVertLines ? 1 : 0;
			imageSize = ImageCollection.GetImageListSize(grid.ImageList);
			explButCollapse = grid.Painter.PaintStyle.ExplorerButtonExpandSize;
			explButExpand = grid.Painter.PaintStyle.ExplorerButtonCollapseSize;
		}
		void CalcParamValues(VGridControlBase grid) {
			PaintStyleParams prm = grid.PaintStyleParams;
			// The tree button size is the minimum bounds the open/close button painter reports for
			// the style's client size in the normal state.
			treeButSize = grid.Painter.PaintStyle.OpenCloseButtonPainter.CalcObjectMinBounds(
				new OpenCloseButtonInfoArgs(null, new Rectangle(Point.Empty, prm.TreeButClientSize), 
				true, grid.ViewInfo.PaintAppearance.ExpandButton, ObjectState.Normal)
			).Size;
			separatorWidth = prm.SeparatorWidth;
		}
		internal int CalcMinHeight(AppearanceObject style) {
			if(style == null) return 0;
			// Measures the height of the sample text "Wg", which has both a capital and a
			// descender, in the given appearance; a null style gives 0.
			int result = BaseViewInfo.CalcTextSize(style, Graphics, "Wg", 0).Height;
			return result;
		}
		/// <summary>
		/// Explorer bar buttons use the taller of the two explorer button sizes; all other rows use
		/// the tree button height.
		/// </summary>
		public virtual int GetExpandCollapseButtonHeight(BaseRow row) {
			if(row.TreeButtonType == TreeButtonType.ExplorerBarButton)
				return Math.Max(explButCollapse.Height, explButExpand.Height);
			return treeButSize.Height;
		}
	}
	#endregion
	#region VGridCellToolTipInfo
	public class VGridCellToolTipInfo {
		int record;
		BaseRow row;
		object cellObject;
		public VGridCellToolTipInfo(int record, BaseRow row, object cellObject) {
			this.row = row;
			this.record = record;
			this.cellObject = cellObject;
		}
		public BaseRow Row { get { return row; } }
		public int Record { get { return record; } }
		public object CellObject { get { return cellObject; } }
		public override bool Equals(object obj) {
			VGridCellToolTipInfo info = obj as VGridCellToolTipInfo;
			if(info == null) return false;
			// Rows match by reference, records by value and cell objects through object.Equals, so
			// two null cell objects count as equal.
			return object.ReferenceEquals(info.Row, Row) && info.Record == Record && object.Equals(info.CellObject, CellObject);
		}
		public override int GetHashCode() {
			// Hashes a string built from the same three parts that Equals compares, using 0 for a
			// null row or cell object, so equal infos hash alike.
			return string.Format("{0},{1},{2}", Record, Row == null ? 0 : Row.GetHashCode(), CellObject == null ? 0 : CellObject.GetHashCode()).GetHashCode();
		}
	}
	#endregion
}
