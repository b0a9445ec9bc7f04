using System;
using System.IO;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Core;

namespace DevExpress.ZenmeRix.Loader
{
	/// <summary>An item a plug-in assembly registered (an action, event, service, page, ...): demanding
	/// it loads the assembly when the user lets it trigger a load.</summary>
	public class DemandableItem : IDemandableItem
	{
		PlugInAssembly _Assembly;
		DemandType _Type;
		string _Name;
		bool _TriggersLoad;
		bool _TriggersLoadRead;

		public DemandableItem(PlugInAssembly assembly, DemandType type, string name)
		{
			if (name == null)
				throw new ArgumentNullException("name");
			_Assembly = assembly;
			_Type = type;
			_Name = name;
		}
		public PlugInAssembly Assembly { get { return _Assembly; } }
		public DemandType Type { get { return _Type; } }
		public string Name { get { return _Name; } }
		/// <summary>The section of the user's "User DemandableItem Data" that keeps this item's switch:
		/// the assembly's file name and the item type.</summary>
		public string SectionName
		{
			get
			{
				string assemblyName = _Assembly == null || _Assembly.FileName == null ? string.Empty : Path.GetFileNameWithoutExtension(_Assembly.FileName);
				return assemblyName + "." + _Type.ToString();
			}
		}
		/// <summary>Whether demanding this item loads its assembly (the user's choice; on by default).</summary>
		public bool TriggersLoad
		{
			get
			{
				if (!_TriggersLoadRead)
				{
					_TriggersLoad = UserDemandableItemData.GetTriggersLoadValue(this);
					_TriggersLoadRead = true;
				}
				return _TriggersLoad;
			}
			set
			{
				_TriggersLoad = value;
				_TriggersLoadRead = true;
				UserDemandableItemData.SetTriggersLoadValue(this);
			}
		}
		public override string ToString() { return _Type.ToString() + ": " + _Name; }
	}

	public class DemandableAction : DemandableItem
	{
		public DemandableAction(PlugInAssembly assembly, DevExpress.SolriNex.Core.Action action)
			: base(assembly, DemandType.Action, action.ActionName) { }
	}

	/// <summary>An IDE event a plug-in waits for; its event group is hooked once someone listens.</summary>
	public class DemandableEvent : DemandableItem
	{
		string _EventGroup;

		public DemandableEvent(PlugInAssembly assembly, DemandType type, string name)
			: this(assembly, type, name, null) { }
		public DemandableEvent(PlugInAssembly assembly, DemandType type, string name, string eventGroup)
			: base(assembly, type, name)
		{
			_EventGroup = eventGroup;
		}
		public string EventGroup { get { return _EventGroup; } }
	}

	public class DemandableOptionsPage : DemandableItem
	{
		public DemandableOptionsPage(PlugInAssembly assembly, OptionsPageType pageType)
			: base(assembly, DemandType.OptionsPage, pageType.FullName) { }
	}

	public class DemandableViewPane : DemandableItem
	{
		public DemandableViewPane(PlugInAssembly assembly, ViewPaneType paneType)
			: base(assembly, DemandType.ViewPane, paneType.PaneID) { }
	}

	public class DemandablePlugInExtension : DemandableItem
	{
		public DemandablePlugInExtension(PlugInAssembly assembly, PlugInExtension extension)
			: base(assembly, DemandType.PlugInExtension, extension.FullName) { }
	}

	public class DemandableTextCommand : DemandableItem
	{
		public DemandableTextCommand(PlugInAssembly assembly, TextCommand textCommand)
			: base(assembly, DemandType.TextCommand, textCommand.CommandName) { }
	}

	public class DemandableToolWindow : DemandableItem
	{
		public DemandableToolWindow(PlugInAssembly assembly, ToolWindow window)
			: base(assembly, DemandType.ToolWindow, window.Guid.ToString("B")) { }
	}
}
