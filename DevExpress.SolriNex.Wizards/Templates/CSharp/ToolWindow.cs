/*
 * Template for a tool-window plug-in class; the percent markers supply its title, COM Guid,
 * namespace and name, and bracket the events field.
 */
using System.Runtime.InteropServices;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;

namespace %NAMESPACE%
{
	/// <summary>The tool window "%TITLE%".</summary>
	[Guid("%GUID%")]
	public class %CLASSNAME% : ToolWindowPlugIn
	{
		public const string Title = "%TITLE%";
%BEGINEVENTS%
		private DevExpress.ZenmeRix.PlugInCore.ZenmeRixEvents events = new DevExpress.ZenmeRix.PlugInCore.ZenmeRixEvents(null);
%ENDEVENTS%
	}
}
