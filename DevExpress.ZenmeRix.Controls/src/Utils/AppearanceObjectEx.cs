/*
 * Extends the appearance object so its options carry one extra flag. CreateOptions supplies an
 * AppearanceOptionsEx, and the new Options property exposes it with that type. Clone and the
 * designer reset and serialize hooks all work through those options.
 */
using System.ComponentModel;
using System.Drawing.Design;
using DevExpress.ZenmeRix.Controls.Utils.Serializing;

namespace DevExpress.ZenmeRix.Controls.Utils {
    public class AppearanceObjectEx : AppearanceObject {
		public AppearanceObjectEx(IAppearanceOwner owner) : this(owner, null, string.Empty) { }
		public AppearanceObjectEx() : this(null, null, string.Empty) { }

		public AppearanceObjectEx(IAppearanceOwner owner, AppearanceObject parentAppearance, string name) : base(owner, parentAppearance, name) { }

		
		/// <summary>
		/// The copy gets no owner but shares this object's parent appearance; Assign then copies
		/// the settings across.
		/// </summary>
		public override object Clone() {
			AppearanceObjectEx res = new AppearanceObjectEx(null, ParentAppearance, string.Empty);
			res.Assign(this);
			return res;
		}

		protected override AppearanceOptions CreateOptions() { return new AppearanceOptionsEx(); }

		/// <summary>
		/// Casts the base options; the result is null if they are not an AppearanceOptionsEx.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content), DXDescription("DevExpress.ZenmeRix.Controls.Utils.AppearanceObjectEx,Options")]
		[XtraSerializableProperty(XtraSerializationVisibility.Content, XtraSerializationFlags.DefaultValue)]
		public new AppearanceOptionsEx Options { get { return base.Options as AppearanceOptionsEx; } }

		/// <summary>
		/// Reset and ShouldSerialize methods named after a property follow the component-model
		/// naming pattern that designers find by reflection.
		/// </summary>
		private void ResetOptions() { Options.Reset(); }
		private bool ShouldSerializeOptions() { return Options.ShouldSerialize();  }
    }
}
