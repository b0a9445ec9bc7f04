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
