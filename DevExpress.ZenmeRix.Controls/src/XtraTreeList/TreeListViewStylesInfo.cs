/*
 * Exposes the tree list's view styles as named properties. Each property maps to a fixed index
 * into AppearanceName.DefaultStyleNames. A getter resolves that name through
 * treeList.GetStyleByNameCore. A setter stores the style's StyleName in treeList.ViewStyles under
 * the same name, so the table holds style names rather than style objects. Styles reads straight
 * through to treeList.Styles, with no copy kept here.
 */
using System.Drawing.Design;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.ZenmeRix.Controls.Utils.Design;
using System.Windows.Forms;

namespace DevExpress.ZenmeRix.Controls.XtraTreeList {
	public class TreeListViewStylesInfo : BaseStylesInfo {
		private TreeList treeList;
		
		public TreeListViewStylesInfo(TreeList treeList) { this.treeList = treeList; }
		public override ViewStyleHashtable Styles {
			get { return treeList.Styles; }
		}
		/// <summary>
		/// A null style is replaced by the entry currently stored in treeList.Styles under the same
		/// name, and that entry's name is written back.
		/// </summary>
		public override void SetStyle(string name, ViewStyle style) {
			if(style == null) style = treeList.Styles[name];
			treeList.ViewStyles[name] = style.StyleName;
		}
		
		protected void SetStyle(int styleId, ViewStyle style) {
			SetStyle(AppearanceName.DefaultStyleNames[styleId], style);
		}				
		/// <summary>
		/// Hides the base GetStyle and looks the style up by its default name at the given index.
		/// </summary>
		protected internal new ViewStyle GetStyle(int styleId) {
			return treeList.GetStyleByNameCore(AppearanceName.DefaultStyleNames[styleId]);						
		}
		public virtual ViewStyle HeaderPanel {
			get { return GetStyle(0); }
			set { SetStyle(0, value); }
		}
		public virtual ViewStyle FooterPanel {
			get { return GetStyle(1); }
			set { SetStyle(1, value); }
		}
		public virtual ViewStyle Row {
			get { return GetStyle(2); }
			set { SetStyle(2, value); }
		}
		public virtual ViewStyle EvenRow {
			get { return GetStyle(3); }
			set { SetStyle(3, value); }
		}
		public virtual ViewStyle OddRow {
			get { return GetStyle(4); }
			set { SetStyle(4, value); }
		}
		public virtual ViewStyle HorzLine {
			get { return GetStyle(5); }
			set { SetStyle(5, value); }
		}
		public virtual ViewStyle VertLine {
			get { return GetStyle(6); }
			set { SetStyle(6, value); }
		}
		public virtual ViewStyle Preview {
			get { return GetStyle(7); }
			set { SetStyle(7, value); }
		}
		public virtual ViewStyle FocusedRow {
			get { return GetStyle(8); }
			set { SetStyle(8, value); }
		}
		public virtual ViewStyle FocusedCell {
			get { return GetStyle(9); }
			set { SetStyle(9, value); }
		}
		public virtual ViewStyle GroupButton {
			get { return GetStyle(10); }
			set { SetStyle(10, value); }
		}
		public virtual ViewStyle TreeLine {
			get { return GetStyle(11); }
			set { SetStyle(11, value); }
		}
		public virtual ViewStyle GroupFooter {
			get { return GetStyle(12); }
			set { SetStyle(12, value); }
		}
		public virtual ViewStyle Empty {
			get { return GetStyle(13); }
			set { SetStyle(13, value); }
		}
		public virtual ViewStyle SelectedRow {
			get { return GetStyle(14); }
			set { SetStyle(14, value); }
		}
		public virtual ViewStyle HideSelectionRow {
			get { return GetStyle(15); }
			set { SetStyle(15, value); }
		}
	}	
}
