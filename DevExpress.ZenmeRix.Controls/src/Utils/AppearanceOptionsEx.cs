/*
 * Adds a HighPriority flag to the appearance options and fits it into each base mechanism. Reset
 * clears it, GetOptionValue answers for optHighPriority before deferring to the base names, Assign
 * copies it, and its setter notifies like the others.
 */
using System.ComponentModel;
using DevExpress.ZenmeRix.Controls.Utils.Controls;
using DevExpress.ZenmeRix.Controls.Utils.Serializing;

namespace DevExpress.ZenmeRix.Controls.Utils {
	public class AppearanceOptionsEx : AppearanceOptions {
		bool highPriority;
		protected internal override void ResetOptions() {
			base.ResetOptions();
			highPriority = false;
		}
		protected internal override bool GetOptionValue(string name) {
			if(IsEqual(name, AppearanceObject.optHighPriority)) return HighPriority;
			return base.GetOptionValue(name);
		}
		/// <summary>
		/// The outer BeginUpdate wraps the base one, so both copies fall in a single update span. A
		/// plain AppearanceOptions source leaves highPriority unchanged.
		/// </summary>
		public override void Assign(BaseOptions options) {
			BeginUpdate();
			try {
				base.Assign(options);
				AppearanceOptionsEx opt = options as AppearanceOptionsEx;
				if(opt != null)
					highPriority = opt.HighPriority;
			} finally { EndUpdate(); }
		}
		[XtraSerializableProperty, DXDescription("DevExpress.ZenmeRix.Controls.Utils.AppearanceOptionsEx,HighPriority"), DefaultValue(false)]
		public virtual bool HighPriority {
			get { return highPriority; }
			set {
				if(HighPriority == value) return;
				bool oldValue = HighPriority;
				highPriority = value;
				OnChanged(AppearanceObject.optHighPriority, oldValue, HighPriority);
			}
		}
	}
}
