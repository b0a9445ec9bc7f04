/*
 * Implements a small bar system on WinForms. A BarManager holds bars and items, and its outermost
 * EndInit asks each bar to build a ToolStrip on the manager's Form, with one ToolStripButton per
 * linked item. Each button is recorded in its item's buttons list, and its Click calls the item's
 * OnClick, which raises ItemClick only while the item is enabled. Setting Caption, Hint, Enabled,
 * Glyph or ImageIndex later rewrites every recorded button, while Name, Id and GlyphDisabled are
 * only stored. A bar builds its strip at most once, and only if Form was set when EndInit ran.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.ZenmeRix.Controls.XtraBars {
	public enum BarDockStyle { None, Left, Top, Right, Bottom, Standalone }

	public class ItemClickEventArgs : EventArgs {
		BarItem item;
		public ItemClickEventArgs(BarItem item) { this.item = item; }
		public BarItem Item { get { return item; } }
	}
	public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

	/// <summary>
	/// A command of a bar manager, shown as a button on each bar that links it. Changing Enabled,
	/// Caption or Glyph updates those buttons.
	/// </summary>
	public class BarItem : Component {
		string caption = string.Empty, hint = string.Empty, name = string.Empty;
		bool enabled = true;
		Image glyph, glyphDisabled;
		int id = -1, imageIndex = -1;
		/// <summary>
		/// Filled by Bar.Show with one entry per bar that links this item, so an item linked on two
		/// bars keeps two buttons that always update together.
		/// </summary>
		internal ArrayList buttons = new ArrayList();
		/// <summary>
		/// Assigned by Bar.Show; while it is null, ImageIndex cannot resolve to an image.
		/// </summary>
		internal BarManager manager;
		public event ItemClickEventHandler ItemClick;
		public string Caption { get { return caption; } set { caption = value; UpdateButtons(); } }
		public string Hint { get { return hint; } set { hint = value; UpdateButtons(); } }
		public string Name { get { return name; } set { name = value; } }
		public bool Enabled { get { return enabled; } set { enabled = value; UpdateButtons(); } }
		public Image Glyph { get { return glyph; } set { glyph = value; UpdateButtons(); } }
		public Image GlyphDisabled { get { return glyphDisabled; } set { glyphDisabled = value; } }
		public int Id { get { return id; } set { id = value; } }
		public int ImageIndex { get { return imageIndex; } set { imageIndex = value; UpdateButtons(); } }
		internal void UpdateButtons() {
			foreach(ToolStripButton button in buttons) UpdateButton(button);
		}
		/// <summary>
		/// Glyph takes priority over ImageIndex. The index is used only when Glyph is null, Images
		/// holds an ImageList and the index is in range. For example, ImageIndex 3 with three
		/// images leaves the button without an image. GlyphDisabled is not read here.
		/// </summary>
		internal void UpdateButton(ToolStripButton button) {
			button.Text = caption;
			button.ToolTipText = hint;
			button.Enabled = enabled;
			Image image = glyph;
			ImageList images = manager == null ? null : manager.Images as ImageList;
			if(image == null && images != null && imageIndex >= 0 && imageIndex < images.Images.Count) image = images.Images[imageIndex];
			button.Image = image;
			button.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
		}
		internal void OnClick() {
			// A disabled item raises nothing, even if OnClick is reached.
			if(enabled && ItemClick != null) ItemClick(this, new ItemClickEventArgs(this));
		}
	}
	public class BarButtonItem : BarItem { }

	public class LinkPersistInfo {
		BarItem item;
		public LinkPersistInfo(BarItem item) { this.item = item; }
		public BarItem Item { get { return item; } }
	}
	public class LinksInfo : CollectionBase {
		public LinkPersistInfo this[int index] { get { return (LinkPersistInfo)List[index]; } }
		public int Add(LinkPersistInfo info) { return List.Add(info); }
		public void AddRange(LinkPersistInfo[] infos) { foreach(LinkPersistInfo info in infos) Add(info); }
	}
	public class OptionsBar {
		/// <summary>
		/// Of these options, only DrawDragBorder is read, by Bar.Show, to choose the grip style.
		/// </summary>
		bool allowQuickCustomization = true, allowRename, disableClose, disableCustomization, drawDragBorder = true;
		public bool AllowQuickCustomization { get { return allowQuickCustomization; } set { allowQuickCustomization = value; } }
		public bool AllowRename { get { return allowRename; } set { allowRename = value; } }
		public bool DisableClose { get { return disableClose; } set { disableClose = value; } }
		public bool DisableCustomization { get { return disableCustomization; } set { disableCustomization = value; } }
		public bool DrawDragBorder { get { return drawDragBorder; } set { drawDragBorder = value; } }
	}
	/// <summary>
	/// A tool bar of a bar manager: the items it links, shown as a WinForms tool strip docked on
	/// the manager's form.
	/// </summary>
	public class Bar {
		string barName = string.Empty, text = string.Empty;
		int dockCol, dockRow;
		BarDockStyle dockStyle = BarDockStyle.Top;
		LinksInfo linksPersistInfo = new LinksInfo();
		OptionsBar optionsBar = new OptionsBar();
		ToolStrip strip;
		public string BarName { get { return barName; } set { barName = value; } }
		public string Text { get { return text; } set { text = value; } }
		public int DockCol { get { return dockCol; } set { dockCol = value; } }
		public int DockRow { get { return dockRow; } set { dockRow = value; } }
		public BarDockStyle DockStyle { get { return dockStyle; } set { dockStyle = value; } }
		public LinksInfo LinksPersistInfo { get { return linksPersistInfo; } }
		public OptionsBar OptionsBar { get { return optionsBar; } }
		internal void Show(BarManager manager) {
			// A second call returns once the strip exists. Without a Form, it returns before
			// creating the strip, so a later EndInit can still show the bar.
			if(strip != null || manager.Form == null) return;
			strip = new ToolStrip();
			strip.Name = barName;
			strip.Text = text;
			strip.GripStyle = optionsBar.DrawDragBorder ? ToolStripGripStyle.Visible : ToolStripGripStyle.Hidden;
			// None and Standalone fall to the default and dock at the top; DockCol and DockRow do
			// not affect placement.
			switch(dockStyle) {
				case BarDockStyle.Left: strip.Dock = System.Windows.Forms.DockStyle.Left; break;
				case BarDockStyle.Right: strip.Dock = System.Windows.Forms.DockStyle.Right; break;
				case BarDockStyle.Bottom: strip.Dock = System.Windows.Forms.DockStyle.Bottom; break;
				default: strip.Dock = System.Windows.Forms.DockStyle.Top; break;
			}
			foreach(LinkPersistInfo link in linksPersistInfo) {
				BarItem item = link.Item;
				ToolStripButton button = new ToolStripButton();
				button.Name = item.Name;
				// Overwrites any earlier manager, so the item resolves ImageIndex against the
				// manager of the last bar that showed it.
				item.manager = manager;
				item.UpdateButton(button);
				item.buttons.Add(button);
				// The item variable is declared inside the loop, so each handler captures its own
				// item rather than the last one in the list.
				button.Click += delegate { item.OnClick(); };
				strip.Items.Add(button);
			}
			manager.Form.Controls.Add(strip);
		}
	}
	public class Bars : CollectionBase {
		public Bar this[int index] { get { return (Bar)List[index]; } }
		public int Add(Bar bar) { return List.Add(bar); }
		public void AddRange(Bar[] bars) { foreach(Bar bar in bars) Add(bar); }
	}
	public class BarItems : CollectionBase {
		public BarItem this[int index] { get { return (BarItem)List[index]; } }
		public int Add(BarItem item) { return List.Add(item); }
		public void AddRange(BarItem[] items) { foreach(BarItem item in items) Add(item); }
	}
	/// <summary>
	/// Where the manager's bars dock on its form; the bars are docked tool strips, so these hold nothing.
	/// </summary>
	public class BarDockControl : Control { }
	public class BarDockControls : CollectionBase {
		public BarDockControl this[int index] { get { return (BarDockControl)List[index]; } }
		public int Add(BarDockControl control) { return List.Add(control); }
	}
	/// <summary>
	/// The bars and items of a form; the bars appear on the form when its initialization ends.
	/// </summary>
	public class BarManager : Component, ISupportInitialize {
		bool allowCustomization = true, allowMoveBarOnToolbar = true, allowQuickCustomization = true, allowShowToolbarsPopup = true;
		Bars bars = new Bars();
		BarItems items = new BarItems();
		BarDockControls dockControls = new BarDockControls();
		Control form;
		object images;
		int maxItemId, initCount;
		/// <summary>
		/// Joining the container ties this component's disposal to the container's.
		/// </summary>
		public BarManager(IContainer container) { if(container != null) container.Add(this); }
		public bool AllowCustomization { get { return allowCustomization; } set { allowCustomization = value; } }
		public bool AllowMoveBarOnToolbar { get { return allowMoveBarOnToolbar; } set { allowMoveBarOnToolbar = value; } }
		public bool AllowQuickCustomization { get { return allowQuickCustomization; } set { allowQuickCustomization = value; } }
		public bool AllowShowToolbarsPopup { get { return allowShowToolbarsPopup; } set { allowShowToolbarsPopup = value; } }
		public Bars Bars { get { return bars; } }
		public BarItems Items { get { return items; } }
		public BarDockControls DockControls { get { return dockControls; } }
		public Control Form { get { return form; } set { form = value; } }
		public object Images { get { return images; } set { images = value; } }
		/// <summary>
		/// Stored only; nothing here assigns ids from it.
		/// </summary>
		public int MaxItemId { get { return maxItemId; } set { maxItemId = value; } }
		public void BeginInit() { initCount++; }
		public void EndInit() {
			// Calls nest. After two BeginInit calls initCount is 2, the first EndInit drops it to
			// 1 and returns, and the second drops it to 0 and shows the bars. An EndInit without a
			// BeginInit finds 0, leaves it at 0 and shows the bars at once.
			if(initCount > 0 && --initCount > 0) return;
			foreach(Bar bar in bars) bar.Show(this);
		}
	}
}
