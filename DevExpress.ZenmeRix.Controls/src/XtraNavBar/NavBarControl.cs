using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using DevExpress.ZenmeRix.Controls.Utils;

namespace DevExpress.ZenmeRix.Controls.XtraNavBar {
	/// <summary>
	/// The navigation bar's style tables: Styles holds the styles by name (one per painted element,
	/// plus the user's), ViewStyles maps an element's name to the name of the style it uses.
	/// </summary>
	public class NavBarControl : Component {
		internal static readonly string[] ElementNames = new string[] { "NavigationPaneHeader", "GroupBackground", "GroupHeader",
			"GroupHeaderPressed", "GroupHeaderHotTracked", "GroupHeaderActive", "Item", "ItemPressed", "ItemHotTracked", "ItemDisabled",
			"Background", "Button", "ButtonPressed", "ButtonHotTracked", "Hint", "LinkDropTarget" };
		ViewStyleHashtable styles = new ViewStyleHashtable("NavBar");
		Hashtable viewStyles = new Hashtable();
		NavBarStylesInfo stylesInfo;
		public NavBarControl() {
			foreach(string name in ElementNames)
				styles.Add(new ViewStyleEx(name, "NavBar", string.Empty, false, false, false, HorzAlignment.Default, VertAlignment.Default,
					null, Color.Empty, Color.Empty, Color.Empty, LinearGradientMode.Horizontal));
			stylesInfo = new NavBarStylesInfo(this);
		}
		public ViewStyleHashtable Styles { get { return styles; } }
		public Hashtable ViewStyles { get { return viewStyles; } }
		public NavBarStylesInfo StylesInfo { get { return stylesInfo; } }
		/// <summary>
		/// The style the element uses: the one named in ViewStyles, else the element's own.
		/// </summary>
		public ViewStyle GetStyleByViewName(string viewName) {
			string styleName = viewStyles[viewName] as string;
			ViewStyle style = styleName == null ? null : styles[styleName];
			return style ?? styles[viewName];
		}
	}
	/// <summary>
	/// A group or item of a navigation bar.
	/// </summary>
	public class NavElement : Component {
		NavBarControl navBar;
		public NavElement() { }
		public NavElement(NavBarControl navBar) { this.navBar = navBar; }
		[Browsable(false)]
		public NavBarControl NavBar { get { return navBar; } set { navBar = value; } }
	}
}
