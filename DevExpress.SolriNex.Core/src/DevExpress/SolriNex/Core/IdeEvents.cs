/*
 * Declares the IDE notifications that plug-ins subscribe to, and the static EventNexus hub that
 * raises them. The host calls an On* method when the editor goes idle, a solution build starts or
 * ends, the active configuration changes, a project item is added, removed, moved or renamed, or
 * the Refactor command runs. Each subscribed handler then runs synchronously, in subscription
 * order, and all of them receive the same argument object. The events are static, so a
 * subscription lasts until it is removed.
 */
using System;
using EnvDTE;

namespace DevExpress.SolriNex.Core
{
	public class EditorIdleEventArgs : EventArgs
	{
	}
	public delegate void EditorIdleEventHandler(EditorIdleEventArgs ea);

	public class SolutionBuildStartingEventArgs : EventArgs
	{
	}
	public delegate void SolutionBuildStartingEventHandler(SolutionBuildStartingEventArgs ea);

	public class SolutionBuildDoneEventArgs : EventArgs
	{
	}
	public delegate void SolutionBuildDoneEventHandler(SolutionBuildDoneEventArgs ea);

	public class ActiveConfigurationChangedEventArgs : EventArgs
	{
		string _ConfigurationName;
		public ActiveConfigurationChangedEventArgs(string configurationName)
		{
			_ConfigurationName = configurationName;
		}
		public string ConfigurationName { get { return _ConfigurationName; } }
	}
	public delegate void ActiveConfigurationChangedEventHandler(ActiveConfigurationChangedEventArgs ea);

	public enum ProjectItemChange { Added, Removed, Moved, Renamed }
	public class ProjectItemEventArgs : EventArgs
	{
		ProjectItem _ProjectItem;
		ProjectItemChange _Change;
		/// <summary>
		/// The constructor takes an old name for every kind of change and does not check it against
		/// Change.
		/// </summary>
		string _OldName;
		public ProjectItemEventArgs(ProjectItem projectItem, ProjectItemChange change, string oldName)
		{
			_ProjectItem = projectItem;
			_Change = change;
			_OldName = oldName;
		}
		public ProjectItem ProjectItem { get { return _ProjectItem; } }
		public ProjectItemChange Change { get { return _Change; } }
		public string OldName { get { return _OldName; } }
	}
	public delegate void ProjectItemEventHandler(ProjectItemEventArgs ea);

	public sealed partial class EventNexus
	{
		public static event EditorIdleEventHandler EditorIdle;
		public static event SolutionBuildStartingEventHandler SolutionBuildStarting;
		public static event SolutionBuildDoneEventHandler SolutionBuildDone;
		public static event ActiveConfigurationChangedEventHandler ActiveConfigurationChanged;
		public static event ProjectItemEventHandler ProjectItemChanged;

		/// <summary>Raised when the IDE has nothing to do.</summary>
		public static void OnEditorIdle(EditorIdleEventArgs ea)
		{
			// Copying the event into a local before the null check means a handler removed on
			// another thread between the check and the call cannot leave a null delegate to
			// invoke. An exception thrown by one handler stops the handlers after it.
			EditorIdleEventHandler handler = EditorIdle;
			if (handler != null)
				handler(ea);
		}
		public static void OnSolutionBuildStarting(SolutionBuildStartingEventArgs ea)
		{
			SolutionBuildStartingEventHandler handler = SolutionBuildStarting;
			if (handler != null)
				handler(ea);
		}
		public static void OnSolutionBuildDone(SolutionBuildDoneEventArgs ea)
		{
			SolutionBuildDoneEventHandler handler = SolutionBuildDone;
			if (handler != null)
				handler(ea);
		}
		public static void OnActiveConfigurationChanged(ActiveConfigurationChangedEventArgs ea)
		{
			ActiveConfigurationChangedEventHandler handler = ActiveConfigurationChanged;
			if (handler != null)
				handler(ea);
		}
		public static void OnProjectItemChanged(ProjectItemEventArgs ea)
		{
			ProjectItemEventHandler handler = ProjectItemChanged;
			if (handler != null)
				handler(ea);
		}
	}
}

namespace DevExpress.SolriNex.Core
{
	/// <summary>The add-in's Refactor command: handlers (the refactoring providers) list the
	/// refactorings available at the caret in Available and apply the one named, setting Applied.</summary>
	public class RefactorCommandEventArgs : EventArgs
	{
		readonly string _Name;
		/// <summary>
		/// Created once per argument object, so every handler appends to the same list, which the
		/// caller reads back after the call.
		/// </summary>
		readonly System.Collections.ArrayList _Available = new System.Collections.ArrayList();
		bool _Applied;
		public RefactorCommandEventArgs(string name)
		{
			_Name = name;
		}
		/// <summary>The refactoring to apply; null or empty to list those available.</summary>
		public string Name { get { return _Name; } }
		public System.Collections.ArrayList Available { get { return _Available; } }
		/// <summary>
		/// Once this is true, ContentProvider's handler visits no further providers.
		/// </summary>
		public bool Applied { get { return _Applied; } set { _Applied = value; } }
	}
	public delegate void RefactorCommandEventHandler(RefactorCommandEventArgs ea);

	public sealed partial class EventNexus
	{
		public static event RefactorCommandEventHandler RefactorCommand;
		public static void OnRefactorCommand(RefactorCommandEventArgs ea)
		{
			// ContentProvider subscribes its shared handler only while at least one provider is
			// registered; with none registered, this call does nothing and Available stays empty.
			RefactorCommandEventHandler handler = RefactorCommand;
			if (handler != null)
				handler(ea);
		}
	}
}
