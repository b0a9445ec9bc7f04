/*
 * Project template whose starting class, PlugIn1, is an empty ToolWindowPlugIn in the project's
 * namespace.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;

namespace $safeprojectname$
{
	public class PlugIn1 : ToolWindowPlugIn
	{
	}
}
