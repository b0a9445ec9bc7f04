using System.Collections;

namespace DevExpress.ZenmeRix.Controls.Utils.Menu {
	/// <summary>
	/// A popup menu description that a menu manager shows.
	/// </summary>
	public class DXPopupMenu {
		string caption;
		ArrayList items = new ArrayList();
		public DXPopupMenu(string caption) { this.caption = caption; }
		public string Caption { get { return caption; } }
		public ArrayList Items { get { return items; } }
	}
}
