using System.Reflection;
using DevExpress.SolriNex.Common;

[assembly: AssemblyTitle("RefactorReorderAttributes")]
[assembly: AssemblyDescription("Refactoring: Reorder Attributes")]
[assembly: ZenmeRixAssembly("RefactorReorderAttributes", ZenmeRixAssemblyType.ZenmeRixPlugIn, PlugInLoadType.Startup)]
