/*
 * Shared style types: delegates for the style-creation and should-serialize events, horizontal and
 * vertical alignments, each starting with Default, and StyleOptions.
 */
using System;

namespace DevExpress.ZenmeRix.Controls.Utils {
	public delegate void CheckIsNeedSerializeStyleEventHandler(object sender, CheckIsNeedSerializeStyleEventArgs e);
	public delegate void CreateViewStyleEventHandler(object sender, CreateViewStyleEventArgs e);
	public enum HorzAlignment {
		Default,
		Near,
		Center,
		Far
	}
	[Flags]
	public enum StyleOptions {
		None = 0,
		StyleEnabled = 1,
		UseBackColor = 2,
		UseDrawEndEllipsis = 4,
		UseDrawFocusRect = 8,
		UseFont = 16,
		UseForeColor = 32,
		UseHorzAlignment = 64,
		UseImage = 128,
		UseWordWrap = 256,
		UseVertAlignment = 512
	}
	public enum VertAlignment {
		Default,
		Top,
		Center,
		Bottom
	}
}
