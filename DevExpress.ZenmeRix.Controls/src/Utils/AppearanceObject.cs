/*
 * Keeps the colors, font, image and text alignment an element is painted with, and resolves each
 * one along a chain of parent appearances. Setting a value also switches its Use flag in the
 * options. The Get methods walk from this appearance up through ParentAppearance to the first one
 * whose flag is on, and fall back to fixed defaults when none is. Every change, whether to a
 * value, a flag or the text options, ends in OnChanged, which raises Changed and then tells the
 * owner.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using DevExpress.ZenmeRix.Controls.Utils.Drawing;

namespace DevExpress.ZenmeRix.Controls.Utils {
	/// <summary>
	/// Told when one of its appearances changes.
	/// </summary>
	public interface IAppearanceOwner {
		void OnAppearanceChanged(AppearanceObject appearance);
	}

	public class TextOptions {
		HorzAlignment hAlignment = HorzAlignment.Default;
		VertAlignment vAlignment = VertAlignment.Default;
		public event EventHandler Changed;
		public HorzAlignment HAlignment { get { return hAlignment; } set { if(hAlignment == value) return; hAlignment = value; OnChanged(); } }
		public VertAlignment VAlignment { get { return vAlignment; } set { if(vAlignment == value) return; vAlignment = value; OnChanged(); } }
		/// <summary>
		/// Copies both alignments straight into the fields, so no Changed is raised here.
		/// </summary>
		public void Assign(TextOptions source) { hAlignment = source.hAlignment; vAlignment = source.vAlignment; }
		void OnChanged() { if(Changed != null) Changed(this, EventArgs.Empty); }
		/// <summary>
		/// An alignment cast to int maps 2 to Center, 3 to Far and every other value to Near.
		/// </summary>
		static StringAlignment ToAlignment(int value) {
			return value == 2 ? StringAlignment.Center : value == 3 ? StringAlignment.Far : StringAlignment.Near;
		}
		/// <summary>
		/// A new StringFormat is made on each call and belongs to the caller; a vertical alignment
		/// of Default is centered rather than mapped.
		/// </summary>
		public StringFormat GetStringFormat() {
			StringFormat format = new StringFormat();
			format.Alignment = ToAlignment((int)hAlignment);
			format.LineAlignment = vAlignment == VertAlignment.Default ? StringAlignment.Center : ToAlignment((int)vAlignment);
			return format;
		}
	}

	/// <summary>
	/// Colors, font, image and text options of a painted element. A value whose Use flag is off is
	/// taken from the parent appearance; each change raises Changed and tells the owner.
	/// </summary>
	public class AppearanceObject : ICloneable, IDisposable {
		/// <summary>
		/// Option names passed to SetUse, and to Options.GetOptionValue when a value is resolved
		/// through the parent chain.
		/// </summary>
		public static readonly string optHighPriority = "HighPriority", optUseBackColor = "UseBackColor",
			optUseTextOptions = "UseTextOptions", optUseForeColor = "UseForeColor", optUseBorderColor = "UseBorderColor",
			optUseImage = "UseImage", optUseFont = "UseFont";
		public static Font DefaultFont = System.Windows.Forms.Control.DefaultFont;
		IAppearanceOwner owner;
		AppearanceObject parentAppearance;
		string name;
		AppearanceOptions options;
		TextOptions textOptions = new TextOptions();
		Color backColor2 = Color.Empty;
		Color backColor = Color.Empty, foreColor = Color.Empty, borderColor = Color.Empty;
		Font font;
		Image image;
		public event EventHandler Changed;

		public AppearanceObject() : this(null, null, string.Empty) { }
		public AppearanceObject(AppearanceObject parentAppearance) : this(null, parentAppearance, string.Empty) { }
		/// <summary>
		/// A flat mix of two appearances: what main uses wins, the rest comes from defaultAppearance.
		/// </summary>
		public AppearanceObject(AppearanceObject main, AppearanceObject defaultAppearance) : this(null, null, string.Empty) {
			AppearanceHelper.Combine(this, new AppearanceObject[] { main, defaultAppearance });
		}
		/// <summary>
		/// Both change handlers are hooked once here, so every later change to the options or text
		/// options flows into OnChanged.
		/// </summary>
		public AppearanceObject(IAppearanceOwner owner, AppearanceObject parentAppearance, string name) {
			this.owner = owner;
			this.parentAppearance = parentAppearance;
			this.name = name;
			this.options = CreateOptions();
			this.options.AddChangedCoreHandler(new BaseOptionChangedEventHandler(OnOptionsChanged));
			this.textOptions.Changed += new EventHandler(OnTextOptionsChanged);
		}
		/// <summary>
		/// Called from the constructor, so an override runs before the derived class's own
		/// constructor body.
		/// </summary>
		protected virtual AppearanceOptions CreateOptions() { return new AppearanceOptions(); }
		public IAppearanceOwner Owner { get { return owner; } }
		public string Name { get { return name; } }
		public AppearanceObject ParentAppearance { get { return parentAppearance; } }
		public AppearanceOptions Options { get { return options; } }
		public TextOptions TextOptions { get { return textOptions; } }

		/// <summary>
		/// A non-empty color turns its Use flag on and Color.Empty turns it off, so the color is
		/// then taken from the parent again; ForeColor and BorderColor work the same way.
		/// </summary>
		public Color BackColor { get { return backColor; } set { if(backColor == value) return; backColor = value; SetUse(optUseBackColor, value != Color.Empty); } }
		public Color BackColor2 { get { return backColor2; } set { if(backColor2 == value) return; backColor2 = value; OnChanged(); } }
		public Color ForeColor { get { return foreColor; } set { if(foreColor == value) return; foreColor = value; SetUse(optUseForeColor, value != Color.Empty); } }
		public Color BorderColor { get { return borderColor; } set { if(borderColor == value) return; borderColor = value; SetUse(optUseBorderColor, value != Color.Empty); } }
		/// <summary>
		/// Reads this appearance's own font, or DefaultFont when it has none; GetFont is the one
		/// that follows the parent chain.
		/// </summary>
		public Font Font { get { return font ?? DefaultFont; } set { if(font == value) return; font = value; SetUse(optUseFont, value != null); } }
		public Image Image { get { return image; } set { if(image == value) return; image = value; SetUse(optUseImage, value != null); } }
		/// <summary>
		/// OnChanged is called here only when the flag kept its value; when the flag itself
		/// flipped, the notice is left to the options' changed handler hooked in the constructor.
		/// </summary>
		void SetUse(string option, bool use) {
			bool changed = false;
			if(option == optUseBackColor) { changed = options.UseBackColor != use; options.UseBackColor = use; }
			if(option == optUseForeColor) { changed = options.UseForeColor != use; options.UseForeColor = use; }
			if(option == optUseBorderColor) { changed = options.UseBorderColor != use; options.UseBorderColor = use; }
			if(option == optUseFont) { changed = options.UseFont != use; options.UseFont = use; }
			if(option == optUseImage) { changed = options.UseImage != use; options.UseImage = use; }
			if(!changed) OnChanged();
		}

		/// <summary>
		/// Checks this appearance and then each parent in turn; the first one whose flag for the
		/// option is on supplies the value, and null means none does.
		/// </summary>
		AppearanceObject GetSource(string option) {
			for(AppearanceObject app = this; app != null; app = app.ParentAppearance)
				if(app.Options.GetOptionValue(option)) return app;
			return null;
		}
		public Color GetBackColor() { AppearanceObject app = GetSource(optUseBackColor); return app == null ? Color.Empty : app.backColor; }
		/// <summary>
		/// Example: a child with UseForeColor off under a parent with it on returns the parent's
		/// foreColor; when no appearance uses it, the result is SystemColors.ControlText.
		/// </summary>
		public Color GetForeColor() { AppearanceObject app = GetSource(optUseForeColor); return app == null ? SystemColors.ControlText : app.foreColor; }
		public Font GetFont() { AppearanceObject app = GetSource(optUseFont); return app == null ? DefaultFont : app.font; }
		public TextOptions GetTextOptions() { AppearanceObject app = GetSource(optUseTextOptions); return app == null ? textOptions : app.textOptions; }
		public StringFormat GetStringFormat() { return GetTextOptions().GetStringFormat(); }
		public Brush GetBackBrush(GraphicsCache cache) { return cache.GetSolidBrush(GetBackColor()); }
		public Brush GetForeBrush(GraphicsCache cache) { return cache.GetSolidBrush(GetForeColor()); }
		public void FillRectangle(GraphicsCache cache, Rectangle bounds) {
			Color color = GetBackColor();
			// Color.Empty, the result when no appearance in the chain uses a back color, leaves
			// the area unpainted.
			if(color != Color.Empty) cache.FillRectangle(cache.GetSolidBrush(color), bounds);
		}
		public void DrawString(GraphicsCache cache, string text, Rectangle bounds) {
			DrawString(cache, text, bounds, GetFont(), GetStringFormat());
		}
		public void DrawString(GraphicsCache cache, string text, Rectangle bounds, Font font, StringFormat format) {
			cache.Graphics.DrawString(text, font, GetForeBrush(cache), bounds, format);
		}

		/// <summary>
		/// Fields are copied directly, which skips the setters and their SetUse calls; the Use
		/// flags come over through options.Assign inside the options' update bracket, and the
		/// finally makes sure EndUpdate runs even if a copy throws.
		/// </summary>
		public virtual void Assign(AppearanceObject source) {
			if(source == null) return;
			options.BeginUpdate();
			try {
				backColor = source.backColor;
				backColor2 = source.backColor2;
				foreColor = source.foreColor;
				borderColor = source.borderColor;
				font = source.font;
				image = source.image;
				textOptions.Assign(source.textOptions);
				options.Assign(source.Options);
			} finally { options.EndUpdate(); }
		}
		/// <summary>
		/// The copy has no owner and an empty name but shares this appearance's parent, so it
		/// resolves inherited values the same way.
		/// </summary>
		public virtual object Clone() {
			AppearanceObject res = new AppearanceObject(null, ParentAppearance, string.Empty);
			res.Assign(this);
			return res;
		}
		public bool ShouldSerialize() {
			return options.ShouldSerialize() || backColor != Color.Empty || foreColor != Color.Empty || font != null || image != null;
		}
		void OnOptionsChanged(object sender, BaseOptionChangedEventArgs e) { OnChanged(); }
		void OnTextOptionsChanged(object sender, EventArgs e) { OnChanged(); }
		/// <summary>
		/// Changed handlers run before the owner is told.
		/// </summary>
		protected virtual void OnChanged() {
			if(Changed != null) Changed(this, EventArgs.Empty);
			if(owner != null) owner.OnAppearanceChanged(this);
		}
		/// <summary>
		/// Only the Changed handlers are detached; the owner reference stays, so later changes
		/// still reach it.
		/// </summary>
		public virtual void Dispose() { Changed = null; }
	}
}
