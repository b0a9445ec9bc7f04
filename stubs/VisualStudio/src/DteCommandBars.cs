// Stands in for the IDE (Visual Studio): its menus and toolbars (the CommandBars interfaces),
// handed out through ComProxy. The main menu ("MenuBar") holds the File, Edit, View, Tools,
// Window and Help popups, whose bars go by the same names; "Code Window", "Project" and
// "Solution" are the context menus. Indexes are 1-based as in the IDE. A control placed by
// Command.AddControl runs its command when it is executed (clicked), after its Click handlers.
using System;
using System.Collections;
using Microsoft.VisualStudio.CommandBars;

namespace VisualStudio
{
	public class DteCommandBars
	{
		readonly Dte dte;
		internal readonly ArrayList bars = new ArrayList();
		static int nextInstanceId = 1000;
		int nextBarId = 1;

		internal static int NewInstanceId() { return ++nextInstanceId; }

		internal DteCommandBars(Dte dte)
		{
			this.dte = dte;
			DteCommandBar main = AddBar("MenuBar", MsoBarPosition.msoBarTop, MsoBarType.msoBarTypeMenuBar, true);
			foreach (string name in new string[] { "File", "Edit", "View", "Tools", "Window", "Help" })
			{
				DteCommandBarControl popup = main.AddControl(MsoControlType.msoControlPopup, -1, false);
				popup.Caption = name;
				popup.builtIn = true;
			}
			foreach (string name in new string[] { "Code Window", "Project", "Solution" })
				AddBar(name, MsoBarPosition.msoBarPopup, MsoBarType.msoBarTypePopup, true);
		}

		internal Dte Dte { get { return dte; } }
		internal object Proxy { get { return ComProxy.Create(this, typeof(CommandBars)); } }

		internal DteCommandBar AddBar(string name, MsoBarPosition position, MsoBarType type, bool builtIn)
		{
			DteCommandBar bar = new DteCommandBar(this, name, nextBarId++, position, type, builtIn);
			bars.Add(bar);
			return bar;
		}
		internal DteCommandBar NewPopupBar(string name)
		{
			return new DteCommandBar(this, name, nextBarId++, MsoBarPosition.msoBarPopup, MsoBarType.msoBarTypePopup, false);
		}

		/// <summary>The bars, then the bars of their popups, depth first.</summary>
		internal IEnumerable AllBars()
		{
			ArrayList all = new ArrayList();
			foreach (DteCommandBar bar in bars)
				bar.Collect(all);
			return all;
		}

		public int Count { get { return bars.Count; } }
		/// <summary>By 1-based index or by name (a popup's bar goes by its popup's caption).</summary>
		public CommandBar get_Item(object index)
		{
			if (index is int)
			{
				int i = (int)index;
				if (i < 1 || i > bars.Count)
					throw new ArgumentException("No command bar at " + i + ".");
				return ((DteCommandBar)bars[i - 1]).Proxy;
			}
			string name = (string)index;
			foreach (DteCommandBar bar in AllBars())
				if (bar.name == name && !bar.deleted)
					return bar.Proxy;
			throw new ArgumentException("No command bar named " + name + ".");
		}
		/// <summary>
		/// Temporary is ignored in this stub; in Visual Studio a temporary command bar is deleted
		/// when the IDE closes.
		/// </summary>
		public CommandBar Add(object Name, object Position, object MenuBar, object Temporary)
		{
			string name = Name is string ? (string)Name : "Custom " + (bars.Count + 1);
			foreach (DteCommandBar existing in bars)
				if (existing.name == name)
					throw new ArgumentException("A command bar named " + name + " exists.");
			MsoBarPosition position = Position is MsoBarPosition ? (MsoBarPosition)Position : MsoBarPosition.msoBarTop;
			MsoBarType type = position == MsoBarPosition.msoBarPopup ? MsoBarType.msoBarTypePopup
				: (MenuBar is bool && (bool)MenuBar ? MsoBarType.msoBarTypeMenuBar : MsoBarType.msoBarTypeNormal);
			return AddBar(name, position, type, false).Proxy;
		}
		/// <summary>
		/// Does nothing in this stub; in Visual Studio it takes the keyboard focus off the command
		/// bars.
		/// </summary>
		public void ReleaseFocus()
		{
		}
		public IEnumerator GetEnumerator()
		{
			ArrayList list = new ArrayList();
			foreach (DteCommandBar bar in bars)
				list.Add(bar.Proxy);
			return list.GetEnumerator();
		}
		public object Parent { get { return dte; } }
	}

	public class DteCommandBar
	{
		readonly DteCommandBars owner;
		internal string name;
		internal readonly ArrayList controls = new ArrayList();
		internal readonly int id, instanceId;
		internal bool deleted, builtIn;
		internal MsoBarPosition position;
		internal MsoBarType type;
		internal DteCommandBarControl popupOwner;
		object proxy;
		bool visible = true, enabled = true, adaptive;
		string context = string.Empty, nameLocal;
		int left, top, width, height, rowIndex;
		MsoBarProtection protection = MsoBarProtection.msoBarNoProtection;

		internal DteCommandBar(DteCommandBars owner, string name, int id, MsoBarPosition position, MsoBarType type, bool builtIn)
		{
			this.owner = owner;
			this.name = name;
			this.id = id;
			this.position = position;
			this.type = type;
			this.builtIn = builtIn;
			instanceId = DteCommandBars.NewInstanceId();
		}

		internal DteCommandBars Owner { get { return owner; } }
		internal CommandBar Proxy
		{
			get
			{
				if (proxy == null)
					proxy = ComProxy.Create(this, typeof(CommandBar));
				return (CommandBar)proxy;
			}
		}
		void CheckAlive()
		{
			if (deleted)
				throw new System.Runtime.InteropServices.COMException("The command bar was deleted.", unchecked((int)0x800A01A8));
		}
		internal void Collect(ArrayList all)
		{
			all.Add(this);
			foreach (DteCommandBarControl control in controls)
				if (control.popupBar != null)
					control.popupBar.Collect(all);
		}

		internal DteCommandBarControl AddControl(MsoControlType controlType, int before, bool temporary)
		{
			CheckAlive();
			DteCommandBarControl control = new DteCommandBarControl(this, controlType);
			if (before >= 1 && before <= controls.Count)
				controls.Insert(before - 1, control);
			else
				controls.Add(control);
			return control;
		}

		public int InstanceId { get { CheckAlive(); return instanceId; } }
		public int Id { get { CheckAlive(); return id; } }
		public string Name { get { CheckAlive(); return name; } set { CheckAlive(); name = value; } }
		public string NameLocal { get { return nameLocal == null ? Name : nameLocal; } set { nameLocal = value; } }
		public CommandBarControls Controls { get { CheckAlive(); return (CommandBarControls)ComProxy.Create(new DteCommandBarControls(this), typeof(CommandBarControls)); } }
		public MsoBarPosition Position { get { CheckAlive(); return position; } set { position = value; } }
		public MsoBarType Type { get { CheckAlive(); return type; } }
		public bool BuiltIn { get { CheckAlive(); return builtIn; } }
		public bool Visible { get { CheckAlive(); return visible; } set { visible = value; } }
		public bool Enabled { get { CheckAlive(); return enabled; } set { enabled = value; } }
		public bool AdaptiveMenu { get { return adaptive; } set { adaptive = value; } }
		public string Context { get { return context; } set { context = value; } }
		public int Left { get { return left; } set { left = value; } }
		public int Top { get { return top; } set { top = value; } }
		public int Width { get { return width; } set { width = value; } }
		public int Height { get { return height; } set { height = value; } }
		public int RowIndex { get { return rowIndex; } set { rowIndex = value; } }
		public MsoBarProtection Protection { get { return protection; } set { protection = value; } }
		public int Index { get { CheckAlive(); int i = owner.bars.IndexOf(this); return i < 0 ? 0 : i + 1; } }
		public object Parent { get { return popupOwner != null ? (object)popupOwner.Proxy : owner.Proxy; } }
		public void Delete()
		{
			CheckAlive();
			if (builtIn)
				throw new ArgumentException("A built-in command bar cannot be deleted.");
			owner.bars.Remove(this);
			foreach (DteCommandBarControl control in (ArrayList)controls.Clone())
				control.deleted = true;
			deleted = true;
		}
		/// <summary>
		/// An empty body in this stub, so a built-in bar keeps any changes made to it; in Visual
		/// Studio Reset restores a built-in bar to its default controls.
		/// </summary>
		public void Reset()
		{
		}
		/// <summary>Shows a popup bar as a context menu (a real WinForms menu) where the mouse is.</summary>
		public void ShowPopup(object x, object y)
		{
			CheckAlive();
			owner.Dte.ShowPopup(this, x is int ? (int)x : -1, y is int ? (int)y : -1);
		}
		/// <summary>The first control of the given type, id and tag (any where Missing), also in
		/// popups when Recursive is true.</summary>
		public CommandBarControl FindControl(object Type, object Id, object Tag, object Visible, object Recursive)
		{
			CheckAlive();
			bool recursive = Recursive is bool && (bool)Recursive;
			foreach (DteCommandBarControl control in controls)
			{
				if ((!(Type is MsoControlType) || control.type == (MsoControlType)Type)
					&& (!(Id is int) || control.id == (int)Id)
					&& (!(Tag is string) || control.Tag == (string)Tag)
					&& (!(Visible is bool) || !(bool)Visible || control.Visible))
					return control.Proxy;
				if (recursive && control.popupBar != null)
				{
					CommandBarControl found = control.popupBar.FindControl(Type, Id, Tag, Visible, Recursive);
					if (found != null)
						return found;
				}
			}
			return null;
		}
	}

	public class DteCommandBarControls
	{
		readonly DteCommandBar bar;
		internal DteCommandBarControls(DteCommandBar bar)
		{
			this.bar = bar;
		}
		public int Count { get { return bar.controls.Count; } }
		public CommandBarControl get_Item(object index)
		{
			int i = Convert.ToInt32(index);
			if (i < 1 || i > bar.controls.Count)
				throw new ArgumentException("No control at " + i + ".");
			return ((DteCommandBarControl)bar.controls[i - 1]).Proxy;
		}
		/// <summary>
		/// Temporary is passed on to AddControl but never read there, so the control is kept like
		/// any other; in Visual Studio a temporary control is deleted when the IDE closes.
		/// </summary>
		public CommandBarControl Add(object Type, object Id, object Parameter, object Before, object Temporary)
		{
			MsoControlType type = Type is MsoControlType ? (MsoControlType)Type : MsoControlType.msoControlButton;
			DteCommandBarControl control = bar.AddControl(type, Before is int ? (int)Before : -1, Temporary is bool && (bool)Temporary);
			if (Id is int)
				control.id = (int)Id;
			if (Parameter is string)
				control.Parameter = (string)Parameter;
			return control.Proxy;
		}
		public IEnumerator GetEnumerator()
		{
			ArrayList list = new ArrayList();
			foreach (DteCommandBarControl control in bar.controls)
				list.Add(control.Proxy);
			return list.GetEnumerator();
		}
		public CommandBar Parent { get { return bar.Proxy; } }
	}

	public class DteCommandBarControl
	{
		internal readonly DteCommandBar bar;
		internal readonly MsoControlType type;
		internal readonly int instanceId;
		internal int id = 1;
		internal bool deleted, builtIn;
		internal DteCommandBar popupBar;
		internal DteCommand command;
		object proxy;
		string caption = string.Empty, tag = string.Empty, tooltip = string.Empty, description = string.Empty;
		string parameter = string.Empty, onAction = string.Empty, helpFile = string.Empty, shortcut = string.Empty, text = string.Empty;
		bool enabled = true, visible = true, beginGroup, builtInFace = true;
		int priority, width, height, helpContextId, faceId, listIndex, dropDownLines, dropDownWidth, listHeaderCount = -1;
		MsoButtonStyle style = MsoButtonStyle.msoButtonAutomatic;
		MsoButtonState state = MsoButtonState.msoButtonUp;
		MsoComboStyle comboStyle = MsoComboStyle.msoComboNormal;
		MsoControlOLEUsage oleUsage = MsoControlOLEUsage.msoControlOLEUsageNeither;
		MsoOLEMenuGroup oleMenuGroup = MsoOLEMenuGroup.msoOLEMenuGroupNone;
		MsoCommandBarButtonHyperlinkType hyperlink = MsoCommandBarButtonHyperlinkType.msoCommandBarButtonHyperlinkNone;
		stdole.StdPicture picture, mask;
		readonly ArrayList list = new ArrayList();

		internal DteCommandBarControl(DteCommandBar bar, MsoControlType type)
		{
			this.bar = bar;
			this.type = type;
			instanceId = DteCommandBars.NewInstanceId();
			switch (type)
			{
				case MsoControlType.msoControlPopup:
				case MsoControlType.msoControlGraphicPopup:
				case MsoControlType.msoControlButtonPopup:
				case MsoControlType.msoControlSplitButtonPopup:
				case MsoControlType.msoControlSplitButtonMRUPopup:
					popupBar = bar.Owner.NewPopupBar(string.Empty);
					popupBar.popupOwner = this;
					break;
			}
		}

		internal CommandBarControl Proxy
		{
			get
			{
				if (proxy == null)
				{
					Type face = typeof(CommandBarControl);
					if (type == MsoControlType.msoControlButton)
						face = typeof(CommandBarButton);
					else if (popupBar != null)
						face = typeof(CommandBarPopup);
					else if (type == MsoControlType.msoControlComboBox || type == MsoControlType.msoControlDropdown)
						face = typeof(CommandBarComboBox);
					proxy = ComProxy.Create(this, face);
				}
				return (CommandBarControl)proxy;
			}
		}
		void CheckAlive()
		{
			if (deleted)
				throw new System.Runtime.InteropServices.COMException("The control was deleted.", unchecked((int)0x800A01A8));
		}

		public event _CommandBarButtonEvents_ClickEventHandler Click;
		public event _CommandBarComboBoxEvents_ChangeEventHandler Change;

		public int InstanceId { get { CheckAlive(); return instanceId; } }
		public MsoControlType Type { get { CheckAlive(); return type; } }
		public string Caption { get { CheckAlive(); return caption; } set { CheckAlive(); caption = value; if (popupBar != null) popupBar.name = value.Replace("&", ""); } }
		public string Tag { get { return tag; } set { tag = value; } }
		public string TooltipText { get { return tooltip; } set { tooltip = value; } }
		public string DescriptionText { get { return description; } set { description = value; } }
		public string Parameter { get { return parameter; } set { parameter = value; } }
		public string OnAction { get { return onAction; } set { onAction = value; } }
		public string HelpFile { get { return helpFile; } set { helpFile = value; } }
		public int HelpContextId { get { return helpContextId; } set { helpContextId = value; } }
		public bool Enabled { get { return enabled; } set { enabled = value; } }
		public bool Visible { get { return visible; } set { visible = value; } }
		public bool BeginGroup { get { return beginGroup; } set { beginGroup = value; } }
		public bool BuiltIn { get { return builtIn; } }
		/// <summary>
		/// Always false in this stub; in Visual Studio it is true when the control is dropped from
		/// its bar for lack of space or by usage.
		/// </summary>
		public bool IsPriorityDropped { get { return false; } }
		public int Id { get { return id; } }
		public int Priority { get { return priority; } set { priority = value; } }
		public int Width { get { return width; } set { width = value; } }
		public int Height { get { return height; } set { height = value; } }
		public int Index { get { CheckAlive(); return bar.controls.IndexOf(this) + 1; } }
		public CommandBar Parent { get { return bar.Proxy; } }
		public MsoControlOLEUsage OLEUsage { get { return oleUsage; } set { oleUsage = value; } }
		/// <summary>
		/// Temporary is ignored, so the deletion is always permanent here; in Visual Studio true
		/// deletes the control for the current session only.
		/// </summary>
		public void Delete(object Temporary)
		{
			CheckAlive();
			bar.controls.Remove(this);
			deleted = true;
		}
		/// <summary>
		/// Does nothing in this stub; in Visual Studio it restores a built-in control's original
		/// function and face.
		/// </summary>
		public void Reset()
		{
		}
		/// <summary>
		/// Does nothing in this stub; in Visual Studio it moves the keyboard focus to the control.
		/// </summary>
		public void SetFocus()
		{
		}
		/// <summary>
		/// Throws in this stub; in Visual Studio it copies the control to the given bar, before the
		/// given index.
		/// </summary>
		public void Copy(object Bar, object Before)
		{
			throw new NotImplementedException();
		}
		/// <summary>
		/// Throws in this stub; in Visual Studio it moves the control to the given bar, before the
		/// given index.
		/// </summary>
		public void Move(object Bar, object Before)
		{
			throw new NotImplementedException();
		}
		/// <summary>What a click does: the Click handlers run, then (unless one cancels) the
		/// control's command.</summary>
		public void Execute()
		{
			CheckAlive();
			bool cancel = false;
			_CommandBarButtonEvents_ClickEventHandler click = Click;
			if (click != null)
				click((CommandBarButton)Proxy, ref cancel);
			if (!cancel && command != null)
				bar.Owner.Dte.ExecuteCommand(command.name, string.Empty);
		}

		// CommandBarButton
		public MsoButtonStyle Style { get { return style; } set { style = value; } }
		public MsoButtonState State { get { return state; } set { state = value; } }
		public int FaceId { get { return faceId; } set { faceId = value; } }
		public string ShortcutText { get { return shortcut; } set { shortcut = value; } }
		public bool BuiltInFace { get { return builtInFace; } set { builtInFace = value; if (value) picture = mask = null; } }
		public stdole.StdPicture Picture { get { return picture; } set { picture = value; builtInFace = false; } }
		public stdole.StdPicture Mask { get { return mask; } set { mask = value; } }
		public MsoCommandBarButtonHyperlinkType HyperlinkType { get { return hyperlink; } set { hyperlink = value; } }
		/// <summary>
		/// Throws in this stub; in Visual Studio it copies the button's face to the Clipboard.
		/// </summary>
		public void CopyFace()
		{
			throw new NotImplementedException();
		}
		/// <summary>
		/// Throws in this stub; in Visual Studio it pastes the Clipboard's contents as the button's
		/// face.
		/// </summary>
		public void PasteFace()
		{
			throw new NotImplementedException();
		}

		// CommandBarPopup
		public CommandBar CommandBar { get { CheckAlive(); return popupBar == null ? null : popupBar.Proxy; } }
		public MsoOLEMenuGroup OLEMenuGroup { get { return oleMenuGroup; } set { oleMenuGroup = value; } }

		// CommandBarComboBox: ListIndex is 1-based, 0 for none.
		public void AddItem(string Text, object Index)
		{
			int i = Index is int ? (int)Index : 0;
			if (i >= 1 && i <= list.Count)
				list.Insert(i - 1, Text);
			else
				list.Add(Text);
		}
		public void RemoveItem(int Index)
		{
			list.RemoveAt(Index - 1);
			if (listIndex > list.Count)
				listIndex = 0;
		}
		public void Clear()
		{
			list.Clear();
			listIndex = 0;
		}
		public int ListCount { get { return list.Count; } }
		public int ListIndex
		{
			get { return listIndex; }
			set
			{
				listIndex = value;
				text = value >= 1 && value <= list.Count ? (string)list[value - 1] : string.Empty;
				RaiseChange();
			}
		}
		public string Text { get { return text; } set { text = value; listIndex = list.IndexOf(value) + 1; RaiseChange(); } }
		public string get_List(int Index) { return (string)list[Index - 1]; }
		public void set_List(int Index, string pbstr) { list[Index - 1] = pbstr; }
		public int DropDownLines { get { return dropDownLines; } set { dropDownLines = value; } }
		public int DropDownWidth { get { return dropDownWidth; } set { dropDownWidth = value; } }
		public int ListHeaderCount { get { return listHeaderCount; } set { listHeaderCount = value; } }
		void RaiseChange()
		{
			_CommandBarComboBoxEvents_ChangeEventHandler change = Change;
			if (change != null)
				change((CommandBarComboBox)Proxy);
		}
		public MsoComboStyle CommandBarComboBox_get_Style() { return comboStyle; }
		public void CommandBarComboBox_set_Style(MsoComboStyle value) { comboStyle = value; }
	}
}
