/*
 * A date editor's drop-down form that hosts a calendar, refreshes it from the editor's value
 * before showing or measuring, and closes the popup when the calendar commits. The calendar is
 * made through a virtual factory so a subclass can substitute another calendar type, as the Vista
 * variant does. The popup's result is the editor's null date when the calendar was cleared,
 * otherwise the calendar's edit date.
 */
using System;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;
using DevExpress.ZenmeRix.Controls.XtraEditors.Popup;
using System.Drawing;
using System.ComponentModel;
using System.Drawing.Design;
using DevExpress.ZenmeRix.Controls.XtraEditors.Repository;

namespace DevExpress.ZenmeRix.Controls.XtraEditors.ViewInfo {
	public class DateEditViewInfo : PopupBaseEditViewInfo {
        public DateEditViewInfo(DevExpress.ZenmeRix.Controls.XtraEditors.Repository.RepositoryItem item) : base(item) {
		}
	}
}
namespace DevExpress.ZenmeRix.Controls.XtraEditors.Popup {
	[ToolboxItem(false)]
	public class PopupDateEditForm : PopupBaseForm {
		DateEditCalendar calendar;
		/// <summary>
		/// CreateCalendar is virtual and runs inside this constructor, so overrides must not rely
		/// on fields set by a derived constructor.
		/// </summary>
		public PopupDateEditForm(DateEdit ownerEdit) : base(ownerEdit) {
			this.calendar = CreateCalendar();
			this.Calendar.Commit += new EventHandler(OnCalendar_EditDateModified);
			this.Calendar.CustomDrawDayNumberCell += new DevExpress.ZenmeRix.Controls.XtraEditors.Calendar.CustomDrawDayNumberCellEventHandler(OnCalendar_CustomDrawDayNumberCell);
			Controls.Add(Calendar);
		}
		protected override void Dispose(bool disposing) {
			if(disposing && this.Calendar != null) {
				this.Calendar.Commit -= new EventHandler(OnCalendar_EditDateModified);
				this.Calendar.CustomDrawDayNumberCell -= new DevExpress.ZenmeRix.Controls.XtraEditors.Calendar.CustomDrawDayNumberCellEventHandler(OnCalendar_CustomDrawDayNumberCell);
				this.Calendar.Dispose();
			}
			base.Dispose(disposing);
		}
		protected virtual DateEditCalendar CreateCalendar() {
			return new DateEditCalendar(OwnerEdit.Properties, OwnerEdit.EditValue);
		}
		protected virtual void OnCalendar_EditDateModified(object sender, EventArgs e) {
			OwnerEdit.ClosePopup();
		}
		protected virtual void OnCalendar_CustomDrawDayNumberCell(object sender, DevExpress.ZenmeRix.Controls.XtraEditors.Calendar.CustomDrawDayNumberCellEventArgs e) {
			OwnerEdit.Properties.RaiseCustomDrawDayNumberCell(e);
		}
		/// <summary>
		/// An unset editor date, DateTime.MinValue, is shown as today, while the edit value passed
		/// along stays unchanged.
		/// </summary>
		protected virtual void ResetState() {
			DateTime dt = OwnerEdit.DateTime;
			if(dt == DateTime.MinValue) dt = DateTime.Today;
			this.Calendar.ResetState(OwnerEdit.EditValue, dt);
		}
		public override void ShowPopupForm() {
			ResetState();
			base.ShowPopupForm();
		}
		/// <summary>
		/// When tab-out is allowed, the calendar first treats Tab as a popup tab key. The key then
		/// goes to the calendar and finally to the base form.
		/// </summary>
		public override void ProcessKeyDown(KeyEventArgs e) {
			if(e.KeyCode == Keys.Tab && OwnerEdit.AllowPopupTabOut) Calendar.ProcessTabPopupKey();
			Calendar.ProcessKeyDown(e);
			base.ProcessKeyDown(e);
		}
		protected override Control EmbeddedControl { get { return this.Calendar; } }
		/// <summary>
		/// The state is reset first so the size is measured for the value the popup will display.
		/// </summary>
		protected override Size CalcFormSizeCore() {
			ResetState();
			return CalcFormSize(this.Calendar.CalcBestSize(null));
		}
		[Category("Appearance")]
		public override object ResultValue {
			get { if(Calendar.IsDateCleared) return OwnerEdit.Properties.NullDate; else return Calendar.EditDate;}
		}
		[Browsable(false)]
		public DateEditCalendar Calendar { get { return calendar; }}
		[Browsable(false)]
		public new DateEdit OwnerEdit { get { return base.OwnerEdit as DateEdit; } }
	}
	[ToolboxItem(false)]
	public class VistaPopupDateEditForm : PopupDateEditForm {
		public VistaPopupDateEditForm(DateEdit ownerEdit) : base(ownerEdit) { }
		protected override DateEditCalendar CreateCalendar() {
			return new VistaDateEditCalendar(OwnerEdit.Properties, OwnerEdit.EditValue);
		}
	}
}
