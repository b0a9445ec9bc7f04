using EnvDTE;

namespace DevExpress.ZenmeRix.WebProjectInfo
{
	/// <summary>What a web site project is made of.</summary>
	public class WebProjectInfo
	{
	}

	/// <summary>Receives the changes of a web site project.</summary>
	public interface IWebSiteProjectEngineEventsListener
	{
	}

	/// <summary>Web site project services for one IDE version.</summary>
	public abstract class WebProjectManager
	{
		public abstract WebProjectInfo CreateProjectInfo(EnvDTE.Project project);
		public abstract bool IsWebProject(EnvDTE.Project project);
		public abstract void HookEvents(EnvDTE.Project project, IWebSiteProjectEngineEventsListener listener);
		public abstract void UnhookEvents(EnvDTE.Project project);
	}
}
