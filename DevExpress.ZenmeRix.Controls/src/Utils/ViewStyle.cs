/*
 * Defines named styles and a name-keyed table of them. ViewStyle holds colors, font, alignments,
 * image and drawing flags, and raises Changed on each real change unless an update block is open.
 * ViewStyleEx adds a gradient back color and mode. ViewStyleHashtable stores styles under their
 * names, links each style to the table, and makes numbered user styles through an event a host can
 * answer. ViewStyleExAppearance fills a style from the values an AppearanceObject resolves.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using DevExpress.ZenmeRix.Controls.Utils.Design;

namespace DevExpress.ZenmeRix.Controls.Utils {
	/// <summary>
	/// A named set of colors, font, alignment and image; the Options flags say which values apply.
	/// Changes raise Changed unless made between BeginUpdate and CancelUpdate/EndUpdate.
	/// </summary>
	[TypeConverter(typeof(ViewStyleTypeConverter))]
	public class ViewStyle {
		/// <summary>
		/// Options that every style made without explicit options starts with.
		/// </summary>
		public static StyleOptions DefaultStyleOptions = StyleOptions.StyleEnabled | StyleOptions.UseBackColor | StyleOptions.UseDrawEndEllipsis |
			StyleOptions.UseDrawFocusRect | StyleOptions.UseFont | StyleOptions.UseForeColor | StyleOptions.UseHorzAlignment |
			StyleOptions.UseImage | StyleOptions.UseWordWrap | StyleOptions.UseVertAlignment;
		/// <summary>
		/// Font a style gets when none is passed.
		/// </summary>
		public static Font DefaultFont = System.Windows.Forms.Control.DefaultFont;
		string styleName, styleCreator, parentStyleName;
		Font font;
		StyleOptions options;
		bool drawEndEllipsis, wordWrap, drawFocusRect, canDelete;
		HorzAlignment hAlignment;
		VertAlignment vAlignment;
		Image image;
		Color backColor, foreColor;
		ViewStyleHashtable collection;
		/// <summary>
		/// Depth of open update blocks; Changed is raised only while it is zero.
		/// </summary>
		int lockUpdate;
		public event EventHandler Changed;

		/// <summary>
		/// Gives an empty name, no creator or parent, DefaultFont, DefaultStyleOptions, all drawing
		/// flags off, default alignments and empty colors.
		/// </summary>
		public ViewStyle() : this(string.Empty, null, string.Empty) { }
		public ViewStyle(string styleName, string styleCreator, string parentStyleName)
			: this(styleName, styleCreator, DefaultFont, parentStyleName, DefaultStyleOptions, false, false, false,
			HorzAlignment.Default, VertAlignment.Default, null, Color.Empty, Color.Empty) { }
		public ViewStyle(string styleName, string styleCreator, Font font, string parentStyleName, StyleOptions options,
			bool drawEndEllipsis, bool wordWrap, bool drawFocusRect, HorzAlignment hAlignment, VertAlignment vAlignment,
			Image image, Color backColor, Color foreColor) {
			this.styleName = styleName;
			this.styleCreator = styleCreator;
			this.font = font;
			this.parentStyleName = parentStyleName;
			this.options = options;
			this.drawEndEllipsis = drawEndEllipsis;
			this.wordWrap = wordWrap;
			this.drawFocusRect = drawFocusRect;
			this.hAlignment = hAlignment;
			this.vAlignment = vAlignment;
			this.image = image;
			this.backColor = backColor;
			this.foreColor = foreColor;
		}
		[Browsable(false)]
		public ViewStyleHashtable Collection { get { return collection; } }
		/// <summary>
		/// Called by ViewStyleHashtable.Add so that a style knows which table holds it.
		/// </summary>
		internal void SetCollection(ViewStyleHashtable collection) { this.collection = collection; }
		[Browsable(false)]
		public bool CanDelete { get { return canDelete; } set { canDelete = value; } }
		[TypeConverter(typeof(ViewStyleParentNameConverter))]
		public string StyleName { get { return styleName; } set { if(styleName == value) return; styleName = value; OnChanged(); } }
		[Browsable(false)]
		public string StyleCreator { get { return styleCreator; } set { styleCreator = value; } }
		[TypeConverter(typeof(ViewStyleParentNameConverter))]
		public string ParentStyleName { get { return parentStyleName; } set { if(parentStyleName == value) return; parentStyleName = value; OnChanged(); } }
		public StyleOptions Options { get { return options; } set { if(options == value) return; options = value; OnChanged(); } }
		public Font Font { get { return font; } set { if(font == value) return; font = value; OnChanged(); } }
		public bool DrawEndEllipsis { get { return drawEndEllipsis; } set { if(drawEndEllipsis == value) return; drawEndEllipsis = value; OnChanged(); } }
		public bool WordWrap { get { return wordWrap; } set { if(wordWrap == value) return; wordWrap = value; OnChanged(); } }
		public bool DrawFocusRect { get { return drawFocusRect; } set { if(drawFocusRect == value) return; drawFocusRect = value; OnChanged(); } }
		public HorzAlignment HAlignment { get { return hAlignment; } set { if(hAlignment == value) return; hAlignment = value; OnChanged(); } }
		public VertAlignment VAlignment { get { return vAlignment; } set { if(vAlignment == value) return; vAlignment = value; OnChanged(); } }
		public Image Image { get { return image; } set { if(image == value) return; image = value; OnChanged(); } }
		public Color BackColor { get { return backColor; } set { if(backColor == value) return; backColor = value; OnChanged(); } }
		public Color ForeColor { get { return foreColor; } set { if(foreColor == value) return; foreColor = value; OnChanged(); } }

		/// <summary>
		/// Calls must be balanced: a block opened here is closed either by EndUpdate, which raises
		/// one Changed for the whole block, or by CancelUpdate, which raises none.
		/// </summary>
		public void BeginUpdate() { lockUpdate++; }
		public void CancelUpdate() { lockUpdate--; }
		public void EndUpdate() { if(--lockUpdate == 0) OnChanged(); }
		/// <summary>
		/// A change made inside a block gets no notice here; only the closing EndUpdate reports.
		/// </summary>
		protected virtual void OnChanged() {
			if(lockUpdate != 0) return;
			if(Changed != null) Changed(this, EventArgs.Empty);
		}
		/// <summary>
		/// The name serves as the style's text form.
		/// </summary>
		public override string ToString() { return styleName; }
	}

	/// <summary>
	/// A ViewStyle with a second back color for a gradient fill.
	/// </summary>
	[TypeConverter(typeof(ViewStyleTypeConverterEx))]
	public class ViewStyleEx : ViewStyle {
		Color backColor2;
		LinearGradientMode gradientMode;
		/// <summary>
		/// Chains to ViewStyle(), so the gradient color and mode keep their default values.
		/// </summary>
		public ViewStyleEx() { }
		public ViewStyleEx(string styleName, string styleCreator, string parentStyleName, bool drawEndEllipsis, bool wordWrap, bool drawFocusRect,
			HorzAlignment hAlignment, VertAlignment vAlignment, Image image, Color backColor, Color foreColor, Color backColor2, LinearGradientMode gradientMode)
			: this(styleName, styleCreator, DefaultFont, parentStyleName, DefaultStyleOptions, drawEndEllipsis, wordWrap, drawFocusRect, hAlignment, vAlignment, image, backColor, foreColor, backColor2, gradientMode) { }
		public ViewStyleEx(string styleName, string styleCreator, string parentStyleName, StyleOptions options, bool drawEndEllipsis, bool wordWrap, bool drawFocusRect,
			HorzAlignment hAlignment, VertAlignment vAlignment, Image image, Color backColor, Color foreColor, Color backColor2, LinearGradientMode gradientMode)
			: this(styleName, styleCreator, DefaultFont, parentStyleName, options, drawEndEllipsis, wordWrap, drawFocusRect, hAlignment, vAlignment, image, backColor, foreColor, backColor2, gradientMode) { }
		public ViewStyleEx(string styleName, string styleCreator, Font font, string parentStyleName, bool drawEndEllipsis, bool wordWrap, bool drawFocusRect,
			HorzAlignment hAlignment, VertAlignment vAlignment, Image image, Color backColor, Color foreColor, Color backColor2, LinearGradientMode gradientMode)
			: this(styleName, styleCreator, font, parentStyleName, DefaultStyleOptions, drawEndEllipsis, wordWrap, drawFocusRect, hAlignment, vAlignment, image, backColor, foreColor, backColor2, gradientMode) { }
		public ViewStyleEx(string styleName, string styleCreator, Font font, string parentStyleName, StyleOptions options, bool drawEndEllipsis, bool wordWrap, bool drawFocusRect,
			HorzAlignment hAlignment, VertAlignment vAlignment, Image image, Color backColor, Color foreColor, Color backColor2, LinearGradientMode gradientMode)
			: base(styleName, styleCreator, font, parentStyleName, options, drawEndEllipsis, wordWrap, drawFocusRect, hAlignment, vAlignment, image, backColor, foreColor) {
			this.backColor2 = backColor2;
			this.gradientMode = gradientMode;
		}
		public Color BackColor2 { get { return backColor2; } set { if(backColor2 == value) return; backColor2 = value; OnChanged(); } }
		public LinearGradientMode GradientMode { get { return gradientMode; } set { if(gradientMode == value) return; gradientMode = value; OnChanged(); } }
	}

	/// <summary>
	/// Styles by name. Add() makes a new user style through the CreateViewStyle event (a plain
	/// ViewStyleEx when nobody answers) under the first free name "Style1", "Style2"...
	/// </summary>
	public class ViewStyleHashtable : Hashtable {
		string creatorName;
		public event CreateViewStyleEventHandler CreateViewStyle;
		public event CheckIsNeedSerializeStyleEventHandler CheckIsNeedSerializeStyle;
		public ViewStyleHashtable() : this(null) { }
		public ViewStyleHashtable(string creatorName) { this.creatorName = creatorName; }
		/// <summary>
		/// Returns null when the name is missing or maps to something other than a ViewStyle.
		/// </summary>
		public ViewStyle this[string name] { get { return GetStyleCore(name); } }
		protected virtual ViewStyle GetStyleCore(string styleName) { return base[styleName] as ViewStyle; }
		public void Add(ViewStyle style) {
			style.SetCollection(this);
			// The style is stored under its current name, and a style already present under that
			// name is replaced.
			base[style.StyleName] = style;
		}
		public ViewStyle Add() {
			int n = 1;
			while(ContainsKey("Style" + n)) n++;
			CreateViewStyleEventArgs e = new CreateViewStyleEventArgs("Style" + n, creatorName);
			// A handler may put its own style in e.Style, which is then stored under that style's
			// StyleName and not necessarily under the generated one.
			if(CreateViewStyle != null) CreateViewStyle(this, e);
			// The fallback takes its name from e.StyleName and its creator from this table.
			ViewStyle style = e.Style ?? new ViewStyleEx(e.StyleName, creatorName, string.Empty, false, false, false,
				HorzAlignment.Default, VertAlignment.Default, null, Color.Empty, Color.Empty, Color.Empty, LinearGradientMode.Horizontal);
			// Every style made here can be deleted, whoever created it.
			style.CanDelete = true;
			Add(style);
			return style;
		}
		public bool RaiseIsNeedSerializeStyle(ViewStyle style) {
			CheckIsNeedSerializeStyleEventArgs e = new CheckIsNeedSerializeStyleEventArgs(style);
			if(CheckIsNeedSerializeStyle != null) CheckIsNeedSerializeStyle(this, e);
			// With no handler, the answer is whatever the arguments hold by default.
			return e.NeedSerialize;
		}
	}

	/// <summary>
	/// A style that shows the values an appearance has in force (its own or its parents').
	/// </summary>
	public class ViewStyleExAppearance : ViewStyleEx {
		AppearanceObject appearance;
		/// <summary>
		/// Values are read once, here, so later changes to the appearance do not reach the style;
		/// colors, font and alignments are the resolved ones, but the image is the appearance's
		/// own.
		/// </summary>
		public ViewStyleExAppearance(AppearanceObject appearance)
			: base(appearance.Name, null, appearance.GetFont(), string.Empty, false, false, false,
			appearance.GetTextOptions().HAlignment, appearance.GetTextOptions().VAlignment, appearance.Image,
			appearance.GetBackColor(), appearance.GetForeColor(), Color.Empty, LinearGradientMode.Horizontal) {
			this.appearance = appearance;
		}
		public AppearanceObject Appearance { get { return appearance; } }
	}
}
