Imports System.Reflection
Imports DevExpress.SolriNex.Common

<Assembly: AssemblyTitle("%PROJECTNAME%")>
<Assembly: AssemblyVersion("1.0.*")>
<Assembly: SolriNexAssembly("%PROJECTNAME%", ZenmeRixAssemblyType.SolriNexPlugIn)>
