/*
 * Wraps Visual Studio command bars so the rest of the program can use them through MenuBar and
 * IMenuControl. MenuBar70 holds one CommandBar and passes almost every member straight to it. It
 * converts between its zero-based indices and the one-based COM control collection, and it turns
 * each raw control into an IMenuControl through VSCore.Manager.Menus.GetControl. MenuBarFinder70
 * resolves the well-known menus by their command bar names through the same manager. For the
 * editor context, it picks the HTML editor bar when the active window is an HTML code window.
 */
using System;
using System.Collections;

namespace DevExpress.SolriNex.Menus {
	using Debug = DevExpress.SolriNex.Diagnostics.Menus.Debug;
	using Log = DevExpress.SolriNex.Diagnostics.Menus.Log;
	using EnvDTE = global::EnvDTE;

	public class MenuBar70 : MenuBar {
		private Microsoft.VisualStudio.CommandBars.CommandBar _Bar;

		internal MenuBar70(String name) {
			if (name == null) {
				throw new ArgumentNullException("name");
			}

			try {
				// The manager's menus are cast to MenuManager70 to reach its CommandBars. A failed
				// cast or an unknown name is logged here and then rethrown, so the caller still
				// sees the error.
				this._Bar = ((MenuManager70) VSCore.Manager.Menus).CommandBars[name];
			} catch (Exception e) {
				DevExpress.SolriNex.Diagnostics.Menus.Log.SendException(String.Format("Could not retrieve CommandBar with the name, \"{0}\"", name), e);
				throw;
			}

			// Initialize runs only after _Bar has been assigned, so any Bar access it makes finds
			// a wrapped bar.
			base.Initialize();
		}

		internal MenuBar70(Microsoft.VisualStudio.CommandBars.CommandBar bar) {
			if (bar == null) {
				throw new ArgumentNullException("bar");
			}

			this._Bar = bar;
			base.Initialize();
		}

		protected override void DeleteBar() {
			this.Bar.Delete();
		}

		/// <summary>
		/// Reading InstanceId throws once the host has discarded the bar. The catch turns any such
		/// failure into false instead of letting it escape.
		/// </summary>
		protected override bool IsAlive {
			get {
				try {
					Int32 ID = Bar.InstanceId;
					return true;
				} catch {
					return false;
				}
			}
		}

		/// <summary>
		/// Throws ObjectDisposedException when no bar is wrapped. The members below read the bar
		/// through this property rather than through the field.
		/// </summary>
		internal Microsoft.VisualStudio.CommandBars.CommandBar Bar {
			get {
				if (this._Bar == null) {
					throw new ObjectDisposedException("Bar");
				}

				return this._Bar;
			}
		}

		/// <summary>
		/// Depth-first search that returns the first control whose caption matches exactly, or
		/// null. The COM collection is one-based, so i runs from 1 to Count. The type filter is
		/// applied before recursion, so a popup is descended into only when type is Any or matches
		/// the popup's own type. For example, a recursive search for a button never looks inside
		/// submenus.
		/// </summary>
		private IMenuControl FindByCaption(Microsoft.VisualStudio.CommandBars.CommandBar bar, ControlType type, String caption, Boolean recursive) {
			IMenuControl control = null;
			Microsoft.VisualStudio.CommandBars.CommandBarControls controls = bar.Controls;

			for (Int32 i = 1; i <= controls.Count; i++) {
				Microsoft.VisualStudio.CommandBars.CommandBarControl item = controls[i];

				if ((type == ControlType.Any) || ((item.Type == EnumConverter.ToMsoControlType(type)))) {
					if (item.Caption == caption) {
						control = VSCore.Manager.Menus.GetControl(item);
						break;
					} else if (recursive && (item is Microsoft.VisualStudio.CommandBars.CommandBarPopup)) {
						control = this.FindByCaption(((Microsoft.VisualStudio.CommandBars.CommandBarPopup) item).CommandBar, type, caption, recursive);
						if (control != null)
							break;
					}

				}
			}

			return control;
		}

		public override Boolean Equals(Object obj) {
			if (obj == null) {
				return false;
			}

			// Uses an exact type check, so an instance of a subclass never compares equal.
			if (obj.GetType() != typeof (MenuBar70)) {
				return false;
			}
			
			// Two wrappers are equal when their bars share both name and InstanceId. GetHashCode
			// uses InstanceId alone, which keeps equal objects on equal hash codes.
			return this.Bar.Name == ((MenuBar70) obj).Bar.Name && this.Bar.InstanceId == ((MenuBar70) obj).Bar.InstanceId;
		}

		public override Int32 GetHashCode() {
			return this.Bar.InstanceId;
		}

		public override String ToString() {
			return this.Bar.Name;
		}

		public override void Reset() {
			this.Bar.Reset();
		}

		public override void ShowPopup(Int32 x, Int32 y) {
			// Does nothing unless the bar is positioned as a popup.
			if (this.Bar.Position == Microsoft.VisualStudio.CommandBars.MsoBarPosition.msoBarPopup) {
				this.Bar.ShowPopup(x, y);
			}
		}

		public override void ShowPopup() {
			if (this.Bar.Position == Microsoft.VisualStudio.CommandBars.MsoBarPosition.msoBarPopup) {
				// Type.Missing leaves both coordinates to the COM default.
				this.Bar.ShowPopup(System.Type.Missing, System.Type.Missing);
			}
		}

		public override Boolean AdaptiveMenu {
			get {
				return this.Bar.AdaptiveMenu;
			}

			set {
				this.Bar.AdaptiveMenu = value;
			}
		}

		public override Boolean BuiltIn {
			get {
				return this.Bar.BuiltIn;
			}
		}

		public override String Context {
			get {
				return this.Bar.Context;
			}

			set {
				// Assignments are silently ignored for built-in bars.
				if (!(this.Bar.BuiltIn)) {
					this.Bar.Context = value;
				}
			}
		}

		public override Boolean Enabled {
			get {
				return this.Bar.Enabled;
			}

			set {
				this.Bar.Enabled = value;
			}
		}

		public override Int32 Height {
			get {
				return this.Bar.Height;
			}
			set {
				this.Bar.Height = value;
			}
		}

		public override Int32 ID {
			get {
				return this.Bar.Id;
			}
		}

		public override Int32 Index {
			get {
				// Converts the one-based COM index to zero-based; the first bar, COM index 1,
				// reports 0.
				return this.Bar.Index - 1;
			}
		}

		public override Int32 Left {
			get {
				return this.Bar.Left;
			}
			set {
				this.Bar.Left = value;
			}
		}

		public override String LocalizedName {
			get {
				return this.Bar.NameLocal;
			}
			set {
				this.Bar.NameLocal = value;
			}
		}

		public override String Name {
			get {
				return this.Bar.Name;
			}
			set {
				this.Bar.Name = value;
			}
		}

		public override Object Parent {
			get {
				return this.Bar.Parent;
			}
		}

		public override BarPosition Position {
			get {
				return EnumConverter.ToBarPosition(this.Bar.Position);
			}
			set {
				this.Bar.Position = EnumConverter.ToMsoBarPosition(value);
			}
		}

		public override BarProtection Protection {
			get {
				return EnumConverter.ToBarProtection(this.Bar.Protection);
			}
			set {
				this.Bar.Protection = EnumConverter.ToMsoBarProtection(value);
			}
		}

		public override Int32 RowIndex {
			get {
				return this.Bar.RowIndex;
			}
			set {
				this.Bar.RowIndex = value;
			}
		}

		public override Int32 Top {
			get {
				return this.Bar.Top;
			}
			set {
				this.Bar.Top = value;
			}
		}

		public override BarType Type {
			get {
				return EnumConverter.ToBarType(this.Bar.Type);
			}
		}

		public override Boolean Visible {
			get {
				return this.Bar.Visible;
			}
			set {
				this.Bar.Visible = value;
			}
		}

		public override Int32 Width {
			get {
				return this.Bar.Width;
			}
			set {
				this.Bar.Width = value;
			}
		}

		public override IEnumerator GetEnumerator() {
			return new MenuControlEnumerator(this.Bar.Controls);
		}

		public override IMenuControl Add(ControlType type) {
			Object typeConverted = EnumConverter.ToMsoControlType(type);
			Object typeMissing = System.Type.Missing;
			// The last Add argument, Temporary, is true; the other optional arguments are skipped
			// with Type.Missing.
			Object typeIsTemporary = true;

			Microsoft.VisualStudio.CommandBars.CommandBarControl item = this.Bar.Controls.Add(typeConverted, typeMissing, typeMissing, typeMissing, typeIsTemporary);
			return VSCore.Manager.Menus.GetControl(item);
		}

		public override IMenuControl Find(ControlType type, String tag, Boolean recursive) {
			// Any becomes Type.Missing so FindControl does not filter by type, and a null tag is
			// skipped the same way. Returns null when FindControl finds nothing.
			Object typeConverted = type == ControlType.Any ? System.Type.Missing : (Object) EnumConverter.ToMsoControlType(type);
			Object typeMissing = System.Type.Missing;
			Object typeTag = tag != null ? tag : System.Type.Missing;
			Object typeIsVisible = System.Type.Missing;
			Object typeRecursive = recursive;

			Microsoft.VisualStudio.CommandBars.CommandBarControl item = this.Bar.FindControl(typeConverted, typeMissing, typeTag, typeIsVisible, typeRecursive);
			if (item != null) {
				return VSCore.Manager.Menus.GetControl(item);
			}

			return null;
		}

		public override IMenuControl FindByCaption(ControlType type, String caption, Boolean recursive) {
			if (caption == null) {
				throw new ArgumentNullException("caption");
			}

			return this.FindByCaption(this.Bar, type, caption, recursive);
		}

		public override IMenuControl Insert(Int32 index, ControlType type) {
			Microsoft.VisualStudio.CommandBars.CommandBarControls items = this.Bar.Controls;

			// Only existing positions 0 to Count-1 are accepted, so Insert cannot append (Add does
			// that), and on an empty bar every index throws.
			if ((index < 0) || (index >= items.Count)) {
				throw new ArgumentOutOfRangeException("index", index, String.Format("index is out of range. Valid values are 0 to {0}", items.Count - 1));
			}

			// The shifted index is passed as the Before argument of Add. For example, Insert(0, …)
			// becomes Before = 1, which makes the new control the first one.
			index++;

			Object typeConverted = EnumConverter.ToMsoControlType(type);
			Object typeMissing = System.Type.Missing;
			Object typeIndex = index;
			Object typeIsTemporary = true;

			Microsoft.VisualStudio.CommandBars.CommandBarControl item = items.Add(typeConverted, typeMissing, typeMissing, typeIndex, typeIsTemporary);
			return VSCore.Manager.Menus.GetControl(item);
		}

		public override void RemoveAt(Int32 index) {
			Microsoft.VisualStudio.CommandBars.CommandBarControls items = this.Bar.Controls;

			// Same zero-based range check as Insert.
			if ((index < 0) || (index >= items.Count)) {
				throw new ArgumentOutOfRangeException("index", index, String.Format("index is out of range. Valid values are 0 to {0}", items.Count - 1));
			}

			// Shifts to the one-based position of the COM collection.
			index++;
			Microsoft.VisualStudio.CommandBars.CommandBarControl item = items[index];
			item.Delete(false);
		}

		public override Int32 Count {
			get {
				return this.Bar.Controls.Count;
			}
		}

		public override IMenuControl this[Int32 index] {
			get {
				Microsoft.VisualStudio.CommandBars.CommandBarControls items = this.Bar.Controls;

				// Same range check. An out-of-range index throws instead of reaching the COM
				// indexer.
				if ((index < 0) || (index >= items.Count)) {
					throw new ArgumentOutOfRangeException("index", index, String.Format("index is out of range. Valid values are 0 to {0}", items.Count - 1));
				}
				
				// A zero-based index of 2 reads COM item 3.
				index++;
				Microsoft.VisualStudio.CommandBars.CommandBarControl item = items[index];
				return VSCore.Manager.Menus.GetControl(item);
			}
		}

		/// <summary>
		/// Index 0 means before the first control. MoveNext steps through 1 to Count, reading Count
		/// live on each call. With two controls, MoveNext returns true, true, then false once the
		/// index reaches 3. Current throws before the first MoveNext and past the end.
		/// </summary>
		private class MenuControlEnumerator : IEnumerator {
			private Microsoft.VisualStudio.CommandBars.CommandBarControls _Controls;
			private Int32 _Index;

			public MenuControlEnumerator(Microsoft.VisualStudio.CommandBars.CommandBarControls controls) {
				this._Controls = controls;
				this._Index = 0;
			}

			public Boolean MoveNext() {
				this._Index++;

				return (this._Index >= 1) && (this._Index <= this._Controls.Count);
			}

			public void Reset() {
				this._Index = 0;
			}

			public Object Current {
				get {
					// Guards both ends so the COM indexer is only given positions from 1 to Count.
					if ((this._Index < 1) || (this._Index > this._Controls.Count)) {
						throw new InvalidOperationException();
					}

					Microsoft.VisualStudio.CommandBars.CommandBarControl item = this._Controls[this._Index];
					return VSCore.Manager.Menus.GetControl(item);
				}
			}
		}
	}

	public class MenuBarFinder70 : MenuBarFinder {
		private Microsoft.VisualStudio.CommandBars.CommandBars _CommandBars;

		public MenuBarFinder70(Microsoft.VisualStudio.CommandBars.CommandBars bars) {
			if (bars == null) {
				throw new ArgumentNullException("bars");
			}

			this._CommandBars = bars;
		}

		private Microsoft.VisualStudio.CommandBars.CommandBars CommandBars {
			get {
				return this._CommandBars;
			}
		}

		protected override MenuBar GetMainMenu() {
			// Each well-known menu is looked up by its command bar name through the manager's Bars
			// collection.
			return VSCore.Manager.Menus.Bars["MenuBar"];
		}

		protected override MenuBar GetFileMenu() {
			return VSCore.Manager.Menus.Bars["File"];
		}

		protected override MenuBar GetEditMenu() {
			return VSCore.Manager.Menus.Bars["Edit"];
		}

		protected override MenuBar GetToolsMenu() {
			return VSCore.Manager.Menus.Bars["Tools"];
		}

		protected override MenuBar GetWindowMenu() {
			return VSCore.Manager.Menus.Bars["Window"];
		}

		protected override MenuBar GetHelpMenu() {
			return VSCore.Manager.Menus.Bars["Help"];
		}

		protected override MenuBar GetEditorContext() {
			// In an HTML code window, the bar comes from HtmlEditorContextId via CommandBarFromId.
			// Otherwise the "Code Window" bar is used.
			if (DevExpress.SolriNex.Core.SolriNex.Windows.IsHTMLCodeWindow(DevExpress.SolriNex.Core.SolriNex.Windows.Active))
				return VSCore.Manager.Menus.GetBar(base.CommandBarFromId(Constants.HtmlEditorContextId));
			else
				return VSCore.Manager.Menus.Bars["Code Window"];
		}

		protected override MenuBar GetProjectContext() {
			return VSCore.Manager.Menus.Bars["Project"];
		}

		protected override MenuBar GetSolutionContext() {
			return VSCore.Manager.Menus.Bars["Solution"];
		}

		protected override MenuBar GetDevExpress() {
			// Returns the Bar of Menus.ZenmeRix instead of a bar found by name.
			return DevExpress.SolriNex.Core.SolriNex.Menus.ZenmeRix.Bar;
		}
	}
}
