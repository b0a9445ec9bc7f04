' Declares PlugIn1, a ToolWindowPlugIn subclass that adds no members of its own.
Imports DevExpress.SolriNex.Core
Imports DevExpress.SolriNex.PlugInCore

Public Class PlugIn1
	Inherits ToolWindowPlugIn
End Class
