using System.Reflection;
using DevExpress.SolriNex.Common;

[assembly: AssemblyTitle("MoveStyleToExternalCss")]
[assembly: AssemblyDescription("Refactoring: Move Style to External CSS")]
[assembly: ZenmeRixAssembly("MoveStyleToExternalCss", ZenmeRixAssemblyType.ZenmeRixPlugIn, PlugInLoadType.Startup)]
