using System;

namespace DevExpress.SolriNex.Core
{
	// The items a plug-in hands to the loader's Register* calls while its assembly is profiled.

	public partial class Action
	{
		string _ActionName;

		public Action(string actionName)
		{
			_ActionName = actionName;
		}
		public string ActionName { get { return _ActionName; } }
	}

	public partial class TextCommand
	{
		string _CommandName;

		public TextCommand(string commandName)
		{
			_CommandName = commandName;
		}
		public string CommandName { get { return _CommandName; } }
	}

	public partial class PlugInExtension
	{
		string _FullName;

		public PlugInExtension(string fullName)
		{
			_FullName = fullName;
		}
		public string FullName { get { return _FullName; } }
	}

	public partial class OptionsPageType
	{
		string _FullName;

		public OptionsPageType(string fullName)
		{
			_FullName = fullName;
		}
		public string FullName { get { return _FullName; } }
	}

	public partial class ViewPaneType
	{
		string _PaneID;

		public ViewPaneType(string paneID)
		{
			_PaneID = paneID;
		}
		public string PaneID { get { return _PaneID; } }
	}

	public partial class ToolWindow
	{
		Guid _Guid;

		public ToolWindow(Guid guid)
		{
			_Guid = guid;
		}
		public Guid Guid { get { return _Guid; } }
	}
}
