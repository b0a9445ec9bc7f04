/*
 * Stores character properties such as font, effects and colors as two integers: an index into a
 * cache of property values and an index into a cache of flags that mark which properties are
 * explicitly set, both taken from the DocumentManager. Reads resolve the current index through its
 * cache on every access. Each setter has a Core wrapper that decides whether anything changes and
 * then calls OnChanging, the virtual setter, and a change hook, in that order. The virtual setter
 * clones the current cache entries, edits the copies and stores the indices the caches return for
 * them. Font-affecting properties end in OnFontChanged, while the four colors call OnChanged
 * directly. Subclasses override the hooks and getters.
 */
using System.Drawing;
using DevExpress.ZenmeRix.Controls.XtraRichTextEdit.Utils;

namespace DevExpress.ZenmeRix.Controls.XtraRichTextEdit {
	#region CharacterFormatting
	/// <summary>
	/// Holds no property values itself, only cache positions, so two formattings with equal
	/// settings can share the same cache entries.
	/// </summary>
	public abstract class CharacterFormatting {
		#region Fields
		/// <summary>
		/// Position in CharacterFormattingInfoCache for the property values; it is replaced by each
		/// setter.
		/// </summary>
		int formattingInfoIndex;
		/// <summary>
		/// Position in CharacterFormattingOptionsCache for the explicitly-set flags; it changes
		/// together with formattingInfoIndex.
		/// </summary>
		int formattingOptionsIndex;
		#endregion
		#region Properties
		/// <summary>
		/// Source of both caches; the indices are meaningful only against this manager's caches.
		/// </summary>
		protected abstract DocumentManager DocumentManager { get; }
		/// <summary>
		/// The setter assigns the index without any Changing or Changed notification.
		/// </summary>
		internal int FormattingInfoIndex {
			get { return formattingInfoIndex; }
			set { formattingInfoIndex = value;  }
		}
		internal int FormattingOptionsIndex {
			get { return formattingOptionsIndex; }
			set { formattingOptionsIndex = value; }
		}
		private CharacterFormattingInfoCache CharacterFormattingInfoCache { get { return DocumentManager.CharacterFormattingInfoCache; } }
		internal CharacterFormattingInfo FormattingInfo { get { return CharacterFormattingInfoCache[formattingInfoIndex]; } }
		private CharacterFormattingOptionsCache OptionsCache { get { return DocumentManager.CharacterFormattingOptionsCache; } }
		/// <summary>
		/// Virtual, so a subclass can supply flags from another source; every Core setter reads it
		/// to decide whether to act.
		/// </summary>
		protected internal virtual CharacterFormattingOptions FormattingOptions { get { return OptionsCache[formattingOptionsIndex]; } }
		#endregion

		#region FontName
		/// <summary>
		/// The base reads the cached value whether or not the UseFontName flag is set;
		/// CharacterStyle overrides this to fall back to a parent.
		/// </summary>
		protected virtual string GetFontName() {
			return FormattingInfo.FontName;
		}
		/// <summary>
		/// This proceeds when the value differs or when the flag is not yet set, so assigning the
		/// current value to an unset property still marks it as set and raises events. It is
		/// skipped only when the value is equal and the flag is already true.
		/// </summary>
		protected void SetFontNameCore(string val) {
			if (FormattingInfo.FontName != val || !FormattingOptions.UseFontName) {
				OnChanging();
				SetFontName(val);
				OnFontChanged();
			}
		}
		/// <summary>
		/// The cached entry is cloned rather than edited in place, because the same index may be
		/// held by other formattings. The new index comes from the cache's answer for the edited
		/// copy.
		/// </summary>
		protected virtual void SetFontName(string val) {
			CharacterFormattingInfo newInfo = FormattingInfo.Clone();
			newInfo.FontName = val;
			formattingInfoIndex = CharacterFormattingInfoCache.GetItemIndex(newInfo);
			CharacterFormattingOptions newOptions = FormattingOptions.Clone();
			newOptions.UseFontName = true;
			formattingOptionsIndex = OptionsCache.GetItemIndex(newOptions);
		}
		#endregion
		#region FontSize
		protected virtual int GetFontSize() {
			return FormattingInfo.FontSize;
		}
		/// <summary>
		/// A size of zero or less, such as 0 or -12, is passed to Exceptions.ThrowArgumentException
		/// before the comparison or any events.
		/// </summary>
		protected void SetFontSizeCore(int val) {
			if (val <= 0)
				Exceptions.ThrowArgumentException("FontSize", val);
			if (FormattingInfo.FontSize != val || !FormattingOptions.UseFontSize) {
				OnChanging();
				SetFontSize(val);
				OnFontChanged();
			}
		}
		/// <summary>
		/// The info index is updated before the options index, and between the two statements
		/// FormattingOptions still returns the old flags.
		/// </summary>
		protected virtual void SetFontSize(int val) {
			CharacterFormattingInfo newInfo = FormattingInfo.Clone();
			newInfo.FontSize = val;
			formattingInfoIndex = CharacterFormattingInfoCache.GetItemIndex(newInfo);
			CharacterFormattingOptions newOptions = FormattingOptions.Clone();
			newOptions.UseFontSize = true;
			formattingOptionsIndex = OptionsCache.GetItemIndex(newOptions);
		}
		#endregion
		#region FontBold
		protected virtual bool GetFontBold() {
			return FormattingInfo.FontBold;
		}
		/// <summary>
		/// This follows the same rule as the font name: an equal value still counts as a change
		/// while UseFontBold is false.
		/// </summary>
		protected void SetFontBoldCore(bool val) {
			if (FormattingInfo.FontBold != val || !FormattingOptions.UseFontBold) {
				OnChanging();
				SetFontBold(val);
				OnFontChanged();
			}
		}
		protected virtual void SetFontBold(bool val) {
			CharacterFormattingInfo newInfo = FormattingInfo.Clone();
			newInfo.FontBold = val;
			formattingInfoIndex = CharacterFormattingInfoCache.GetItemIndex(newInfo);
			CharacterFormattingOptions newOptions = FormattingOptions.Clone();
			newOptions.UseFontBold = true;
			formattingOptionsIndex = OptionsCache.GetItemIndex(newOptions);
		}
		#endregion
		#region FontItalic
		protected virtual bool GetFontItalic() {
			return FormattingInfo.FontItalic;
		}
		protected void SetFontItalicCore(bool val) {
			if (FormattingInfo.FontItalic != val || !FormattingOptions.UseFontItalic) {
				OnChanging();
				SetFontItalic(val);
				OnFontChanged();
			}
		}
		protected virtual void SetFontItalic(bool val) {
			CharacterFormattingInfo newInfo = FormattingInfo.Clone();
			newInfo.FontItalic = val;
			formattingInfoIndex = CharacterFormattingInfoCache.GetItemIndex(newInfo);
			CharacterFormattingOptions newOptions = FormattingOptions.Clone();
			newOptions.UseFontItalic = true;
			formattingOptionsIndex = OptionsCache.GetItemIndex(newOptions);
		}
		#endregion
		#region FontStrikeoutType
		/// <summary>
		/// Unlike font size, this integer has no range check here, so any value reaches the cache.
		/// </summary>
		protected virtual int GetFontStrikeoutType() {
			return FormattingInfo.FontStrikeoutType;
		}
		protected void SetFontStrikeoutTypeCore(int val) {
			if (FormattingInfo.FontStrikeoutType != val || !FormattingOptions.UseFontStrikeoutType) {
				OnChanging();
				SetFontStrikeoutType(val);
				OnFontChanged();
			}
		}
		protected virtual void SetFontStrikeoutType(int val) {
			CharacterFormattingInfo newInfo = FormattingInfo.Clone();
			newInfo.FontStrikeoutType = val;
			formattingInfoIndex = CharacterFormattingInfoCache.GetItemIndex(newInfo);
			CharacterFormattingOptions newOptions = FormattingOptions.Clone();
			newOptions.UseFontStrikeoutType = true;
			formattingOptionsIndex = OptionsCache.GetItemIndex(newOptions);
		}
		#endregion
		#region FontUnderlineType
		protected virtual int GetFontUnderlineType() {
			return FormattingInfo.FontUnderlineType;
		}
		/// <summary>
		/// This takes the font-changed path, so an override of OnFontChanged sees underline type
		/// edits.
		/// </summary>
		protected void SetFontUnderlineTypeCore(int val) {
			if (FormattingInfo.FontUnderlineType != val || !FormattingOptions.UseFontUnderlineType) {
				OnChanging();
				SetFontUnderlineType(val);
				OnFontChanged();
			}
		}
		protected virtual void SetFontUnderlineType(int val) {
			CharacterFormattingInfo newInfo = FormattingInfo.Clone();
			newInfo.FontUnderlineType = val;
			formattingInfoIndex = CharacterFormattingInfoCache.GetItemIndex(newInfo);
			CharacterFormattingOptions newOptions = FormattingOptions.Clone();
			newOptions.UseFontUnderlineType = true;
			formattingOptionsIndex = OptionsCache.GetItemIndex(newOptions);
		}
		#endregion
		#region AllCaps
		protected virtual bool GetAllCaps() {
			return FormattingInfo.AllCaps;
		}
		/// <summary>
		/// AllCaps is treated as font-affecting and goes through OnFontChanged.
		/// </summary>
		protected void SetAllCapsCore(bool val) {
			if (FormattingInfo.AllCaps != val || !FormattingOptions.UseAllCaps) {
				OnChanging();
				SetAllCaps(val);
				OnFontChanged();
			}
		}
		protected virtual void SetAllCaps(bool val) {
			CharacterFormattingInfo newInfo = FormattingInfo.Clone();
			newInfo.AllCaps = val;
			formattingInfoIndex = CharacterFormattingInfoCache.GetItemIndex(newInfo);
			CharacterFormattingOptions newOptions = FormattingOptions.Clone();
			newOptions.UseAllCaps = true;
			formattingOptionsIndex = OptionsCache.GetItemIndex(newOptions);
		}
		#endregion
		#region UnderlineWordsOnly
		protected virtual bool GetUnderlineWordsOnly() {
			return FormattingInfo.UnderlineWordsOnly;
		}
		protected void SetUnderlineWordsOnlyCore(bool val) {
			if (FormattingInfo.UnderlineWordsOnly != val || !FormattingOptions.UseUnderlineWordsOnly) {
				OnChanging();
				SetUnderlineWordsOnly(val);
				OnFontChanged();
			}
		}
		protected virtual void SetUnderlineWordsOnly(bool val) {
			CharacterFormattingInfo newInfo = FormattingInfo.Clone();
			newInfo.UnderlineWordsOnly = val;
			formattingInfoIndex = CharacterFormattingInfoCache.GetItemIndex(newInfo);
			CharacterFormattingOptions newOptions = FormattingOptions.Clone();
			newOptions.UseUnderlineWordsOnly = true;
			formattingOptionsIndex = OptionsCache.GetItemIndex(newOptions);
		}
		#endregion
		#region StrikeoutWordsOnly
		protected virtual bool GetStrikeoutWordsOnly() {
			return FormattingInfo.StrikeoutWordsOnly;
		}
		/// <summary>
		/// This is the last setter that reports through OnFontChanged; the color setters below
		/// bypass it.
		/// </summary>
		protected void SetStrikeoutWordsOnlyCore(bool val) {
			if (FormattingInfo.StrikeoutWordsOnly != val || !FormattingOptions.UseStrikeoutWordsOnly) {
				OnChanging();
				SetStrikeoutWordsOnly(val);
				OnFontChanged();
			}
		}
		protected virtual void SetStrikeoutWordsOnly(bool val) {
			CharacterFormattingInfo newInfo = FormattingInfo.Clone();
			newInfo.StrikeoutWordsOnly = val;
			formattingInfoIndex = CharacterFormattingInfoCache.GetItemIndex(newInfo);
			CharacterFormattingOptions newOptions = FormattingOptions.Clone();
			newOptions.UseStrikeoutWordsOnly = true;
			formattingOptionsIndex = OptionsCache.GetItemIndex(newOptions);
		}
		#endregion
		#region ForeColor
		protected virtual Color GetForeColor() {
			return FormattingInfo.ForeColor;
		}
		/// <summary>
		/// Colors call OnChanged directly, so an override of OnFontChanged never runs for color
		/// edits. The != test uses Color equality, which also compares name and known-color state,
		/// so Color.Red and an ARGB-equal FromArgb value count as different.
		/// </summary>
		protected void SetForeColorCore(Color val) {
			if (FormattingInfo.ForeColor != val || !FormattingOptions.UseForeColor) {
				OnChanging();
				SetForeColor(val);
				OnChanged();
			}
		}
		protected virtual void SetForeColor(Color val) {
			CharacterFormattingInfo newInfo = FormattingInfo.Clone();
			newInfo.ForeColor = val;
			formattingInfoIndex = CharacterFormattingInfoCache.GetItemIndex(newInfo);
			CharacterFormattingOptions newOptions = FormattingOptions.Clone();
			newOptions.UseForeColor = true;
			formattingOptionsIndex = OptionsCache.GetItemIndex(newOptions);
		}
		#endregion
		#region BackColor
		protected virtual Color GetBackColor() {
			return FormattingInfo.BackColor;
		}
		/// <summary>
		/// This uses the same rule as ForeColor: Changing, then the update, then Changed, with no
		/// font notification.
		/// </summary>
		protected void SetBackColorCore(Color val) {
			if (FormattingInfo.BackColor != val || !FormattingOptions.UseBackColor) {
				OnChanging();
				SetBackColor(val);
				OnChanged();
			}
		}
		protected virtual void SetBackColor(Color val) {
			CharacterFormattingInfo newInfo = FormattingInfo.Clone();
			newInfo.BackColor = val;
			formattingInfoIndex = CharacterFormattingInfoCache.GetItemIndex(newInfo);
			CharacterFormattingOptions newOptions = FormattingOptions.Clone();
			newOptions.UseBackColor = true;
			formattingOptionsIndex = OptionsCache.GetItemIndex(newOptions);
		}
		#endregion
		#region UnderlineColor
		protected virtual Color GetUnderlineColor() {
			return FormattingInfo.UnderlineColor;
		}
		protected void SetUnderlineColorCore(Color val) {
			if (FormattingInfo.UnderlineColor != val || !FormattingOptions.UseUnderlineColor) {
				OnChanging();
				SetUnderlineColor(val);
				OnChanged();
			}
		}
		protected virtual void SetUnderlineColor(Color val) {
			CharacterFormattingInfo newInfo = FormattingInfo.Clone();
			newInfo.UnderlineColor = val;
			formattingInfoIndex = CharacterFormattingInfoCache.GetItemIndex(newInfo);
			CharacterFormattingOptions newOptions = FormattingOptions.Clone();
			newOptions.UseUnderlineColor = true;
			formattingOptionsIndex = OptionsCache.GetItemIndex(newOptions);
		}
		#endregion
		#region StrikeoutColor
		protected virtual Color GetStrikeoutColor() {
			return FormattingInfo.StrikeoutColor;
		}
		/// <summary>
		/// This is the last of the four color setters, and it has the same ordering and comparison
		/// rule as the others.
		/// </summary>
		protected void SetStrikeoutColorCore(Color val) {
			if (FormattingInfo.StrikeoutColor != val || !FormattingOptions.UseStrikeoutColor) {
				OnChanging();
				SetStrikeoutColor(val);
				OnChanged();
			}
		}
		protected virtual void SetStrikeoutColor(Color val) {
			CharacterFormattingInfo newInfo = FormattingInfo.Clone();
			newInfo.StrikeoutColor = val;
			formattingInfoIndex = CharacterFormattingInfoCache.GetItemIndex(newInfo);
			CharacterFormattingOptions newOptions = FormattingOptions.Clone();
			newOptions.UseStrikeoutColor = true;
			formattingOptionsIndex = OptionsCache.GetItemIndex(newOptions);
		}
		#endregion
		/// <summary>
		/// Runs before either index is changed, so a handler sees the old values.
		/// </summary>
		protected virtual void OnChanging() {
		}
		/// <summary>
		/// By default a font change is reported as an ordinary change; a subclass can override this
		/// to split the two.
		/// </summary>
		protected virtual void OnFontChanged() {
			OnChanged();
		}
		/// <summary>
		/// Runs after both indices are updated, so a handler sees the new values.
		/// </summary>
		protected virtual void OnChanged() {
		}
	}
	#endregion
}
