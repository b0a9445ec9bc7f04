using System.Reflection;
using DevExpress.SolriNex.Common;

[assembly: AssemblyTitle("RefactorExtractScript")]
[assembly: AssemblyDescription("Refactoring: Extract Script")]
[assembly: ZenmeRixAssembly("RefactorExtractScript", ZenmeRixAssemblyType.ZenmeRixPlugIn, PlugInLoadType.Startup)]
