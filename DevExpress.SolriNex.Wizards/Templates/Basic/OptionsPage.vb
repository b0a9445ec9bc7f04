' Declares an options page whose category and page name come from shared functions, so callers can
' read them without creating an instance.
Imports DevExpress.SolriNex.Core

Namespace %NAMESPACE%
	Public Class %CLASSNAME%
		Inherits OptionsPage
		Public Shared Function GetCategory() As String
			Return "%CATEGORY%"
		End Function
		Public Shared Function GetPageName() As String
			Return "%PAGENAME%"
		End Function
		''' <summary>
		''' Both overrides call the shared functions, so instance and shared lookups always return
		''' identical strings.
		''' </summary>
		Public Overrides ReadOnly Property Category() As String
			Get
				Return GetCategory()
			End Get
		End Property
		Public Overrides ReadOnly Property PageName() As String
			Get
				Return GetPageName()
			End Get
		End Property
	End Class
End Namespace
