/*
 * Stores a paragraph's formatting as two indexes into document-wide caches: one for the property
 * values and one for flags that mark which values are set explicitly. Each property has a getter,
 * a Core setter that validates and decides whether anything changed, and a virtual setter that
 * replaces the indexes. OnChanging and OnChanged bracket every real change so subclasses can
 * react. Getters here read only the own values; subclasses can override them to look elsewhere
 * when a flag is off.
 */
#region Using Directives

using DevExpress.ZenmeRix.Controls.XtraRichTextEdit.Services;
using DevExpress.ZenmeRix.Controls.XtraRichTextEdit.Model;
using DevExpress.ZenmeRix.Controls.XtraRichTextEdit.Utils;

#endregion
namespace DevExpress.ZenmeRix.Controls.XtraRichTextEdit {
	public abstract class ParagraphFormatting {
		#region Fields
		/// <summary>
		/// Index into the document's ParagraphFormattingInfoCache; the entry is never edited in
		/// place, only replaced by the setters.
		/// </summary>
		int formattingInfoIndex;
		/// <summary>
		/// Index into ParagraphFormattingOptionsCache, whose Use flags record which values in the
		/// info are set on this object.
		/// </summary>
		int formattingOptionsIndex;
		#endregion
		#region Properties
		protected internal abstract DocumentManager DocumentManager { get; }
		internal int FormattingInfoIndex { get { return formattingInfoIndex; } set { formattingInfoIndex = value; } }
		internal int FormattingOptionsIndex { get { return formattingOptionsIndex; } set { formattingOptionsIndex = value; } }
		ParagraphFormattingInfoCache ParagraphFormattingInfoCache { get { return DocumentManager.ParagraphFormattingInfoCache; } }
		/// <summary>
		/// Looked up on every access, so it follows the current index.
		/// </summary>
		internal ParagraphFormattingInfo FormattingInfo { get { return ParagraphFormattingInfoCache[formattingInfoIndex]; } }
		ParagraphFormattingOptionsCache OptionsCache { get { return DocumentManager.ParagraphFormattingOptionsCache; } }
		protected internal virtual ParagraphFormattingOptions FormattingOptions { get { return OptionsCache[formattingOptionsIndex]; } }
		#endregion
		#region Alignment
		protected virtual ParagraphAlignment GetAlignment() {
			return FormattingInfo.Alignment;
		}
		protected void SetAlignmentCore(ParagraphAlignment val) {
			// A change happens when the value differs or when the property is not yet marked as
			// set, so assigning a value equal to the stored one still marks it explicit and raises
			// both notifications.
			if (FormattingInfo.Alignment != val || !FormattingOptions.UseAlignment) {
				OnChanging();
				// OnChanging runs before the indexes are replaced and OnChanged after, so handlers
				// see the old state first and the new state second.
				SetAlignment(val);
				OnChanged();
			}
		}
		protected virtual void SetAlignment(ParagraphAlignment val) {
			// The cached info is cloned before editing because writing to FormattingInfo directly
			// would alter the entry held in the cache at the current index; the edited clone is
			// then exchanged for an index through GetItemIndex.
			ParagraphFormattingInfo info = FormattingInfo.Clone();
			info.Alignment = val;
			this.formattingInfoIndex = ParagraphFormattingInfoCache.GetItemIndex(info);
			ParagraphFormattingOptions options = FormattingOptions.Clone();
			// Setting a value always turns its Use flag on; the options are cloned for the same
			// reason as the info.
			options.UseAlignment = true;
			this.formattingOptionsIndex = OptionsCache.GetItemIndex(options);
		}
		#endregion
		#region LeftIndent
		protected virtual int GetLeftIndent() {
			return FormattingInfo.LeftIndent;
		}
		protected void SetLeftIndentCore(int val) {
			if (FormattingInfo.LeftIndent != val || !FormattingOptions.UseLeftIndent) {
				OnChanging();
				SetLeftIndent(val);
				OnChanged();
			}
		}
		protected virtual void SetLeftIndent(int val) {
			ParagraphFormattingInfo info = FormattingInfo.Clone();
			info.LeftIndent = val;
			this.formattingInfoIndex = ParagraphFormattingInfoCache.GetItemIndex(info);
			ParagraphFormattingOptions options = FormattingOptions.Clone();
			options.UseLeftIndent = true;
			this.formattingOptionsIndex = OptionsCache.GetItemIndex(options);
		}
		#endregion
		#region RightIndent
		protected virtual int GetRightIndent() {
			return FormattingInfo.RightIndent;
		}
		protected void SetRightIndentCore(int val) {
			if (FormattingInfo.RightIndent != val || !FormattingOptions.UseRightIndent) {
				OnChanging();
				SetRightIndent(val);
				OnChanged();
			}
		}
		protected virtual void SetRightIndent(int val) {
			ParagraphFormattingInfo info = FormattingInfo.Clone();
			info.RightIndent = val;
			this.formattingInfoIndex = ParagraphFormattingInfoCache.GetItemIndex(info);
			ParagraphFormattingOptions options = FormattingOptions.Clone();
			options.UseRightIndent = true;
			this.formattingOptionsIndex = OptionsCache.GetItemIndex(options);
		}
		#endregion
		#region SpacingBefore
		protected virtual int GetSpacingBefore() {
			return FormattingInfo.SpacingBefore;
		}
		protected void SetSpacingBeforeCore(int val) {
			// Spacing, line spacing and first-line indent reject negative values before any
			// notification is raised; left and right indents accept any int.
			if (val < 0)
				Exceptions.ThrowArgumentException("SpacingBefore", val);
			if (FormattingInfo.SpacingBefore != val || !FormattingOptions.UseSpacingBefore) {
				OnChanging();
				SetSpacingBefore(val);
				OnChanged();
			}
		}
		protected virtual void SetSpacingBefore(int val) {
			ParagraphFormattingInfo info = FormattingInfo.Clone();
			info.SpacingBefore = val;
			this.formattingInfoIndex = ParagraphFormattingInfoCache.GetItemIndex(info);
			ParagraphFormattingOptions options = FormattingOptions.Clone();
			options.UseSpacingBefore = true;
			this.formattingOptionsIndex = OptionsCache.GetItemIndex(options);
		}
		#endregion
		#region SpacingAfter
		protected virtual int GetSpacingAfter() {
			return FormattingInfo.SpacingAfter;
		}
		protected void SetSpacingAfterCore(int val) {
			if (val < 0)
				Exceptions.ThrowArgumentException("SpacingAfter", val);
			if (FormattingInfo.SpacingAfter != val || !FormattingOptions.UseSpacingAfter) {
				OnChanging();
				SetSpacingAfter(val);
				OnChanged();
			}
		}
		protected virtual void SetSpacingAfter(int val) {
			ParagraphFormattingInfo info = FormattingInfo.Clone();
			info.SpacingAfter = val;
			this.formattingInfoIndex = ParagraphFormattingInfoCache.GetItemIndex(info);
			ParagraphFormattingOptions options = FormattingOptions.Clone();
			options.UseSpacingAfter = true;
			this.formattingOptionsIndex = OptionsCache.GetItemIndex(options);
		}
		#endregion
		#region LineSpacing
		protected virtual ParagraphLineSpacing GetLineSpacingType() {
			return FormattingInfo.LineSpacingType;
		}
		protected void SetLineSpacingTypeCore(ParagraphLineSpacing val) {
			if (FormattingInfo.LineSpacingType != val || !FormattingOptions.UseLineSpacing) {
				OnChanging();
				SetLineSpacingType(val);
				OnChanged();
			}
		}
		protected virtual void SetLineSpacingType(ParagraphLineSpacing val) {
			ParagraphFormattingInfo info = FormattingInfo.Clone();
			info.LineSpacingType = val;
			// The amount is reset to 0 whenever the type is set, so setting the type and then the
			// amount keeps both, while the reverse order loses the amount.
			info.LineSpacing = 0.0f;
			this.formattingInfoIndex = ParagraphFormattingInfoCache.GetItemIndex(info);
			ParagraphFormattingOptions options = FormattingOptions.Clone();
			options.UseLineSpacing = true;
			this.formattingOptionsIndex = OptionsCache.GetItemIndex(options);
		}
		protected virtual float GetLineSpacing() {
			return FormattingInfo.LineSpacing;
		}
		protected void SetLineSpacingCore(float val) {
			if (val < 0)
				Exceptions.ThrowArgumentException("LineSpacing", val);
			// Floats are compared exactly, so any difference at all counts as a change.
			if (FormattingInfo.LineSpacing != val || !FormattingOptions.UseLineSpacing) {
				OnChanging();
				SetLineSpacing(val);
				OnChanged();
			}
		}
		protected virtual void SetLineSpacing(float val) {
			ParagraphFormattingInfo info = FormattingInfo.Clone();
			info.LineSpacing = val;
			// The type is read through the virtual getter, so in ParagraphStyle a type inherited
			// from the parent is copied into the own info together with the new amount.
			info.LineSpacingType = GetLineSpacingType();
			this.formattingInfoIndex = ParagraphFormattingInfoCache.GetItemIndex(info);
			ParagraphFormattingOptions options = FormattingOptions.Clone();
			options.UseLineSpacing = true;
			this.formattingOptionsIndex = OptionsCache.GetItemIndex(options);
		}
		#endregion
		#region FirstLineIndent
		protected virtual ParagraphFirstLineIndent GetFirstLineIndentType() {
			return FormattingInfo.FirstLineIndentType;
		}
		protected void SetFirstLineIndentTypeCore(ParagraphFirstLineIndent val) {
			if (FormattingInfo.FirstLineIndentType != val || !FormattingOptions.UseFirstLineIndent) {
				OnChanging();
				SetFirstLineIndentType(val);
				OnChanged();
			}
		}
		protected virtual void SetFirstLineIndentType(ParagraphFirstLineIndent val) {
			ParagraphFormattingInfo info = FormattingInfo.Clone();
			info.FirstLineIndentType = val;
			// As with line spacing, setting the indent type resets the amount to 0, so set the
			// type before the amount.
			info.FirstLineIndent = 0;
			this.formattingInfoIndex = ParagraphFormattingInfoCache.GetItemIndex(info);
			ParagraphFormattingOptions options = FormattingOptions.Clone();
			options.UseFirstLineIndent = true;
			this.formattingOptionsIndex = OptionsCache.GetItemIndex(options);
		}
		protected virtual int GetFirstLineIndent() {
			return FormattingInfo.FirstLineIndent;
		}
		protected void SetFirstLineIndentCore(int val) {
			if (val < 0)
				Exceptions.ThrowArgumentException("FirstLineIndent", val);
			if (FormattingInfo.FirstLineIndent != val || !FormattingOptions.UseFirstLineIndent) {
				OnChanging();
				SetFirstLineIndent(val);
				OnChanged();
			}
		}
		protected virtual void SetFirstLineIndent(int val) {
			ParagraphFormattingInfo info = FormattingInfo.Clone();
			info.FirstLineIndent = val;
			// Goes through the virtual getter as SetLineSpacing does, so an inherited indent type
			// is stored along with the amount.
			info.FirstLineIndentType = GetFirstLineIndentType();
			this.formattingInfoIndex = ParagraphFormattingInfoCache.GetItemIndex(info);
			ParagraphFormattingOptions options = FormattingOptions.Clone();
			options.UseFirstLineIndent = true;
			this.formattingOptionsIndex = OptionsCache.GetItemIndex(options);
		}
		#endregion
		protected virtual bool GetSuppressHyphenation() {
			return FormattingInfo.SuppressHyphenation;
		}
		protected void SetSuppressHyphenationCore(bool val) {
			if (FormattingInfo.SuppressHyphenation != val || !FormattingOptions.UseSuppressHyphenation) {
				OnChanging();
				SetSuppressHyphenation(val);
				OnChanged();
			}
		}
		protected virtual void SetSuppressHyphenation(bool val) {
			ParagraphFormattingInfo info = FormattingInfo.Clone();
			info.SuppressHyphenation = val;
			this.formattingInfoIndex = ParagraphFormattingInfoCache.GetItemIndex(info);
			ParagraphFormattingOptions options = FormattingOptions.Clone();
			options.UseSuppressHyphenation = true;
			this.formattingOptionsIndex = OptionsCache.GetItemIndex(options);
		}
		/// <summary>
		/// Empty hooks; ParagraphStyle overrides them to raise its Changing and Changed events.
		/// </summary>
		protected virtual void OnChanging() {
		}
		protected virtual void OnChanged() {
		}
		protected ParagraphFormatting() {
		}
	}
}
