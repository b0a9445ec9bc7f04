/*
 * Shows the main GridView's data in a WinForms DataGridView that the GridControl creates inside
 * itself on first use. Populate rebuilds that grid's columns from the view's visible columns and
 * its rows from the data source. The data source is an IList whose items are read and written by
 * property name, and each row handle equals both the list index and the DataGridView row index.
 * Cell edits are committed at once and written back to the item, and the current cell and
 * FocusedRowHandle are kept in step both ways. Init counters on the grid and the view, and the
 * view's update counter, hold Populate back until they reach zero. A populating flag keeps the
 * grid's own events from echoing back during rebuilds.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.ZenmeRix.Controls.XtraEditors.Repository;
using DevExpress.ZenmeRix.Controls.XtraGrid.Columns;
using DevExpress.ZenmeRix.Controls.XtraGrid.Views.Base;
using DevExpress.ZenmeRix.Controls.XtraGrid.Views.Grid;

namespace DevExpress.ZenmeRix.Controls.XtraGrid {
	public class ControlNavigator {
		string name = string.Empty;
		public string Name { get { return name; } set { name = value; } }
	}
	public class RepositoryItemCollection : CollectionBase {
		public RepositoryItem this[int index] { get { return (RepositoryItem)List[index]; } }
		public int Add(RepositoryItem item) { return List.Add(item); }
		/// <summary>
		/// Adds every item, duplicates included.
		/// </summary>
		public void AddRange(RepositoryItem[] items) { foreach(RepositoryItem item in items) Add(item); }
	}
	/// <summary>
	/// The grid shows its main grid view in a WinForms DataGridView: one row per item of the data
	/// source (an IList), one column per visible column of the view.
	/// </summary>
	public partial class GridControl : ISupportInitialize {
		ControlNavigator embeddedNavigator = new ControlNavigator();
		RepositoryItemCollection repositoryItems = new RepositoryItemCollection();
		DataGridView rowsGrid;
		/// <summary>
		/// The depth of nested BeginInit calls; while it is above zero the grid doesn't populate.
		/// </summary>
		int initCount;
		public ControlNavigator EmbeddedNavigator { get { return embeddedNavigator; } }
		public RepositoryItemCollection RepositoryItems { get { return repositoryItems; } }
		public void BeginInit() { initCount++; }
		/// <summary>
		/// Only the outermost EndInit repopulates, through OnDataSourceChanged.
		/// </summary>
		public void EndInit() { if(--initCount == 0) OnDataSourceChanged(); }
		internal bool IsInitializing { get { return initCount > 0; } }
		/// <summary>
		/// The rows the user sees and edits.
		/// </summary>
		internal DataGridView RowsGrid {
			get {
				// Created on first use and added to this control, which it fills. Users can't add
				// or delete rows, and one whole row is selected at a time.
				if(rowsGrid == null) {
					rowsGrid = new DataGridView();
					rowsGrid.Dock = DockStyle.Fill;
					rowsGrid.AllowUserToAddRows = false;
					rowsGrid.AllowUserToDeleteRows = false;
					rowsGrid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
					rowsGrid.MultiSelect = false;
					// The DataGridView covers this control, so double clicks on the rows are
					// passed on to the GridControl's own MouseDoubleClick handlers.
					rowsGrid.MouseDoubleClick += delegate(object sender, MouseEventArgs e) { OnMouseDoubleClick(e); };
					Controls.Add(rowsGrid);
				}
				return rowsGrid;
			}
		}
		partial void OnDataSourceChanged();
		partial void OnDataSourceChanged() {
			GridView view = MainView as GridView;
			// Only a GridView main view is refreshed, and not during the grid's initialization;
			// Populate checks the remaining conditions.
			if(view != null && !IsInitializing) view.Populate();
		}
	}
}
namespace DevExpress.ZenmeRix.Controls.XtraGrid.Columns {
	using DevExpress.ZenmeRix.Controls.XtraGrid.Views.Base;
	public class OptionsColumn {
		bool allowEdit = true;
		public bool AllowEdit { get { return allowEdit; } set { allowEdit = value; } }
	}
	public partial class GridColumn {
		string caption = string.Empty, fieldName = string.Empty, name = string.Empty;
		/// <summary>
		/// Columns start hidden, with no visible index and a width of 75; Populate shows only
		/// Visible ones.
		/// </summary>
		bool visible;
		int visibleIndex = -1, width = 75;
		AppearanceObject appearanceCell = new AppearanceObject();
		FormatInfo groupFormat = new FormatInfo();
		OptionsColumn optionsColumn = new OptionsColumn();
		RepositoryItem columnEdit;
		StringAlignment imageAlignment = StringAlignment.Near;
		public string Caption { get { return caption; } set { caption = value; } }
		/// <summary>
		/// Null becomes the empty string, which matches no property.
		/// </summary>
		public string FieldName { get { return fieldName; } set { fieldName = value ?? string.Empty; } }
		public string Name { get { return name; } set { name = value; } }
		public bool Visible { get { return visible; } set { visible = value; } }
		public int VisibleIndex { get { return visibleIndex; } set { visibleIndex = value; } }
		public int Width { get { return width; } set { width = value; } }
		public AppearanceObject AppearanceCell { get { return appearanceCell; } }
		public FormatInfo GroupFormat { get { return groupFormat; } }
		public OptionsColumn OptionsColumn { get { return optionsColumn; } }
		public RepositoryItem ColumnEdit { get { return columnEdit; } set { columnEdit = value; } }
		public StringAlignment ImageAlignment { get { return imageAlignment; } set { imageAlignment = value; } }
		internal void SetView(BaseView view) { this.view = view; }
	}
	public class GridColumnCollection : CollectionBase {
		GridView view;
		public GridColumnCollection(GridView view) { this.view = view; }
		public GridColumn this[int index] { get { return (GridColumn)List[index]; } }
		/// <summary>
		/// Returns the first column with exactly this field name, or null.
		/// </summary>
		public GridColumn this[string fieldName] {
			get {
				foreach(GridColumn column in List)
					if(column.FieldName == fieldName) return column;
				return null;
			}
		}
		/// <summary>
		/// Adding a column moves it into this view, replacing any earlier view.
		/// </summary>
		public int Add(GridColumn column) { column.SetView(view); return List.Add(column); }
		public void AddRange(GridColumn[] columns) { foreach(GridColumn column in columns) Add(column); }
	}
}
namespace DevExpress.ZenmeRix.Controls.XtraGrid.Views.Base {
	using DevExpress.ZenmeRix.Controls.XtraGrid.Columns;
	public class RowCellCustomDrawEventArgs : EventArgs {
		Graphics graphics;
		Rectangle bounds;
		AppearanceObject appearance;
		GridColumn column;
		int rowHandle;
		bool handled;
		public RowCellCustomDrawEventArgs(Graphics graphics, Rectangle bounds, AppearanceObject appearance, GridColumn column, int rowHandle) {
			this.graphics = graphics;
			this.bounds = bounds;
			this.appearance = appearance;
			this.column = column;
			this.rowHandle = rowHandle;
		}
		public Graphics Graphics { get { return graphics; } }
		public Rectangle Bounds { get { return bounds; } }
		public AppearanceObject Appearance { get { return appearance; } }
		public GridColumn Column { get { return column; } }
		public int RowHandle { get { return rowHandle; } }
		public bool Handled { get { return handled; } set { handled = value; } }
	}
	public delegate void RowCellCustomDrawEventHandler(object sender, RowCellCustomDrawEventArgs e);
	public class FocusedRowChangedEventArgs : EventArgs {
		int prevFocusedRowHandle, focusedRowHandle;
		public FocusedRowChangedEventArgs(int prevFocusedRowHandle, int focusedRowHandle) {
			this.prevFocusedRowHandle = prevFocusedRowHandle;
			this.focusedRowHandle = focusedRowHandle;
		}
		public int PrevFocusedRowHandle { get { return prevFocusedRowHandle; } }
		public int FocusedRowHandle { get { return focusedRowHandle; } }
	}
	public delegate void FocusedRowChangedEventHandler(object sender, FocusedRowChangedEventArgs e);
}
namespace DevExpress.ZenmeRix.Controls.XtraGrid.Views.Grid {
	using DevExpress.ZenmeRix.Controls.XtraGrid.Views.Base;
	public class GridOptionsNavigation {
		bool useTabKey = true;
		public bool UseTabKey { get { return useTabKey; } set { useTabKey = value; } }
	}
	public class GridOptionsView {
		bool showIndicator = true;
		public bool ShowIndicator { get { return showIndicator; } set { showIndicator = value; } }
	}
	/// <summary>
	/// A grid view: the columns of the data source's items. Row handles are the items' indexes in
	/// the data source; values are read and written through the items' properties by field name.
	/// Edits in a cell go to the item at once.
	/// </summary>
	public class GridView : BaseView, ISupportInitialize {
		/// <summary>
		/// int.MinValue, used as the focused handle when there are no rows.
		/// </summary>
		public const int InvalidRowHandle = -2147483648;
		GridColumnCollection columns;
		GridOptionsNavigation optionsNavigation = new GridOptionsNavigation();
		GridOptionsView optionsView = new GridOptionsView();
		string name = string.Empty;
		/// <summary>
		/// focusedRowHandle starts with no row; lockUpdate and initCount count nested BeginUpdate
		/// and BeginInit calls.
		/// </summary>
		int focusedRowHandle = InvalidRowHandle, lockUpdate, initCount;
		/// <summary>
		/// populating is set while this code changes the DataGridView, so the CurrentCellChanged
		/// and CellValueChanged handlers ignore those changes. wired keeps the handlers from being
		/// attached twice.
		/// </summary>
		bool populating, wired;
		public GridView() { columns = new GridColumnCollection(this); }
		public GridColumnCollection Columns { get { return columns; } }
		public GridOptionsNavigation OptionsNavigation { get { return optionsNavigation; } }
		public GridOptionsView OptionsView { get { return optionsView; } }
		public string Name { get { return name; } set { name = value; } }
		/// <summary>
		/// Setting this only records the grid; Populate shows nothing until the view is also the
		/// grid's MainView.
		/// </summary>
		public new GridControl GridControl { get { return base.GridControl; } set { SetGridControl(value); } }
		public event RowCellCustomDrawEventHandler CustomDrawCell;
		public event FocusedRowChangedEventHandler FocusedRowChanged;
		public void BeginInit() { initCount++; }
		/// <summary>
		/// Only the outermost EndInit repopulates.
		/// </summary>
		public void EndInit() { if(--initCount == 0) Populate(); }
		public void BeginUpdate() { lockUpdate++; }
		/// <summary>
		/// Extra EndUpdate calls are ignored instead of taking the counter below zero; the last
		/// matching call repopulates.
		/// </summary>
		public void EndUpdate() { if(lockUpdate > 0 && --lockUpdate == 0) Populate(); }

		/// <summary>
		/// Null without a grid, or when the data source isn't an IList. RowCount is then 0 and
		/// every handle is invalid.
		/// </summary>
		IList Rows { get { return GridControl == null ? null : GridControl.DataSource as IList; } }
		int RowCount { get { IList rows = Rows; return rows == null ? 0 : rows.Count; } }
		bool IsValidRowHandle(int rowHandle) { return rowHandle >= 0 && rowHandle < RowCount; }
		public int FocusedRowHandle {
			get { return focusedRowHandle; }
			set {
				// Clamped into the rows: with 5 rows, 9 becomes 4 and -3 becomes 0. With no rows,
				// any value becomes InvalidRowHandle.
				int handle = RowCount == 0 ? InvalidRowHandle : Math.Max(0, Math.Min(value, RowCount - 1));
				SetFocusedRow(handle);
				// Before the next Populate the DataGridView may hold fewer rows than the list, so
				// its count is checked as well.
				if(IsValidRowHandle(handle) && GridControl != null && GridControl.RowsGrid.Rows.Count > handle) {
					DataGridView grid = GridControl.RowsGrid;
					// Marked as populating so the CurrentCellChanged handler doesn't set the focus
					// a second time.
					populating = true;
					try {
						// Moves the current cell to the row's first cell. If the DataGridView
						// refuses with InvalidOperationException, the exception is swallowed and
						// the handle set above stays.
						grid.CurrentCell = grid.Rows[handle].Cells[0];
					} catch(InvalidOperationException) {
					} finally { populating = false; }
				}
			}
		}
		public int TopRowIndex {
			get {
				if(GridControl == null) return 0;
				// The DataGridView reports -1 when no row is shown; this reads as 0.
				int index = GridControl.RowsGrid.FirstDisplayedScrollingRowIndex;
				return index < 0 ? 0 : index;
			}
			set {
				// Out-of-range indexes are ignored, not clamped.
				if(GridControl == null || value < 0 || value >= GridControl.RowsGrid.Rows.Count) return;
				try {
					GridControl.RowsGrid.FirstDisplayedScrollingRowIndex = value;
				} catch(InvalidOperationException) { }
			}
		}
		/// <summary>
		/// Null for invalid handles as well as for null items.
		/// </summary>
		object GetRow(int rowHandle) { return IsValidRowHandle(rowHandle) ? Rows[rowHandle] : null; }
		public object GetRowCellValue(int rowHandle, GridColumn column) {
			return column == null ? null : GetRowCellValue(rowHandle, column.FieldName);
		}
		public object GetRowCellValue(int rowHandle, string fieldName) {
			object row = GetRow(rowHandle);
			if(row == null) return null;
			// Properties come from TypeDescriptor, so items with a custom type descriptor expose
			// their own fields. A missing name gives null rather than an error.
			PropertyDescriptor property = TypeDescriptor.GetProperties(row)[fieldName];
			return property == null ? null : property.GetValue(row);
		}
		public object GetFocusedRowCellValue(string fieldName) { return GetRowCellValue(focusedRowHandle, fieldName); }
		void SetRowCellValue(int rowHandle, GridColumn column, object value) {
			object row = GetRow(rowHandle);
			if(row == null || column == null) return;
			PropertyDescriptor property = TypeDescriptor.GetProperties(row)[column.FieldName];
			// Missing or read-only properties are skipped silently, and the cell's value is passed
			// on unconverted.
			if(property != null && !property.IsReadOnly) property.SetValue(row, value);
		}

		void SetFocusedRow(int handle) {
			// FocusedRowChanged fires only on a real change; PrevFocusedRowHandle can be
			// InvalidRowHandle.
			if(focusedRowHandle == handle) return;
			int prev = focusedRowHandle;
			focusedRowHandle = handle;
			if(FocusedRowChanged != null) FocusedRowChanged(this, new FocusedRowChangedEventArgs(prev, handle));
		}
		ArrayList VisibleColumns() {
			ArrayList list = new ArrayList();
			foreach(GridColumn column in columns)
				if(column.Visible) list.Add(column);
			// VisibleIndex order becomes the DataGridView's column order. Columns with equal
			// indexes have no fixed order, because the sort isn't stable.
			list.Sort(new VisibleIndexComparer());
			return list;
		}
		class VisibleIndexComparer : IComparer {
			public int Compare(object x, object y) { return ((GridColumn)x).VisibleIndex.CompareTo(((GridColumn)y).VisibleIndex); }
		}
		/// <summary>
		/// Shows the data source's items again (not while the view or the grid is initializing or
		/// updating); the focused row stays at its handle where there still is one.
		/// </summary>
		internal void Populate() {
			// Nothing is shown unless this view is the grid's MainView and no init or update is in
			// progress on either side.
			if(initCount > 0 || lockUpdate > 0 || GridControl == null || GridControl.IsInitializing || GridControl.MainView != this) return;
			DataGridView grid = GridControl.RowsGrid;
			// Handlers are attached on the first populate and kept; after that the same grid is
			// cleared and refilled.
			WireEvents(grid);
			populating = true;
			try {
				ArrayList visible = VisibleColumns();
				// Rows are cleared before columns. Each row's values follow the visible-column
				// order, so value c lands in grid column c.
				grid.Rows.Clear();
				grid.Columns.Clear();
				foreach(GridColumn column in visible)
					grid.Columns.Add(CreateGridColumn(column));
				// With UseTabKey on, StandardTab is off, so Tab moves between cells instead of to
				// the next control.
				grid.RowHeadersVisible = optionsView.ShowIndicator;
				grid.StandardTab = !optionsNavigation.UseTabKey;
				for(int i = 0; i < RowCount; i++) {
					object[] values = new object[visible.Count];
					for(int c = 0; c < visible.Count; c++)
						values[c] = GetRowCellValue(i, (GridColumn)visible[c]);
					grid.Rows.Add(values);
				}
			} finally { populating = false; }
			// Reapplied after the rebuild to clamp the handle to the new row count and restore the
			// current cell: a focus of 7 with 3 rows left becomes 2.
			FocusedRowHandle = focusedRowHandle;
		}
		DataGridViewColumn CreateGridColumn(GridColumn column) {
			DataGridViewColumn result;
			// A Boolean field without an editor of its own gets a check box, as the editors' default.
			PropertyDescriptor property = Rows == null ? null : ListBindingHelper.GetListItemProperties(Rows)[column.FieldName];
			// The field's type is looked up among the list's item properties. A check edit, or a
			// Boolean field with no edit, gets a check box; a combo box edit gets a combo box of
			// its items; anything else gets a text box.
			if(column.ColumnEdit is RepositoryItemCheckEdit || (column.ColumnEdit == null && property != null && property.PropertyType == typeof(bool)))
				result = new DataGridViewCheckBoxColumn();
			else if(column.ColumnEdit is RepositoryItemComboBox) {
				DataGridViewComboBoxColumn combo = new DataGridViewComboBoxColumn();
				foreach(object item in ((RepositoryItemComboBox)column.ColumnEdit).Items)
					combo.Items.Add(item);
				// The object value type lets the cells hold values of any type.
				combo.ValueType = typeof(object);
				result = combo;
			} else
				result = new DataGridViewTextBoxColumn();
			result.Name = column.Name;
			result.HeaderText = column.Caption;
			// At least 20 pixels wide: a width of 0 gives 20.
			result.Width = Math.Max(column.Width, 20);
			result.ReadOnly = !column.OptionsColumn.AllowEdit;
			// Tag carries the GridColumn back to the cell handlers, which look it up by column
			// index.
			result.Tag = column;
			// Sorting is off because the handlers take the DataGridView row index as the
			// data-source index; a sorted grid would send edits to the wrong item.
			result.SortMode = DataGridViewColumnSortMode.NotSortable;
			return result;
		}
		void WireEvents(DataGridView grid) {
			// The view attaches one set of handlers to the grid, however often Populate runs.
			if(wired) return;
			wired = true;
			grid.CurrentCellChanged += delegate {
				// Current-cell moves made by the user set the focused row; moves made while
				// populating are ignored.
				if(!populating && grid.CurrentCell != null) SetFocusedRow(grid.CurrentCell.RowIndex);
			};
			grid.CurrentCellDirtyStateChanged += delegate {
				// Commits as soon as a cell turns dirty, so CellValueChanged fires while the user
				// is still in the cell and the edit reaches the item at once.
				if(grid.IsCurrentCellDirty) grid.CommitEdit(DataGridViewDataErrorContexts.Commit);
			};
			grid.CellContentClick += delegate {
				// A click toggles a check box cell without marking it dirty under Mono: commit it here.
				if(grid.CurrentCell is DataGridViewCheckBoxCell) grid.CommitEdit(DataGridViewDataErrorContexts.Commit);
			};
			grid.CellValueChanged += delegate(object sender, DataGridViewCellEventArgs e) {
				if(populating || e.RowIndex < 0 || e.ColumnIndex < 0) return;
				// Header cells and rebuilds are skipped. The value goes to the item's property
				// named by the column's FieldName.
				SetRowCellValue(e.RowIndex, (GridColumn)grid.Columns[e.ColumnIndex].Tag, grid.Rows[e.RowIndex].Cells[e.ColumnIndex].Value);
			};
			// Failed conversions and other data errors are swallowed instead of thrown.
			grid.DataError += delegate(object sender, DataGridViewDataErrorEventArgs e) { e.ThrowException = false; };
			grid.CellPainting += delegate(object sender, DataGridViewCellPaintingEventArgs e) {
				// Only data cells, and only when CustomDrawCell has a handler.
				if(e.RowIndex < 0 || e.ColumnIndex < 0 || CustomDrawCell == null) return;
				GridColumn column = (GridColumn)grid.Columns[e.ColumnIndex].Tag;
				// Passes the column's own AppearanceCell object, not a copy.
				RowCellCustomDrawEventArgs args = new RowCellCustomDrawEventArgs(e.Graphics, e.CellBounds, column.AppearanceCell, column, e.RowIndex);
				CustomDrawCell(this, args);
				// A handler that sets Handled replaces the default painting of the cell.
				e.Handled = args.Handled;
			};
		}
	}
}
