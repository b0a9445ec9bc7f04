using System.Reflection;
using DevExpress.SolriNex.Common;

[assembly: AssemblyTitle("RefactorTempsReplaceTempWithQuery")]
[assembly: AssemblyDescription("Refactoring: Replace Temp with Query")]
[assembly: ZenmeRixAssembly("RefactorTempsReplaceTempWithQuery", ZenmeRixAssemblyType.ZenmeRixPlugIn, PlugInLoadType.Startup)]
