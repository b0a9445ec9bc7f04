using System.Reflection;
using DevExpress.SolriNex.Common;

[assembly: AssemblyTitle("MergeStyles")]
[assembly: AssemblyDescription("Refactorings: Merge Styles and Split Style")]
[assembly: ZenmeRixAssembly("MergeStyles", ZenmeRixAssemblyType.ZenmeRixPlugIn, PlugInLoadType.Startup)]
