/*
 * Holds the display strings of the ASP and style refactorings, one static class per refactoring.
 * Each field is a public static string rather than a constant. It can therefore be assigned at run
 * time, and every later reader sees the new value. Readers in other assemblies also fetch it when
 * they run, instead of carrying a copy fixed when they were built, as they would with a const.
 */
namespace DevExpress.Refactor.Core.UI
{
	// The refactorings' names (the Refactor command finds a refactoring by its Name), descriptions
	// and the texts of their hints.
	public static class ExtractScript
	{
		public static string Name = "Extract Script";
		public static string Description = "Moves the inline script block into a script file and links the file.";
	}
	public static class ExtractStyleClass
	{
		public static string Name = "Extract Style (class)";
		public static string Description = "Moves the style attribute into a style class and applies the class.";
	}
	public static class MergeStyles
	{
		public static string Name = "Merge Styles";
		public static string Description = "Merges the selected style rules into one.";
		/// <summary>
		/// The hint text repeats the name, here and in the other classes that have one.
		/// </summary>
		public static string ActionHintText = "Merge Styles";
	}
	public static class SplitStyle
	{
		public static string Name = "Split Style";
		public static string Description = "Splits the style rule in two.";
	}
	public static class MoveStyleToExternalCss
	{
		public static string Name = "Move Style to External CSS";
		public static string Description = "Moves the control's style attributes into a class of the project's style sheet.";
		public static string ActionHintText = "Move Style to External CSS";
	}
	public static class MoveToCodeBehind
	{
		public static string Name = "Move to Code-behind";
		public static string Description = "Moves the server script into the page's code-behind class.";
		public static string DeclareAtTarget = "Declare at target";
		public static string TargetingTitle = "Move to Code-behind";
	}
	public static class ShortCutHint
	{
		/// <summary>
		/// Labels of a shortcut hint: the Key and Behavior headings, the text shown when nothing is
		/// set, and the word that joins alternatives.
		/// </summary>
		public static string Key = "Key";
		public static string Behavior = "Behavior";
		public static string UndefinedText = "(undefined)";
		public static string OrText = "or";
	}
	public static class ReorderAttributes
	{
		public static string Name = "Reorder Attributes";
		public static string Description = "Moves the attribute left or right among the tag's attributes.";
		public static string ActionHintText = "Reorder Attributes";
	}
	public static class ReplaceTempWithQuery
	{
		public static string Name = "Replace Temp with Query";
		public static string Description = "Replaces the local variable with a method or property that returns its value.";
		/// <summary>
		/// There are two labels because the query can be declared as a method or as a property.
		/// </summary>
		public static string DeclarateMethodAtTargetLocation = "Declare method at target location";
		public static string DeclaratePropertyAtTargetLocation = "Declare property at target location";
		public static string BigHintText = "Choose where to declare the query.";
	}
	public static class ToggleViewState
	{
		public static string Name = "Toggle ViewState";
		public static string Description = "Adds an EnableViewState attribute or inverts the value of the existing one.";
		public static string ActionHintText = "Toggle ViewState";
	}
	public static class ToggleViewStateForAllControls
	{
		public static string Name = "Toggle ViewState for All Controls";
		public static string Description = "Toggles EnableViewState of every server control on the Web Form.";
		public static string ActionHintText = "Toggle ViewState for All Controls";
	}
}
