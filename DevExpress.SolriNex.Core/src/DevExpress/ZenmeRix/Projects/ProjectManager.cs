namespace DevExpress.ZenmeRix.Projects
{
	/// <summary>Project services for one IDE version.</summary>
	public abstract class ProjectManager
	{
	}
}
