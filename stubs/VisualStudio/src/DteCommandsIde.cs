// Stands in for the IDE (Visual Studio): the command table's lookups and the controls that
// commands place on the menus.
using System;
using EnvDTE;

namespace VisualStudio
{
	public partial class DteCommands
	{
		/// <summary>The command of a menu control that a command placed.</summary>
		public void CommandInfo(object CommandBarControl, out string Guid, out int ID)
		{
			DteCommandBarControl control = (DteCommandBarControl)ComProxy.Unwrap(CommandBarControl);
			if (control.command == null)
				throw new ArgumentException("The control runs no command.");
			Guid = control.command.guid;
			ID = control.command.id;
		}

		/// <summary>A command by its full name, or by its group GUID and ID.</summary>
		public Command Item(object index, int ID)
		{
			string key = index as string;
			foreach (DteCommand command in list)
			{
				if (string.Equals(command.name, key, StringComparison.OrdinalIgnoreCase))
					return command;
				if (string.Equals(command.guid, key, StringComparison.OrdinalIgnoreCase) && command.id == ID)
					return command;
			}
			throw new ArgumentException("The command " + index + " does not exist.");
		}

		internal DteCommand Find(string name)
		{
			foreach (DteCommand command in list)
				if (string.Equals(command.name, name, StringComparison.OrdinalIgnoreCase))
					return command;
			return null;
		}
	}

	public partial class DteCommand
	{
		public string Guid { get { return guid; } }
		public int ID { get { return id; } }
		public bool IsAvailable { get { return true; } }

		/// <summary>Places a button that runs the command on the bar, at the 1-based position.</summary>
		public object AddControl(object Owner, int Position)
		{
			DteCommandBar bar = (DteCommandBar)ComProxy.Unwrap(Owner);
			DteCommandBarControl control = bar.AddControl(Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlButton, Position, false);
			control.Caption = buttonText;
			control.TooltipText = tooltip;
			control.command = this;
			return control.Proxy;
		}
	}
}
