/*
 * Declares ProjectManager71, a ProjectManager subclass that adds no members.
 */
using EnvDTE;

using DevExpress.SolriNex.Diagnostics.Native;

namespace DevExpress.ZenmeRix.Projects
{
    public class ProjectManager71 : ProjectManager
    {
    }
}
