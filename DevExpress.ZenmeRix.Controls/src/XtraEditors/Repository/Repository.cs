/*
 * Editor settings objects and the data for printing a cell. A RepositoryItem holds an editor's
 * appearance and behaviour settings; setters that change a value call OnPropertiesChanged, which,
 * unless BeginUpdate or BeginInit is pending, raises PropertiesChanged and then tells OwnerEdit.
 * Events live in the component's EventHandlerList under static keys, and value and draw events go
 * out with the owner editor as sender when there is one. Each subclass adds the settings of one
 * kind of editor and names it through EditorTypeName.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.LookAndFeel;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.ZenmeRix.Controls.XtraEditors.Calendar;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;
using DevExpress.ZenmeRix.Controls.XtraEditors.ViewInfo;
using DevExpress.ZenmeRix.Controls.XtraPrinting;
using DevExpress.ZenmeRix.Controls.XtraEditors.Registrator;

namespace DevExpress.ZenmeRix.Controls.XtraEditors.Repository {
	/// <summary>
	/// What a printed cell shows: the value and the printing system it goes to.
	/// </summary>
	public class PrintCellHelperInfo {
		object editValue;
		PrintingSystemBase ps;
		Rectangle bounds;
		/// <summary>
		/// Values are fixed here; the class has no setters.
		/// </summary>
		public PrintCellHelperInfo(object editValue, PrintingSystemBase ps, Rectangle bounds) {
			this.editValue = editValue;
			this.ps = ps;
			this.bounds = bounds;
		}
		public object EditValue { get { return editValue; } }
		public PrintingSystemBase PS { get { return ps; } }
		public Rectangle Bounds { get { return bounds; } }
	}

	/// <summary>
	/// The settings of an editor, shared by the editor that owns them (OwnerEdit). Changes made
	/// between BeginUpdate and EndUpdate are announced once.
	/// </summary>
	public class RepositoryItem : Component, ISupportInitialize {
		/// <summary>
		/// Keys into the EventHandlerList, found by reference, so each is one static instance
		/// shared by all items.
		/// </summary>
		static readonly object editValueChanged = new object(), propertiesChanged = new object();
		protected bool fAllowFocused = true;
		/// <summary>
		/// Set through SetOwnerEdit; while null, notices reach PropertiesChanged handlers only and
		/// events use this item as sender.
		/// </summary>
		BaseEdit ownerEdit;
		UserLookAndFeel lookAndFeel;
		BorderStyles borderStyle = BorderStyles.Default;
		bool enabled = true, autoHeight = true;
		string name = string.Empty;
		AccessibleRole accessibleRole = AccessibleRole.Default;
		/// <summary>
		/// Created once and never replaced; Assign copies into it.
		/// </summary>
		FormatInfo displayFormat = new FormatInfo();
		ViewStyle style;
		/// <summary>
		/// Nesting count of BeginUpdate/BeginInit; change notices are held while above zero.
		/// </summary>
		int lockUpdate;
		public RepositoryItem() {
			lookAndFeel = new UserLookAndFeel(this);
			// Style changes of this look and feel are passed on to the owner editor.
			lookAndFeel.StyleChanged += new EventHandler(OnLookAndFeelChanged);
		}
		public virtual string EditorTypeName { get { return string.Empty; } }
		public BaseEdit OwnerEdit { get { return ownerEdit; } }
		internal void SetOwnerEdit(BaseEdit edit) { ownerEdit = edit; }
		public UserLookAndFeel LookAndFeel { get { return lookAndFeel; } }
		public string Name { get { return name; } set { name = value; } }
		public AccessibleRole AccessibleRole { get { return accessibleRole; } set { accessibleRole = value; } }
		/// <summary>
		/// These setters announce only real changes; an equal value returns early.
		/// </summary>
		public virtual bool AllowFocused { get { return fAllowFocused; } set { if(fAllowFocused == value) return; fAllowFocused = value; OnPropertiesChanged(); } }
		public virtual bool AutoHeight { get { return autoHeight; } set { if(autoHeight == value) return; autoHeight = value; OnPropertiesChanged(); } }
		public BorderStyles BorderStyle { get { return borderStyle; } set { if(borderStyle == value) return; borderStyle = value; OnPropertiesChanged(); } }
		public bool Enabled { get { return enabled; } set { if(enabled == value) return; enabled = value; OnPropertiesChanged(); } }
		public FormatInfo DisplayFormat { get { return displayFormat; } }
		/// <summary>
		/// The style the owner editor takes its font and colors from, by the style's Use flags.
		/// </summary>
		public ViewStyle Style { get { return style; } set { style = value; OnPropertiesChanged(); } }
		/// <summary>
		/// Subclasses keep their own events in this list as well, e.g. CustomDrawDayNumberCell.
		/// </summary>
		protected new EventHandlerList Events { get { return base.Events; } }
		/// <summary>
		/// The owner editor when set, else this item; value and draw event handlers then see the
		/// editor.
		/// </summary>
		protected object GetEventSender() { return ownerEdit != null ? (object)ownerEdit : this; }

		public event EventHandler EditValueChanged {
			add { Events.AddHandler(editValueChanged, value); }
			remove { Events.RemoveHandler(editValueChanged, value); }
		}
		public event EventHandler PropertiesChanged {
			add { Events.AddHandler(propertiesChanged, value); }
			remove { Events.RemoveHandler(propertiesChanged, value); }
		}
		protected internal void RaiseEditValueChanged(EventArgs e) { RaiseEditValueChangedCore(e); }
		protected virtual void RaiseEditValueChangedCore(EventArgs e) {
			EventHandler handler = Events[editValueChanged] as EventHandler;
			if(handler != null) handler(GetEventSender(), e);
		}

		public void BeginUpdate() { lockUpdate++; }
		/// <summary>
		/// When the outermost EndUpdate closes, one PropertiesChanged is raised for all changes in
		/// between, even when nothing changed.
		/// </summary>
		public void EndUpdate() { if(--lockUpdate == 0) OnPropertiesChanged(); }
		/// <summary>
		/// Designer initialization uses the same lock, so settings loaded between BeginInit and
		/// EndInit are announced once.
		/// </summary>
		public void BeginInit() { BeginUpdate(); }
		public void EndInit() { EndUpdate(); }
		protected void OnPropertiesChanged() {
			if(lockUpdate != 0) return;
			EventHandler handler = Events[propertiesChanged] as EventHandler;
			// Sent with this item as sender, unlike the value events; the owner editor is told
			// after the handlers.
			if(handler != null) handler(this, EventArgs.Empty);
			if(ownerEdit != null) ownerEdit.OnPropertiesChanged();
		}
		protected virtual void OnLookAndFeelChanged(object sender, EventArgs e) {
			// Copies this look and feel into the owner editor's on every style change.
			if(ownerEdit != null) ownerEdit.LookAndFeel.Assign(lookAndFeel);
		}
		public virtual void Assign(RepositoryItem item) {
			// The lock makes the whole copy announce a single change at the end; fields are
			// written directly, so no setter raises anything midway.
			BeginUpdate();
			try {
				fAllowFocused = item.fAllowFocused;
				autoHeight = item.autoHeight;
				borderStyle = item.borderStyle;
				enabled = item.enabled;
				style = item.style;
				// Copied field by field into this item's own FormatInfo, so the two items do not
				// share one object.
				displayFormat.FormatString = item.displayFormat.FormatString;
				displayFormat.FormatType = item.displayFormat.FormatType;
				displayFormat.Format = item.displayFormat.Format;
				lookAndFeel.Assign(item.lookAndFeel);
				// The source item's EditValueChanged handlers are added to the ones this item
				// already has.
				Events.AddHandler(editValueChanged, item.Events[editValueChanged]);
			} finally { EndUpdate(); }
		}

		/// <summary>
		/// The text shown for a value: the display format's text, then whatever PreQueryDisplayText
		/// makes of it.
		/// </summary>
		public string GetDisplayText(object editValue) {
			// The display format turns the value into text first; PreQueryDisplayText may then
			// replace e.DisplayText, which is what the caller gets.
			QueryDisplayTextEventArgs e = new QueryDisplayTextEventArgs(editValue, displayFormat.GetDisplayText(editValue));
			PreQueryDisplayText(e);
			return e.DisplayText;
		}
		/// <summary>
		/// Does nothing here; subclasses override it to change the text.
		/// </summary>
		protected internal virtual void PreQueryDisplayText(QueryDisplayTextEventArgs e) { }
		protected internal virtual void PreQueryResultValue(QueryResultValueEventArgs e) { }

		/// <summary>
		/// With no printing system there is no cache and null comes back; otherwise whatever Images
		/// holds under key, or null when that is not an Image.
		/// </summary>
		protected Image GetCachedPrintImage(object key, PrintingSystemBase ps) { return ps == null ? null : ps.Images[key] as Image; }
		protected Image AddImageToPrintCache(object key, Image image, PrintingSystemBase ps) {
			// Without a printing system the image is still returned, just not cached.
			if(ps != null) ps.Images[key] = image;
			return image;
		}
		/// <summary>
		/// Bricks are made by the printing library, which is not part of this code.
		/// </summary>
		protected IImageBrick CreateImageBrick(PrintCellHelperInfo info) {
			// Every call throws.
			throw new NotSupportedException("Printing bricks come from the printing library, which is not installed.");
		}
		protected BaseEditViewInfo PreparePrintViewInfo(PrintCellHelperInfo info) {
			// The view info comes from the editor registration for this item's kind; only its
			// bounds are set here.
			BaseEditViewInfo vi = EditorRegistrationInfo.Default.CreateViewInfo(this);
			vi.Bounds = info.Bounds;
			return vi;
		}
		/// <summary>
		/// Every printed cell gets borders on all sides; info is not read.
		/// </summary>
		protected void ApplyPrintVHLinesSettings(IVisualBrick brick, PrintCellHelperInfo info) { brick.Sides = BorderSide.All; }
		/// <summary>
		/// No brick by default; subclasses that print return their own.
		/// </summary>
		public virtual IVisualBrick GetBrick(PrintCellHelperInfo info) { return null; }
	}

	public class RepositoryItemTextEdit : RepositoryItem {
		MaskProperties mask = new MaskProperties();
		public override string EditorTypeName { get { return "TextEdit"; } }
		public MaskProperties Mask { get { return mask; } }
	}
	public class RepositoryItemCheckEdit : RepositoryItem {
		string caption = "Check";
		public override string EditorTypeName { get { return "CheckEdit"; } }
		public string Caption { get { return caption; } set { if(caption == value) return; caption = value; OnPropertiesChanged(); } }
	}
	public class RepositoryItemRadioGroup : RepositoryItem {
		RadioGroupItemCollection items = new RadioGroupItemCollection();
		/// <summary>
		/// Any change to the radio items counts as a change of the properties.
		/// </summary>
		public RepositoryItemRadioGroup() { items.CollectionChanged += delegate { OnPropertiesChanged(); }; }
		public override string EditorTypeName { get { return "RadioGroup"; } }
		public RadioGroupItemCollection Items { get { return items; } }
	}
	public class RepositoryItemPopupBase : RepositoryItemTextEdit {
		Size popupFormMinSize = Size.Empty;
		public override string EditorTypeName { get { return "PopupBaseEdit"; } }
		/// <summary>
		/// Setting it raises no PropertiesChanged.
		/// </summary>
		public Size PopupFormMinSize { get { return popupFormMinSize; } set { popupFormMinSize = value; } }
	}
	public class RepositoryItemComboBox : RepositoryItemPopupBase {
		ComboBoxItemCollection items = new ComboBoxItemCollection();
		EditorButtonCollection buttons = new EditorButtonCollection();
		/// <summary>
		/// Any change to the combo items counts as a change of the properties; changes to Buttons
		/// do not.
		/// </summary>
		public RepositoryItemComboBox() { items.CollectionChanged += delegate { OnPropertiesChanged(); }; }
		public override string EditorTypeName { get { return "ComboBoxEdit"; } }
		public ComboBoxItemCollection Items { get { return items; } }
		public EditorButtonCollection Buttons { get { return buttons; } }
	}
	public class RepositoryItemPopupContainerEdit : RepositoryItemPopupBase {
		PopupContainerControl popupControl;
		public override string EditorTypeName { get { return "PopupContainerEdit"; } }
		public virtual PopupContainerControl PopupControl { get { return popupControl; } set { popupControl = value; } }
	}
	public class RepositoryItemDateEdit : RepositoryItemPopupBase {
		/// <summary>
		/// Key for CustomDrawDayNumberCell in the shared Events list.
		/// </summary>
		static readonly object customDrawDayNumberCell = new object();
		object nullDate;
		public override string EditorTypeName { get { return "DateEdit"; } }
		/// <summary>
		/// The edit value a cleared date gives.
		/// </summary>
		public object NullDate { get { return nullDate; } set { nullDate = value; } }
		public event CustomDrawDayNumberCellEventHandler CustomDrawDayNumberCell {
			add { Events.AddHandler(customDrawDayNumberCell, value); }
			remove { Events.RemoveHandler(customDrawDayNumberCell, value); }
		}
		public void RaiseCustomDrawDayNumberCell(CustomDrawDayNumberCellEventArgs e) {
			CustomDrawDayNumberCellEventHandler handler = Events[customDrawDayNumberCell] as CustomDrawDayNumberCellEventHandler;
			// Sent with the owner editor as sender when there is one.
			if(handler != null) handler(GetEventSender(), e);
		}
	}
}
