// Namespaces that 004's files name in using lines and that hold no compiled class; each holds only
// this marker.
namespace DevExpress.SolriNex.StructuralParser.EditorHelpers { internal static class ImportMarker { } }
namespace DevExpress.SolriNex.StructuralParser.Hidden { internal static class ImportMarker { } }
namespace DevExpress.SolriNex.Patterns { internal static class ImportMarker { } }
namespace DevExpress.ZenmeRix.CodeParser { internal static class ImportMarker { } }
namespace DevExpress.ZenmeRix.LanguageService { internal static class ImportMarker { } }
namespace DevExpress.ZenmeRix.IDEService { internal static class ImportMarker { } }
namespace DevExpress.ZenmeRix.Utils { internal static class ImportMarker { } }
namespace DevExpress.SolriNex.Framework { internal static class ImportMarker { } }
