using System.Reflection;
using DevExpress.SolriNex.Common;

[assembly: AssemblyTitle("DXPlugInManager")]
[assembly: AssemblyDescription("Plug-in manager: the options page and the tool window that list the plug-in assemblies")]
[assembly: ZenmeRixAssembly("DXPlugInManager", ZenmeRixAssemblyType.ZenmeRixPlugIn, PlugInLoadType.Startup)]
