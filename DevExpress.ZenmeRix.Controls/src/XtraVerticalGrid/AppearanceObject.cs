using DevExpress.ZenmeRix.Controls.Drawing;
using DevExpress.ZenmeRix.Controls.Utils;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.Skins;
using AM = DevExpress.Utils;

namespace DevExpress.ZenmeRix.Controls.XtraVerticalGrid {
}
