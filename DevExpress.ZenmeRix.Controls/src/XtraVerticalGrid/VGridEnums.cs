/*
 * Collects the enumerations shared by the vertical grid: hit-test areas, layout styles, row change
 * kinds, drag effects and sources, scroll visibility, button display modes, summary types, tree
 * button styles and the grid's interaction states. It also declares a listener interface for
 * scroll style changes. The two enums for horizontal and vertical scroll needs are internal; the
 * rest are public.
 */
using System;
using DevExpress.ZenmeRix.Controls.Utils;
namespace DevExpress.ZenmeRix.Controls.XtraVerticalGrid {
	internal enum HScrollNeeding { Yes, No, CanBe };
	public enum HitInfoTypeEnum { 
		None,
		Empty,
		Row,
		HeaderCell,
		MultiEditorCellSeparator,
		ExpandButton,
		HeaderCellImage,
		HeaderCellSortShape,
		HeaderCellFilterButton,
		ValueCell,
		Border,
		CustomizationForm,
		OutLeftSide,
		OutRightSide,
		OutTopSide,
		OutBottomSide,
		HeaderSeparator,
		RowEdge, RecordValueEdge, BandEdge,
		HorzScrollBar, VertScrollBar,
		GripPlace
	}
	/// <summary>
	/// Implementers receive the VGridScrollStylesController whose style changed as the only
	/// argument.
	/// </summary>
	public interface IScrollStyleChangeListener {
		void OnScrollStyleChanged(VGridScrollStylesController styleController);
	}
	public enum LayoutViewStyle { BandsView, SingleRecordView, MultiRecordView }
	/// <summary>
	/// Members carry implicit values in declaration order, so inserting one shifts the numeric
	/// value of every later member, which matters wherever these values are stored or compared as
	/// integers.
	/// </summary>
	public enum RowChangeTypeEnum { Add, Delete, Move, RowAssigned, Index, Expanded, Options, StyleName, Visible, Height, 
		MaxCaptionLineCount, Tag, Value, FormatType, Format, Caption, FieldName, SummaryFooter, SummaryFooterStrFormat, SeparatorString, 
		SeparatorKind, ImageIndex, RowEdit, Width, CellWidth, FormatString, SortOrder, Name,
		ReadOnly, Enabled, TabStop, PropertiesAdded, PropertiesDeleted, PropertiesReplaced, 
		PropertiesCleared, PropertiesAssigned, UserProperty1, UserProperty2, UserProperty3, UserProperty4, UserProperty5, 
		UserProperty6, UserProperty7, UserProperty8, UserProperty9, UserProperty10, UnboundType 
	}
	public enum RowDragEffect { None, InsertBefore, MoveChild, MoveToEnd } 
	public enum RowDragSource { Control, CustomizationForm }
	public enum ScrollVisibility { Never, Auto, Both, Horizontal, Vertical }
	public enum ShowButtonModeEnum { ShowAlways, ShowForFocusedRow, ShowForFocusedCell, ShowForFocusedRecord, ShowOnlyInEditor }
	public enum SummaryItemType { None, Sum, Min, Max, Count, Average, Custom }
	public enum TreeButtonStyle { Default, TreeView, ExplorerBar }
	public enum TreeButtonType { TreeViewButton, ExplorerBarButton }
	#region VGridState
	public enum VGridState { 
		Regular, 
		Editing, 
		FocusedRowChanging, 
		RowDragging, 
		RowSizing, 
		MultiEditorRowCellSizing, 
		HeaderPanelSizing, 
		RecordSizing, 
		Disposed 
	}
	#endregion
	internal enum VScrollNeeding { Yes, No, CanBe }
}
