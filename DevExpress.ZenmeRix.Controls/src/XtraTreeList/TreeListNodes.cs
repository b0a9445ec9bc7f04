/*
 * Implements a small unbound tree list control. TreeList keeps the root TreeListNode objects, and
 * each node holds its children and an array of values indexed by column position in Columns.
 * AppendNode builds the tree. Painting, clicks and arrow keys all flatten the tree through
 * ShownNodes, which walks it depth-first and enters only expanded nodes, so entry N of that list
 * is painted as row N+1, below the header row. The focused node is the one state shared by
 * painting and input, and every change to it goes through the FocusedNode setter, which raises
 * FocusedNodeChanged and repaints.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.ZenmeRix.Controls.Utils.Drawing;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Columns;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;

namespace DevExpress.ZenmeRix.Controls.XtraTreeList {
	/// <summary>
	/// Plain stored flags, each true until a caller sets it otherwise.
	/// </summary>
	public class TreeListOptionsBehavior {
		bool autoChangeParent = true, autoSelectAllInEditor = true, closeEditorOnLostFocus = true, editable = true,
			expandNodeOnDrag = true, keepSelectedOnClick = true, moveOnEdit = true;
		public bool AutoChangeParent { get { return autoChangeParent; } set { autoChangeParent = value; } }
		public bool AutoSelectAllInEditor { get { return autoSelectAllInEditor; } set { autoSelectAllInEditor = value; } }
		public bool CloseEditorOnLostFocus { get { return closeEditorOnLostFocus; } set { closeEditorOnLostFocus = value; } }
		public bool Editable { get { return editable; } set { editable = value; } }
		public bool ExpandNodeOnDrag { get { return expandNodeOnDrag; } set { expandNodeOnDrag = value; } }
		public bool KeepSelectedOnClick { get { return keepSelectedOnClick; } set { keepSelectedOnClick = value; } }
		public bool MoveOnEdit { get { return moveOnEdit; } set { moveOnEdit = value; } }
	}
	public class TreeListOptionsMenu {
		bool enableColumnMenu = true, enableFooterMenu = true;
		public bool EnableColumnMenu { get { return enableColumnMenu; } set { enableColumnMenu = value; } }
		public bool EnableFooterMenu { get { return enableFooterMenu; } set { enableFooterMenu = value; } }
	}
	public class TreeListOptionsView {
		bool showIndicator = true;
		public bool ShowIndicator { get { return showIndicator; } set { showIndicator = value; } }
	}
	/// <summary>
	/// Column list that ties each added column to its tree list; the position a column gets here is
	/// the index GetValue uses into every node's values array.
	/// </summary>
	public class TreeListColumnCollection : CollectionBase {
		TreeList treeList;
		public TreeListColumnCollection(TreeList treeList) { this.treeList = treeList; }
		public TreeListColumn this[int index] { get { return (TreeListColumn)List[index]; } }
		/// <summary>
		/// The column is attached before it is stored; the result is its new position, e.g. 0 for
		/// the first column added.
		/// </summary>
		public int Add(TreeListColumn column) { column.SetTreeList(treeList); return List.Add(column); }
		/// <summary>
		/// Adds in array order, so array position becomes column position; a null array throws from
		/// the foreach.
		/// </summary>
		public void AddRange(TreeListColumn[] columns) { foreach(TreeListColumn column in columns) Add(column); }
	}
	public class CustomDrawNodeCellEventArgs : CustomDrawEventArgs {
		TreeListNode node;
		TreeListColumn column;
		public CustomDrawNodeCellEventArgs(GraphicsCache cache, Rectangle bounds, AppearanceObject appearance, TreeListNode node, TreeListColumn column)
			: base(cache, bounds, appearance) {
			this.node = node;
			this.column = column;
		}
		public TreeListNode Node { get { return node; } }
		public TreeListColumn Column { get { return column; } }
	}
	public delegate void CustomDrawNodeCellEventHandler(object sender, CustomDrawNodeCellEventArgs e);
	/// <summary>
	/// Either node may be null: OldNode is null when the first node is appended, and Node is null
	/// after ClearNodes.
	/// </summary>
	public class FocusedNodeChangedEventArgs : EventArgs {
		TreeListNode oldNode, node;
		public FocusedNodeChangedEventArgs(TreeListNode oldNode, TreeListNode node) {
			this.oldNode = oldNode;
			this.node = node;
		}
		public TreeListNode OldNode { get { return oldNode; } }
		public TreeListNode Node { get { return node; } }
	}
	public delegate void FocusedNodeChangedEventHandler(object sender, FocusedNodeChangedEventArgs e);

	/// <summary>
	/// The unbound tree: nodes appended with their column values, painted one row per shown node
	/// under a header of the visible columns, the first column indented by level. A click or the
	/// arrow keys move the focus.
	/// </summary>
	public partial class TreeList : ISupportInitialize {
		TreeListColumnCollection columns;
		TreeListOptionsBehavior optionsBehavior = new TreeListOptionsBehavior();
		TreeListOptionsMenu optionsMenu = new TreeListOptionsMenu();
		TreeListOptionsView optionsView = new TreeListOptionsView();
		/// <summary>
		/// Root-level nodes in insertion order; deeper nodes live in each parent's children list.
		/// </summary>
		ArrayList nodes = new ArrayList();
		TreeListNode focusedNode;
		AppearanceObject cellAppearance = new AppearanceObject();
		/// <summary>
		/// Nesting depth of BeginUnboundLoad calls; while it is above zero, AppendNode skips its
		/// own repaint.
		/// </summary>
		int unboundLoad;
		/// <summary>
		/// Pixels of left indent per tree level, applied to the first visible column only.
		/// </summary>
		const int Indent = 16;
		public TreeListColumnCollection Columns { get { if(columns == null) columns = new TreeListColumnCollection(this); return columns; } }
		public TreeListOptionsBehavior OptionsBehavior { get { return optionsBehavior; } }
		public TreeListOptionsMenu OptionsMenu { get { return optionsMenu; } }
		public TreeListOptionsView OptionsView { get { return optionsView; } }
		public event CustomDrawNodeCellEventHandler CustomDrawNodeCell;
		public event FocusedNodeChangedEventHandler FocusedNodeChanged;
		public void BeginInit() { }
		/// <summary>
		/// Turns on double-buffered painting and makes the control selectable, so the Focus() call
		/// in OnMouseDown can give it keyboard focus.
		/// </summary>
		public void EndInit() { SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.Selectable, true); }
		public TreeListNode FocusedNode {
			get { return focusedNode; }
			set {
				// Assigning the node that is already focused raises no event and does not repaint.
				if(focusedNode == value) return;
				TreeListNode old = focusedNode;
				focusedNode = value;
				// The field is updated before the handler runs, so reading FocusedNode inside the
				// handler returns the new node.
				if(FocusedNodeChanged != null) FocusedNodeChanged(this, new FocusedNodeChangedEventArgs(old, value));
				Invalidate();
			}
		}
		/// <summary>
		/// Adds a node with the values of the columns in their order, under parent (null: at the
		/// top); the first node of the tree takes the focus.
		/// </summary>
		public TreeListNode AppendNode(object[] values, TreeListNode parent) {
			TreeListNode node = new TreeListNode(this, values, parent);
			if(parent == null) nodes.Add(node); else parent.children.Add(node);
			// Only a node appended while nothing is focused (an empty tree, or after ClearNodes)
			// takes the focus; later appends keep the current focus.
			if(focusedNode == null) FocusedNode = node;
			if(unboundLoad == 0) Invalidate();
			return node;
		}
		public void BeginUnboundLoad() { unboundLoad++; }
		/// <summary>
		/// Counted nesting: only the call that brings the count back to zero repaints, and a call
		/// made at zero is ignored. E.g. Begin, Begin, End leaves 1 with no repaint; the next End
		/// repaints.
		/// </summary>
		public void EndUnboundLoad() { if(unboundLoad > 0 && --unboundLoad == 0) Invalidate(); }
		public void ClearNodes() {
			nodes.Clear();
			// Focus is cleared through the property, so FocusedNodeChanged fires with the old
			// node, unless nothing was focused.
			FocusedNode = null;
			Invalidate();
		}
		public void ExpandAll() {
			// Passing true makes ShownNodes enter collapsed nodes too, so every node in the tree
			// is reached.
			foreach(TreeListNode node in ShownNodes(true)) node.Expanded = true;
			Invalidate();
		}
		/// <summary>
		/// Pre-order flattening, so a parent always precedes its children; with all false, children
		/// of collapsed nodes are skipped, which gives the on-screen row order.
		/// </summary>
		ArrayList ShownNodes(bool all) {
			ArrayList list = new ArrayList();
			AddShown(list, nodes, all);
			return list;
		}
		void AddShown(ArrayList list, ArrayList level, bool all) {
			foreach(TreeListNode node in level) {
				list.Add(node);
				if(all || node.Expanded) AddShown(list, node.children, all);
			}
		}
		/// <summary>
		/// Columns start hidden, so a tree with no column made visible paints no cells.
		/// </summary>
		ArrayList VisibleColumns() {
			ArrayList list = new ArrayList();
			foreach(TreeListColumn column in Columns)
				if(column.Visible) list.Add(column);
			// ArrayList.Sort is not stable, so columns sharing a VisibleIndex may come out in any
			// order.
			list.Sort(new VisibleIndexComparer());
			return list;
		}
		class VisibleIndexComparer : IComparer {
			public int Compare(object x, object y) { return ((TreeListColumn)x).VisibleIndex.CompareTo(((TreeListColumn)y).VisibleIndex); }
		}
		int RowHeight { get { return Font.Height + 4; } }
		protected override void OnPaint(PaintEventArgs e) {
			base.OnPaint(e);
			Graphics g = e.Graphics;
			g.FillRectangle(SystemBrushes.Window, ClientRectangle);
			ArrayList visible = VisibleColumns();
			int total = 0;
			// Widths below 1 count as 1, so the total is zero only when no column is visible.
			foreach(TreeListColumn column in visible) total += Math.Max(column.Width, 1);
			int rowHeight = RowHeight, x = 0;
			using(GraphicsCache cache = new GraphicsCache(g)) {
				int[] widths = new int[visible.Count];
				for(int c = 0; c < visible.Count; c++) {
					TreeListColumn column = (TreeListColumn)visible[c];
					// Shares the client width in proportion to Width: a client width of 300 with
					// widths 50 and 100 gives 300*50/150 = 100 and 300*100/150 = 200. Integer
					// division can leave a few pixels unused at the right.
					widths[c] = total == 0 ? 0 : ClientSize.Width * Math.Max(column.Width, 1) / total;
					Rectangle header = new Rectangle(x, 0, widths[c], rowHeight);
					g.FillRectangle(SystemBrushes.Control, header);
					g.DrawString(column.Caption, Font, SystemBrushes.ControlText, header);
					x += widths[c];
				}
				int y = rowHeight;
				foreach(TreeListNode node in ShownNodes(false)) {
					x = 0;
					for(int c = 0; c < visible.Count; c++) {
						TreeListColumn column = (TreeListColumn)visible[c];
						// A node at level 2 starts 32 pixels to the right, and its cell is 32
						// pixels narrower.
						int indent = c == 0 ? node.Level * Indent : 0;
						Rectangle bounds = new Rectangle(x + indent, y, widths[c] - indent, rowHeight);
						CustomDrawNodeCellEventArgs args = new CustomDrawNodeCellEventArgs(cache, bounds, cellAppearance, node, column);
						// When a handler sets Handled, the default highlight and text for that
						// cell are skipped.
						if(CustomDrawNodeCell != null) CustomDrawNodeCell(this, args);
						if(!args.Handled) {
							object value = node.GetValue(column);
							if(node == focusedNode) g.FillRectangle(SystemBrushes.Highlight, bounds);
							g.DrawString(value == null ? string.Empty : value.ToString(), Font,
								node == focusedNode ? SystemBrushes.HighlightText : SystemBrushes.WindowText, bounds);
						}
						x += widths[c];
					}
					y += rowHeight;
				}
			}
		}
		protected override void OnMouseDown(MouseEventArgs e) {
			base.OnMouseDown(e);
			Focus();
			// The header occupies the first row, hence the minus one. With a row height of 20, Y =
			// 45 gives 45/20 - 1 = 1, the second shown node. A click on the header gives -1, and a
			// click below the last row is out of range; both leave the focus as it is.
			int row = e.Y / RowHeight - 1;
			ArrayList shown = ShownNodes(false);
			if(row >= 0 && row < shown.Count) FocusedNode = (TreeListNode)shown[row];
		}
		protected override bool IsInputKey(Keys keyData) {
			// Up and Down are claimed as input keys, so they reach OnKeyDown instead of being used
			// for dialog navigation.
			return keyData == Keys.Up || keyData == Keys.Down || base.IsInputKey(keyData);
		}
		protected override void OnKeyDown(KeyEventArgs e) {
			base.OnKeyDown(e);
			ArrayList shown = ShownNodes(false);
			// IndexOf gives -1 when nothing is focused or when the focused node sits under a
			// collapsed parent; Down then moves to the first shown node, and Up does nothing.
			int index = shown.IndexOf(focusedNode);
			if(e.KeyCode == Keys.Down && index + 1 < shown.Count) FocusedNode = (TreeListNode)shown[index + 1];
			if(e.KeyCode == Keys.Up && index > 0) FocusedNode = (TreeListNode)shown[index - 1];
		}
	}
}
namespace DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes {
	using DevExpress.ZenmeRix.Controls.XtraTreeList.Columns;
	public partial class TreeListNode {
		TreeList treeList;
		object[] values;
		TreeListNode parentNode;
		internal ArrayList children = new ArrayList();
		/// <summary>
		/// A node built this way has no tree list, so GetValue can only resolve integer positions
		/// for it.
		/// </summary>
		public TreeListNode() { values = new object[0]; }
		internal TreeListNode(TreeList treeList, object[] values, TreeListNode parentNode) {
			this.treeList = treeList;
			// A null values array becomes an empty one, so every GetValue on that node returns
			// null.
			this.values = values == null ? new object[0] : values;
			this.parentNode = parentNode;
		}
		/// <summary>
		/// Computed by walking up the parents on each call: a root node is 0 and a grandchild is 2.
		/// </summary>
		internal int Level { get { return parentNode == null ? 0 : parentNode.Level + 1; } }
		/// <summary>
		/// The value of a column: given as the column, its index or its field name.
		/// </summary>
		public object GetValue(object column) {
			int index = -1;
			// An int is used directly as a position in Columns, with no lookup.
			if(column is int) index = (int)column;
			else if(treeList != null) {
				// The loop does not stop at a match, so when several columns match (e.g. two with
				// the same FieldName) the last one's position wins.
				for(int i = 0; i < treeList.Columns.Count; i++) {
					TreeListColumn c = treeList.Columns[i];
					if(c == column || (column is string && c.FieldName == (string)column)) index = i;
				}
			}
			// A negative position or one past the end of values yields null instead of throwing;
			// e.g. a node appended with two values returns null for the third column.
			return index >= 0 && index < values.Length ? values[index] : null;
		}
	}
}
namespace DevExpress.ZenmeRix.Controls.XtraTreeList.Columns {
	public partial class TreeListColumn {
		string caption = string.Empty, fieldName = string.Empty, name = string.Empty;
		/// <summary>
		/// A new column is hidden, has VisibleIndex -1 and Width 50, and is painted only after
		/// Visible is set.
		/// </summary>
		bool visible;
		int visibleIndex = -1, width = 50;
		public TreeListColumn() { }
		public string Caption { get { return caption; } set { caption = value; } }
		public string FieldName { get { return fieldName; } set { fieldName = value; } }
		public string Name { get { return name; } set { name = value; } }
		public bool Visible { get { return visible; } set { visible = value; } }
		public int VisibleIndex { get { return visibleIndex; } set { visibleIndex = value; } }
		public int Width { get { return width; } set { width = value; } }
		internal void SetTreeList(TreeList treeList) { this.treeList = treeList; }
	}
}
