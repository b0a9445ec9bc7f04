/*
 * Carries option change notices: BaseOptionChangedEventArgs names an option with its old and new
 * values, and BaseOptions raises ChangedCore and then Changed, staying silent while an update
 * block is open.
 */
using System;
using System.ComponentModel;

namespace DevExpress.ZenmeRix.Controls.Utils {
	public class BaseOptionChangedEventArgs : EventArgs {
		string name;
		object oldValue, newValue;
		public BaseOptionChangedEventArgs() : this(string.Empty, null, null) { }
		public BaseOptionChangedEventArgs(string name, object oldValue, object newValue) {
			this.name = name;
			this.oldValue = oldValue;
			this.newValue = newValue;
		}
		public string Name { get { return name; } }
		public object OldValue { get { return oldValue; } }
		public object NewValue { get { return newValue; } }
	}
	public delegate void BaseOptionChangedEventHandler(object sender, BaseOptionChangedEventArgs e);

	/// <summary>
	/// Options whose changes are announced through Changed; changes made between BeginUpdate and
	/// EndUpdate are announced once, when the last EndUpdate runs. Reset and ShouldSerialize work
	/// from the DefaultValue attributes of the properties.
	/// </summary>
	public class BaseOptions {
		/// <summary>
		/// Depth of nested BeginUpdate calls; each EndUpdate or CancelUpdate must pair with one
		/// BeginUpdate.
		/// </summary>
		int lockUpdate;
		protected event BaseOptionChangedEventHandler ChangedCore;
		public event BaseOptionChangedEventHandler Changed;
		protected internal void BeginUpdate() { lockUpdate++; }
		protected internal void EndUpdate() {
			// Only the outermost EndUpdate reports, and it sends empty arguments: the names and
			// values of the changes made inside the block are not kept.
			if(--lockUpdate == 0) OnChanged(new BaseOptionChangedEventArgs());
		}
		/// <summary>
		/// Closes a block without any notice, even when it is the outermost one.
		/// </summary>
		protected internal void CancelUpdate() { lockUpdate--; }
		protected bool IsLockUpdate { get { return lockUpdate != 0; } }
		public virtual void Assign(BaseOptions options) { }
		protected void OnChanged(string name, object oldValue, object newValue) {
			OnChanged(new BaseOptionChangedEventArgs(name, oldValue, newValue));
		}
		protected virtual void OnChanged(BaseOptionChangedEventArgs e) {
			// Changes made during a block are not queued, so the only notice they get is the one
			// EndUpdate sends.
			if(IsLockUpdate) return;
			if(ChangedCore != null) ChangedCore(this, e);
			if(Changed != null) Changed(this, e);
		}
		public virtual void Reset() {
			BeginUpdate();
			try {
				// Going through TypeDescriptor lets each property reset to its DefaultValue or its
				// Reset method; the block turns all the resets into a single notice.
				foreach(PropertyDescriptor pd in TypeDescriptor.GetProperties(this))
					if(!pd.IsReadOnly && pd.CanResetValue(this)) pd.ResetValue(this);
			} finally { EndUpdate(); }
		}
		protected internal bool ShouldSerialize() {
			foreach(PropertyDescriptor pd in TypeDescriptor.GetProperties(this))
				if(pd.ShouldSerializeValue(this)) return true;
			return false;
		}
	}
}
