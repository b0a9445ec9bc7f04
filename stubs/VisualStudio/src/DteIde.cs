// Stands in for the IDE (Visual Studio): the running IDE's side of the automation object: its
// name and version, menus, windows, documents and the commands it runs (its own built-in ones;
// an add-in's go to the add-in's IDTCommandTarget.Exec).
using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using EnvDTE;
using Extensibility;

namespace VisualStudio
{
	public partial class Dte
	{
		DteCommandBars commandBars;
		DteWindows windows;
		internal DteWindow activeWindow;
		internal readonly ArrayList addIns = new ArrayList();
		internal bool exitRequested;

		public string Name { get { return "Microsoft Visual Studio"; } }
		public string Version { get { return version; } }
		public object CommandBars { get { CheckRunning(); return CommandBarModel.Proxy; } }
		internal DteCommandBars CommandBarModel
		{
			get
			{
				if (commandBars == null)
					commandBars = new DteCommandBars(this);
				return commandBars;
			}
		}
		internal DteWindows WindowModel
		{
			get
			{
				if (windows == null)
					windows = new DteWindows(this);
				return windows;
			}
		}
		public Windows Windows { get { CheckRunning(); return (Windows)WindowModel.Proxy; } }
		public Window ActiveWindow { get { return activeWindow == null ? null : activeWindow.Proxy; } }
		public Window MainWindow { get { return null; } }

		internal void CloseWindow(DteWindow window)
		{
			WindowModel.windows.Remove(window);
			if (activeWindow == window)
				activeWindow = null;
		}

		/// <summary>Shows a popup bar as a real context menu.</summary>
		internal void ShowPopup(DteCommandBar bar, int x, int y)
		{
			ContextMenuStrip menu = new ContextMenuStrip();
			foreach (DteCommandBarControl control in bar.controls)
			{
				DteCommandBarControl item = control;
				menu.Items.Add(control.Caption, null, delegate { item.Execute(); });
			}
			menu.Show(x < 0 ? Cursor.Position.X : x, y < 0 ? Cursor.Position.Y : y);
		}

		/// <summary>
		/// Runs a command: the built-in File.OpenFile path, Edit.GoTo line [column], File.SaveAll and
		/// File.Exit, View.PropertiesWindow, Build.BuildSolution, Project.AddExistingItem path, or an add-in's command through its IDTCommandTarget.
		/// </summary>
		public void ExecuteCommand(string CommandName, string CommandArgs)
		{
			CheckRunning();
			string args = CommandArgs == null ? string.Empty : CommandArgs.Trim();
			switch (CommandName.ToLowerInvariant())
			{
				case "file.openfile":
					OpenFileCommand(args);
					return;
				case "edit.goto":
					GoToCommand(args);
					return;
				case "file.saveall":
					SaveAllCommand();
					return;
				case "edit.linedownextend":
				case "edit.charrightextend":
					ExtendSelectionCommand(CommandName.ToLowerInvariant() == "edit.linedownextend", args);
					return;
				case "file.exit":
					exitRequested = true;
					return;
				case "build.buildsolution":
					BuildSolutionCommand();
					return;
				case "project.addexistingitem":
					AddExistingItemCommand(args);
					return;
				case "view.propertieswindow":
					WindowModel.Item(vsWindowKindProperties).Activate();
					return;
			}
			DteCommand command = commands.Find(CommandName);
			if (command == null)
				throw new ArgumentException("Command \"" + CommandName + "\" is not valid.");
			foreach (HostedAddIn addIn in addIns)
			{
				if (addIn.guid != command.guid || !(addIn.instance is IDTCommandTarget))
					continue;
				IDTCommandTarget target = (IDTCommandTarget)addIn.instance;
				vsCommandStatus status = vsCommandStatus.vsCommandStatusUnsupported;
				object text = null;
				target.QueryStatus(command.name, vsCommandStatusTextWanted.vsCommandStatusTextWantedNone, ref status, ref text);
				if ((status & vsCommandStatus.vsCommandStatusEnabled) == 0)
					throw new InvalidOperationException("Command \"" + command.name + "\" is not available.");
				object varIn = args, varOut = null;
				bool handled = false;
				target.Exec(command.name, vsCommandExecOption.vsCommandExecOptionDoDefault, ref varIn, ref varOut, ref handled);
				return;
			}
			throw new InvalidOperationException("Command \"" + command.name + "\" has no add-in loaded to run it.");
		}
	}
}
