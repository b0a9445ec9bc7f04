/*
 * Declares ProjectManager70, which adds no members to its ProjectManager base.
 */
using EnvDTE;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Diagnostics.Projects;

namespace DevExpress.ZenmeRix.Projects
{
	public class ProjectManager70:ProjectManager
	{
	}
}
