namespace DevExpress.Refactor.Core
{
	/// <summary>Texts the refactorings share in their hints.</summary>
	public static class SharedText
	{
		public static string MoveTargetPickerUp = "Move the target picker <b>up</b>.";
		public static string MoveTargetPickerDown = "Move the target picker <b>down</b>.";
		public static string CancelChanges = "<b>Cancel</b> the changes.";
	}
}
