/*
 * A style-level set of character properties that inherits unset values from the parent style of
 * its owner. Each getter checks the property's Use flag and either returns the style's own cached
 * value or asks the parent style, which may in turn defer to its own parent. Setters come from
 * CharacterFormatting, and their notifications go through a BeginUpdate/EndUpdate counter that
 * reports at most one Changing per batch and delays Changed until the batch ends.
 */
using System;
using System.Drawing;
using DevExpress.ZenmeRix.Controls.XtraRichTextEdit.Utils;

namespace DevExpress.ZenmeRix.Controls.XtraRichTextEdit {
	#region CharacterStyle
	public class CharacterStyle : CharacterFormatting {
		#region Fields
		StyleBase owner;
		EventHandler onChanging;
		EventHandler onChanged;
		int suspendCount;
		bool changed;
		#endregion
		/// <summary>
		/// The two cache indices are not set here, so they start at 0 and the style reads cache
		/// entry 0 until a setter or the internal index setters change them.
		/// </summary>
		public CharacterStyle(StyleBase owner) {
			if (owner == null)
				Exceptions.ThrowArgumentException("owner", owner);
			this.owner = owner;
		}
		#region Properties
		protected override DocumentManager DocumentManager { get { return owner.DocumentManager; } }
		/// <summary>
		/// This is resolved on every read and is the next link in the inheritance chain the getters
		/// walk.
		/// </summary>
		private CharacterStyle ParentStyle { get { return owner.ParentStyle.CharacterStyle; } }
		#region FontName
		public string FontName { get { return GetFontName(); } set { SetFontNameCore(value); } }
		#endregion
		#region FontSize
		/// <summary>
		/// Validation of sizes of zero or less comes from SetFontSizeCore in the base class.
		/// </summary>
		public int FontSize { get { return GetFontSize(); } set { SetFontSizeCore(value); } }
		#endregion
		#region FontBold
		public bool FontBold { get { return GetFontBold(); } set { SetFontBoldCore(value); } }
		#endregion
		#region FontItalic
		public bool FontItalic { get { return GetFontItalic(); } set { SetFontItalicCore(value); } }
		#endregion
		#region FontStrikeoutType
		public int FontStrikeoutType { get { return GetFontStrikeoutType(); } set { SetFontStrikeoutTypeCore(value); } }
		#endregion
		#region FontUnderlineType
		public int FontUnderlineType { get { return GetFontUnderlineType(); } set { SetFontUnderlineTypeCore(value); } }
		#endregion
		#region AllCaps
		public bool AllCaps { get { return GetAllCaps(); } set { SetAllCapsCore(value); } }
		#endregion
		#region UnderlineWordsOnly
		public bool UnderlineWordsOnly { get { return GetUnderlineWordsOnly(); } set { SetUnderlineWordsOnlyCore(value); } }
		#endregion
		#region StrikeoutWordsOnly
		public bool StrikeoutWordsOnly { get { return GetStrikeoutWordsOnly(); } set { SetStrikeoutWordsOnlyCore(value); } }
		#endregion
		#region ForeColor
		public Color ForeColor { get { return GetForeColor(); } set { SetForeColorCore(value); } }
		#endregion
		#region BackColor
		public Color BackColor { get { return GetBackColor(); } set { SetBackColorCore(value); } }
		#endregion
		#region UnderlineColor
		public Color UnderlineColor { get { return GetUnderlineColor(); } set { SetUnderlineColorCore(value); } }
		#endregion
		#region StrikeoutColor
		public Color StrikeoutColor { get { return GetStrikeoutColor(); } set { SetStrikeoutColorCore(value); } }
		#endregion
		#endregion

		#region GetFontName
		/// <summary>
		/// With UseFontName false, the value is the parent's FontName, which repeats this check.
		/// With three styles where only the top one has the flag set, a read at the bottom returns
		/// the top style's name.
		/// </summary>
		protected override string GetFontName() {
			if (!FormattingOptions.UseFontName)
				return ParentStyle.FontName;
			else
				return FormattingInfo.FontName;
		}
		#endregion
		#region GetFontSize
		/// <summary>
		/// Like every getter here, this returns the parent's value when the flag is unset, even if
		/// this style's cache entry holds a different size.
		/// </summary>
		protected override int GetFontSize() {
			if (!FormattingOptions.UseFontSize)
				return ParentStyle.FontSize;
			else
				return FormattingInfo.FontSize;
		}
		#endregion
		#region GetFontBold
		protected override bool GetFontBold() {
			if (!FormattingOptions.UseFontBold)
				return ParentStyle.FontBold;
			else
				return FormattingInfo.FontBold;
		}
		#endregion
		#region GetFontItalic
		protected override bool GetFontItalic() {
			if (!FormattingOptions.UseFontItalic)
				return ParentStyle.FontItalic;
			else
				return FormattingInfo.FontItalic;
		}
		#endregion
		#region GetFontStrikeoutType
		protected override int GetFontStrikeoutType() {
			if (!FormattingOptions.UseFontStrikeoutType)
				return ParentStyle.FontStrikeoutType;
			else
				return FormattingInfo.FontStrikeoutType;
		}
		#endregion
		#region GetFontUnderlineType
		protected override int GetFontUnderlineType() {
			if (!FormattingOptions.UseFontUnderlineType)
				return ParentStyle.FontUnderlineType;
			else
				return FormattingInfo.FontUnderlineType;
		}
		#endregion
		#region GetAllCaps
		protected override bool GetAllCaps() {
			if (!FormattingOptions.UseAllCaps)
				return ParentStyle.AllCaps;
			else
				return FormattingInfo.AllCaps;
		}
		#endregion
		#region GetUnderlineWordsOnly
		protected override bool GetUnderlineWordsOnly() {
			if (!FormattingOptions.UseUnderlineWordsOnly)
				return ParentStyle.UnderlineWordsOnly;
			else
				return FormattingInfo.UnderlineWordsOnly;
		}
		#endregion
		#region GetStrikeoutWordsOnly
		protected override bool GetStrikeoutWordsOnly() {
			if (!FormattingOptions.UseStrikeoutWordsOnly)
				return ParentStyle.StrikeoutWordsOnly;
			else
				return FormattingInfo.StrikeoutWordsOnly;
		}
		#endregion
		#region GetForeColor
		/// <summary>
		/// Colors follow the same fallback, so an unset ForeColor reports the nearest ancestor that
		/// has UseForeColor set.
		/// </summary>
		protected override Color GetForeColor() {
			if (!FormattingOptions.UseForeColor)
				return ParentStyle.ForeColor;
			else
				return FormattingInfo.ForeColor;
		}
		#endregion
		#region GetBackColor
		protected override Color GetBackColor() {
			if (!FormattingOptions.UseBackColor)
				return ParentStyle.BackColor;
			else
				return FormattingInfo.BackColor;
		}
		#endregion
		#region GetUnderlineColor
		protected override Color GetUnderlineColor() {
			if (!FormattingOptions.UseUnderlineColor)
				return ParentStyle.UnderlineColor;
			else
				return FormattingInfo.UnderlineColor;
		}
		#endregion
		#region GetStrikeoutColor
		/// <summary>
		/// This is the last of the fallback getters.
		/// </summary>
		protected override Color GetStrikeoutColor() {
			if (!FormattingOptions.UseStrikeoutColor)
				return ParentStyle.StrikeoutColor;
			else
				return FormattingInfo.StrikeoutColor;
		}
		#endregion

		#region Events

		public event EventHandler Changing { add { onChanging += value; } remove { onChanging -= value; } }
		public event EventHandler Changed { add { onChanged += value; } remove { onChanged -= value; } }

		/// <summary>
		/// While locked, only the first change in a batch sets changed and raises Changing; later
		/// ones return early. When unlocked, every change raises Changing.
		/// </summary>
		protected override void OnChanging() {
			if (IsUpdateLocked)
				if (!changed) {
					changed = true;
				}
				else
					return;
			RaiseOnChanging();
		}
		
		private void RaiseOnChanging() {
			if (onChanging != null)
				onChanging(this, EventArgs.Empty);
		}
		/// <summary>
		/// Suppressed while the counter is above zero. EndUpdate calls this only after the count
		/// reaches zero, so that delayed call gets through.
		/// </summary>
		protected override void OnChanged() {
			if (IsUpdateLocked)
				return;
			if (onChanged != null)
				onChanged(this, EventArgs.Empty);
		}

		public bool IsUpdateLocked { get { return suspendCount > 0; } }
		/// <summary>
		/// Only the outermost BeginUpdate clears changed, so nested calls join the outer batch.
		/// </summary>
		public void BeginUpdate() {
			if (!IsUpdateLocked)
				changed = false;
			suspendCount++;
		}
		/// <summary>
		/// An unbalanced call is ignored. Changed fires once when the count returns to zero and a
		/// change was recorded.
		/// </summary>
		public void EndUpdate() {
			if (IsUpdateLocked) {
				suspendCount--;
				if (!IsUpdateLocked && changed)
					OnChanged();
			}
		}
		#endregion
	}
	#endregion
}
