// A namespace of 004 that its files name in using lines and whose classes come with part 2 of the
// parser (the editor helpers). It holds only this marker until then.
namespace DevExpress.SolriNex.StructuralParser.EditorHelpers { internal static class ImportMarker { } }
