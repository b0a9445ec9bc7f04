/*
 * Paragraph formatting owned by a style that can inherit from a parent style. Each getter returns
 * the own value when its Use flag is on and otherwise asks the parent style, so a lookup can climb
 * several levels. The setters inherited from ParagraphFormatting mark a value as own. Changing and
 * Changed events surround each change, and BeginUpdate and EndUpdate group several changes into
 * one pair of notifications.
 */
#region Using Directives

using System;
using DevExpress.ZenmeRix.Controls.XtraRichTextEdit.Utils;
using DevExpress.ZenmeRix.Controls.XtraRichTextEdit.Model;
using DevExpress.ZenmeRix.Controls.XtraRichTextEdit.Services;

#endregion
namespace DevExpress.ZenmeRix.Controls.XtraRichTextEdit {
	public class ParagraphStyle : ParagraphFormatting {
		#region Fields
		StyleBase owner;
		EventHandler onChanging, onChanged;
		int suspendCount;
		bool changed;
		#endregion
		public ParagraphStyle(StyleBase owner) {
			if (owner == null)
				Exceptions.ThrowArgumentException("owner", owner);
			this.owner = owner;
		}
		#region Properties
		protected internal override DocumentManager DocumentManager { get { return owner.DocumentManager; } }
		/// <summary>
		/// Reached only from getters whose flag is off; it returns the paragraph formatting of the
		/// owner's parent style.
		/// </summary>
		ParagraphStyle ParentStyle {
			get {
				StyleBase parent = owner.ParentStyle;
				return parent.ParagraphStyle;
			}
		}
		#region own properties
		#region Alignment
		public ParagraphAlignment Alignment {
			get { return GetAlignment(); }
			set { SetAlignmentCore(value); }
		}
		#endregion
		#region LeftIndent
		public int LeftIndent {
			get { return GetLeftIndent(); }
			set { SetLeftIndentCore(value); }
		}
		#endregion
		#region RightIndent
		public int RightIndent {
			get { return GetRightIndent(); }
			set { SetRightIndentCore(value); }
		}
		#endregion
		#region SpacingAfter
		public int SpacingAfter {
			get { return GetSpacingAfter(); }
			set { SetSpacingAfterCore(value); }
		}
		#endregion
		#region SpacingBefore
		public int SpacingBefore {
			get { return GetSpacingBefore(); }
			set { SetSpacingBeforeCore(value); }
		}
		#endregion
		#region LineSpacingType
		public ParagraphLineSpacing LineSpacingType {
			get { return GetLineSpacingType(); }
			set { SetLineSpacingTypeCore(value); }
		}
		#endregion
		#region LineSpacing
		public float LineSpacing {
			get { return GetLineSpacing(); }
			set { SetLineSpacingCore(value); }
		}
		#endregion
		#region FirstLineIndentType
		public ParagraphFirstLineIndent FirstLineIndentType {
			get { return GetFirstLineIndentType(); }
			set { SetFirstLineIndentTypeCore(value); }
		}
		#endregion
		#region FirstLineIndent
		public int FirstLineIndent {
			get { return GetFirstLineIndent(); }
			set { SetFirstLineIndentCore(value); }
		}
		#endregion
		#region SuppressHyphenation
		public bool SuppressHyphenation {
			get { return GetSuppressHyphenation(); }
			set { SetSuppressHyphenationCore(value); }
		}
		#endregion
		#endregion
		#endregion
		#region implementation
		#region Alignment
		protected override ParagraphAlignment GetAlignment() {
			// Example: if this style never set Alignment and its parent has Center, the getter
			// returns Center; after Alignment = Left the flag is on and Left is returned whatever
			// the parent holds.
			if (!FormattingOptions.UseAlignment)
				return ParentStyle.Alignment;
			return FormattingInfo.Alignment;
		}
		#endregion
		#region LeftIndent
		protected override int GetLeftIndent() {
			if (!FormattingOptions.UseLeftIndent)
				return ParentStyle.LeftIndent;
			return FormattingInfo.LeftIndent;
		}
		#endregion
		#region RightIndent
		protected override int GetRightIndent() {
			if (!FormattingOptions.UseRightIndent)
				return ParentStyle.RightIndent;
			return FormattingInfo.RightIndent;
		}
		#endregion
		#region SpacingAfter
		protected override int GetSpacingAfter() {
			if (!FormattingOptions.UseSpacingAfter)
				return ParentStyle.SpacingAfter;
			return FormattingInfo.SpacingAfter;
		}
		#endregion
		#region SpacingBefore
		protected override int GetSpacingBefore() {
			if (!FormattingOptions.UseSpacingBefore)
				return ParentStyle.SpacingBefore;
			return FormattingInfo.SpacingBefore;
		}
		#endregion
		#region LineSpacingType
		protected override ParagraphLineSpacing GetLineSpacingType() {
			if (!FormattingOptions.UseLineSpacing)
				return ParentStyle.LineSpacingType;
			return FormattingInfo.LineSpacingType;
		}
		#endregion
		#region LineSpacing
		protected override float GetLineSpacing() {
			if (!FormattingOptions.UseLineSpacing)
				return ParentStyle.LineSpacing;
			return FormattingInfo.LineSpacing;
		}
		#endregion
		#region FirstLineIndentType
		protected override ParagraphFirstLineIndent GetFirstLineIndentType() {
			if (!FormattingOptions.UseFirstLineIndent)
				return ParentStyle.FirstLineIndentType;
			return FormattingInfo.FirstLineIndentType;
		}
		#endregion
		#region FirstLineIndent
		protected override int GetFirstLineIndent() {
			if (!FormattingOptions.UseFirstLineIndent)
				return ParentStyle.FirstLineIndent;
			return FormattingInfo.FirstLineIndent;
		}
		#endregion
		#region SuppressHyphenation
		protected override bool GetSuppressHyphenation() {
			if (!FormattingOptions.UseSuppressHyphenation)
				return ParentStyle.SuppressHyphenation;
			return FormattingInfo.SuppressHyphenation;
		}
		#endregion
		#region update
		public event EventHandler Changing {
			add { onChanging += value; }
			remove { onChanging -= value; }
		}
		public event EventHandler Changed {
			add { onChanged += value; }
			remove { onChanged -= value; }
		}
		/// <summary>
		/// While updates are locked, only the first change raises Changing and marks the batch as
		/// changed; later changes in the same batch raise nothing.
		/// </summary>
		protected override void OnChanging() {
			if(IsUpdateLocked) {
				if (!changed) {
					changed = true;
				} else {
					return;
				}
			}
			RaiseOnChanging();
		}
		void RaiseOnChanging() {
			if (onChanging != null)
				onChanging(this, EventArgs.Empty);
		}
		/// <summary>
		/// Suppressed while locked; EndUpdate raises it once at the end of the batch.
		/// </summary>
		protected override void OnChanged() {
			if (IsUpdateLocked)
				return;
			if (onChanged != null)
				onChanged(this, EventArgs.Empty);
		}
		public bool IsUpdateLocked { get { return suspendCount > 0; } }
		/// <summary>
		/// Only the outermost BeginUpdate clears the changed mark, so nested calls share one batch.
		/// </summary>
		public void BeginUpdate() {
			if (!IsUpdateLocked)
				changed = false;
			suspendCount++;
		}
		public void EndUpdate() {
			// EndUpdate without a matching BeginUpdate is ignored. When the count returns to zero,
			// Changed is raised only if something changed: BeginUpdate, two property changes,
			// EndUpdate gives one Changing and one Changed.
			if (IsUpdateLocked) {
				suspendCount--;
				if (!IsUpdateLocked && changed) 
					OnChanged();
			}
		}
		#endregion
		#endregion
	}
}
