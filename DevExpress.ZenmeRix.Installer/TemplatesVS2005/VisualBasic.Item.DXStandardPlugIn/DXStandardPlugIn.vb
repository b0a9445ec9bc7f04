' Declares a plug-in class that adds nothing to inherited StandardPlugIn.
Imports DevExpress.SolriNex.Core
Imports DevExpress.SolriNex.PlugInCore

Public Class $safeitemname$
	Inherits StandardPlugIn
End Class
