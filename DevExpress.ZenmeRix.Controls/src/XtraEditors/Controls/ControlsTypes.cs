/*
 * Holds the editors' shared small types: option enums, the default string source, item and button
 * collections, event arguments, and an image-to-bytes converter. The collections build on
 * CollectionBase and signal changes from its completion hooks, so any change made through List is
 * announced after it takes effect. Checked list items report their own edits back to the
 * collection holding them, and that collection can batch its announcements between BeginUpdate and
 * EndUpdate.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace DevExpress.ZenmeRix.Controls.XtraEditors.Controls {
	public enum StringId { OK, Cancel, FilterShowAll }
	/// <summary>
	/// The editors' user-visible strings; Active can be replaced by a translated localizer.
	/// </summary>
	public class Localizer {
		static Localizer active = new Localizer();
		/// <summary>
		/// Assigning null installs a fresh default localizer, so Active is never null.
		/// </summary>
		public static Localizer Active { get { return active; } set { active = value ?? new Localizer(); } }
		public virtual string GetLocalizedString(StringId id) {
			switch(id) {
				case StringId.OK: return "OK";
				case StringId.Cancel: return "Cancel";
				// Every id other than OK and Cancel gets this text; among the ids here, that is
				// only FilterShowAll.
				default: return "(Select All)";
			}
		}
	}
	public enum BorderStyles { Default, NoBorder, Simple, Flat, HotFlat, UltraFlat, Style3D, Office2003 }
	public enum HighlightStyle { Default, Standard, Skinned }
	public enum PopupCloseMode { Normal, ButtonClick, Cancel, Immediate }
	public enum PictureStoreMode { Default, Image, ByteArray }
	public enum PictureSizeMode { Clip, Stretch, Zoom, Squeeze }
	public enum ButtonPredefines { Glyph, Combo, Ellipsis, DropDown, Close, OK, Delete }

	public class EditorButton {
		ButtonPredefines kind;
		public EditorButton() : this(ButtonPredefines.Ellipsis) { }
		public EditorButton(ButtonPredefines kind) { this.kind = kind; }
		public ButtonPredefines Kind { get { return kind; } }
	}
	public class EditorButtonCollection : CollectionBase {
		public EditorButton this[int index] { get { return (EditorButton)List[index]; } }
		public int Add(EditorButton button) { return List.Add(button); }
		public void AddRange(EditorButton[] buttons) { foreach(EditorButton b in buttons) Add(b); }
	}
	public class RadioGroupItem {
		object value;
		string description;
		public RadioGroupItem() { }
		public RadioGroupItem(object value, string description) {
			this.value = value;
			this.description = description;
		}
		public object Value { get { return value; } set { this.value = value; } }
		public string Description { get { return description; } set { description = value; } }
	}
	public class RadioGroupItemCollection : CollectionBase {
		public event EventHandler CollectionChanged;
		public RadioGroupItem this[int index] { get { return (RadioGroupItem)List[index]; } }
		public int Add(RadioGroupItem item) { return List.Add(item); }
		/// <summary>
		/// Each item goes through List.Add, so CollectionChanged fires once per item, not once per
		/// range.
		/// </summary>
		public void AddRange(RadioGroupItem[] items) { foreach(RadioGroupItem item in items) List.Add(item); }
		/// <summary>
		/// These hooks run after CollectionBase has changed the list, so handlers see the updated
		/// contents.
		/// </summary>
		protected override void OnInsertComplete(int index, object value) { OnChanged(); }
		protected override void OnRemoveComplete(int index, object value) { OnChanged(); }
		protected override void OnClearComplete() { OnChanged(); }
		void OnChanged() { if(CollectionChanged != null) CollectionChanged(this, EventArgs.Empty); }
	}
	public class ComboBoxItemCollection : CollectionBase {
		public event EventHandler CollectionChanged;
		public object this[int index] { get { return List[index]; } }
		public int Add(object item) { return List.Add(item); }
		public void AddRange(object[] items) { foreach(object item in items) List.Add(item); }
		protected override void OnInsertComplete(int index, object value) { OnChanged(); }
		protected override void OnRemoveComplete(int index, object value) { OnChanged(); }
		protected override void OnClearComplete() { OnChanged(); }
		void OnChanged() { if(CollectionChanged != null) CollectionChanged(this, EventArgs.Empty); }
	}
	public class MaskProperties {
		bool showPlaceHolders = true;
		public bool ShowPlaceHolders { get { return showPlaceHolders; } set { showPlaceHolders = value; } }
	}

	public class ItemCheckEventArgs : EventArgs {
		int index;
		CheckState state;
		public ItemCheckEventArgs(int index, CheckState state) {
			this.index = index;
			this.state = state;
		}
		public int Index { get { return index; } }
		public CheckState State { get { return state; } }
	}
	public delegate void ItemCheckEventHandler(object sender, ItemCheckEventArgs e);

	/// <summary>
	/// An item of a checked list: its value (shown by its text) and check state.
	/// </summary>
	public class CheckedListBoxItem {
		object value;
		CheckState checkState;
		bool enabled = true;
		/// <summary>
		/// Set by the collection on insert and cleared on remove; an item outside any collection
		/// changes without notice.
		/// </summary>
		internal CheckedListBoxItemCollection Collection;
		public CheckedListBoxItem(object value) : this(value, CheckState.Unchecked, true) { }
		public CheckedListBoxItem(object value, CheckState checkState, bool enabled) {
			this.value = value;
			this.checkState = checkState;
			this.enabled = enabled;
		}
		public object Value { get { return value; } set { this.value = value; OnChanged(); } }
		public bool Enabled { get { return enabled; } set { enabled = value; OnChanged(); } }
		public CheckState CheckState {
			get { return checkState; }
			// Assigning the current state is ignored, while Value and Enabled announce every
			// assignment.
			set { if(checkState == value) return; checkState = value; OnChanged(); }
		}
		void OnChanged() { if(Collection != null) Collection.OnItemChanged(this); }
		public override string ToString() { return value == null ? string.Empty : value.ToString(); }
	}
	/// <summary>
	/// The items of a checked list. Adding, removing and changing an item raise ListChanged; between
	/// BeginUpdate and EndUpdate they are announced once, as a reset.
	/// </summary>
	public class CheckedListBoxItemCollection : CollectionBase {
		int lockUpdate;
		bool changed;
		public event ListChangedEventHandler ListChanged;
		public CheckedListBoxItem this[int index] { get { return (CheckedListBoxItem)List[index]; } }
		/// <summary>
		/// An object that already is a CheckedListBoxItem is added as is; anything else is wrapped
		/// as unchecked and enabled. Either way, the typed overload below does the insert.
		/// </summary>
		public int Add(object value) { return Add(value as CheckedListBoxItem ?? new CheckedListBoxItem(value)); }
		public int Add(object value, CheckState state) { return Add(new CheckedListBoxItem(value, state, true)); }
		public int Add(CheckedListBoxItem item) { return List.Add(item); }
		public void BeginUpdate() { lockUpdate++; }
		/// <summary>
		/// Nested calls count up. Only the outermost EndUpdate announces, and only if something was
		/// held back, as one Reset with index -1. After two BeginUpdate calls, one EndUpdate still
		/// holds events back.
		/// </summary>
		public void EndUpdate() {
			if(--lockUpdate > 0 || !changed) return;
			changed = false;
			RaiseListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
		}
		protected override void OnInsertComplete(int index, object value) {
			((CheckedListBoxItem)value).Collection = this;
			RaiseListChanged(new ListChangedEventArgs(ListChangedType.ItemAdded, index));
		}
		protected override void OnRemoveComplete(int index, object value) {
			((CheckedListBoxItem)value).Collection = null;
			RaiseListChanged(new ListChangedEventArgs(ListChangedType.ItemDeleted, index));
		}
		protected override void OnClearComplete() { RaiseListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1)); }
		internal void OnItemChanged(CheckedListBoxItem item) {
			// The index is looked up when the change happens, so it reflects the item's current
			// position.
			RaiseListChanged(new ListChangedEventArgs(ListChangedType.ItemChanged, List.IndexOf(item)));
		}
		void RaiseListChanged(ListChangedEventArgs e) {
			// While locked, an event only sets the flag; its type and index are dropped in favor
			// of the later Reset.
			if(lockUpdate > 0) { changed = true; return; }
			if(ListChanged != null) ListChanged(this, e);
		}
	}

	public class QueryDisplayTextEventArgs : EventArgs {
		object editValue;
		string displayText;
		public QueryDisplayTextEventArgs(object editValue, string displayText) {
			this.editValue = editValue;
			this.displayText = displayText;
		}
		public object EditValue { get { return editValue; } }
		public string DisplayText { get { return displayText; } set { displayText = value; } }
	}
	public class QueryResultValueEventArgs : EventArgs {
		object value;
		public QueryResultValueEventArgs(object value) { this.value = value; }
		public object Value { get { return value; } set { this.value = value; } }
	}

	/// <summary>
	/// Images to bytes (PNG) and back.
	/// </summary>
	public class ByteImageConverter {
		public static byte[] ToByteArray(object value) {
			// A byte array is returned as the same array, and a value that is neither bytes nor an
			// Image gives null.
			if(value is byte[]) return (byte[])value;
			Image image = value as Image;
			if(image == null) return null;
			using(MemoryStream ms = new MemoryStream()) {
				// Always saved as PNG, whatever format the image came from.
				image.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
				return ms.ToArray();
			}
		}
		public static object FromByteArray(byte[] bytes) {
			if(bytes == null || bytes.Length == 0) return null;
			// Null or empty input gives null. The stream is not disposed, because an image from
			// Image.FromStream keeps reading its stream and needs it open while the image lives.
			return Image.FromStream(new MemoryStream(bytes));
		}
	}
}
namespace DevExpress.ZenmeRix.Controls.XtraEditors.Controls.Internal {
	internal static class NamespaceMarker { }
}
namespace DevExpress.ZenmeRix.Controls.XtraEditors.DXErrorProvider {
	public enum ErrorType { Default, Information, Warning, Critical, None }
}
