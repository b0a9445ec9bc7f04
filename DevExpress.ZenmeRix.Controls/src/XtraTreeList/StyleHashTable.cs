/*
 * Hashtable of styles that reports value changes to its owning TreeList through
 * OnViewStyleValueChanged.
 */
using System;
using System.Collections;

namespace DevExpress.ZenmeRix.Controls.XtraTreeList {
	[System.ComponentModel.Design.Serialization.DesignerSerializer("DevExpress.ZenmeRix.Controls.XtraTreeList.Design.Serializers.ViewStylesCodeDomSerializer, DevExpress.ZenmeRix.Controls.XtraTreeList.v6.3.Design", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
	public class StyleHashTable : Hashtable {
		protected TreeList dest;
		public StyleHashTable(TreeList dest) : base() {
			this.dest = dest;
		}
		[System.ComponentModel.Description("Gets or sets the value associated with a specific key.")]
		public override object this[object key] {
			get { return base[key]; }
			set {
				object old = this[key];
				base[key] = value;
				bool changed = false;
				if(old == null) changed = old != value;
				else changed = !old.Equals(value);
				if(changed)
					dest.OnViewStyleValueChanged(value);
			}
		}
		/// <summary>
		/// Removes any existing entry first, so Add never throws on a duplicate key, and always
		/// notifies, even when the value is unchanged.
		/// </summary>
		public virtual void AddReplace(object key, object value) {
			if(Contains(key))  Remove(key);
			base.Add(key, value);
			dest.OnViewStyleValueChanged(value);
		}
	}
}
