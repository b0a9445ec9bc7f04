/*
 * Keeps a grid's detail views keyed by relation name and keeps the grid's view collection and
 * level tree in step with them. Adding a view binds it to the owning grid if it has none, then
 * registers it in the table, the view collection and the level tree. Replacing, removing or
 * clearing entries disposes the views they held. Convert nests existing level-tree nodes by the
 * master-detail structure of the grid's data source.
 */
using System;
using System.Collections;
using DevExpress.ZenmeRix.Controls.Data.Helpers;
using DevExpress.ZenmeRix.Controls.XtraGrid.Views.Base;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
namespace DevExpress.ZenmeRix.Controls.XtraGrid {
	[ DesignerSerializer("DevExpress.ZenmeRix.Controls.Utils.Serializers.HashCodeDomSerializer, DevExpress.ZenmeRix.Controls.Utils.v6.3", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design") ]
	public class GridLevelHashtable : Hashtable, IDisposable {
		GridControl gridControl;
		internal GridLevelHashtable(GridControl owner) { 
			this.gridControl = owner;
		}
		public virtual void Dispose() {
			Clear();
			this.gridControl = null;
		}
		public BaseView Add(string relationName, BaseView view) {
			if(view == null) return null;
			// Re-adding the same view under its name returns it unchanged, while a different view
			// first goes through Remove, which disposes the old one.
			if(Contains(relationName)) {
				if(this[relationName] == view) return view;
				Remove(relationName);
			}
			// A view already attached to a grid control keeps it.
			if(view.GridControl == null) view.SetGridControl(gridControl);
			base.Add(relationName, view);
			gridControl.ViewCollection.Add(view);
			gridControl.LevelTree.Nodes.Add(relationName, view);
			return view;
		}
		protected internal void Convert() {
			if(Count == 0) return;
			// Only runs when levels exist; the walk starts at root level 0.
			DetailNodeInfo[] nodeInfo = new MasterDetailHelper().GetDetailInfo(gridControl.BindingContext, gridControl.DataSource, gridControl.DataMember);
			ConvertNodes(null, nodeInfo, 0);	
		}
		void ConvertNodes(DetailNodeInfo parentNode, DetailNodeInfo[] nodes, int level) {
			GridLevelNode node, parentTreeNode;
			foreach(DetailNodeInfo t in nodes) {
				// Root-level relations stay where they are; a deeper one not yet under its parent's
				// node moves there with its sub-levels.
				if(parentNode != null && level > 0) {
					node = gridControl.LevelTree.Nodes[t.Caption];
					parentTreeNode = gridControl.LevelTree.Nodes[parentNode.Caption];
					if(node != null && parentTreeNode != null && node.Parent != parentTreeNode) {
						node.Dispose();
						parentTreeNode.Nodes.Add(node);
					}
				}
				ConvertNodes(t, t.Nodes, level + 1);
			}
		}
		[Description("Gets a view associated with the specified level name.")]
		public BaseView this[string relationName] { get { return base[relationName] as BaseView; } }
		/// <summary>
		/// Any view stored under the key is disposed before its entry goes.
		/// </summary>
		public override void Remove(object key) {
			BaseView v = this[key] as BaseView;
			if(v != null) v.Dispose();
			base.Remove (key);
		}
		public override void Clear() {
			// Values are copied first because base.Clear empties the table without calling Remove,
			// so this loop does the disposing.
			ArrayList views = new ArrayList();
			foreach(DictionaryEntry de in this) 
				views.Add(de.Value);
			base.Clear();
			foreach(BaseView v in views) 
				v.Dispose();
		}
		public virtual string GetLevelNameByView(BaseView view) {
			// A view that is not stored gives an empty string.
			if(!ContainsValue(view)) return "";
			foreach(DictionaryEntry de in this) {
				if(de.Value == view) return de.Key.ToString();
			}
			return "";
		}
	}
}
