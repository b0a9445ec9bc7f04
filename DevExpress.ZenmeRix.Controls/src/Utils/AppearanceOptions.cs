/*
 * Holds six on/off flags that say which appearance settings are in use: fore and back color,
 * border color, image, font and text options. Each public setter stores a changed value and
 * reports the option name, with old and new values, through the inherited OnChanged; setting an
 * equal value does nothing. Assign copies all flags inside one BeginUpdate/EndUpdate span.
 * GetOptionValue reads a flag by its AppearanceObject option-name constant.
 */
using System;
using System.ComponentModel;
using DevExpress.ZenmeRix.Controls.Utils.Controls;
using DevExpress.ZenmeRix.Controls.Utils.Serializing;

namespace DevExpress.ZenmeRix.Controls.Utils {
	public class AppearanceOptions : BaseOptions {
		/// <summary>
		/// One shared instance returned by Empty, so every caller of Empty sees the same object.
		/// </summary>
		static AppearanceOptions empty = new AppearanceOptions();

		bool useForeColor, useBackColor, useImage, useFont, useBorderColor, useTextOptions;
			public AppearanceOptions() { }

			protected internal virtual void OnChanged(BaseOptionChangedEventArgs e) {
				base.OnChanged(e);
			}
			protected internal void AddChangedCoreHandler(BaseOptionChangedEventHandler handler) {
				ChangedCore += handler;
			}
			protected internal void RemoveChangedCoreHandler(BaseOptionChangedEventHandler handler) {
				ChangedCore -= handler;
			}

			/// <summary>
			/// Clears the flags by direct field writes, so no per-flag change notification is
			/// raised here.
			/// </summary>
			protected internal virtual void ResetOptions() { 
				useTextOptions = useBorderColor = useForeColor = useBackColor = useImage = useFont = false;
			}

			[DXDescription("DevExpress.ZenmeRix.Controls.Utils.AppearanceOptions,Empty")]
			static public AppearanceOptions Empty { get { return empty; } }

			/// <summary>
			/// True only when all six flags match; a null argument throws NullReferenceException.
			/// </summary>
			public virtual bool IsEqual(AppearanceOptions options) {
				return useTextOptions == options.useTextOptions && useBorderColor == options.useBorderColor && 
					useForeColor == options.useForeColor && useBackColor == options.useBackColor && useImage == options.useImage && useFont == options.useFont;
			}

			/// <summary>
			/// Compares by reference, not by string content.
			/// </summary>
			protected bool IsEqual(object x, object y) { return object.ReferenceEquals(x, y); }

			/// <summary>
			/// The name must be the very AppearanceObject constant instance, since IsEqual compares
			/// references. An equal string built elsewhere matches none of them and ends in
			/// ArgumentException, as does any unknown name.
			/// </summary>
			protected internal virtual bool GetOptionValue(string name) {
				if(IsEqual(name, AppearanceObject.optUseBackColor)) return UseBackColor;
				if(IsEqual(name, AppearanceObject.optUseTextOptions)) return UseTextOptions;
				if(IsEqual(name, AppearanceObject.optUseForeColor)) return UseForeColor;
				if(IsEqual(name, AppearanceObject.optUseBorderColor)) return UseBorderColor;
				if(IsEqual(name, AppearanceObject.optUseImage)) return UseImage;
				if(IsEqual(name, AppearanceObject.optUseFont)) return UseFont;
				throw new ArgumentException("Wrong option name", name);
			}

			[XtraSerializableProperty, DXDescription("DevExpress.ZenmeRix.Controls.Utils.AppearanceOptions,UseForeColor"), DefaultValue(false)]
			public virtual bool UseForeColor {
				get { return useForeColor; }
				// Returns early on an unchanged value so listeners hear only real changes. The old
				// value is captured before the write so that OnChanged receives both, for example
				// false and then true. The other five setters follow the same pattern.
				set {
					if(UseForeColor == value) return;
					bool oldValue = UseForeColor;
					useForeColor = value;
					OnChanged(AppearanceObject.optUseForeColor, oldValue, UseForeColor);
				}
			}
			[XtraSerializableProperty, DXDescription("DevExpress.ZenmeRix.Controls.Utils.AppearanceOptions,UseTextOptions"), DefaultValue(false)]
			public virtual bool UseTextOptions {
				get { return useTextOptions; }
				set {
					if(UseTextOptions == value) return;
					bool oldValue = UseTextOptions;
					useTextOptions = value;
					OnChanged(AppearanceObject.optUseTextOptions, oldValue, UseTextOptions);
				}
			}
            [XtraSerializableProperty, DXDescription("DevExpress.ZenmeRix.Controls.Utils.AppearanceOptions,UseBorderColor"), DefaultValue(false)]
            public virtual bool UseBorderColor {
				get { return useBorderColor; }
				set {
					if(UseBorderColor == value) return;
					bool oldValue = UseBorderColor;
					useBorderColor = value;
					OnChanged(AppearanceObject.optUseBorderColor, oldValue, UseBorderColor);
				}
			}
			[XtraSerializableProperty, DXDescription("DevExpress.ZenmeRix.Controls.Utils.AppearanceOptions,UseBackColor"), DefaultValue(false)]
			public virtual bool UseBackColor {
				get { return useBackColor; }
				set {
					if(UseBackColor == value) return;
					bool oldValue = UseBackColor;
					useBackColor = value;
					OnChanged(AppearanceObject.optUseBackColor, oldValue, UseBackColor);
				}
			}
			[ XtraSerializableProperty, DXDescription("DevExpress.ZenmeRix.Controls.Utils.AppearanceOptions,UseImage"), RefreshProperties(RefreshProperties.All), DefaultValue(false)]
			public virtual bool UseImage {
				get { return useImage; }
				set {
					if(UseImage == value) return;
					bool oldValue = UseImage;
					useImage = value;
					OnChanged(AppearanceObject.optUseImage, oldValue, UseImage);
				}
			}
			[XtraSerializableProperty, DXDescription("DevExpress.ZenmeRix.Controls.Utils.AppearanceOptions,UseFont"), DefaultValue(false)]
			public virtual bool UseFont {
				get { return useFont; }
				set {
					if(UseFont == value) return;
					bool oldValue = UseFont;
					useFont = value;
					OnChanged(AppearanceObject.optUseFont, oldValue, UseFont);
				}
			}

			/// <summary>
			/// Copies the flags into the fields directly instead of through the setters, so no
			/// per-flag OnChanged fires. The copy happens between BeginUpdate and EndUpdate, and
			/// the finally block ends the update even when the source is not an AppearanceOptions
			/// and the method returns early.
			/// </summary>
			public override void Assign(BaseOptions options) {
				BeginUpdate();
				try {
					base.Assign(options);
					AppearanceOptions opt = options as AppearanceOptions;
					if(opt == null) return;
					this.useForeColor = opt.UseForeColor;
					this.useBackColor = opt.UseBackColor;
					this.useBorderColor = opt.UseBorderColor;
					this.useTextOptions = opt.UseTextOptions;
					this.useFont = opt.UseFont;
					this.useImage = opt.UseImage;
				} finally { EndUpdate(); }
			}

			/// <summary>
			/// Exposes the inherited check as protected internal so AppearanceObjectEx can call it
			/// from its ShouldSerializeOptions.
			/// </summary>
			protected internal bool ShouldSerialize() { return base.ShouldSerialize(); }
	}
}
