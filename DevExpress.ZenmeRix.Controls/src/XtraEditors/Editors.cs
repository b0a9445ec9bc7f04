/*
 * Provides the base control and the concrete editors. A BaseEdit gets its settings object from the
 * registry by EditorTypeName and keeps one EditValue; setting it raises the settings'
 * EditValueChanged, and each editor pushes the value into its visual parts. Editors over stock
 * WinForms controls write into the inner control under a lock, so its change events do not loop
 * back. Popup editors open a lazily created borderless form below themselves. Closing that form in
 * an accepting mode stores its result as the new value, and the form maps Escape and Enter to the
 * close modes.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.LookAndFeel;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;
using DevExpress.ZenmeRix.Controls.XtraEditors.Popup;
using DevExpress.ZenmeRix.Controls.XtraEditors.Registrator;
using DevExpress.ZenmeRix.Controls.XtraEditors.Repository;
using DevExpress.ZenmeRix.Controls.XtraEditors.ViewInfo;

namespace DevExpress.ZenmeRix.Controls.XtraEditors {
	/// <summary>
	/// A control with a look and feel; LayoutChanged recomputes and repaints it.
	/// </summary>
	public class BaseControl : Control, ISupportLookAndFeel {
		UserLookAndFeel lookAndFeel;
		public BaseControl() {
			lookAndFeel = new UserLookAndFeel(this);
			// Any look-and-feel style change relayouts the control.
			lookAndFeel.StyleChanged += delegate { LayoutChanged(); };
		}
		public UserLookAndFeel LookAndFeel { get { return lookAndFeel; } }
		public virtual void LayoutChanged() { Invalidate(); }
	}

	/// <summary>
	/// An editor of one value, with its settings in Properties (made from the registration of its
	/// EditorTypeName).
	/// </summary>
	public class BaseEdit : BaseControl {
		RepositoryItem properties;
		object editValue;
		public BaseEdit() {
			// EditorTypeName is virtual and dispatches to the subclass even inside this base
			// constructor, so each editor gets its own settings type. The base name is empty and
			// unregistered, so every constructed editor must return a registered name or this line
			// throws.
			properties = EditorRegistrationInfo.Default.CreateRepositoryItem(EditorTypeName);
			properties.SetOwnerEdit(this);
		}
		public virtual string EditorTypeName { get { return string.Empty; } }
		public RepositoryItem Properties { get { return properties; } }
		protected bool IsDesignMode { get { return DesignMode; } }
		/// <summary>
		/// Subscriptions live on the settings object, which OnEditValueChanged asks to raise the
		/// event.
		/// </summary>
		public event EventHandler EditValueChanged {
			add { properties.EditValueChanged += value; }
			remove { properties.EditValueChanged -= value; }
		}
		public virtual object EditValue {
			get { return editValue; }
			set {
				// object.Equals handles null on either side. Setting an equal value, including a
				// boxed value equal by content, raises nothing.
				if(object.Equals(editValue, value)) return;
				editValue = value;
				OnEditValueChanged();
			}
		}
		protected virtual void OnEditValueChanged() {
			properties.RaiseEditValueChanged(EventArgs.Empty);
			Invalidate();
		}
		public virtual string DisplayText { get { return properties.GetDisplayText(EditValue); } }
		protected internal virtual void OnPropertiesChanged() {
			ViewStyle style = properties.Style;
			// A style value applies only when the style is enabled and that value's Use flag is
			// set. Null fonts and empty colors are skipped, so the control keeps its own.
			if(style != null && (style.Options & StyleOptions.StyleEnabled) != 0) {
				if((style.Options & StyleOptions.UseFont) != 0 && style.Font != null) Font = style.Font;
				if((style.Options & StyleOptions.UseBackColor) != 0 && !style.BackColor.IsEmpty) BackColor = style.BackColor;
				if((style.Options & StyleOptions.UseForeColor) != 0 && !style.ForeColor.IsEmpty) ForeColor = style.ForeColor;
			}
			Enabled = properties.Enabled;
			LayoutChanged();
		}
		protected override void Dispose(bool disposing) {
			if(disposing) properties.Dispose();
			base.Dispose(disposing);
		}
	}

	/// <summary>
	/// An editor over a WinForms control that takes the keys and shows the value.
	/// </summary>
	public abstract class HostEdit : BaseEdit {
		protected readonly Control Inner;
		protected bool LockInner;
		protected HostEdit(Control inner) {
			Inner = inner;
			Inner.Dock = DockStyle.Fill;
			// Keys typed into the inner control are replayed through this control's key handlers,
			// so the editor's overrides and subscribers see them.
			Inner.KeyPress += delegate(object s, KeyPressEventArgs e) { OnKeyPress(e); };
			Inner.KeyDown += delegate(object s, KeyEventArgs e) { OnKeyDown(e); };
			Controls.Add(Inner);
		}
		protected override void OnFontChanged(EventArgs e) { base.OnFontChanged(e); Inner.Font = Font; }
		protected override void OnBackColorChanged(EventArgs e) { base.OnBackColorChanged(e); Inner.BackColor = BackColor; }
		protected override void OnForeColorChanged(EventArgs e) { base.OnForeColorChanged(e); Inner.ForeColor = ForeColor; }
		/// <summary>
		/// LockInner stays set during the update and is cleared by finally even if the update
		/// throws. Inner change handlers check it so the write is not echoed back.
		/// </summary>
		protected void SetInner(MethodInvoker update) {
			LockInner = true;
			try { update(); } finally { LockInner = false; }
		}
	}

	/// <summary>
	/// Text in a text box; the edit value is the text typed.
	/// </summary>
	public class TextEdit : HostEdit {
		public TextEdit() : this(new TextBox()) { }
		protected TextEdit(Control inner) : base(inner) {
			// Typing sets EditValue, and the resulting OnEditValueChanged finds the inner text
			// already equal and writes nothing. So TextChanged is raised once, here.
			Inner.TextChanged += delegate {
				if(LockInner) return;
				EditValue = Inner.Text;
				OnTextChanged(EventArgs.Empty);
			};
		}
		public override string EditorTypeName { get { return "TextEdit"; } }
		public new RepositoryItemTextEdit Properties { get { return (RepositoryItemTextEdit)base.Properties; } }
		/// <summary>
		/// Reads the inner box, but writes through EditValue, so the change is raised and
		/// OnEditValueChanged updates the box.
		/// </summary>
		public override string Text { get { return Inner.Text; } set { EditValue = value; } }
		protected override void OnEditValueChanged() {
			// Null shows as an empty box, and other values show through ToString. Only a differing
			// text is written, under the lock.
			string text = EditValue == null ? string.Empty : EditValue.ToString();
			if(Inner.Text != text) {
				SetInner(delegate { Inner.Text = text; });
				OnTextChanged(EventArgs.Empty);
			}
			base.OnEditValueChanged();
		}
	}

	/// <summary>
	/// A drop-down list of Properties.Items over an editable text.
	/// </summary>
	public class ComboBoxEdit : TextEdit {
		public ComboBoxEdit() : base(new ComboBox()) { }
		public override string EditorTypeName { get { return "ComboBoxEdit"; } }
		public new RepositoryItemComboBox Properties { get { return (RepositoryItemComboBox)base.Properties; } }
		protected internal override void OnPropertiesChanged() {
			ComboBox box = (ComboBox)Inner;
			// Clearing the items can change the box's text, so it is saved first and restored
			// after the rebuild, all under the lock.
			string text = box.Text;
			SetInner(delegate {
				box.Items.Clear();
				foreach(object item in Properties.Items) box.Items.Add(item);
				box.Text = text;
			});
			base.OnPropertiesChanged();
		}
	}

	/// <summary>
	/// A check box with Properties.Caption; the edit value is Checked.
	/// </summary>
	public class CheckEdit : HostEdit {
		public event EventHandler CheckedChanged;
		public CheckEdit() : base(new CheckBox()) {
			Inner.Text = Properties.Caption;
			((CheckBox)Inner).CheckedChanged += delegate { if(!LockInner) Checked = ((CheckBox)Inner).Checked; };
			// Starts as false rather than null, so Checked and the box agree from the beginning.
			EditValue = false;
		}
		public override string EditorTypeName { get { return "CheckEdit"; } }
		public new RepositoryItemCheckEdit Properties { get { return (RepositoryItemCheckEdit)base.Properties; } }
		/// <summary>
		/// Only a boxed true counts as checked; null or any non-bool value reads as false.
		/// </summary>
		public bool Checked { get { return EditValue is bool && (bool)EditValue; } set { EditValue = value; } }
		protected override void OnEditValueChanged() {
			SetInner(delegate { ((CheckBox)Inner).Checked = Checked; });
			base.OnEditValueChanged();
			// Raised after the base change event, so EditValue handlers have already run.
			if(CheckedChanged != null) CheckedChanged(this, EventArgs.Empty);
		}
		protected internal override void OnPropertiesChanged() {
			Inner.Text = Properties.Caption;
			base.OnPropertiesChanged();
		}
	}

	/// <summary>
	/// One radio button per item of Properties.Items; the edit value is the checked item's Value.
	/// </summary>
	public class RadioGroup : BaseEdit {
		public override string EditorTypeName { get { return "RadioGroup"; } }
		public new RepositoryItemRadioGroup Properties { get { return (RepositoryItemRadioGroup)base.Properties; } }
		bool lockButtons;
		public int SelectedIndex {
			get {
				// The first item whose Value equals EditValue wins, and no match gives -1.
				for(int i = 0; i < Properties.Items.Count; i++)
					if(object.Equals(Properties.Items[i].Value, EditValue)) return i;
				return -1;
			}
			// An index outside the items sets the value to null, which unchecks every button.
			set { EditValue = value < 0 || value >= Properties.Items.Count ? null : Properties.Items[value].Value; }
		}
		protected internal override void OnPropertiesChanged() {
			Controls.Clear();
			// At least 1, so an empty list does not divide by zero.
			int height = Math.Max(1, Properties.Items.Count);
			for(int i = 0; i < Properties.Items.Count; i++) {
				RadioButton button = new RadioButton();
				button.Text = Properties.Items[i].Description;
				// Rows split the client height minus 4 evenly: with height 64 and three items,
				// each row is 20 high, at tops 2, 22 and 42. Width never goes below 10 and height
				// never below 16.
				button.Bounds = new Rectangle(4, 2 + i * (ClientSize.Height - 4) / height, Math.Max(10, ClientSize.Width - 8), Math.Max(16, (ClientSize.Height - 4) / height));
				// A copy per iteration, so each handler selects its own item rather than the last
				// index.
				int index = i;
				// Unchecking also raises CheckedChanged, but only the newly checked button sets
				// the value.
				button.CheckedChanged += delegate { if(!lockButtons && button.Checked) SelectedIndex = index; };
				Controls.Add(button);
			}
			UpdateButtons();
			base.OnPropertiesChanged();
		}
		/// <summary>
		/// The buttons are sized from ClientSize, so a resize rebuilds them.
		/// </summary>
		protected override void OnResize(EventArgs e) { base.OnResize(e); OnPropertiesChanged(); }
		protected override void OnEditValueChanged() {
			UpdateButtons();
			base.OnEditValueChanged();
		}
		void UpdateButtons() {
			// Silences the buttons' own handlers while they are set to match the value, so this
			// does not feed back into SelectedIndex.
			lockButtons = true;
			int selected = SelectedIndex;
			for(int i = 0; i < Controls.Count; i++) ((RadioButton)Controls[i]).Checked = i == selected;
			lockButtons = false;
		}
	}

	/// <summary>
	/// A push button drawn by the library; it closes its dialog with DialogResult.
	/// </summary>
	public class SimpleButton : BaseControl, IButtonControl {
		DialogResult dialogResult;
		bool pressed;
		public SimpleButton() {
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.ResizeRedraw, true);
			SetStyle(ControlStyles.StandardClick, true);
		}
		public DialogResult DialogResult { get { return dialogResult; } set { dialogResult = value; } }
		public void NotifyDefault(bool value) { }
		public void PerformClick() { if(CanSelect || Enabled) OnClick(EventArgs.Empty); }
		protected override void OnClick(EventArgs e) {
			Form form = FindForm();
			// The owning form's DialogResult is set before Click handlers run; None leaves the
			// form untouched.
			if(form != null && dialogResult != DialogResult.None) form.DialogResult = dialogResult;
			base.OnClick(e);
		}
		protected override void OnTextChanged(EventArgs e) { base.OnTextChanged(e); Invalidate(); }
		protected override void OnMouseDown(MouseEventArgs e) { base.OnMouseDown(e); pressed = true; Invalidate(); }
		protected override void OnMouseUp(MouseEventArgs e) { base.OnMouseUp(e); pressed = false; Invalidate(); }
		protected override void OnKeyDown(KeyEventArgs e) {
			base.OnKeyDown(e);
			if(e.KeyCode == Keys.Space || e.KeyCode == Keys.Enter) PerformClick();
		}
		/// <summary>
		/// The text size plus the button's borders and padding.
		/// </summary>
		public Size CalcBestSize() {
			// Example: if the text measures 38 x 15, the best size is 50 x 25.
			Size text = TextRenderer.MeasureText(Text ?? string.Empty, Font);
			return new Size(text.Width + 12, text.Height + 10);
		}
		protected override void OnPaint(PaintEventArgs e) {
			// A disabled button draws inactive even while pressed.
			ButtonState state = !Enabled ? ButtonState.Inactive : pressed ? ButtonState.Pushed : ButtonState.Normal;
			ControlPaint.DrawButton(e.Graphics, ClientRectangle, state);
			TextRenderer.DrawText(e.Graphics, Text, Font, ClientRectangle, Enabled ? ForeColor : SystemColors.GrayText,
				TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
		}
	}

	/// <summary>
	/// A container with a library border.
	/// </summary>
	public class PanelControl : BaseControl {
		BorderStyles borderStyle = BorderStyles.Default;
		public PanelControl() { SetStyle(ControlStyles.ContainerControl | ControlStyles.ResizeRedraw, true); }
		public new BorderStyles BorderStyle { get { return borderStyle; } set { borderStyle = value; Invalidate(); } }
		protected override void OnPaint(PaintEventArgs e) {
			base.OnPaint(e);
			if(borderStyle != BorderStyles.NoBorder) ControlPaint.DrawBorder3D(e.Graphics, ClientRectangle, Border3DStyle.Flat);
		}
	}
	public class PopupContainerControl : PanelControl {
		public PopupContainerControl() { BorderStyle = BorderStyles.NoBorder; }
	}

	/// <summary>
	/// An editor that shows its display text with a drop-down button and opens a popup form. An
	/// accepting close takes the popup's result, passed through Properties.PreQueryResultValue, as
	/// the edit value.
	/// </summary>
	public abstract class PopupBaseEdit : BaseEdit {
		PopupBaseForm popupForm;
		bool allowPopupTabOut = true;
		protected PopupBaseEdit() { SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.ResizeRedraw | ControlStyles.Selectable, true); }
		public bool AllowPopupTabOut { get { return allowPopupTabOut; } set { allowPopupTabOut = value; } }
		/// <summary>
		/// False before the first show and also while the created form is hidden.
		/// </summary>
		public bool IsPopupOpen { get { return popupForm != null && popupForm.Visible; } }
		public PopupBaseForm PopupForm { get { return popupForm; } }
		protected abstract PopupBaseForm CreatePopupForm();
		public void ShowPopup() { if(!IsPopupOpen) DoShowPopup(); }
		protected virtual void DoShowPopup() {
			// Created on the first show and reused afterwards; Dispose releases it with the
			// editor.
			if(popupForm == null) popupForm = CreatePopupForm();
			popupForm.ShowPopupForm();
		}
		public virtual bool DoValidate(PopupCloseMode closeMode) { return Enabled; }
		public void ClosePopup() { ClosePopup(PopupCloseMode.Normal); }
		public void ClosePopup(PopupCloseMode closeMode) { if(IsPopupOpen) DoClosePopup(closeMode); }
		protected virtual void DoClosePopup(PopupCloseMode closeMode) {
			if(popupForm == null) return;
			// The result is read before Hide, and the form is hidden in every close mode,
			// including Cancel.
			object result = popupForm.ResultValue;
			popupForm.Hide();
			// Cancel keeps the old value and every other mode accepts. PreQueryResultValue can
			// replace the value before it is stored.
			if(!IsAcceptCloseMode(closeMode)) return;
			QueryResultValueEventArgs e = new QueryResultValueEventArgs(result);
			Properties.PreQueryResultValue(e);
			EditValue = e.Value;
		}
		protected bool IsAcceptCloseMode(PopupCloseMode closeMode) { return closeMode != PopupCloseMode.Cancel; }
		protected override void OnMouseDown(MouseEventArgs e) {
			base.OnMouseDown(e);
			if(e.Button == MouseButtons.Left) { if(IsPopupOpen) ClosePopup(); else ShowPopup(); }
		}
		protected override void OnKeyDown(KeyEventArgs e) {
			base.OnKeyDown(e);
			// While the popup is open, keys go to its handling; while closed, F4 or Alt+Down opens
			// it.
			if(IsPopupOpen) popupForm.ProcessKeyDown(e);
			else if(e.KeyCode == Keys.F4 || (e.Alt && e.KeyCode == Keys.Down)) ShowPopup();
		}
		protected override void OnPaint(PaintEventArgs e) {
			// The drop button takes a system vertical scroll bar's width at the right. The text
			// area leaves it plus 2 pixels each side and never goes negative.
			int button = SystemInformation.VerticalScrollBarWidth;
			Rectangle text = new Rectangle(2, 0, Math.Max(0, Width - button - 4), Height);
			e.Graphics.FillRectangle(SystemBrushes.Window, ClientRectangle);
			TextRenderer.DrawText(e.Graphics, DisplayText, Font, text, ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
			ControlPaint.DrawComboButton(e.Graphics, new Rectangle(Width - button, 0, button, Height), IsPopupOpen ? ButtonState.Pushed : ButtonState.Normal);
		}
		protected override void Dispose(bool disposing) {
			if(disposing && popupForm != null) popupForm.Dispose();
			base.Dispose(disposing);
		}
	}

	/// <summary>
	/// Opens Properties.PopupControl in its popup form.
	/// </summary>
	public class PopupContainerEdit : PopupBaseEdit {
		public override string EditorTypeName { get { return "PopupContainerEdit"; } }
		public new RepositoryItemPopupContainerEdit Properties { get { return (RepositoryItemPopupContainerEdit)base.Properties; } }
		protected override PopupBaseForm CreatePopupForm() { return new PopupContainerForm(this); }
	}

	/// <summary>
	/// A date edit: its popup is a calendar.
	/// </summary>
	public class DateEdit : PopupBaseEdit {
		public override string EditorTypeName { get { return "DateEdit"; } }
		public new RepositoryItemDateEdit Properties { get { return (RepositoryItemDateEdit)base.Properties; } }
		/// <summary>
		/// Reads MinValue when EditValue is not a DateTime.
		/// </summary>
		public DateTime DateTime { get { return EditValue is DateTime ? (DateTime)EditValue : DateTime.MinValue; } set { EditValue = value; } }
		protected override PopupBaseForm CreatePopupForm() { return new PopupDateEditForm(this); }
		/// <summary>
		/// Dates use the current culture's short date format, and other values use the settings'
		/// display text.
		/// </summary>
		public override string DisplayText { get { return EditValue is DateTime ? DateTime.ToShortDateString() : base.DisplayText; } }
	}
}
namespace DevExpress.ZenmeRix.Controls.XtraEditors.Popup {
	/// <summary>
	/// The borderless form an editor drops down under itself. Escape closes it without taking its
	/// value, Enter with it.
	/// </summary>
	public class PopupBaseForm : Form {
		PopupBaseEdit ownerEdit;
		public PopupBaseForm(PopupBaseEdit ownerEdit) {
			this.ownerEdit = ownerEdit;
			FormBorderStyle = FormBorderStyle.None;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.Manual;
			// KeyPreview lets the form see keys before its focused child, so Escape and Enter work
			// wherever focus is inside the popup.
			KeyPreview = true;
		}
		public PopupBaseEdit OwnerEdit { get { return ownerEdit; } }
		protected virtual Control EmbeddedControl { get { return null; } }
		/// <summary>
		/// Returns the editor's current value, so an accepting close keeps it unchanged unless a
		/// subclass returns something else.
		/// </summary>
		public virtual object ResultValue { get { return ownerEdit.EditValue; } }
		protected virtual Size CalcFormSizeCore() { return EmbeddedControl == null ? Size : CalcFormSize(EmbeddedControl.Size); }
		/// <summary>
		/// Adds a one-pixel border each side and is never narrower than the editor: 150 x 100
		/// content under a 200-wide editor gives 200 x 102.
		/// </summary>
		protected Size CalcFormSize(Size contentSize) { return new Size(Math.Max(contentSize.Width + 2, ownerEdit.Width), contentSize.Height + 2); }
		public virtual void ShowPopupForm() {
			Control embedded = EmbeddedControl;
			// The embedded control is moved into the form only once, inside the one-pixel border.
			if(embedded != null && embedded.Parent != this) {
				Controls.Add(embedded);
				embedded.Location = new Point(1, 1);
			}
			Size size = CalcFormSizeCore();
			// Stretched to the form size minus the border, so in the example above the content
			// becomes 198 x 100.
			if(embedded != null) embedded.Size = new Size(size.Width - 2, size.Height - 2);
			// Placed directly under the editor in screen coordinates and owned by the editor's
			// form.
			Bounds = new Rectangle(ownerEdit.PointToScreen(new Point(0, ownerEdit.Height)), size);
			Show(ownerEdit.FindForm());
		}
		protected override void OnKeyDown(KeyEventArgs e) {
			base.OnKeyDown(e);
			// If a KeyDown handler already marked the key handled, the popup does not act on it.
			if(!e.Handled) ProcessKeyDown(e);
		}
		public virtual void ProcessKeyDown(KeyEventArgs e) {
			if(e.KeyCode == Keys.Escape) ownerEdit.ClosePopup(PopupCloseMode.Cancel);
			if(e.KeyCode == Keys.Enter) ownerEdit.ClosePopup(PopupCloseMode.Normal);
		}
	}
	public class PopupContainerForm : PopupBaseForm {
		public PopupContainerForm(PopupContainerEdit ownerEdit) : base(ownerEdit) { }
		protected override Control EmbeddedControl { get { return ((PopupContainerEdit)OwnerEdit).Properties.PopupControl; } }
		protected override Size CalcFormSizeCore() {
			Size size = EmbeddedControl.Size, min = ((PopupContainerEdit)OwnerEdit).Properties.PopupFormMinSize;
			// Each dimension is raised to PopupFormMinSize separately before the border and editor
			// width apply.
			return CalcFormSize(new Size(Math.Max(size.Width, min.Width), Math.Max(size.Height, min.Height)));
		}
	}
}
namespace DevExpress.ZenmeRix.Controls.XtraEditors.Registrator {
	/// <summary>
	/// The editors by EditorTypeName: the settings class and view info class each one uses.
	/// </summary>
	public class EditorRegistrationInfo {
		/// <summary>
		/// A single shared registry, filled with the built-in editors by the private constructor.
		/// </summary>
		static EditorRegistrationInfo defaultInfo = new EditorRegistrationInfo();
		Hashtable items = new Hashtable(), viewInfos = new Hashtable();
		EditorRegistrationInfo() {
			Register("TextEdit", typeof(RepositoryItemTextEdit), typeof(BaseEditViewInfo));
			Register("CheckEdit", typeof(RepositoryItemCheckEdit), typeof(BaseEditViewInfo));
			Register("RadioGroup", typeof(RepositoryItemRadioGroup), typeof(BaseEditViewInfo));
			Register("ComboBoxEdit", typeof(RepositoryItemComboBox), typeof(PopupBaseEditViewInfo));
			Register("PopupContainerEdit", typeof(RepositoryItemPopupContainerEdit), typeof(PopupBaseEditViewInfo));
			Register("CheckedComboBoxEdit", typeof(RepositoryItemCheckedComboBoxEdit), typeof(PopupBaseEditViewInfo));
			Register("DateEdit", typeof(RepositoryItemDateEdit), typeof(DateEditViewInfo));
			Register("PictureEdit", typeof(RepositoryItemPictureEdit), typeof(PictureEditViewInfo));
		}
		public static EditorRegistrationInfo Default { get { return defaultInfo; } }
		public void Register(string editorTypeName, Type repositoryItemType, Type viewInfoType) {
			// Registering an existing name replaces both of its types.
			items[editorTypeName] = repositoryItemType;
			viewInfos[editorTypeName] = viewInfoType;
		}
		public RepositoryItem CreateRepositoryItem(string editorTypeName) {
			Type type = (Type)items[editorTypeName];
			// An unknown name throws instead of returning null.
			if(type == null) throw new ArgumentException("No editor is registered as " + editorTypeName);
			return (RepositoryItem)Activator.CreateInstance(type);
		}
		public BaseEditViewInfo CreateViewInfo(RepositoryItem item) {
			// The view info is created with the settings object as its constructor argument, so
			// its type needs a matching constructor.
			return (BaseEditViewInfo)Activator.CreateInstance((Type)viewInfos[item.EditorTypeName], item);
		}
	}

}
