/*
 * Builds the per-side accessors through which a BorderStyle reads and edits the formatting of one
 * border side, and links each side to the same side of the owning style's parent. Create picks one
 * of eight sealed-side subclasses, each of which only fixes the BorderSide value. The base class
 * uses that value to index both the style's own formatting and the parent style's BorderStyle.
 * Edits made through an accessor are reported back to the BorderStyle, so its update batching
 * controls when Changing and Changed are raised.
 */
#region Using Directives

using DevExpress.ZenmeRix.Controls.XtraRichTextEdit.Utils;

#endregion

namespace DevExpress.ZenmeRix.Controls.XtraRichTextEdit {
	#region BorderSideFormattingStyleAccessor (abstract class)
	/// <summary>
	/// Shared logic for all side accessors: the side comes from the subclass, and the storage and
	/// notifications come from the wrapped BorderStyle.
	/// </summary>
	public abstract class BorderSideFormattingStyleAccessor : BorderSideCoreFormattingAccessor {
		#region Fields
		/// <summary>
		/// The BorderStyle this accessor reads from and notifies; it is set once in the
		/// constructor.
		/// </summary>
		BorderStyle style;
		#endregion
		/// <summary>
		/// Supplied by each subclass as a constant; it is the key used in both the
		/// BorderSideFormatting and ParentAccessor lookups.
		/// </summary>
		protected internal abstract BorderSide BorderSide { get; }
		/// <summary>
		/// Maps a side to its accessor, for example BorderSide.Top gives a
		/// BorderSideFormattingStyleTopAccessor bound to the same style; any value outside the
		/// eight listed sides goes to Exceptions.ThrowInternalException.
		/// </summary>
		public static BorderSideFormattingStyleAccessor Create(BorderStyle style, BorderSide borderSide) {
			switch (borderSide) {
				case BorderSide.Left:
					return new BorderSideFormattingStyleLeftAccessor(style);
				case BorderSide.Right:
					return new BorderSideFormattingStyleRightAccessor(style);
				case BorderSide.Top:
					return new BorderSideFormattingStyleTopAccessor(style);
				case BorderSide.Bottom:
					return new BorderSideFormattingStyleBottomAccessor(style);
				case BorderSide.Vertical:
					return new BorderSideFormattingStyleVerticalAccessor(style);
				case BorderSide.Horizontal:
					return new BorderSideFormattingStyleHorizontalAccessor(style);
				case BorderSide.DiagonalUp:
					return new BorderSideFormattingStyleDiagonalUpAccessor(style);
				case BorderSide.DiagonalDown:
					return new BorderSideFormattingStyleDiagonalDownAccessor(style);
				default:
					Exceptions.ThrowInternalException();
					return null;
			}
		}
		#region Constructors
		/// <summary>
		/// A null style is passed to Exceptions.ThrowArgumentException before it is stored, because
		/// every later member dereferences it.
		/// </summary>
		protected BorderSideFormattingStyleAccessor(BorderStyle style) {
			if (style == null)
				Exceptions.ThrowArgumentException("style", style);
			this.style = style;
		}
		#endregion
		/// <summary>
		/// Looked up on each access, so it always reflects the style's current Formatting entry for
		/// this side rather than a stored copy.
		/// </summary>
		protected override BorderSideFormatting BorderSideFormatting { get { return style.Formatting[BorderSide]; } }
		/// <summary>
		/// Climbs from this style's owner to the owner's ParentStyle and returns that style's
		/// accessor for the same side, which gives a chain of per-side lookups up the style
		/// hierarchy.
		/// </summary>
		protected override BorderSideCoreFormattingAccessor ParentAccessor { get { return style.Owner.ParentStyle.BorderStyle[BorderSide]; } }
		/// <summary>
		/// Forwarded to the BorderStyle so that a change on any side passes through the style's
		/// single update counter.
		/// </summary>
		protected override void OnChanging() {
			style.OnBorderSideChanging();
		}
		protected override void OnChanged() {
			style.OnBorderSideChanged();
		}
	}
	#endregion
	#region BorderSideFormattingStyleLeftAccessor
	/// <summary>
	/// Like the seven classes below it, this only binds the accessor to one side; everything else
	/// is inherited.
	/// </summary>
	public class BorderSideFormattingStyleLeftAccessor : BorderSideFormattingStyleAccessor {
		public BorderSideFormattingStyleLeftAccessor(BorderStyle style)
			: base(style) {
		}
		protected internal override BorderSide BorderSide { get { return BorderSide.Left; } }
	}
	#endregion
	#region BorderSideFormattingStyleRightAccessor
	public class BorderSideFormattingStyleRightAccessor : BorderSideFormattingStyleAccessor {
		public BorderSideFormattingStyleRightAccessor(BorderStyle style)
			: base(style) {
		}
		protected internal override BorderSide BorderSide { get { return BorderSide.Right; } }
	}
	#endregion
	#region BorderSideFormattingStyleTopAccessor
	public class BorderSideFormattingStyleTopAccessor : BorderSideFormattingStyleAccessor {
		public BorderSideFormattingStyleTopAccessor(BorderStyle style)
			: base(style) {
		}
		protected internal override BorderSide BorderSide { get { return BorderSide.Top; } }
	}
	#endregion
	#region BorderSideFormattingStyleBottomAccessor
	public class BorderSideFormattingStyleBottomAccessor : BorderSideFormattingStyleAccessor {
		public BorderSideFormattingStyleBottomAccessor(BorderStyle style)
			: base(style) {
		}
		protected internal override BorderSide BorderSide { get { return BorderSide.Bottom; } }
	}
	#endregion
	#region BorderSideFormattingStyleVerticalAccessor
	public class BorderSideFormattingStyleVerticalAccessor : BorderSideFormattingStyleAccessor {
		public BorderSideFormattingStyleVerticalAccessor(BorderStyle style)
			: base(style) {
		}
		protected internal override BorderSide BorderSide { get { return BorderSide.Vertical; } }
	}
	#endregion
	#region BorderSideFormattingStyleHorizontalAccessor
	public class BorderSideFormattingStyleHorizontalAccessor : BorderSideFormattingStyleAccessor {
		public BorderSideFormattingStyleHorizontalAccessor(BorderStyle style)
			: base(style) {
		}
		protected internal override BorderSide BorderSide { get { return BorderSide.Horizontal; } }
	}
	#endregion
	#region BorderSideFormattingStyleDiagonalUpAccessor
	public class BorderSideFormattingStyleDiagonalUpAccessor : BorderSideFormattingStyleAccessor {
		public BorderSideFormattingStyleDiagonalUpAccessor(BorderStyle style)
			: base(style) {
		}
		protected internal override BorderSide BorderSide { get { return BorderSide.DiagonalUp; } }
	}
	#endregion
	#region BorderSideFormattingStyleDiagonalDownAccessor
	/// <summary>
	/// This is the last of the eight sides that Create maps and that BorderStyle.CreateAccessors
	/// fills.
	/// </summary>
	public class BorderSideFormattingStyleDiagonalDownAccessor : BorderSideFormattingStyleAccessor {
		public BorderSideFormattingStyleDiagonalDownAccessor(BorderStyle style)
			: base(style) {
		}
		protected internal override BorderSide BorderSide { get { return BorderSide.DiagonalDown; } }
	}
	#endregion
}
