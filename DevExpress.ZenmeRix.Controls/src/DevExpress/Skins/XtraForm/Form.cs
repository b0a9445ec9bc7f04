/*
 * Flag set of form caption buttons, plus the three frame sides.
 */
using System;

using DevExpress.Skins;

namespace DevExpress.Skins.XtraForm {
	[Flags]
	public enum FormCaptionButtonKind {
		None = 0,
		Minimize = 1, Maximize = 2, Help = 4, Close = 8, Restore = 16,
		/// <summary>
		/// All leaves out Restore, so Restore must be added separately.
		/// </summary>
		All = Minimize | Maximize | Help | Close
	}
	public enum FrameKind {
		Left, Right, Bottom
	}
}
