using System.Reflection;
using DevExpress.SolriNex.Common;

[assembly: AssemblyTitle("%PROJECTNAME%")]
[assembly: AssemblyVersion("1.0.*")]
[assembly: SolriNexAssembly("%PROJECTNAME%", ZenmeRixAssemblyType.SolriNexPlugIn)]
