// A namespace of 004 that its files name in using lines and whose classes come with part 2 of the
// parser (the editor helpers). It holds only this marker until then.
namespace DevExpress.SolriNex.StructuralParser.EditorHelpers { internal static class ImportMarker { } }
namespace DevExpress.SolriNex.StructuralParser.Hidden { internal static class ImportMarker { } }
namespace DevExpress.SolriNex.Patterns { internal static class ImportMarker { } }
namespace DevExpress.ZenmeRix.CodeParser { internal static class ImportMarker { } }
namespace DevExpress.ZenmeRix.LanguageService { internal static class ImportMarker { } }
namespace DevExpress.ZenmeRix.IDEService { internal static class ImportMarker { } }
namespace DevExpress.ZenmeRix.Utils { internal static class ImportMarker { } }
namespace DevExpress.SolriNex.Framework { internal static class ImportMarker { } }
