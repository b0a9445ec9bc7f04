using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.ZenmeRix.Controls.Utils.Drawing;
using DevExpress.ZenmeRix.Controls.XtraEditors.Drawing;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Printing;
using DevExpress.ZenmeRix.Controls.XtraTreeList.ViewInfo;

namespace DevExpress.ZenmeRix.Controls.XtraTreeList {
	/// <summary>
	/// The tree list's style tables: Styles holds the styles by name (one per painted element, plus
	/// the user's); ViewStyles maps an element's name to the name of the style it uses, and a change
	/// there reaches OnViewStyleValueChanged.
	/// </summary>
	public partial class TreeList : Control {
		static CellInfo printingCell;
		ViewStyleHashtable styles = new ViewStyleHashtable("TreeList");
		StyleHashTable viewStyles;
		TreeListViewStylesInfo stylesInfo;
		TreeListOptionsPrint optionsPrint = new TreeListOptionsPrint();
		public TreeList() {
			foreach(string name in AppearanceName.DefaultStyleNames) {
				AppearanceDefault d = AppearanceName.GetStyleDefaultsByName(name);
				styles.Add(new ViewStyle(name, "TreeList", ViewStyle.DefaultFont, string.Empty, ViewStyle.DefaultStyleOptions, false, false, false,
					HorzAlignment.Default, VertAlignment.Default, null, d.BackColor, d.ForeColor));
			}
			viewStyles = new StyleHashTable(this);
			stylesInfo = new TreeListViewStylesInfo(this);
		}
		/// <summary>
		/// The cell being printed, while its brick draws it.
		/// </summary>
		public static CellInfo PrintingCell { get { return printingCell; } set { printingCell = value; } }
		public ViewStyleHashtable Styles { get { return styles; } }
		public StyleHashTable ViewStyles { get { return viewStyles; } }
		public TreeListViewStylesInfo StylesInfo { get { return stylesInfo; } }
		public TreeListOptionsPrint OptionsPrint { get { return optionsPrint; } }
		/// <summary>
		/// The style an element uses: the one named in ViewStyles, else the element's own.
		/// </summary>
		protected internal virtual ViewStyle GetStyleByNameCore(string name) {
			string styleName = viewStyles[name] as string;
			ViewStyle style = styleName == null ? null : styles[styleName];
			return style ?? styles[name];
		}
		protected internal virtual void OnViewStyleValueChanged(object value) { Invalidate(); }
	}
	public class TreeListOptionsPrint {
		bool printHorzLines = true, printVertLines = true;
		public bool PrintHorzLines { get { return printHorzLines; } set { printHorzLines = value; } }
		public bool PrintVertLines { get { return printVertLines; } set { printVertLines = value; } }
	}
	/// <summary>
	/// Makes the bricks a tree list prints; IsPrinting is set while a cell brick paints.
	/// </summary>
	public class TreeListPrinter {
		internal bool isPrinting;
		TreeListOptionsPrint optionsPrint;
		public TreeListPrinter(TreeListOptionsPrint optionsPrint) { this.optionsPrint = optionsPrint; }
		public bool IsPrinting { get { return isPrinting; } }
		public CellBrick CreateCellBrick(CellInfo cell, BaseEditPainter painter, Brush borderBrush) {
			CellBrick brick = new CellBrick(cell, optionsPrint, this, borderBrush);
			brick.pb = painter;
			return brick;
		}
	}
	public class CustomDrawEventArgs : EventArgs {
		GraphicsCache cache;
		Rectangle bounds;
		AppearanceObject appearance;
		bool handled;
		public CustomDrawEventArgs(GraphicsCache cache, Rectangle bounds, AppearanceObject appearance) {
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
	/// The names of the tree list's painted elements, in the order of TreeListViewStylesInfo's properties.
	/// </summary>
	public static class AppearanceName {
		public static readonly string[] DefaultStyleNames = new string[] { "HeaderPanel", "FooterPanel", "Row", "EvenRow", "OddRow",
			"HorzLine", "VertLine", "Preview", "FocusedRow", "FocusedCell", "GroupButton", "TreeLine", "GroupFooter", "Empty",
			"SelectedRow", "HideSelectionRow" };
		public static AppearanceDefault GetStyleDefaultsByName(string name) {
			switch(name) {
				case "HeaderPanel": case "FooterPanel": case "GroupButton": case "GroupFooter":
					return new AppearanceDefault(SystemColors.ControlText, SystemColors.Control);
				case "HorzLine": case "VertLine": case "TreeLine":
					return new AppearanceDefault(SystemColors.ControlDark, SystemColors.ControlDark);
				case "FocusedRow": case "SelectedRow":
					return new AppearanceDefault(SystemColors.HighlightText, SystemColors.Highlight);
				case "HideSelectionRow":
					return new AppearanceDefault(SystemColors.InactiveCaptionText, SystemColors.InactiveCaption);
				default:
					return new AppearanceDefault(SystemColors.WindowText, SystemColors.Window);
			}
		}
	}
	/// <summary>
	/// The tree list's appearances by element name; an appearance's unset values come from its
	/// element's defaults.
	/// </summary>
	public class TreeListBaseAppearanceCollection {
		Hashtable appearances = new Hashtable();
		public AppearanceObject GetAppearance(string name) { return appearances[name] as AppearanceObject; }
		public void Convert(string name, ViewStyle style, AppearanceDefault defaults) {
			AppearanceObject app = GetAppearance(name);
			if(app == null) {
				AppearanceObject parent = new AppearanceObject();
				if(defaults != null) {
					parent.BackColor = defaults.BackColor;
					parent.ForeColor = defaults.ForeColor;
				}
				appearances[name] = app = new AppearanceObject(null, parent, name);
			}
			AppearanceConverter.ConvertAppearance(style, app);
		}
		public void Add(AppearanceObject appearance) { appearances[appearance.Name] = appearance; }
	}
}
namespace DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes {
	public partial class TreeListNode {
		bool expanded;
		public bool Expanded { get { return expanded; } set { expanded = value; } }
	}
}
namespace DevExpress.ZenmeRix.Controls.XtraTreeList.Columns {
	public partial class TreeListColumn {
		TreeList treeList;
		public TreeListColumn(TreeList treeList) { this.treeList = treeList; }
		public TreeList TreeList { get { return treeList; } }
	}
}
namespace DevExpress.ZenmeRix.Controls.XtraTreeList.ViewInfo {
	using DevExpress.ZenmeRix.Controls.XtraEditors.ViewInfo;
	using DevExpress.ZenmeRix.Controls.XtraTreeList.Columns;
	/// <summary>
	/// What a level of a node's indent shows.
	/// </summary>
	public enum TreeLineKind { None, Line, Middle, Last }
	/// <summary>
	/// Draws the tree's indent lines and expand buttons.
	/// </summary>
	public class TreePainter {
		public const int One = 1, Two = 2;
		/// <summary>
		/// Draws each TreeLineKind of indents in its own level rectangle, the first at r.
		/// </summary>
		public virtual void DrawIndents(Graphics g, ArrayList indents, RectangleF r, Brush brush) {
			foreach(object indent in indents) {
				float cx = r.X + r.Width / 2, cy = r.Y + r.Height / 2;
				switch((TreeLineKind)indent) {
					case TreeLineKind.Line:
						g.FillRectangle(brush, cx, r.Top, One, r.Height);
						break;
					case TreeLineKind.Middle:
						g.FillRectangle(brush, cx, r.Top, One, r.Height);
						g.FillRectangle(brush, cx, cy, r.Right - cx, One);
						break;
					case TreeLineKind.Last:
						g.FillRectangle(brush, cx, r.Top, One, cy - r.Top);
						g.FillRectangle(brush, cx, cy, r.Right - cx, One);
						break;
				}
				r.X += r.Width;
			}
		}
		/// <summary>
		/// A 9x9 box centred in r with a minus when expanded, a plus when not.
		/// </summary>
		public virtual void DrawButton(GraphicsCache cache, bool expanded, RectangleF r) {
			Graphics g = cache.Graphics;
			RectangleF box = new RectangleF(r.X + (r.Width - 9) / 2, r.Y + (r.Height - 9) / 2, 8, 8);
			g.FillRectangle(Brushes.White, box);
			g.DrawRectangle(cache.GetPen(SystemColors.ControlDark), box.X, box.Y, box.Width, box.Height);
			Pen pen = cache.GetPen(SystemColors.ControlText);
			g.DrawLine(pen, box.X + Two, box.Y + 4, box.Right - Two, box.Y + 4);
			if(!expanded) g.DrawLine(pen, box.X + 4, box.Y + Two, box.X + 4, box.Bottom - Two);
		}
	}
	public class ColumnInfo {
		TreeListColumn column;
		public ColumnInfo(TreeListColumn column) { this.column = column; }
		public TreeListColumn Column { get { return column; } }
	}
	/// <summary>
	/// A cell of a row: its column, appearance and the editor view info that paints its value.
	/// </summary>
	public class CellInfo {
		ColumnInfo columnInfo;
		AppearanceObject paintAppearance = new AppearanceObject();
		BaseEditViewInfo editorViewInfo;
		Rectangle bounds, cellValueRect;
		public CellInfo(ColumnInfo columnInfo, BaseEditViewInfo editorViewInfo) {
			this.columnInfo = columnInfo;
			this.editorViewInfo = editorViewInfo;
		}
		public ColumnInfo ColumnInfo { get { return columnInfo; } }
		public AppearanceObject PaintAppearance { get { return paintAppearance; } set { paintAppearance = value; } }
		public BaseEditViewInfo EditorViewInfo { get { return editorViewInfo; } }
		public Rectangle Bounds { get { return bounds; } }
		public Rectangle CellValueRect { get { return cellValueRect; } }
		/// <summary>
		/// Lays the editor out in bounds; the value rectangle is its content area.
		/// </summary>
		public virtual void CalcViewInfo(Graphics g, Point mousePos, Rectangle bounds) {
			this.bounds = bounds;
			if(editorViewInfo == null) {
				cellValueRect = bounds;
				return;
			}
			editorViewInfo.Bounds = bounds;
			editorViewInfo.CalcViewInfo(g);
			cellValueRect = editorViewInfo.ContentRect;
		}
	}
}
