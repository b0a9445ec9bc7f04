' Declares a GUID-tagged tool window plug-in class that exposes its title as a public constant.
Imports System.Runtime.InteropServices
Imports DevExpress.SolriNex.Core
Imports DevExpress.SolriNex.PlugInCore

Namespace %NAMESPACE%
	''' <summary>The tool window "%TITLE%".</summary>
	<Guid("%GUID%")> _
	Public Class %CLASSNAME%
		Inherits ToolWindowPlugIn
		Public Const Title As String = "%TITLE%"
%BEGINEVENTS%
		''' <summary>
		''' Created with Nothing as field initialization, before any constructor body runs.
		''' </summary>
		Private events As New DevExpress.ZenmeRix.PlugInCore.ZenmeRixEvents(Nothing)
%ENDEVENTS%
	End Class
End Namespace
