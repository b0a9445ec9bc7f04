namespace DevExpress.Refactor.Core
{
	/// <summary>Texts the refactorings share: hint captions and the prefix of getter names.</summary>
	public static class SharedText
	{
		public static string Refactoring = "Refactoring";
		public static string MoveTargetPickerUp = "Move the target picker <b>up</b>.";
		public static string MoveTargetPickerDown = "Move the target picker <b>down</b>.";
		public static string CancelChanges = "<b>Cancel</b> the changes.";
		public static string CancelThisRefactoring = "<b>Cancel</b> this refactoring.";
		public static string Get = "Get";
	}
}

// A namespace 032 names in a using line; its IDE helpers are not called.
namespace DevExpress.Refactor.Core.IDEHelpers { internal static class ImportMarker { } }
