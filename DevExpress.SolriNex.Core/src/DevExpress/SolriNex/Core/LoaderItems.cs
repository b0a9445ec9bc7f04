/*
 * Declares the small descriptors a plug-in registers. Action and TextCommand are components named
 * by ActionName and CommandName, and each remaining class wraps a single identifier fixed at
 * construction: a full name, a pane ID or a tool window Guid.
 */
using System;
using System.ComponentModel;

namespace DevExpress.SolriNex.Core
{
	// The items a plug-in hands to the loader's Register* calls while its assembly is profiled.
	// Action and TextCommand are components that a plug-in's designer holds (and the toolbox offers).

	public partial class Action : Component
	{
		string _ActionName;

		public Action()
		{
		}
		/// <summary>
		/// With a non-null container the action joins it, so disposing the container disposes the
		/// action; a null container leaves it unowned.
		/// </summary>
		public Action(IContainer container)
		{
			if (container != null)
				container.Add(this);
		}
		/// <summary>
		/// Attaches to no container; with the other constructors, ActionName stays null until it is
		/// set.
		/// </summary>
		public Action(string actionName)
		{
			_ActionName = actionName;
		}
		public string ActionName { get { return _ActionName; } set { _ActionName = value; } }
	}

	public partial class TextCommand : Component
	{
		string _CommandName;

		public TextCommand()
		{
		}
		public TextCommand(IContainer container)
		{
			if (container != null)
				container.Add(this);
		}
		public TextCommand(string commandName)
		{
			_CommandName = commandName;
		}
		public string CommandName { get { return _CommandName; } set { _CommandName = value; } }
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
