// The namespaces that 004's files name in using lines and whose types the framework (written
// on its own branch) provides. Until those types land, each namespace holds only this marker, so
// the using lines resolve; nothing calls the markers.
namespace DevExpress.SolriNex.Common { internal static class ParserImportMarker { } }
namespace DevExpress.SolriNex.Core { internal static class ParserImportMarker { } }
namespace DevExpress.SolriNex.PlugInCore { internal static class ParserImportMarker { } }
namespace DevExpress.DocumentModel { internal static class ParserImportMarker { } }
namespace DevExpress.Xml { internal static class ParserImportMarker { } }
namespace DevExpress.Xml.Serialization { internal static class ParserImportMarker { } }
namespace DevExpress.ZenmeRix.MetaData.SolriNex.LanguageElements.CSharp { internal static class ParserImportMarker { } }
namespace DevExpress.ZenmeRix.Model { internal static class ParserImportMarker { } }
namespace DevExpress.ZenmeRix.Utilities { internal static class ParserImportMarker { } }
