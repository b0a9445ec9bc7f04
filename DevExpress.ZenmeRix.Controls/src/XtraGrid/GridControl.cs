/*
 * Keeps a grid's data binding, its views, its level tree and its style table, and keeps them
 * consistent in both directions. Assigning MainView attaches the view to the grid and records it
 * in ViewCollection. Disposing a BaseView undoes this: it leaves the collection, every level that
 * uses it as template, and MainView. Level nodes get their Parent from the collection that adds
 * them and lose it on Dispose or Remove. Changing DataSource or DataMember makes LevelDefaults
 * convert again, and DataSource also triggers OnDataSourceChanged.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.ZenmeRix.Controls.XtraGrid.Views.Base;

namespace DevExpress.ZenmeRix.Controls.XtraGrid {
	/// <summary>
	/// The grid: its views, the level tree that says which view shows which master-detail relation,
	/// and the style table.
	/// </summary>
	public partial class GridControl : Control {
		object dataSource;
		string dataMember = string.Empty;
		BaseView mainView;
		GridViewStyleHashtable styles;
		BaseViewCollection viewCollection = new BaseViewCollection();
		GridLevelTree levelTree;
		GridLevelHashtable levelDefaults;
		public GridControl() {
			// Each of the three tables is built with this grid as its owner, before any property
			// can reach it.
			styles = new GridViewStyleHashtable(this);
			levelTree = new GridLevelTree(this);
			levelDefaults = new GridLevelHashtable(this);
		}
		/// <summary>
		/// Setting the data source or member re-nests the levels after its master-detail relations.
		/// </summary>
		public object DataSource { get { return dataSource; } set { dataSource = value; levelDefaults.Convert(); OnDataSourceChanged(); } }
		/// <summary>
		/// Null becomes the empty string. Unlike DataSource, no OnDataSourceChanged follows, so a
		/// main grid view isn't repopulated.
		/// </summary>
		public string DataMember { get { return dataMember; } set { dataMember = value ?? string.Empty; levelDefaults.Convert(); } }
		/// <summary>
		/// Exposed through its base type, ViewStyleHashtable.
		/// </summary>
		public ViewStyleHashtable Styles { get { return styles; } }
		[Browsable(false)]
		public BaseViewCollection ViewCollection { get { return viewCollection; } }
		[Browsable(false)]
		public GridLevelTree LevelTree { get { return levelTree; } }
		public GridLevelHashtable LevelDefaults { get { return levelDefaults; } }
		/// <summary>
		/// When set, the main view's appearances answer for the styles of the same names.
		/// </summary>
		public bool UseMainAppearances { get { return styles.useMainAppearances; } set { styles.useMainAppearances = value; } }
		public BaseView MainView {
			get { return mainView; }
			set {
				// Assigning the same view again does nothing.
				if(mainView == value) return;
				mainView = value;
				if(value != null) {
					// A view already attached to a grid keeps that grid; only an unattached view
					// is attached here.
					if(value.GridControl == null) value.SetGridControl(this);
					// A view is recorded only once. Setting MainView to null or to another view
					// leaves the old view in ViewCollection.
					if(!viewCollection.Contains(value)) viewCollection.Add(value);
				}
			}
		}
	}
	/// <summary>
	/// A plain list of views. Add accepts duplicates, while AddRange skips views already present,
	/// including repeats within the array.
	/// </summary>
	public class BaseViewCollection : CollectionBase {
		public BaseView this[int index] { get { return (BaseView)List[index]; } }
		public int Add(BaseView view) { return List.Add(view); }
		public void AddRange(BaseView[] views) { foreach(BaseView view in views) if(!Contains(view)) Add(view); }
		/// <summary>
		/// Removing a view that isn't there does nothing.
		/// </summary>
		public void Remove(BaseView view) { if(List.Contains(view)) List.Remove(view); }
		public bool Contains(BaseView view) { return List.Contains(view); }
	}
	/// <summary>
	/// A level of the grid: the relation it shows and the view that shows it, with its sub-levels.
	/// </summary>
	public class GridLevelNode : IDisposable {
		string relationName;
		BaseView levelTemplate;
		GridLevelNode parent;
		GridLevelNodeCollection nodes;
		/// <summary>
		/// A new node has no parent until a GridLevelNodeCollection adds it.
		/// </summary>
		public GridLevelNode(string relationName, BaseView levelTemplate) {
			this.relationName = relationName;
			this.levelTemplate = levelTemplate;
			this.nodes = new GridLevelNodeCollection(this);
		}
		public string RelationName { get { return relationName; } }
		public BaseView LevelTemplate { get { return levelTemplate; } }
		public GridLevelNode Parent { get { return parent; } }
		public GridLevelNodeCollection Nodes { get { return nodes; } }
		internal void SetParent(GridLevelNode parent) { this.parent = parent; }
		/// <summary>
		/// Takes the node out of the tree; its view stays as it is.
		/// </summary>
		public virtual void Dispose() {
			// The parent's Remove also clears this node's parent, so a second Dispose does
			// nothing. Sub-levels leave with the node and keep it as their parent.
			if(parent != null) parent.Nodes.Remove(this);
		}
	}
	public class GridLevelTree : GridLevelNode {
		GridControl grid;
		/// <summary>
		/// The root has an empty relation name and no template. The name indexer never compares the
		/// root itself, only its descendants.
		/// </summary>
		public GridLevelTree(GridControl grid) : base(string.Empty, null) { this.grid = grid; }
		public GridControl Grid { get { return grid; } }
	}
	/// <summary>
	/// Every node added through this collection gets owner as its Parent.
	/// </summary>
	public class GridLevelNodeCollection : CollectionBase {
		GridLevelNode owner;
		public GridLevelNodeCollection(GridLevelNode owner) { this.owner = owner; }
		public GridLevelNode this[int index] { get { return (GridLevelNode)List[index]; } }
		/// <summary>
		/// The node with the relation name, looked for in these nodes first and then in their sub-levels.
		/// </summary>
		public GridLevelNode this[string relationName] {
			get {
				foreach(GridLevelNode node in List)
					if(node.RelationName == relationName) return node;
				// A direct child wins over any deeper node: if A has a sub-level X and B is named
				// X, B is returned. Otherwise the children are searched depth first, in order.
				foreach(GridLevelNode node in List) {
					GridLevelNode res = node.Nodes[relationName];
					if(res != null) return res;
				}
				// Null when no node below has that name.
				return null;
			}
		}
		public GridLevelNode Add(string relationName, BaseView levelTemplate) { return Add(new GridLevelNode(relationName, levelTemplate)); }
		internal GridLevelNode Add(GridLevelNode node) {
			node.SetParent(owner);
			List.Add(node);
			return node;
		}
		public void Remove(GridLevelNode node) {
			// A node not in this collection is left untouched, parent included.
			if(!List.Contains(node)) return;
			List.Remove(node);
			node.SetParent(null);
		}
	}
	public class StyleFormatCondition {
		StyleFormatConditionCollection collection;
		public StyleFormatCondition() { }
		public StyleFormatConditionCollection Collection { get { return collection; } }
		internal void SetCollection(StyleFormatConditionCollection collection) { this.collection = collection; }
	}
	public class StyleFormatConditionCollection : CollectionBase {
		BaseView view;
		public StyleFormatConditionCollection(BaseView view) { this.view = view; }
		public BaseView View { get { return view; } }
		public StyleFormatCondition this[int index] { get { return (StyleFormatCondition)List[index]; } }
		public int Add(StyleFormatCondition condition) {
			// The back-reference is set before the condition is added, so its Collection and View
			// are known once it is in the list.
			condition.SetCollection(this);
			return List.Add(condition);
		}
	}
}
namespace DevExpress.ZenmeRix.Controls.XtraGrid.Views.Base {
	/// <summary>
	/// The appearances of a view by element name.
	/// </summary>
	public class BaseViewAppearanceCollection : Hashtable {
		/// <summary>
		/// Null when the name is missing or its value isn't an AppearanceObject.
		/// </summary>
		public AppearanceObject GetAppearance(string name) { return this[name] as AppearanceObject; }
	}
	/// <summary>
	/// A view of a grid's data. Disposing it takes it out of its grid's views and level tree.
	/// </summary>
	public class BaseView : Component {
		GridControl gridControl;
		BaseViewAppearanceCollection appearance = new BaseViewAppearanceCollection();
		StyleFormatConditionCollection formatConditions;
		/// <summary>
		/// FormatConditions belong to this view from construction.
		/// </summary>
		public BaseView() { formatConditions = new StyleFormatConditionCollection(this); }
		[Browsable(false)]
		public GridControl GridControl { get { return gridControl; } }
		/// <summary>
		/// Only records the grid; ViewCollection and MainView aren't touched here.
		/// </summary>
		public virtual void SetGridControl(GridControl gridControl) { this.gridControl = gridControl; }
		public BaseViewAppearanceCollection Appearance { get { return appearance; } }
		public StyleFormatConditionCollection FormatConditions { get { return formatConditions; } }
		/// <summary>
		/// Unlinks in order while gridControl is still set: the collection, then the levels, then
		/// MainView. The reference is dropped only after that.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if(disposing && gridControl != null) {
				gridControl.ViewCollection.Remove(this);
				RemoveLevels(gridControl.LevelTree);
				// Goes through the MainView setter, which for null only clears the field.
				if(gridControl.MainView == this) gridControl.MainView = null;
				gridControl = null;
			}
			base.Dispose(disposing);
		}
		/// <summary>
		/// Walks backwards because disposing a child removes it from node.Nodes. With children [A,
		/// B] that both use this view, B goes first, then A, and the indexes stay valid.
		/// </summary>
		void RemoveLevels(GridLevelNode node) {
			for(int i = node.Nodes.Count - 1; i >= 0; i--) {
				GridLevelNode child = node.Nodes[i];
				// A matching level is removed whole, so its sub-levels aren't searched; any other
				// level is searched further.
				if(child.LevelTemplate == this) child.Dispose();
				else RemoveLevels(child);
			}
		}
	}
	public class BaseCalcHintSizeEventArgs : EventArgs {
		System.Drawing.Size size;
		public BaseCalcHintSizeEventArgs(System.Drawing.Size size) { this.size = size; }
		/// <summary>
		/// Settable so handlers can replace the computed size.
		/// </summary>
		public System.Drawing.Size Size { get { return size; } set { size = value; } }
	}
	public class BaseCustomDrawHintEventArgs : EventArgs {
		System.Drawing.Graphics graphics;
		System.Drawing.Rectangle bounds;
		string text;
		bool handled;
		public BaseCustomDrawHintEventArgs(System.Drawing.Graphics graphics, System.Drawing.Rectangle bounds, string text) {
			this.graphics = graphics;
			this.bounds = bounds;
			this.text = text;
		}
		public System.Drawing.Graphics Graphics { get { return graphics; } }
		public System.Drawing.Rectangle Bounds { get { return bounds; } }
		public string Text { get { return text; } }
		/// <summary>
		/// Set by a handler that drew the hint itself.
		/// </summary>
		public bool Handled { get { return handled; } set { handled = value; } }
	}
	public class BaseGetHintEventArgs : EventArgs {
		string hint;
		public BaseGetHintEventArgs(string hint) { this.hint = hint; }
		/// <summary>
		/// Settable so handlers can replace the hint text.
		/// </summary>
		public string Hint { get { return hint; } set { hint = value; } }
	}
}
namespace DevExpress.ZenmeRix.Controls.XtraGrid.Columns {
	using DevExpress.ZenmeRix.Controls.XtraGrid.Views.Base;
	public partial class GridColumn : Component {
		BaseView view;
		public GridColumn() { }
		/// <summary>
		/// Here the view is set only through this constructor; GridColumnCollection.Add also sets
		/// it.
		/// </summary>
		public GridColumn(BaseView view) { this.view = view; }
		[Browsable(false)]
		public BaseView View { get { return view; } }
	}
}
namespace DevExpress.ZenmeRix.Controls.XtraGrid.Views.BandedGrid {
	using DevExpress.ZenmeRix.Controls.XtraGrid.Views.Base;
	public class GridBand : Component {
		BaseView view;
		public GridBand() { }
		/// <summary>
		/// The band's View is fixed by this constructor; the parameterless one leaves it null.
		/// </summary>
		public GridBand(BaseView view) { this.view = view; }
		[Browsable(false)]
		public BaseView View { get { return view; } }
	}
}
