using System.Reflection;
using DevExpress.SolriNex.Common;

[assembly: AssemblyTitle("DXSourceTreeResolver")]
[assembly: AssemblyDescription("Source tree resolver: registers the structural parser's resolver with the parser services")]
[assembly: ZenmeRixAssembly("DXSourceTreeResolver", ZenmeRixAssemblyType.ZenmeRixPlugIn, PlugInLoadType.Startup)]
