' Declares a plug-in class that inherits all behavior from StandardPlugIn.
Imports DevExpress.SolriNex.Core
Imports DevExpress.SolriNex.PlugInCore

Namespace %NAMESPACE%
	Public Class %CLASSNAME%
		Inherits StandardPlugIn
	End Class
End Namespace
