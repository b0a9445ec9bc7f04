using System;
using System.Collections;
using System.Data;
using System.Windows.Forms;

namespace DevExpress.ZenmeRix.Controls.Data.Helpers {
	/// <summary>
	/// A master-detail relation of a data source and the relations of its detail table.
	/// </summary>
	public class DetailNodeInfo {
		string caption;
		DetailNodeInfo[] nodes;
		public DetailNodeInfo(string caption, DetailNodeInfo[] nodes) {
			this.caption = caption;
			this.nodes = nodes;
		}
		public string Caption { get { return caption; } }
		public DetailNodeInfo[] Nodes { get { return nodes; } }
	}
	/// <summary>
	/// Reads the tree of master-detail relations below a data source's list (a DataSet's table,
	/// named by the data member, or a DataTable or DataView).
	/// </summary>
	public class MasterDetailHelper {
		public DetailNodeInfo[] GetDetailInfo(BindingContext context, object dataSource, string dataMember) {
			DataTable table = GetTable(dataSource, dataMember);
			return table == null ? new DetailNodeInfo[0] : GetDetailInfo(table, new ArrayList());
		}
		static DataTable GetTable(object dataSource, string dataMember) {
			if(dataSource is DataView) return ((DataView)dataSource).Table;
			if(dataSource is DataTable) return (DataTable)dataSource;
			DataSet ds = dataSource as DataSet;
			if(ds == null) return null;
			string[] path = (dataMember ?? string.Empty).Split('.');
			DataTable table = path[0].Length == 0 ? (ds.Tables.Count > 0 ? ds.Tables[0] : null) : ds.Tables[path[0]];
			for(int i = 1; i < path.Length && table != null; i++) {
				DataRelation relation = table.ChildRelations[path[i]];
				table = relation == null ? null : relation.ChildTable;
			}
			return table;
		}
		static DetailNodeInfo[] GetDetailInfo(DataTable table, ArrayList visited) {
			ArrayList res = new ArrayList();
			visited.Add(table);
			foreach(DataRelation relation in table.ChildRelations) {
				DetailNodeInfo[] nodes = visited.Contains(relation.ChildTable) ? new DetailNodeInfo[0] : GetDetailInfo(relation.ChildTable, visited);
				res.Add(new DetailNodeInfo(relation.RelationName, nodes));
			}
			visited.Remove(table);
			return (DetailNodeInfo[])res.ToArray(typeof(DetailNodeInfo));
		}
	}
}
