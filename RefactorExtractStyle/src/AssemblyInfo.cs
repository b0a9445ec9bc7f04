using System.Reflection;
using DevExpress.SolriNex.Common;

[assembly: AssemblyTitle("RefactorExtractStyle")]
[assembly: AssemblyDescription("Refactoring: Extract Style (class)")]
[assembly: ZenmeRixAssembly("RefactorExtractStyle", ZenmeRixAssemblyType.ZenmeRixPlugIn, PlugInLoadType.Startup)]
