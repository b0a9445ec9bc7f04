using System.Reflection;
using DevExpress.SolriNex.Common;

[assembly: AssemblyTitle("RefactorMoveToCodeBehind")]
[assembly: AssemblyDescription("Refactoring: Move to Code-behind")]
[assembly: ZenmeRixAssembly("RefactorMoveToCodeBehind", ZenmeRixAssemblyType.ZenmeRixPlugIn, PlugInLoadType.Startup)]
