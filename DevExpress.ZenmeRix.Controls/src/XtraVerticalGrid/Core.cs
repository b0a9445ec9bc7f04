/*
 * Defines the vertical grid's row model and the argument types of its events. A BaseRow holds a
 * RowProperties that names its bound field, caption and editor. A MultiEditorRow instead holds
 * several MultiEditorRowProperties, each linked back to the row when it is added to the row's
 * collection. Rows also act as factories for the header and value layout objects that the grid's
 * view info builds. VGridScrollStylesController broadcasts back-color changes to registered
 * listeners, and RowOperation is the callback the grid applies to each row in turn. The event
 * argument classes carry the row, record and cell concerned, and handlers pass answers back
 * through their settable members.
 */
using System;
using System.Collections;
using System.Drawing;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.ZenmeRix.Controls.Utils.Drawing;
using DevExpress.ZenmeRix.Controls.XtraEditors.Repository;
using DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Rows;
using DevExpress.ZenmeRix.Controls.XtraVerticalGrid.ViewInfo;

namespace DevExpress.ZenmeRix.Controls.XtraVerticalGrid {
	/// <summary>
	/// The scroll bars' look; listeners hear of each change.
	/// </summary>
	public class VGridScrollStylesController {
		/// <summary>
		/// Color.Empty stands for no color set; assigning the current value again notifies nobody.
		/// </summary>
		Color backColor = Color.Empty;
		/// <summary>
		/// Listeners are kept in registration order; a listener added twice is called twice, and
		/// Remove drops only its first entry.
		/// </summary>
		ArrayList listeners = new ArrayList();
		public Color BackColor { get { return backColor; } set { if(backColor == value) return; backColor = value; OnChanged(); } }
		public void AddListener(IScrollStyleChangeListener listener) { listeners.Add(listener); }
		public void RemoveListener(IScrollStyleChangeListener listener) { listeners.Remove(listener); }
		/// <summary>
		/// Each listener receives the controller itself, so it can read the new BackColor from it.
		/// </summary>
		void OnChanged() { foreach(IScrollStyleChangeListener listener in listeners) listener.OnScrollStyleChanged(this); }
	}
}
namespace DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Rows {
	/// <summary>
	/// What a row cell shows: the bound field, its caption and its editor.
	/// </summary>
	public class RowProperties {
		/// <summary>
		/// Both start empty, never null; GetCellValue treats an empty field name as an unbound cell
		/// and returns null for it.
		/// </summary>
		string fieldName = string.Empty, caption = string.Empty;
		RepositoryItem rowEdit;
		bool readOnly;
		public string FieldName { get { return fieldName; } set { fieldName = value; } }
		public string Caption { get { return caption; } set { caption = value; } }
		public RepositoryItem RowEdit { get { return rowEdit; } set { rowEdit = value; } }
		public bool ReadOnly { get { return readOnly; } set { readOnly = value; } }
		/// <summary>
		/// Defaults to ReadOnly; derived properties can override it to paint as read-only on a
		/// different rule.
		/// </summary>
		public virtual bool DrawReadOnly { get { return ReadOnly; } }
	}
	/// <summary>
	/// A row of the vertical grid.
	/// </summary>
	public class BaseRow {
		/// <summary>
		/// Null for a MultiEditorRow, which passes null to this constructor and serves Properties
		/// from its own collection.
		/// </summary>
		RowProperties properties;
		/// <summary>
		/// Set by VGridRows.Add and cleared when the row is removed; the header and value layouts
		/// reach the grid through it, so a row outside a grid has none.
		/// </summary>
		internal VGridControlBase grid;
		string styleName = string.Empty;
		AppearanceObject appearance = new AppearanceObject();
		TreeButtonType treeButtonType = TreeButtonType.TreeViewButton;
		bool enabled = true;
		/// <summary>
		/// A new row allows every listed operation until Options is reassigned.
		/// </summary>
		RowOptions options = RowOptions.CanMoved | RowOptions.CanResized | RowOptions.CanSorted | RowOptions.CanFiltered | RowOptions.CanFocused
			| RowOptions.ShowInCustomizationForm | RowOptions.CanMovedToCustomizationForm | RowOptions.DblClickExpanding;
		public BaseRow() : this(new RowProperties()) { }
		public BaseRow(RowProperties properties) { this.properties = properties; }
		public virtual RowProperties Properties { get { return properties; } }
		public VGridControlBase Grid { get { return grid; } }
		/// <summary>
		/// A null assignment is stored as an empty string.
		/// </summary>
		public string StyleName { get { return styleName; } set { styleName = value ?? string.Empty; } }
		public AppearanceObject Appearance { get { return appearance; } }
		public TreeButtonType TreeButtonType { get { return treeButtonType; } set { treeButtonType = value; } }
		public bool Enabled { get { return enabled; } set { enabled = value; } }
		public RowOptions Options { get { return options; } set { options = value; } }
		/// <summary>
		/// Factories the layout calls once per row on each pass; MultiEditorRow overrides both so
		/// its header and values are laid out per cell.
		/// </summary>
		public virtual EditorRowHeaderInfo CreateHeaderInfo() { return new EditorRowHeaderInfo(this); }
		public virtual BaseRowViewInfo CreateViewInfo() { return new EditorRowViewInfo(this); }
	}
	/// <summary>
	/// One of the cells of a multi-editor row: Width sizes its caption, CellWidth its values.
	/// </summary>
	public class MultiEditorRowProperties : RowProperties {
		/// <summary>
		/// The owning row, set by MultiEditorRowPropertiesCollection.Add.
		/// </summary>
		internal MultiEditorRow sink;
		int width = 100, cellWidth = 100;
		/// <summary>
		/// Both widths are clamped to at least 1, so a row with cells never has widths summing to
		/// zero when RectScaleScroller divides by their total; e.g. assigning 0 or -5 stores 1.
		/// </summary>
		public int Width { get { return width; } set { width = Math.Max(1, value); } }
		public int CellWidth { get { return cellWidth; } set { cellWidth = Math.Max(1, value); } }
		public MultiEditorRow Row { get { return sink; } }
		/// <summary>
		/// Stores a width found by the layout (best fit).
		/// </summary>
		internal void SetWidth(int value) { width = Math.Max(1, value); }
	}
	/// <summary>
	/// The cells of one multi-editor row in display order; index 0 also serves as the row's
	/// Properties.
	/// </summary>
	public class MultiEditorRowPropertiesCollection : CollectionBase {
		MultiEditorRow row;
		public MultiEditorRowPropertiesCollection(MultiEditorRow row) { this.row = row; }
		public MultiEditorRowProperties this[int index] { get { return (MultiEditorRowProperties)List[index]; } }
		public int Add(MultiEditorRowProperties properties) {
			// Adding a cell links it to this row, replacing any earlier owner.
			properties.sink = row;
			return List.Add(properties);
		}
	}
	/// <summary>
	/// A row showing several editors side by side, split by separators.
	/// </summary>
	public class MultiEditorRow : BaseRow {
		MultiEditorRowPropertiesCollection propertiesCollection;
		SeparatorKind separatorKind = SeparatorKind.VertLine;
		string separatorString = string.Empty;
		/// <summary>
		/// Passes null to the base because its properties live in the collection instead.
		/// </summary>
		public MultiEditorRow() : base(null) { propertiesCollection = new MultiEditorRowPropertiesCollection(this); }
		public MultiEditorRowPropertiesCollection PropertiesCollection { get { return propertiesCollection; } }
		public int RowPropertiesCount { get { return propertiesCollection.Count; } }
		/// <summary>
		/// The first cell stands for the whole row, or null while the row has no cells, so callers
		/// of Properties must allow for null.
		/// </summary>
		public override RowProperties Properties { get { return RowPropertiesCount == 0 ? null : propertiesCollection[0]; } }
		public SeparatorKind SeparatorKind { get { return separatorKind; } set { separatorKind = value; } }
		/// <summary>
		/// A null assignment is stored as an empty string.
		/// </summary>
		public string SeparatorString { get { return separatorString; } set { separatorString = value ?? string.Empty; } }
		public override EditorRowHeaderInfo CreateHeaderInfo() { return new MultiEditorRowHeaderInfo(this); }
		public override BaseRowViewInfo CreateViewInfo() { return new MultiEditorRowViewInfo(this); }
	}
	/// <summary>
	/// Work done on each row of a grid (VGridControlBase.DoRowOperation).
	/// </summary>
	public abstract class RowOperation {
		/// <summary>
		/// Called once for each row, in the order of Rows, by DoRowOperation.
		/// </summary>
		public abstract void Execute(BaseRow row);
	}
}
namespace DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Blending {
	/// <summary>
	/// Serialize starts true, so an item counts as to be saved unless a handler sets it false.
	/// </summary>
	public class CheckSerializeEventArgs : EventArgs {
		object item;
		bool serialize = true;
		public CheckSerializeEventArgs(object item) { this.item = item; }
		public object Item { get { return item; } }
		public bool Serialize { get { return serialize; } set { serialize = value; } }
	}
}
namespace DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Events {
	/// <summary>
	/// Base for the row events; the row is fixed at construction.
	/// </summary>
	public class RowEventArgs : EventArgs {
		BaseRow row;
		public RowEventArgs(BaseRow row) { this.row = row; }
		public BaseRow Row { get { return row; } }
	}
	public class RecordIndexEventArgs : EventArgs {
		int recordIndex;
		public RecordIndexEventArgs(int recordIndex) { this.recordIndex = recordIndex; }
		public int RecordIndex { get { return recordIndex; } }
	}
	/// <summary>
	/// RecordIndex picks the record, and CellIndex picks the cell within a multi-editor row; the
	/// grid passes 0 for single-cell reads.
	/// </summary>
	public class RowCellEventArgs : RowEventArgs {
		int recordIndex, cellIndex;
		public RowCellEventArgs(BaseRow row, int recordIndex, int cellIndex) : base(row) {
			this.recordIndex = recordIndex;
			this.cellIndex = cellIndex;
		}
		public int RecordIndex { get { return recordIndex; } }
		public int CellIndex { get { return cellIndex; } }
	}
	public class CellValueChangedEventArgs : RowCellEventArgs {
		object value;
		public CellValueChangedEventArgs(BaseRow row, int recordIndex, int cellIndex, object value) : base(row, recordIndex, cellIndex) { this.value = value; }
		public object Value { get { return value; } }
	}
	/// <summary>
	/// One class serves both directions, told apart by IsGetData; Value can be replaced by the
	/// handler.
	/// </summary>
	public class CustomDataEventArgs : RowEventArgs {
		int listSourceRow;
		bool isGetData;
		object value;
		public CustomDataEventArgs(BaseRow row, int listSourceRow, bool isGetData, object value) : base(row) {
			this.listSourceRow = listSourceRow;
			this.isGetData = isGetData;
			this.value = value;
		}
		public int ListSourceRowIndex { get { return listSourceRow; } }
		public bool IsGetData { get { return isGetData; } }
		public object Value { get { return value; } set { this.value = value; } }
	}
	/// <summary>
	/// Lets a handler paint a part of a row in place of the grid.
	/// </summary>
	public class CustomDrawRowEventArgs : RowEventArgs {
		GraphicsCache cache;
		Rectangle bounds;
		AppearanceObject appearance;
		bool handled;
		public CustomDrawRowEventArgs(GraphicsCache cache, Rectangle bounds, AppearanceObject appearance, BaseRow row) : base(row) {
			this.cache = cache;
			this.bounds = bounds;
			this.appearance = appearance;
		}
		public GraphicsCache Cache { get { return cache; } }
		public Graphics Graphics { get { return cache.Graphics; } }
		public Rectangle Bounds { get { return bounds; } }
		public AppearanceObject Appearance { get { return appearance; } }
		public bool Handled { get { return handled; } set { handled = value; } }
	}
	/// <summary>
	/// The header cell, indent, separator and tree button variants differ only in type; the value
	/// cell variant also carries a record index.
	/// </summary>
	public class CustomDrawRowHeaderCellEventArgs : CustomDrawRowEventArgs {
		public CustomDrawRowHeaderCellEventArgs(GraphicsCache cache, Rectangle bounds, AppearanceObject appearance, BaseRow row) : base(cache, bounds, appearance, row) { }
	}
	public class CustomDrawRowHeaderIndentEventArgs : CustomDrawRowEventArgs {
		public CustomDrawRowHeaderIndentEventArgs(GraphicsCache cache, Rectangle bounds, AppearanceObject appearance, BaseRow row) : base(cache, bounds, appearance, row) { }
	}
	public class CustomDrawRowValueCellEventArgs : CustomDrawRowEventArgs {
		int recordIndex;
		public CustomDrawRowValueCellEventArgs(GraphicsCache cache, Rectangle bounds, AppearanceObject appearance, BaseRow row, int recordIndex) : base(cache, bounds, appearance, row) { this.recordIndex = recordIndex; }
		public int RecordIndex { get { return recordIndex; } }
	}
	public class CustomDrawSeparatorEventArgs : CustomDrawRowEventArgs {
		public CustomDrawSeparatorEventArgs(GraphicsCache cache, Rectangle bounds, AppearanceObject appearance, BaseRow row) : base(cache, bounds, appearance, row) { }
	}
	public class CustomDrawTreeButtonEventArgs : CustomDrawRowEventArgs {
		public CustomDrawTreeButtonEventArgs(GraphicsCache cache, Rectangle bounds, AppearanceObject appearance, BaseRow row) : base(cache, bounds, appearance, row) { }
	}
	/// <summary>
	/// CanCreate here and CanDelete in the next class both start true, so the action proceeds
	/// unless a handler refuses it.
	/// </summary>
	public class CustomizationFormCreatingCategoryEventArgs : RowEventArgs {
		bool canCreate = true;
		public CustomizationFormCreatingCategoryEventArgs(BaseRow row) : base(row) { }
		public bool CanCreate { get { return canCreate; } set { canCreate = value; } }
	}
	public class CustomizationFormDeletingCategoryEventArgs : RowEventArgs {
		bool canDelete = true;
		public CustomizationFormDeletingCategoryEventArgs(BaseRow row) : base(row) { }
		public bool CanDelete { get { return canDelete; } set { canDelete = value; } }
	}
	/// <summary>
	/// Effect is settable so a handler can change the drag result; the location is in screen
	/// coordinates.
	/// </summary>
	public class DragRowEventArgs : RowEventArgs {
		Point screenLocation;
		RowDragEffect effect;
		public DragRowEventArgs(BaseRow row, Point screenLocation, RowDragEffect effect) : base(row) {
			this.screenLocation = screenLocation;
			this.effect = effect;
		}
		public Point ScreenLocation { get { return screenLocation; } }
		public RowDragEffect Effect { get { return effect; } set { effect = value; } }
	}
	public class StartDragRowEventArgs : DragRowEventArgs {
		RowDragSource source;
		public StartDragRowEventArgs(BaseRow row, Point screenLocation, RowDragEffect effect, RowDragSource source) : base(row, screenLocation, effect) { this.source = source; }
		public RowDragSource Source { get { return source; } }
	}
	public class EndDragRowEventArgs : DragRowEventArgs {
		bool canceled;
		public EndDragRowEventArgs(BaseRow row, Point screenLocation, RowDragEffect effect, bool canceled) : base(row, screenLocation, effect) { this.canceled = canceled; }
		public bool Canceled { get { return canceled; } }
	}
	/// <summary>
	/// The constructor takes the new row first and the old one second, the reverse of
	/// FocusedNodeChangedEventArgs in the tree list.
	/// </summary>
	public class FocusedRowChangedEventArgs : RowEventArgs {
		BaseRow oldRow;
		public FocusedRowChangedEventArgs(BaseRow row, BaseRow oldRow) : base(row) { this.oldRow = oldRow; }
		public BaseRow OldRow { get { return oldRow; } }
	}
	/// <summary>
	/// A handler assigns RepositoryItem to use a different editor; if it assigns nothing, the item
	/// passed to the constructor stands.
	/// </summary>
	public class GetCustomRowCellEditEventArgs : RowCellEventArgs {
		RepositoryItem repositoryItem;
		public GetCustomRowCellEditEventArgs(BaseRow row, int recordIndex, int cellIndex, RepositoryItem repositoryItem) : base(row, recordIndex, cellIndex) { this.repositoryItem = repositoryItem; }
		public RepositoryItem RepositoryItem { get { return repositoryItem; } set { repositoryItem = value; } }
	}
	/// <summary>
	/// Appearance has no setter, so a handler changes the style by modifying the object it is
	/// given.
	/// </summary>
	public class GetCustomRowCellStyleEventArgs : RowCellEventArgs {
		AppearanceObject appearance;
		public GetCustomRowCellStyleEventArgs(BaseRow row, int recordIndex, int cellIndex, AppearanceObject appearance) : base(row, recordIndex, cellIndex) { this.appearance = appearance; }
		public AppearanceObject Appearance { get { return appearance; } }
	}
	/// <summary>
	/// The constructor takes the new index first and the old one second.
	/// </summary>
	public class IndexChangedEventArgs : EventArgs {
		int newIndex, oldIndex;
		public IndexChangedEventArgs(int newIndex, int oldIndex) {
			this.newIndex = newIndex;
			this.oldIndex = oldIndex;
		}
		public int NewIndex { get { return newIndex; } }
		public int OldIndex { get { return oldIndex; } }
	}
	/// <summary>
	/// ErrorText can be replaced by a handler; the exception itself is read-only.
	/// </summary>
	public class InvalidRecordExceptionEventArgs : RecordIndexEventArgs {
		Exception exception;
		string errorText;
		public InvalidRecordExceptionEventArgs(Exception exception, string errorText, int recordIndex) : base(recordIndex) {
			this.exception = exception;
			this.errorText = errorText;
		}
		public Exception Exception { get { return exception; } }
		public string ErrorText { get { return errorText; } set { errorText = value; } }
	}
	public class RowChangedEventArgs : RowEventArgs {
		RowChangeTypeEnum changeType;
		public RowChangedEventArgs(BaseRow row, RowChangeTypeEnum changeType) : base(row) { this.changeType = changeType; }
		public RowChangeTypeEnum ChangeType { get { return changeType; } }
	}
	/// <summary>
	/// CanChange starts true and PropertyValue is settable, so a handler can veto the pending
	/// change or alter its value.
	/// </summary>
	public class RowChangingEventArgs : RowChangedEventArgs {
		object propertyValue;
		bool canChange = true;
		public RowChangingEventArgs(BaseRow row, RowChangeTypeEnum changeType, object propertyValue) : base(row, changeType) { this.propertyValue = propertyValue; }
		public object PropertyValue { get { return propertyValue; } set { propertyValue = value; } }
		public bool CanChange { get { return canChange; } set { canChange = value; } }
	}
	/// <summary>
	/// Valid starts true and ErrorText empty, so a record passes unless a handler marks it invalid.
	/// </summary>
	public class ValidateRecordEventArgs : RecordIndexEventArgs {
		bool valid = true;
		string errorText = string.Empty;
		public ValidateRecordEventArgs(int recordIndex) : base(recordIndex) { }
		public bool Valid { get { return valid; } set { valid = value; } }
		public string ErrorText { get { return errorText; } set { errorText = value; } }
	}
}
