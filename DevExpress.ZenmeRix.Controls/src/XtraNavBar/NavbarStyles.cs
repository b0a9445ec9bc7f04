/*
 * Exposes a navbar control's named view styles as typed properties and supplies a converter that
 * lists a navbar's styles for editing. Each property getter looks its style up by a fixed key
 * through the control, and each setter records that style's name against the key in the control's
 * ViewStyles map. The converter works out which control to use from the object it was built with:
 * the control itself, a nav element, or the first item of an array of either.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.ZenmeRix.Controls.Utils.Design;
namespace DevExpress.ZenmeRix.Controls.XtraNavBar {
	public class NavBarStylesInfo : BaseStylesInfo {
		/// <summary>
		/// The control that owns the style tables; every property below reads and writes through
		/// it, so it must be set before any style is accessed.
		/// </summary>
		private NavBarControl navBar;
		public NavBarStylesInfo(NavBarControl navBar) {
			this.navBar = navBar;
		}
		[Browsable(false)]
		public NavBarControl NavBar { get { return navBar; } }
		[Description("Gets the hashtable storing the navbar control's styles.")]
		public override ViewStyleHashtable Styles { get { return NavBar.Styles; } }
		/// <summary>
		/// A null style is replaced by the entry stored under the same key in the control's Styles
		/// table. Only the style's name is written to ViewStyles, so the control keeps a link by
		/// name rather than holding the object here.
		/// </summary>
		public override void SetStyle(string name, ViewStyle style) {
			if (style == null) style = NavBar.Styles[name];
			NavBar.ViewStyles[name] = style.StyleName;
		}
		/// <summary>
		/// The cast with "as" gives null when the control returns a style that is not a
		/// ViewStyleEx, so callers of the properties must allow for null.
		/// </summary>
		protected ViewStyleEx GetStyle(string name) {
			return NavBar.GetStyleByViewName(name) as ViewStyleEx;
		}
		[Description("Gets or sets the style used to paint the active group's caption when the \"NavigationPane\" view is applied.")]
		public virtual ViewStyleEx NavigationPaneHeader {
			get { return GetStyle("NavigationPaneHeader"); }
			set { SetStyle("NavigationPaneHeader", value); }
		}
		[Description("Gets or sets the style used to paint the backgrounds of groups.")]
		public virtual ViewStyleEx GroupBackground {
			get { return GetStyle("GroupBackground"); }
			set { SetStyle("GroupBackground", value); }
		}
		[Description("Gets or sets the style used to paint group captions.")]
		public virtual ViewStyleEx GroupHeader {
			get { return GetStyle("GroupHeader"); }
			set { SetStyle("GroupHeader", value); }
		}
		[Description("Gets or sets the style used to paint a pressed group's caption.")]
		public virtual ViewStyleEx GroupHeaderPressed {
			get { return GetStyle("GroupHeaderPressed"); }
			set { SetStyle("GroupHeaderPressed", value); }
		}
		[Description("Gets or sets the style used to paint a hottracked group's caption.")]
		public virtual ViewStyleEx GroupHeaderHotTracked {
			get { return GetStyle("GroupHeaderHotTracked"); }
			set { SetStyle("GroupHeaderHotTracked", value); }
		}
		[Description("Gets or sets the style used to paint an expanded group's caption.")]
		public virtual ViewStyleEx GroupHeaderActive {
			get { return GetStyle("GroupHeaderActive"); }
			set { SetStyle("GroupHeaderActive", value); }
		}
		[Description("Gets or sets the style used to paint links.")]
		public virtual ViewStyleEx Item {
			get { return GetStyle("Item"); }
			set { SetStyle("Item", value); }
		}
		[Description("Gets or sets the style used to paint pressed links.")]
		public virtual ViewStyleEx ItemPressed {
			get { return GetStyle("ItemPressed"); }
			set { SetStyle("ItemPressed", value); }
		}
		[Description("Gets or sets the style used to paint hottracked links.")]
		public virtual ViewStyleEx ItemHotTracked {
			get { return GetStyle("ItemHotTracked"); }
			set { SetStyle("ItemHotTracked", value); }
		}
		[Description("Gets or sets the style used to paint disabled links.")]
		public virtual ViewStyleEx ItemDisabled {
			get { return GetStyle("ItemDisabled"); }
			set { SetStyle("ItemDisabled", value); }
		}
		[Description("Gets or sets the style used to paint the navbar's background.")]
		public virtual ViewStyleEx Background {
			get { return GetStyle("Background"); }
			set { SetStyle("Background", value); }
		}
		[Description("Gets or sets the style used to paint scroll buttons.")]
		public virtual ViewStyleEx Button {
			get { return GetStyle("Button"); }
			set { SetStyle("Button", value); }
		}
		[Description("Gets or sets the style used to paint pressed scroll buttons.")]
		public virtual ViewStyleEx ButtonPressed {
			get { return GetStyle("ButtonPressed"); }
			set { SetStyle("ButtonPressed", value); }
		}
		[Description("Gets or sets the style used to paint hottracked scroll buttons.")]
		public virtual ViewStyleEx ButtonHotTracked {
			get { return GetStyle("ButtonHotTracked"); }
			set { SetStyle("ButtonHotTracked", value); }
		}
		[Description("Gets or sets the style used to paint hints.")]
		public virtual ViewStyleEx Hint {
			get { return GetStyle("Hint"); }
			set { SetStyle("Hint", value); }
		}
		[Description("Gets or sets the style used to paint drag and drop target lines (lines that indicate the position where links being dragged can be dropped).")]
		public virtual ViewStyleEx LinkDropTarget {
			get { return GetStyle("LinkDropTarget"); }
			set { SetStyle("LinkDropTarget", value); }
		}
	}
	public class NavBarStylesViewStyleConverter : BaseStylesViewStyleConverter {
		private object instance = null;
		/// <summary>
		/// Null goes to the base constructor, and the object to inspect is kept in this class's own
		/// field instead.
		/// </summary>
		public NavBarStylesViewStyleConverter(object instance) : base(null) { 
			this.instance = instance;
		}
		protected virtual object Instance { get { return instance; } }
		protected virtual NavBarControl NavBar {
			// An array such as two selected nav elements resolves through its first item only, so
			// the first element's NavBar is used. An empty array is left as the array itself,
			// matches neither type, and yields null.
			get {
				object item = Instance;
				if(Instance is Array) {
					Array array = Instance as Array;
					if(array.Length > 0) item = array.GetValue(0);
				}
				if(item is NavBarControl) return item as NavBarControl;
				if(item is NavElement) return (item as NavElement).NavBar;
				return null;
			}
		}		
		/// <summary>
		/// Gives null rather than throwing when no control could be resolved from the instance.
		/// </summary>
		public override ViewStyleHashtable Styles { get { return NavBar == null ? null : NavBar.Styles; } }
		protected override string DefaultName { get { return "(none)"; } }
		/// <summary>
		/// Returns true so the base converter is told to offer only user styles.
		/// </summary>
		protected override bool AllowOnlyUserStyles { get { return true; } }
	}
}
