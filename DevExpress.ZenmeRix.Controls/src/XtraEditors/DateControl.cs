/*
 * A calendar control that adds a Today button setting, on by default, whose changes rerun layout.
 */
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.ZenmeRix.Controls.Utils.Drawing;
using DevExpress.ZenmeRix.Controls.Utils.Frames;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using DevExpress.ZenmeRix.Controls.XtraEditors.Repository;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;
using DevExpress.ZenmeRix.Controls.XtraEditors.ViewInfo;
using DevExpress.ZenmeRix.Controls.XtraEditors.Registrator;
namespace DevExpress.ZenmeRix.Controls.XtraEditors {
    [ToolboxItem(false), ToolboxBitmap(typeof(BaseEdit), "Bitmaps256.DateControl.bmp")]
    public class DateControl : BaseDateControl {
        bool showTodayButton;
        public DateControl() : base() { }
        [DefaultValue(true), Category("Behavior")]
        public override bool ShowTodayButton {
            get { return showTodayButton; }
            set {
                if(ShowTodayButton == value) return;
                this.showTodayButton = value;
                LayoutChanged();
            }
        }
        /// <summary>
        /// Init runs from the base constructor before this class's constructor body, so the flag is
        /// set here. It is set before base.Init so that setup sees the button as shown.
        /// </summary>
        protected override void Init() {
            this.showTodayButton = true;
            base.Init();
        }
    }
}
