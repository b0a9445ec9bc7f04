/*
 * Item template that yields an empty ToolWindowPlugIn class; the IDE fills in the namespace and
 * class name.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;

namespace $rootnamespace$
{
	public class $safeitemname$ : ToolWindowPlugIn
	{
	}
}
