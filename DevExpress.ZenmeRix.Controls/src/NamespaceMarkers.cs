// Namespaces the first commit's files import but that hold no type of their own here.
namespace DevExpress.ZenmeRix.Data.Async { internal static class NamespaceMarker { } }
namespace DevExpress.ZenmeRix.Controls.Data { internal static class NamespaceMarker { } }
namespace DevExpress.ZenmeRix.Controls.Native { internal static class NamespaceMarker { } }
namespace DevExpress.ZenmeRix.Controls.ViewInfo { internal static class NamespaceMarker { } }
namespace DevExpress.ZenmeRix.Controls.Painters { internal static class NamespaceMarker { } }
namespace DevExpress.ZenmeRix.Controls.Utils.Drawing.Helpers { internal static class NamespaceMarker { } }
namespace DevExpress.ZenmeRix.Controls.LookAndFeel.Helpers { internal static class NamespaceMarker { } }
namespace DevExpress.ZenmeRix.Controls.XtraEditors.Internal { internal static class NamespaceMarker { } }
namespace DevExpress.ZenmeRix.Controls.XtraEditors.Design { internal static class NamespaceMarker { } }
namespace DevExpress.ZenmeRix.Controls.Skins.Info { internal static class NamespaceMarker { } }
namespace DevExpress.ZenmeRix.Controls.Utils.Printing { internal static class NamespaceMarker { } }
namespace DevExpress.ZenmeRix.Controls.Utils.Controls { internal static class NamespaceMarker { } }
