/*
 * Bridges the IDE's add-in and command interfaces to the plug-in framework. OnConnection fills the
 * framework's global state (service provider, synchronization control, manager, loader) in an
 * order the later steps depend on, and OnDisconnection clears the same state. The IDE routes
 * command calls through QueryStatus and Exec, which strip the ProgID prefix with ShortName and
 * dispatch to Refactor, the options dialog or ShowToolWindow. All text for the user ends up in one
 * named Output window pane, and that includes the loader's progress, which reaches it through
 * OutputFeedback.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Menus;
using DevExpress.SolriNex.VSCore;
using DevExpress.ZenmeRix.Loader;
using EnvDTE;
using Extensibility;

namespace DevExpress.ZenmeRix
{
	/// <summary>
	/// The add-in's start, named by the .Addin file: on connection it creates the IDE layer (menus,
	/// solution and project managers), hands the IDE's services and UI thread to the framework,
	/// starts the plug-in loader and adds the add-in's commands to its menu; the IDE's idle signal
	/// drives the loader's idle loading and the editor idle event. On disconnection it unloads
	/// everything.
	/// </summary>
	[ComVisible(true), ProgId("SolriNex")]
	public class Connect : IDTExtensibility2, IDTCommandTarget
	{
		/// <summary>
		/// AddCommands reuses a popup that already has this caption, so reconnecting adds no second
		/// menu.
		/// </summary>
		const string MenuCaption = "ZenmeRix";
		/// <summary>
		/// Output looks this pane up by name on every call and creates it only when it is missing.
		/// </summary>
		const string OutputPaneName = "ZenmeRix";
		/// <summary>
		/// These are the short command names: the IDE knows each one as ProgID + "." + name, and
		/// QueryStatus and Exec switch on the short part.
		/// </summary>
		const string CmdRefactor = "Refactor";
		const string CmdOptions = "Options";
		const string CmdShowToolWindow = "ShowToolWindow";

		DTE _DTE;
		AddIn _AddIn;
		LoaderEngine _Loader;
		/// <summary>
		/// A hidden control whose window is created on the connecting thread; it is handed to the
		/// framework as its synchronization object and disposed on disconnection.
		/// </summary>
		Control _Synchronization;

		public void OnConnection(object application, ext_ConnectMode connectMode, object addInInst, ref Array custom)
		{
			_DTE = (DTE)application;
			_AddIn = (AddIn)addInInst;
			// Services.Provider is set only when the application object is also an OLE service
			// provider.
			Microsoft.VisualStudio.OLE.Interop.IServiceProvider provider = application as Microsoft.VisualStudio.OLE.Interop.IServiceProvider;
			if (provider != null)
				Services.Provider = new QueryServiceHandler(new DevExpress.ZenmeRix.Shell.ServiceProvider(provider).QueryService);
			_Synchronization = new Control();
			// Reading Handle forces the control's window to be created now, on this thread, before
			// the control is published to the framework.
			IntPtr handle = _Synchronization.Handle;
			DevExpress.SolriNex.Core.SolriNex.Synchronization = _Synchronization;
			// This must come before AddCommands, which reads Manager.Menus.
			Manager.Initialize(_AddIn, _DTE);
			_Loader = new LoaderEngine(new OutputFeedback(this));
			// The loader is published before StartUp so that code run during startup can reach it.
			DevExpress.SolriNex.Core.SolriNex.LoaderEngine = _Loader;
			_Loader.StartUp();
			// Idle handling is hooked only once the loader exists.
			Application.Idle += new EventHandler(ehIdle);
			AddCommands();
		}
		public void OnDisconnection(ext_DisconnectMode removeMode, ref Array custom)
		{
			// Removing a new delegate works because delegates with the same target and method
			// compare equal.
			Application.Idle -= new EventHandler(ehIdle);
			if (_Loader != null)
				_Loader.UnloadAll();
			_Loader = null;
			DevExpress.SolriNex.Core.SolriNex.LoaderEngine = null;
			// This clears the bar that AddCommands published.
			DevExpress.SolriNex.Core.SolriNex.Menus.ZenmeRix.Bar = null;
			Manager.ShutDown();
			Services.Provider = null;
			DevExpress.SolriNex.Core.SolriNex.Synchronization = null;
			if (_Synchronization != null)
				_Synchronization.Dispose();
			_Synchronization = null;
		}
		public void OnAddInsUpdate(ref Array custom)
		{
		}
		public void OnStartupComplete(ref Array custom)
		{
		}
		public void OnBeginShutdown(ref Array custom)
		{
		}

		/// <summary>
		/// Runs on every UI idle message and does nothing while disconnected or while the
		/// framework's idle timer flag is off. The loader gets its idle turn before the editor idle
		/// event is raised.
		/// </summary>
		void ehIdle(object sender, EventArgs e)
		{
			if (_Loader == null || !DevExpress.SolriNex.Core.SolriNex.IdleTimerEnabled)
				return;
			_Loader.TriggerIdle();
			EventNexus.OnEditorIdle(new EditorIdleEventArgs());
		}

		/// <summary>The add-in's commands (ProgID.Name), added once and kept by the IDE, each placed
		/// on the add-in's menu.</summary>
		void AddCommands()
		{
			MenuBar mainMenu = Manager.Menus.GetMenuBarFinder().MainMenu;
			IMenuPopup popup = mainMenu.FindByCaption(ControlType.Popup, MenuCaption, false) as IMenuPopup;
			if (popup == null)
			{
				popup = mainMenu.AddPopup();
				popup.Caption = MenuCaption;
			}
			MenuBar bar = popup.Bar;
			DevExpress.SolriNex.Core.SolriNex.Menus.ZenmeRix.Bar = bar;
			AddCommand(bar, CmdRefactor, "Refactor", "Applies a refactoring at the caret");
			AddCommand(bar, CmdOptions, "Options...", "Shows the options");
			AddCommand(bar, CmdShowToolWindow, "Tool Windows", "Shows a tool window");
		}
		/// <summary>
		/// Looks up ProgID.name first and treats an ArgumentException from the lookup as not found;
		/// only then is a named command added, marked supported and enabled. Each call appends a
		/// control at the end of the bar, so the order of the calls sets the order of the menu
		/// items.
		/// </summary>
		void AddCommand(MenuBar bar, string name, string buttonText, string tooltip)
		{
			Command command = null;
			try
			{
				command = _DTE.Commands.Item(_AddIn.ProgID + "." + name, -1);
			}
			catch (ArgumentException)
			{
			}
			if (command == null)
			{
				// Passing no context GUIDs ties the command to no UI context.
				object[] contextGuids = new object[0];
				command = _DTE.Commands.AddNamedCommand(_AddIn, name, buttonText, tooltip, true, 0, ref contextGuids,
					(int)vsCommandStatus.vsCommandStatusSupported + (int)vsCommandStatus.vsCommandStatusEnabled);
			}
			Manager.Menus.CreateControlForCommand(command, bar, bar.Count);
		}

		/// <summary>
		/// With ProgID "X", the name "X.Options" gives "Options"; a name without the prefix gives
		/// null, which matches no case in the switches.
		/// </summary>
		string ShortName(string commandName)
		{
			string prefix = _AddIn.ProgID + ".";
			return commandName.StartsWith(prefix) ? commandName.Substring(prefix.Length) : null;
		}

		/// <summary>
		/// Answers only when no text is wanted. The three own commands are reported as supported
		/// and enabled; for any other name, StatusOption is left as the IDE passed it.
		/// </summary>
		public void QueryStatus(string CmdName, vsCommandStatusTextWanted NeededText, ref vsCommandStatus StatusOption, ref object CommandText)
		{
			if (NeededText != vsCommandStatusTextWanted.vsCommandStatusTextWantedNone)
				return;
			switch (ShortName(CmdName))
			{
				case CmdRefactor:
				case CmdOptions:
				case CmdShowToolWindow:
					StatusOption = vsCommandStatus.vsCommandStatusSupported | vsCommandStatus.vsCommandStatusEnabled;
					break;
			}
		}

		/// <summary>
		/// Handled starts false, so unknown commands and non-default executions go back to the IDE.
		/// A string in VariantIn is trimmed and becomes the argument; anything else gives null,
		/// which Refactor and ShowToolWindow treat as a request to list the choices.
		/// </summary>
		public void Exec(string CmdName, vsCommandExecOption ExecuteOption, ref object VariantIn, ref object VariantOut, ref bool Handled)
		{
			Handled = false;
			if (ExecuteOption != vsCommandExecOption.vsCommandExecOptionDoDefault)
				return;
			string argument = VariantIn as string;
			if (argument != null)
				argument = argument.Trim();
			switch (ShortName(CmdName))
			{
				case CmdRefactor:
					Refactor(argument);
					Handled = true;
					break;
				case CmdOptions:
					DevExpress.SolriNex.Core.OptionsDialog.Execute(argument);
					Handled = true;
					break;
				case CmdShowToolWindow:
					ShowToolWindow(argument);
					Handled = true;
					break;
			}
		}

		/// <summary>Applies the named refactoring at the caret, or lists those available there.</summary>
		void Refactor(string name)
		{
			// Event handlers fill Available and set Applied; an empty name asks only for the list.
			RefactorCommandEventArgs ea = new RefactorCommandEventArgs(name);
			EventNexus.OnRefactorCommand(ea);
			if (name == null || name.Length == 0)
			{
				if (ea.Available.Count == 0)
					Output("No refactoring is available here.");
				foreach (string available in ea.Available)
					Output(available);
			}
			else if (!ea.Applied)
				Output(String.Format("The refactoring \"{0}\" is not available here.", name));
		}

		/// <summary>Shows the registered tool window with that title; without one, lists the titles.</summary>
		void ShowToolWindow(string title)
		{
			// Titles must match exactly, case included, and the first match is shown and ends the
			// search. With no title, the loop only lists every title.
			foreach (Type type in DevExpress.SolriNex.Core.SolriNex.ToolWindows.Types)
			{
				string windowTitle = ToolWindowServices.GetTitle(type);
				if (title == null || title.Length == 0)
					Output(windowTitle);
				else if (windowTitle == title)
				{
					DevExpress.SolriNex.Core.SolriNex.ToolWindows.Show(type.GUID);
					return;
				}
			}
			if (title != null && title.Length > 0)
				Output(String.Format("There is no tool window \"{0}\".", title));
		}

		/// <summary>Writes a line to the add-in's pane of the IDE's Output window.</summary>
		internal void Output(string text)
		{
			// The pane is found by name each time; if several panes share the name, the last one
			// enumerated is used.
			OutputWindow output = (OutputWindow)_DTE.Windows.Item(EnvDTE.Constants.vsWindowKindOutput).Object;
			OutputWindowPane pane = null;
			foreach (OutputWindowPane existing in output.OutputWindowPanes)
				if (existing.Name == OutputPaneName)
					pane = existing;
			if (pane == null)
				pane = output.OutputWindowPanes.Add(OutputPaneName);
			pane.OutputString(text + Environment.NewLine);
		}

		/// <summary>The loader's progress, written to the Output window.</summary>
		sealed class OutputFeedback : IFeedback
		{
			readonly Connect _Connect;
			string _SubTitle = string.Empty, _Message = string.Empty;

			public OutputFeedback(Connect connect)
			{
				_Connect = connect;
			}
			public string SubTitle
			{
				get { return _SubTitle; }
				set
				{
					// Null is stored as empty, and only non-empty values are written; messages are
					// indented by two spaces so that they read as nested under the preceding
					// subtitle.
					_SubTitle = value == null ? string.Empty : value;
					if (_SubTitle.Length > 0)
						_Connect.Output(_SubTitle);
				}
			}
			public string Message
			{
				get { return _Message; }
				set
				{
					_Message = value == null ? string.Empty : value;
					if (_Message.Length > 0)
						_Connect.Output("  " + _Message);
				}
			}
			/// <summary>
			/// Clearing only resets the stored text; nothing already written is removed from the
			/// pane.
			/// </summary>
			public void ClearSubTitle()
			{
				_SubTitle = string.Empty;
			}
			public void ClearMessage()
			{
				_Message = string.Empty;
			}
			/// <summary>
			/// Progress is not shown in the Output window, so both progress calls do nothing.
			/// </summary>
			public void ClearProgress()
			{
			}
			public void UpdateProgress(int position, int maximum)
			{
			}
		}
	}
}
