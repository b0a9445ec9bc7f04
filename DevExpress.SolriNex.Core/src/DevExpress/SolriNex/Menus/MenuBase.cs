/*
 * Defines the version-independent model of the IDE's menus and toolbars: enums of bar and control
 * settings, interfaces for buttons, combo boxes and popups, and abstract MenuManager, MenuBars,
 * MenuBar, MenuControl and MenuBarFinder classes that each IDE version implements. Subclasses of
 * MenuBar and MenuControl call Initialize once their host object is set, which registers the
 * wrapper in the manager's cache; Delete removes the host object and then the cache entry. The
 * manager drops wrappers whose host is gone in RemoveDeadObjects and releases the rest on
 * ShutDown, calling each control's CleanUp.
 */
using System;
using System.Collections;
using System.Drawing;
using DevExpress.SolriNex.Core;

namespace DevExpress.SolriNex.Menus
{
	/// <summary>The menu layer's control kinds; Any (the Int32.MinValue marker) matches every kind.</summary>
	public enum ControlType
	{
		/// <summary>
		/// Any is what the MenuBar Find and FindByCaption overloads without a type pass; the kinds
		/// start at 1, and the alias names after WorkPane share the values of ComboBox and
		/// Dropdown, so a test for Combo also matches ComboBox.
		/// </summary>
		Any = Int32.MinValue,
		ActiveX = 1, AutoCompleteCombo, Button, ButtonDropdown, ButtonPopup, ComboBox, Custom, Dropdown, Edit,
		ExpandingGrid, Gauge, GenericDropdown, GraphicCombo, GraphicDropdown, GraphicPopup, Grid, Label, LabelEx,
		OCXDropdown, Pane, Popup, Spinner, SplitButtonMRUPopup, SplitButtonPopup, SplitDropdown, SplitExpandingGrid,
		WorkPane,
		// The names the 7.0 and 7.1 layers test for the combo box kinds.
		Combo = ComboBox, DropdownCombo = Dropdown, MSOControlComboBox = ComboBox, MSOControlDropdown = Dropdown
	}
	public enum BarPosition { Bottom, Floating, Left, MenuBar, Popup, Right, Top }
	public enum BarProtection { ChangeDock, ChangeVisible, Customize, HorizontalDock, Move, NoProtection, Resize, VerticalDock }
	public enum BarType { MenuBar, Normal, Popup }
	public enum ButtonHyperlinkType { Document, None, OpenFile }
	public enum ButtonState { Down, Mixed, Up }
	public enum ButtonStyle { Automatic, Caption, Icon, IconAndCaption, IconAndCaptionBelow, IconAndWrapCaption, IconAndWrapCaptionBelow, WrapCaption }
	public enum ComboStyle { Label, Normal }
	public enum ControlOLEUsage { Both, Client, Neither, Server }
	public enum OLEMenuGroup { Container, Edit, File, Help, None, Object, Window }

	/// <summary>A command bar known by its command group and menu id.</summary>
	public struct CommandBarId
	{
		Guid _Group;
		int _ID;
		/// <summary>
		/// Pairs the command group GUID with the menu id that MenuBarFinder.CommandBarFromId passes
		/// to FindCommandBar.
		/// </summary>
		public CommandBarId(Guid group, int id)
		{
			_Group = group;
			_ID = id;
		}
		public Guid Group { get { return _Group; } }
		public int ID { get { return _ID; } }
	}

	public interface IMenuControl
	{
		void Execute();
		bool BeginGroup { get; set; }
		EnvDTE.Command Command { get; }
		string Caption { get; set; }
		bool Enabled { get; set; }
		int ID { get; }
		int Index { get; }
		MenuBar Parent { get; }
		string Tag { get; set; }
		string TooltipText { get; set; }
		ControlType Type { get; }
		bool Visible { get; set; }
	}
	public interface IMenuButton : IMenuControl
	{
		event MenuButtonClickEventHandler Click;
		void SetFace(Bitmap bmp);
		int FaceID { get; set; }
		string ShortcutText { get; set; }
		ButtonState State { get; set; }
		ButtonStyle Style { get; set; }
	}
	public interface IMenuComboBox : IMenuControl
	{
		event MenuComboBoxEventHandler Change;
		void AddItem(string text);
		void Clear();
		int Count { get; }
		int SelectedIndex { get; set; }
		string Text { get; set; }
	}
	public interface IMenuPopup : IMenuControl, IEnumerable
	{
		MenuBar Bar { get; }
		IMenuControl Add(ControlType type);
		IMenuButton AddButton();
		IMenuPopup AddPopup();
		IMenuControl FindByCaption(string caption);
		int Count { get; }
		IMenuControl this[int index] { get; }
	}

	public class MenuButtonClickEventArgs : EventArgs
	{
		IMenuButton _Button;
		bool _CancelDefault;
		public IMenuButton Button { get { return _Button; } }
		/// <summary>True keeps the host from running the command bound to the button.</summary>
		public bool CancelDefault { get { return _CancelDefault; } set { _CancelDefault = value; } }
		public void SetValues(IMenuButton button)
		{
			_Button = button;
			// CancelDefault starts false on each SetValues, so a value set for an earlier click
			// does not carry over.
			_CancelDefault = false;
		}
		public void ClearValues()
		{
			// Only the button is cleared; CancelDefault keeps its value until the next SetValues.
			_Button = null;
		}
	}
	public delegate void MenuButtonClickEventHandler(object sender, MenuButtonClickEventArgs ea);

	public class MenuComboBoxEventArgs : EventArgs
	{
		IMenuComboBox _ComboBox;
		public IMenuComboBox ComboBox { get { return _ComboBox; } }
		public void SetValues(IMenuComboBox comboBox)
		{
			_ComboBox = comboBox;
		}
		public void ClearValues()
		{
			_ComboBox = null;
		}
	}
	public delegate void MenuComboBoxEventHandler(object sender, MenuComboBoxEventArgs ea);

	/// <summary>
	/// The IDE's menus and toolbars for one IDE version. Wrappers are cached by the host's
	/// InstanceId (their hash code), so one native object has one wrapper; dead ones are dropped.
	/// </summary>
	public abstract class MenuManager
	{
		/// <summary>
		/// Wrappers keyed by their hash code, which the class summary gives as the host's
		/// InstanceId; holds both MenuBar and MenuControl wrappers.
		/// </summary>
		readonly Hashtable _Objects = new Hashtable();

		protected abstract void Initialize(EnvDTE.AddIn addInInstance, EnvDTE.DTE applicationObject);
		protected virtual void ShutDown()
		{
			// Iterates a copy of the values, so CleanUp may change the table without breaking the
			// loop; only MenuControl wrappers are released, and bars are just dropped by Clear.
			foreach (object item in new ArrayList(_Objects.Values))
			{
				MenuControl control = item as MenuControl;
				if (control != null)
					control.Release();
			}
			_Objects.Clear();
		}
		internal void Start(EnvDTE.AddIn addInInstance, EnvDTE.DTE applicationObject)
		{
			// Start and Stop are the internal entry points around the subclass's Initialize and
			// ShutDown.
			Initialize(addInInstance, applicationObject);
		}
		internal void Stop()
		{
			ShutDown();
		}
		internal void AddObject(object wrapper)
		{
			// A second wrapper with the same hash code replaces the first, so each host object
			// keeps one wrapper.
			_Objects[wrapper.GetHashCode()] = wrapper;
		}
		internal void RemoveObject(object wrapper)
		{
			// Searched by reference, since the caller holds the wrapper and not its key; returning
			// right after Remove keeps the enumeration from going on over a changed table.
			foreach (DictionaryEntry entry in _Objects)
				if (entry.Value == wrapper)
				{
					_Objects.Remove(entry.Key);
					return;
				}
		}
		protected object FindObject(int instanceId)
		{
			// The Hashtable indexer gives null when no wrapper has that id.
			return _Objects[instanceId];
		}
		/// <summary>Drops the wrappers whose host object is gone.</summary>
		protected void RemoveDeadObjects()
		{
			// Dead keys are gathered first and removed in a second pass, since removing from a
			// Hashtable while enumerating it throws. An entry is dead when its Alive is false;
			// controls are released before removal.
			ArrayList dead = new ArrayList();
			foreach (DictionaryEntry entry in _Objects)
			{
				MenuControl control = entry.Value as MenuControl;
				MenuBar bar = entry.Value as MenuBar;
				if ((control != null && !control.Alive) || (bar != null && !bar.Alive))
					dead.Add(entry.Key);
			}
			foreach (object key in dead)
			{
				MenuControl control = _Objects[key] as MenuControl;
				if (control != null)
					control.Release();
				_Objects.Remove(key);
			}
		}

		public abstract IMenuControl CreateControl(object ctrl);
		public abstract IMenuControl CreateControlForCommand(EnvDTE.Command command, MenuBar bar, int index);
		public abstract MenuBar GetBar(object bar);
		public abstract IMenuControl GetControl(object ctrl);
		public abstract MenuBarFinder GetMenuBarFinder();
		public abstract MenuBars Bars { get; }
	}

	public abstract class MenuBars
	{
		public abstract MenuBar Add(string name, BarPosition position);
		public abstract MenuBar Add(string name);
		public abstract bool Exists(string name);
		public abstract MenuBar FindByID(int id);
		public abstract void ReleaseFocus();
		public abstract int Count { get; }
		public abstract MenuBar this[int index] { get; }
		public abstract MenuBar this[string name] { get; }
	}

	/// <summary>One menu, toolbar or popup's bar; indexes are 0-based.</summary>
	public abstract class MenuBar : IEnumerable
	{
		/// <summary>Called by the subclass once its host bar is set: caches the wrapper.</summary>
		protected void Initialize()
		{
			VSCore.Manager.Menus.AddObject(this);
		}
		protected abstract void DeleteBar();
		protected abstract bool IsAlive { get; }
		/// <summary>
		/// Exposes the subclass's IsAlive inside the assembly, where MenuManager polls it in
		/// RemoveDeadObjects.
		/// </summary>
		internal bool Alive { get { return IsAlive; } }

		public abstract void Reset();
		public abstract void ShowPopup(int x, int y);
		public abstract void ShowPopup();
		public abstract bool AdaptiveMenu { get; set; }
		public abstract bool BuiltIn { get; }
		public abstract string Context { get; set; }
		public abstract bool Enabled { get; set; }
		public abstract int Height { get; set; }
		public abstract int ID { get; }
		public abstract int Index { get; }
		public abstract int Left { get; set; }
		public abstract string LocalizedName { get; set; }
		public abstract string Name { get; set; }
		public abstract object Parent { get; }
		public abstract BarPosition Position { get; set; }
		public abstract BarProtection Protection { get; set; }
		public abstract int RowIndex { get; set; }
		public abstract int Top { get; set; }
		public abstract BarType Type { get; }
		public abstract bool Visible { get; set; }
		public abstract int Width { get; set; }
		public abstract IEnumerator GetEnumerator();
		public abstract IMenuControl Add(ControlType type);
		public abstract IMenuControl Find(ControlType type, string tag, bool recursive);
		public abstract IMenuControl FindByCaption(ControlType type, string caption, bool recursive);
		public abstract IMenuControl Insert(int index, ControlType type);
		public abstract void RemoveAt(int index);
		public abstract int Count { get; }
		public abstract IMenuControl this[int index] { get; }

		public IMenuButton AddButton()
		{
			// Add's result is cast, so a control that is not an IMenuButton throws
			// InvalidCastException; AddComboBox and AddPopup work the same way.
			return (IMenuButton)Add(ControlType.Button);
		}
		public IMenuComboBox AddComboBox()
		{
			return (IMenuComboBox)Add(ControlType.ComboBox);
		}
		public IMenuControl AddDropdown()
		{
			return Add(ControlType.Dropdown);
		}
		public IMenuControl AddEdit()
		{
			return Add(ControlType.Edit);
		}
		public IMenuPopup AddPopup()
		{
			return (IMenuPopup)Add(ControlType.Popup);
		}
		/// <summary>
		/// The shorter Find overloads fill in a null tag, no recursion and ControlType.Any for
		/// whatever they leave out.
		/// </summary>
		public IMenuControl Find(ControlType type, string tag)
		{
			return Find(type, tag, false);
		}
		public IMenuControl Find(ControlType type, bool recursive)
		{
			return Find(type, null, recursive);
		}
		public IMenuControl Find(ControlType type)
		{
			return Find(type, null, false);
		}
		public IMenuControl Find(string tag, bool recursive)
		{
			return Find(ControlType.Any, tag, recursive);
		}
		public IMenuControl Find(string tag)
		{
			return Find(ControlType.Any, tag, false);
		}
		public IMenuControl FindByCaption(ControlType type, string caption)
		{
			return FindByCaption(type, caption, false);
		}
		public IMenuControl FindByCaption(string caption, bool recursive)
		{
			return FindByCaption(ControlType.Any, caption, recursive);
		}
		public IMenuControl FindByCaption(string caption)
		{
			return FindByCaption(ControlType.Any, caption, false);
		}
		public void Remove(IMenuControl control)
		{
			// A null control throws ArgumentNullException before anything is removed.
			if (control == null)
				throw new ArgumentNullException("control");
			// MenuControl wrappers delete their host control and leave the cache; any other
			// IMenuControl is removed through RemoveAt at its Index.
			MenuControl item = control as MenuControl;
			if (item != null)
				item.Delete();
			else
				RemoveAt(control.Index);
		}
		public bool IsEmpty { get { return Count == 0; } }
		public void Delete()
		{
			// The host bar is deleted before the cache entry is dropped, so a failing DeleteBar
			// leaves the wrapper cached.
			DeleteBar();
			VSCore.Manager.Menus.RemoveObject(this);
		}
	}

	/// <summary>One control of a bar.</summary>
	public abstract class MenuControl : IMenuControl
	{
		/// <summary>Called by the subclass once its host control is set: caches the wrapper.</summary>
		protected void Initialize()
		{
			VSCore.Manager.Menus.AddObject(this);
		}
		/// <summary>Lets go of the host's events when the wrapper is dropped.</summary>
		protected virtual void CleanUp()
		{
		}
		protected abstract void DeleteControl();
		protected abstract bool IsAlive { get; }
		internal bool Alive { get { return IsAlive; } }
		/// <summary>
		/// Only CleanUp runs; the cache entry is removed by the caller, as MenuManager does in
		/// ShutDown and RemoveDeadObjects.
		/// </summary>
		internal void Release()
		{
			CleanUp();
		}
		public void Delete()
		{
			// Same order as MenuBar.Delete: the host control first, then the cache entry.
			DeleteControl();
			VSCore.Manager.Menus.RemoveObject(this);
		}

		public abstract void CopyTo(MenuBar bar, int index);
		public abstract void Execute();
		public abstract void MoveTo(MenuBar bar, int index);
		public abstract void Reset();
		public abstract void SetFocus();
		public abstract bool BeginGroup { get; set; }
		public abstract bool BuiltIn { get; }
		public abstract EnvDTE.Command Command { get; }
		public abstract string Caption { get; set; }
		public abstract string DescriptionText { get; set; }
		public abstract bool Enabled { get; set; }
		public abstract int Height { get; set; }
		public abstract int HelpContextID { get; set; }
		public abstract string HelpFile { get; set; }
		public abstract int ID { get; }
		public abstract int Index { get; }
		public abstract bool IsPriorityDropped { get; }
		public abstract ControlOLEUsage OLEUsage { get; set; }
		public abstract string OnAction { get; set; }
		public abstract string Parameter { get; set; }
		public abstract MenuBar Parent { get; }
		public abstract int Priority { get; set; }
		public abstract string Tag { get; set; }
		public abstract string TooltipText { get; set; }
		public abstract ControlType Type { get; }
		public abstract bool Visible { get; set; }
		public abstract int Width { get; set; }
	}

	/// <summary>Finds the IDE's standard menus and context menus.</summary>
	public abstract class MenuBarFinder
	{
		/// <summary>The host bar with that command group and menu id, through the IDE's command
		/// bar service; null when it has none.</summary>
		protected object CommandBarFromId(CommandBarId id)
		{
			// The IDE's command bar service; without it the bar cannot be found and null is
			// returned.
			EnvDTE.IVsProfferCommands proffer =
				Services.GetService<Microsoft.VisualStudio.Shell.Interop.SVsProfferCommands, EnvDTE.IVsProfferCommands>()
				as EnvDTE.IVsProfferCommands;
			if (proffer == null)
				return null;
			// Copied to a local because FindCommandBar takes the group by ref, which a property
			// cannot supply.
			Guid group = id.Group;
			try
			{
				// IntPtr.Zero goes as the first argument; the group and id select the bar.
				return proffer.FindCommandBar(IntPtr.Zero, ref group, (uint)id.ID);
			}
			catch (Exception x)
			{
				// A failed lookup is logged to the menu log with the group in braced form and the
				// id, and null is returned.
				DevExpress.SolriNex.Diagnostics.Menus.Log.SendException("Could not find the command bar " + group.ToString("B") + " " + id.ID, x);
				return null;
			}
		}
		protected abstract MenuBar GetMainMenu();
		protected abstract MenuBar GetFileMenu();
		protected abstract MenuBar GetEditMenu();
		protected abstract MenuBar GetToolsMenu();
		protected abstract MenuBar GetWindowMenu();
		protected abstract MenuBar GetHelpMenu();
		protected abstract MenuBar GetEditorContext();
		protected abstract MenuBar GetProjectContext();
		protected abstract MenuBar GetSolutionContext();
		protected abstract MenuBar GetDevExpress();

		/// <summary>
		/// Each property calls its getter anew on every read; nothing is cached here.
		/// </summary>
		public MenuBar MainMenu { get { return GetMainMenu(); } }
		public MenuBar FileMenu { get { return GetFileMenu(); } }
		public MenuBar EditMenu { get { return GetEditMenu(); } }
		public MenuBar ToolsMenu { get { return GetToolsMenu(); } }
		public MenuBar WindowMenu { get { return GetWindowMenu(); } }
		public MenuBar HelpMenu { get { return GetHelpMenu(); } }
		public MenuBar EditorContext { get { return GetEditorContext(); } }
		public MenuBar ProjectContext { get { return GetProjectContext(); } }
		public MenuBar SolutionContext { get { return GetSolutionContext(); } }
		public MenuBar DevExpressMenu { get { return GetDevExpress(); } }
	}
}
