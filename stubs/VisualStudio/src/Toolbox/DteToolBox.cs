// Stands in for the IDE (Visual Studio): its tool windows as the programs reach them through
// DTE.Windows (the Toolbox and the Properties window, by their kind GUIDs), the toolbox's tabs and
// items, and the View.PropertiesWindow command. The toolbox is kept in ToolBox.txt in the IDE's
// state folder (HOME/.devenv/<version>), written at each change: a "[tab]" line per tab followed
// by its items, one "name<TAB>data" line each. Without the file the toolbox holds the General tab.
// Every tab starts with the Pointer item. A .NET component item is added only when its data,
// "Type, assembly file", names a component class of that assembly.
using System;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using EnvDTE;

namespace VisualStudio
{
	public partial class Dte
	{
		internal const string vsWindowKindToolbox = "{B1E99781-AB81-11D0-B683-00AA00A3EE26}";
		internal const string vsWindowKindProperties = "{EEFA5220-E298-11D0-8F78-00A0C9110057}";

		DteWindows windows;

		public Windows Windows
		{
			get
			{
				CheckRunning();
				if (windows == null)
					windows = new DteWindows(this);
				return windows;
			}
		}

		/// <summary>Runs a built-in command: View.PropertiesWindow shows the Properties window.</summary>
		public void ExecuteCommand(string CommandName, string CommandArgs)
		{
			CheckRunning();
			if (string.Equals(CommandName, "View.PropertiesWindow", StringComparison.OrdinalIgnoreCase))
			{
				Windows.Item(vsWindowKindProperties).Activate();
				return;
			}
			throw new COMException("Command \"" + CommandName + "\" is not available.", unchecked((int)0x80004005));
		}
	}

	public partial class DteWindows : Windows
	{
		readonly Dte dte;
		readonly DteToolWindow toolbox, properties;

		internal DteWindows(Dte dte)
		{
			this.dte = dte;
			toolbox = new DteToolWindow(this, Dte.vsWindowKindToolbox, "Toolbox", new DteToolBox(dte));
			properties = new DteToolWindow(this, Dte.vsWindowKindProperties, "Properties", null);
		}

		internal DteToolWindow Active { get; set; }

		/// <summary>A tool window by its kind GUID or caption.</summary>
		public Window Item(object index)
		{
			foreach (DteToolWindow window in new DteToolWindow[] { toolbox, properties })
				if (string.Equals(window.ObjectKind, Convert.ToString(index), StringComparison.OrdinalIgnoreCase)
					|| string.Equals(window.Caption, Convert.ToString(index), StringComparison.OrdinalIgnoreCase))
					return window;
			throw new ArgumentException("There is no window " + index + ".");
		}
	}

	public partial class DteToolWindow : Window
	{
		readonly DteWindows windows;
		readonly string kind, caption;
		readonly object content;
		bool visible;

		internal DteToolWindow(DteWindows windows, string kind, string caption, object content)
		{
			this.windows = windows;
			this.kind = kind;
			this.caption = caption;
			this.content = content;
		}

		public string ObjectKind { get { return kind; } }
		public string Caption { get { return caption; } set { throw new NotImplementedException(); } }
		public bool Visible { get { return visible; } set { visible = value; } }

		/// <summary>The window's automation object: the ToolBox for the Toolbox window.</summary>
		public object Object { get { return content; } }

		/// <summary>Shows the window and makes it the active one.</summary>
		public void Activate()
		{
			visible = true;
			windows.Active = this;
		}
	}

	public partial class DteToolBox : ToolBox
	{
		readonly Dte dte;
		readonly DteToolBoxTabs tabs;

		internal DteToolBox(Dte dte)
		{
			this.dte = dte;
			tabs = new DteToolBoxTabs(this);
			string file = FileName;
			if (!File.Exists(file))
			{
				tabs.list.Add(new DteToolBoxTab(this, "General"));
				return;
			}
			DteToolBoxTab tab = null;
			foreach (string line in File.ReadAllLines(file))
			{
				if (line.StartsWith("[") && line.EndsWith("]"))
				{
					tab = new DteToolBoxTab(this, line.Substring(1, line.Length - 2));
					tab.items.list.Clear();
					tabs.list.Add(tab);
				}
				else if (tab != null && line.Length > 0)
				{
					string[] fields = line.Split('\t');
					tab.items.list.Add(new DteToolBoxItem(tab.items, fields[0], fields.Length > 1 ? fields[1] : string.Empty));
				}
			}
		}

		string FileName { get { return Path.Combine(dte.StateFolder, "ToolBox.txt"); } }

		internal void Save()
		{
			StringBuilder text = new StringBuilder();
			foreach (DteToolBoxTab tab in tabs.list)
			{
				text.Append('[').Append(tab.name).Append("]\n");
				foreach (DteToolBoxItem item in tab.items.list)
					text.Append(item.name).Append('\t').Append(item.data).Append('\n');
			}
			Directory.CreateDirectory(dte.StateFolder);
			File.WriteAllText(FileName, text.ToString());
		}

		DteToolBoxTab activeTab;
		public ToolBoxTab ActiveTab { get { return activeTab; } }
		internal void SetActiveTab(DteToolBoxTab tab) { activeTab = tab; }

		public ToolBoxTabs ToolBoxTabs { get { return tabs; } }
	}

	public partial class DteToolBoxTabs : ToolBoxTabs
	{
		readonly DteToolBox toolbox;
		internal readonly ArrayList list = new ArrayList();

		internal DteToolBoxTabs(DteToolBox toolbox)
		{
			this.toolbox = toolbox;
		}

		public int Count { get { return list.Count; } }
		public IEnumerator GetEnumerator() { return ((ArrayList)list.Clone()).GetEnumerator(); }

		/// <summary>By 1-based index or by name.</summary>
		public ToolBoxTab Item(object index)
		{
			if (index is string)
			{
				foreach (DteToolBoxTab tab in list)
					if (tab.name == (string)index)
						return tab;
				throw new ArgumentException("There is no tab " + index + ".");
			}
			return (ToolBoxTab)list[Convert.ToInt32(index) - 1];
		}

		/// <summary>Adds a tab, which starts with the Pointer item.</summary>
		public ToolBoxTab Add(string Name)
		{
			DteToolBoxTab tab = new DteToolBoxTab(toolbox, Name);
			list.Add(tab);
			toolbox.Save();
			return tab;
		}

		internal void Remove(DteToolBoxTab tab)
		{
			list.Remove(tab);
			toolbox.Save();
		}
	}

	public partial class DteToolBoxTab : ToolBoxTab
	{
		internal readonly DteToolBox toolbox;
		internal readonly string name;
		internal readonly DteToolBoxItems items;

		internal DteToolBoxTab(DteToolBox toolbox, string name)
		{
			this.toolbox = toolbox;
			this.name = name;
			items = new DteToolBoxItems(this);
			items.list.Add(new DteToolBoxItem(items, "Pointer", string.Empty));
		}

		public string Name { get { return name; } set { throw new NotImplementedException(); } }
		public ToolBoxItems ToolBoxItems { get { return items; } }

		public void Activate()
		{
			toolbox.SetActiveTab(this);
		}

		public void Delete()
		{
			((DteToolBoxTabs)toolbox.ToolBoxTabs).Remove(this);
		}
	}

	public partial class DteToolBoxItems : ToolBoxItems
	{
		readonly DteToolBoxTab tab;
		internal readonly ArrayList list = new ArrayList();

		internal DteToolBoxItems(DteToolBoxTab tab)
		{
			this.tab = tab;
		}

		public int Count { get { return list.Count; } }
		public IEnumerator GetEnumerator() { return ((ArrayList)list.Clone()).GetEnumerator(); }

		/// <summary>By 1-based index or by name.</summary>
		public ToolBoxItem Item(object index)
		{
			if (index is string)
			{
				foreach (DteToolBoxItem item in list)
					if (item.name == (string)index)
						return item;
				throw new ArgumentException("There is no item " + index + ".");
			}
			return (ToolBoxItem)list[Convert.ToInt32(index) - 1];
		}

		/// <summary>
		/// Adds a .NET component ("Type, assembly file") when the assembly holds that component
		/// class, or text; otherwise adds nothing and returns null.
		/// </summary>
		public ToolBoxItem Add(string Name, object Data, vsToolBoxItemFormat Format)
		{
			string data = Convert.ToString(Data);
			if (Format == vsToolBoxItemFormat.vsToolBoxItemFormatDotNETComponent && !IsComponent(data))
				return null;
			if (Format != vsToolBoxItemFormat.vsToolBoxItemFormatDotNETComponent && Format != vsToolBoxItemFormat.vsToolBoxItemFormatText)
				throw new NotImplementedException();
			DteToolBoxItem item = new DteToolBoxItem(this, Name, data);
			list.Add(item);
			tab.toolbox.Save();
			return item;
		}

		static bool IsComponent(string data)
		{
			int comma = data.IndexOf(',');
			if (comma < 0)
				return false;
			try
			{
				Type type = Assembly.LoadFrom(data.Substring(comma + 1).Trim()).GetType(data.Substring(0, comma).Trim(), false);
				return type != null && typeof(IComponent).IsAssignableFrom(type) && !type.IsAbstract;
			}
			catch (IOException)
			{
				return false;
			}
			catch (BadImageFormatException)
			{
				return false;
			}
		}

		internal void Remove(DteToolBoxItem item)
		{
			list.Remove(item);
			tab.toolbox.Save();
		}
	}

	public partial class DteToolBoxItem : ToolBoxItem
	{
		readonly DteToolBoxItems items;
		internal readonly string name, data;

		internal DteToolBoxItem(DteToolBoxItems items, string name, string data)
		{
			this.items = items;
			this.name = name;
			this.data = data;
		}

		public string Name { get { return name; } set { throw new NotImplementedException(); } }

		public void Delete()
		{
			items.Remove(this);
		}
	}
}
