/*
 * Declares small drawing enums: the size-grip corner, the text and glyph draw mode, and tab page
 * location and position.
 */
using System;
namespace DevExpress.ZenmeRix.Controls.Utils.Drawing {
	public enum SizeGripPosition { LeftTop, RightTop, LeftBottom, RightBottom }
	public enum TextGlyphDrawModeEnum {
		Text,
		TextGlyph,
		Glyph
	};
	public enum XPTabPageLocation { Left, Top, Right, Bottom }
	public enum XPTabPagePosition { Default, Single, Left, Center, Right }
}
