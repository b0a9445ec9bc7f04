/*
 * Template for an empty StandardPlugIn subclass; its namespace and class-name markers get
 * replaced.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;

namespace %NAMESPACE%
{
	public class %CLASSNAME% : StandardPlugIn
	{
	}
}
