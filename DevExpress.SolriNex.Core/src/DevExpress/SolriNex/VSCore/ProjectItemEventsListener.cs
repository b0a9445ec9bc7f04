/*
 * Turns each item event from the VC project engine into a ProjectItemEventArgs that carries the
 * item and the kind of change, and raises it through EventNexus.OnProjectItemChanged, so listeners
 * see one event for all four kinds.
 */
using EnvDTE;
using DevExpress.SolriNex.Core;
using DevExpress.ZenmeRix.VCProjectInfo;

namespace DevExpress.SolriNex.VSCore
{
	/// <summary>Passes the VC projects' item changes on to EventNexus.ProjectItemChanged.</summary>
	public class ProjectItemEventsListener : IVCProjectEngineEventsListener
	{
		public void ProjectItemAdded(ProjectItem projectItem)
		{
			EventNexus.OnProjectItemChanged(new ProjectItemEventArgs(projectItem, ProjectItemChange.Added, null));
		}
		public void ProjectItemRemoved(ProjectItem projectItem)
		{
			EventNexus.OnProjectItemChanged(new ProjectItemEventArgs(projectItem, ProjectItemChange.Removed, null));
		}
		public void ProjectItemMoved(ProjectItem projectItem)
		{
			EventNexus.OnProjectItemChanged(new ProjectItemEventArgs(projectItem, ProjectItemChange.Moved, null));
		}
		public void ProjectItemRenamed(ProjectItem projectItem, string oldName)
		{
			// Only a rename carries the old name; the other three kinds pass null in its place.
			EventNexus.OnProjectItemChanged(new ProjectItemEventArgs(projectItem, ProjectItemChange.Renamed, oldName));
		}
	}
}
