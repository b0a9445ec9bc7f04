/*
 * Declares a releasable marker that covers a source range and carries tooltip text, and the six
 * kinds a marker can be.
 */
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.TextMarkers
{
	public interface ITextMarker
	{
		void Release();

		SourceRange Range { get; set; }
		string TooltipText { get; set; }
	}

	public enum TextMarkerType
	{
		DeadCode,
		LightCodeSmell,
		ModerateCodeSmell,
		SevereCodeSmell,
		Error,
		Warning
	}
}
