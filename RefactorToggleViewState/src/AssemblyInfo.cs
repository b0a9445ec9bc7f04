using System.Reflection;
using DevExpress.SolriNex.Common;

[assembly: AssemblyTitle("RefactorToggleViewState")]
[assembly: AssemblyDescription("Refactorings: Toggle ViewState and Toggle ViewState for All Controls")]
[assembly: ZenmeRixAssembly("RefactorToggleViewState", ZenmeRixAssemblyType.ZenmeRixPlugIn, PlugInLoadType.Startup)]
