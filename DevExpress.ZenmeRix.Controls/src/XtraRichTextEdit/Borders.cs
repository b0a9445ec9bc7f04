/*
 * Keeps border formatting as pairs of indexes into two document-wide caches: one holds values
 * (color and width), the other holds flags telling which of those values are set. A BordersCore
 * owns one BorderSideFormatting and one accessor per side; an accessor reads through to its parent
 * where a flag is clear, and writes by cloning the cached entries, changing the copy and storing
 * the indexes of the matching cache entries. Each TableConditionalStyle forwards its change
 * notices to its TableStyle, which passes them on as its own Changing and Changed events, once per
 * update batch.
 */
using System;
using System.Drawing;
using DevExpress.ZenmeRix.Controls.XtraRichTextEdit.Utils;

namespace DevExpress.ZenmeRix.Controls.XtraRichTextEdit {
	#region Border side formatting
	/// <summary>
	/// MaxValue counts the real sides and sizes the per-side array; it is not a side itself.
	/// </summary>
	public enum BorderSide { Left, Right, Top, Bottom, Vertical, Horizontal, DiagonalUp, DiagonalDown, MaxValue }
	/// <summary>
	/// Instances are shared by index, so one is never changed after it goes into the cache; writers
	/// change a Clone instead.
	/// </summary>
	public class BorderSideFormattingInfo {
		public Color Color = Color.Empty;
		public int Width;
		public BorderSideFormattingInfo Clone() { return (BorderSideFormattingInfo)MemberwiseClone(); }
		/// <summary>
		/// Equality and the hash drive cache lookup; System.Drawing Color equality also compares
		/// named-color state, so a named color and an ARGB color with the same channels get
		/// separate entries.
		/// </summary>
		public override bool Equals(object obj) {
			BorderSideFormattingInfo o = obj as BorderSideFormattingInfo;
			return o != null && o.Color == Color && o.Width == Width;
		}
		public override int GetHashCode() { return Color.GetHashCode() ^ Width; }
	}
	public class BorderSideFormattingOptions {
		public bool UseColor, UseWidth;
		public BorderSideFormattingOptions Clone() { return (BorderSideFormattingOptions)MemberwiseClone(); }
		public override bool Equals(object obj) {
			BorderSideFormattingOptions o = obj as BorderSideFormattingOptions;
			return o != null && o.UseColor == UseColor && o.UseWidth == UseWidth;
		}
		/// <summary>
		/// Packs the two flags into bits 0 and 1, giving one distinct hash for each of the four
		/// possible items.
		/// </summary>
		public override int GetHashCode() { return (UseColor ? 1 : 0) | (UseWidth ? 2 : 0); }
	}
	public class BorderSideFormattingInfoCache : UniqueItemsCache<BorderSideFormattingInfo> {
		/// <summary>
		/// Entry 0 is the empty color with width 0, which every new side starts from because its
		/// index defaults to 0.
		/// </summary>
		public BorderSideFormattingInfoCache() { GetItemIndex(new BorderSideFormattingInfo()); }
	}
	/// <summary>Entry 0: nothing set; entry 1: everything set.</summary>
	public class BorderSideFormattingOptionsCache : UniqueItemsCache<BorderSideFormattingOptions> {
		public BorderSideFormattingOptionsCache() {
			GetItemIndex(new BorderSideFormattingOptions());
			BorderSideFormattingOptions all = new BorderSideFormattingOptions();
			all.UseColor = all.UseWidth = true;
			GetItemIndex(all);
		}
	}
	/// <summary>One border side's indexes into the document's border caches.</summary>
	public class BorderSideFormatting {
		DocumentManager documentManager;
		int formattingInfoIndex;
		int formattingOptionsIndex;
		/// <summary>
		/// Both indexes start at 0, so a new side has the default info and no flags set, and its
		/// reads come from the parent accessor.
		/// </summary>
		public BorderSideFormatting(DocumentManager documentManager) {
			this.documentManager = documentManager;
		}
		public DocumentManager DocumentManager { get { return documentManager; } }
		public int FormattingInfoIndex { get { return formattingInfoIndex; } set { formattingInfoIndex = value; } }
		public int FormattingOptionsIndex { get { return formattingOptionsIndex; } set { formattingOptionsIndex = value; } }
		/// <summary>
		/// Resolved on every read, so the entry always follows the current index; an index past the
		/// cache's Count throws from the list indexer.
		/// </summary>
		internal BorderSideFormattingInfo Info { get { return documentManager.BorderSideFormattingInfoCache[formattingInfoIndex]; } }
		internal BorderSideFormattingOptions Options { get { return documentManager.BorderSideFormattingOptionsCache[formattingOptionsIndex]; } }
	}
	public class BorderSideFormattingCollection {
		BorderSideFormatting[] items;
		public BorderSideFormattingCollection(DocumentManager documentManager) {
			// One slot per BorderSide below MaxValue, eight in all, each filled at once so the
			// indexer never returns null.
			items = new BorderSideFormatting[(int)BorderSide.MaxValue];
			for(int i = 0; i < items.Length; i++)
				items[i] = new BorderSideFormatting(documentManager);
		}
		public BorderSideFormatting this[BorderSide side] { get { return items[(int)side]; } }
	}
	/// <summary>
	/// Reads and writes one border side. A value whose Use flag is clear comes from the parent
	/// accessor; a write sets the value and its flag between OnChanging and OnChanged.
	/// </summary>
	public abstract class BorderSideCoreFormattingAccessor {
		protected abstract BorderSideFormatting BorderSideFormatting { get; }
		protected abstract BorderSideCoreFormattingAccessor ParentAccessor { get; }
		protected abstract void OnChanging();
		protected abstract void OnChanged();
		DocumentManager DocumentManager { get { return BorderSideFormatting.DocumentManager; } }
		public Color Color {
			// Falls back to the parent while UseColor is clear, and the parent may fall back
			// further; a clear flag needs a non-null ParentAccessor.
			get { return BorderSideFormatting.Options.UseColor ? BorderSideFormatting.Info.Color : ParentAccessor.Color; }
			set {
				// Skips the write, and with it the change events, only when the value is already
				// set here; an equal value inherited from the parent still gets its own copy with
				// the flag on.
				if(BorderSideFormatting.Info.Color == value && BorderSideFormatting.Options.UseColor)
					return;
				// Clones the shared cached entries rather than changing them, since other sides
				// and styles may hold the same index.
				BorderSideFormattingInfo info = BorderSideFormatting.Info.Clone();
				info.Color = value;
				BorderSideFormattingOptions options = BorderSideFormatting.Options.Clone();
				options.UseColor = true;
				Assign(info, options);
			}
		}
		public int Width {
			get { return BorderSideFormatting.Options.UseWidth ? BorderSideFormatting.Info.Width : ParentAccessor.Width; }
			set {
				// Negative widths throw an ArgumentException; 0 is allowed.
				if(value < 0)
					Exceptions.ThrowArgumentException("Width", value);
				if(BorderSideFormatting.Info.Width == value && BorderSideFormatting.Options.UseWidth)
					return;
				// Example: on a new side, setting 3 clones entry 0 to {Empty, 3} and the flags to
				// {UseWidth}; the options cache already holds none and all at 0 and 1, so the
				// first such write adds {UseWidth} as entry 2.
				BorderSideFormattingInfo info = BorderSideFormatting.Info.Clone();
				info.Width = value;
				BorderSideFormattingOptions options = BorderSideFormatting.Options.Clone();
				options.UseWidth = true;
				Assign(info, options);
			}
		}
		void Assign(BorderSideFormattingInfo info, BorderSideFormattingOptions options) {
			// OnChanging runs while both indexes still point at the old entries and OnChanged runs
			// after both are updated, so listeners can see the state before and after.
			OnChanging();
			BorderSideFormatting.FormattingInfoIndex = DocumentManager.BorderSideFormattingInfoCache.GetItemIndex(info);
			BorderSideFormatting.FormattingOptionsIndex = DocumentManager.BorderSideFormattingOptionsCache.GetItemIndex(options);
			OnChanged();
		}
	}
	public abstract class BordersCore {
		DocumentManager documentManager;
		BorderSideFormattingCollection formatting;
		BorderSideCoreFormattingAccessor[] accessors;
		/// <summary>
		/// Must run before the indexer is used, since accessors stays null until then; Formatting
		/// is assigned before CreateAccessors so an override can reach it.
		/// </summary>
		protected void Init(DocumentManager documentManager) {
			if(documentManager == null)
				Exceptions.ThrowArgumentException("documentManager", documentManager);
			this.documentManager = documentManager;
			this.formatting = new BorderSideFormattingCollection(documentManager);
			this.accessors = CreateAccessors();
		}
		protected abstract BorderSideCoreFormattingAccessor[] CreateAccessors();
		public DocumentManager DocumentManager { get { return documentManager; } }
		public BorderSideFormattingCollection Formatting { get { return formatting; } }
		public BorderSideCoreFormattingAccessor this[BorderSide side] { get { return accessors[(int)side]; } }
	}
	#endregion
	#region TableStyle
	/// <summary>
	/// MaxValue counts the conditions and is not a condition; CreateStyle rejects it.
	/// </summary>
	public enum TableCondition {
		FirstRow, LastRow, FirstColumn, LastColumn, OddColumnBanding, EvenColumnBanding, OddRowBanding, EvenRowBanding,
		TopLeftCell, TopRightCell, BottomLeftCell, BottomRightCell, MaxValue
	}
	/// <summary>
	/// The table part of a style: one conditional style per table condition. Their changes reach
	/// the owning style as this style's Changing and Changed, batched like the other inner styles.
	/// </summary>
	public class TableStyle {
		Style owner;
		TableStyleConditions conditions;
		EventHandler onChanging, onChanged;
		int suspendCount;
		bool changed;
		/// <summary>
		/// The owner is stored before the conditions are built, since DocumentManager reads through
		/// it.
		/// </summary>
		public TableStyle(Style owner) {
			if(owner == null)
				Exceptions.ThrowArgumentException("owner", owner);
			this.owner = owner;
			this.conditions = new TableStyleConditions(this);
		}
		public Style Owner { get { return owner; } }
		public DocumentManager DocumentManager { get { return owner.DocumentManager; } }
		public TableStyleConditions Conditions { get { return conditions; } }
		public event EventHandler Changing { add { onChanging += value; } remove { onChanging -= value; } }
		public event EventHandler Changed { add { onChanged += value; } remove { onChanged -= value; } }
		/// <summary>
		/// While updates are locked, only the first change of a batch raises Changing and marks the
		/// batch changed; when unlocked, every change raises it.
		/// </summary>
		internal void OnConditionChanging() {
			if(IsUpdateLocked) {
				if(changed)
					return;
				changed = true;
			}
			if(onChanging != null)
				onChanging(this, EventArgs.Empty);
		}
		/// <summary>
		/// Suppressed while locked; EndUpdate raises it once for the whole batch.
		/// </summary>
		internal void OnConditionChanged() {
			if(IsUpdateLocked)
				return;
			if(onChanged != null)
				onChanged(this, EventArgs.Empty);
		}
		public bool IsUpdateLocked { get { return suspendCount > 0; } }
		/// <summary>
		/// Only the outermost BeginUpdate clears the changed mark, so nested batches merge into
		/// one. Example: BeginUpdate, two condition changes, then EndUpdate give one Changing and
		/// one Changed.
		/// </summary>
		public void BeginUpdate() {
			if(!IsUpdateLocked)
				changed = false;
			suspendCount++;
		}
		public void EndUpdate() {
			// An EndUpdate without a matching BeginUpdate does nothing.
			if(IsUpdateLocked) {
				suspendCount--;
				if(!IsUpdateLocked && changed)
					OnConditionChanged();
			}
		}
	}
	public abstract class TableConditionalStyle : StyleBase {
		TableStyle owner;
		/// <summary>
		/// The owner is stored before CreateInnerStyles because DocumentManager, overridden here,
		/// reads it; the inner styles' events are hooked up only once those styles exist.
		/// </summary>
		protected TableConditionalStyle(TableStyle owner) {
			if(owner == null)
				Exceptions.ThrowArgumentException("owner", owner);
			this.owner = owner;
			CreateInnerStyles();
			SubscribeInnerStylesEvents();
		}
		public TableStyle Owner { get { return owner; } }
		public override DocumentManager DocumentManager { get { return owner.DocumentManager; } }
		protected internal abstract TableCondition Condition { get; }
		public abstract bool EvaluateCondition();
		public static TableConditionalStyle CreateStyle(TableStyle owner, TableCondition condition) {
			switch(condition) {
				case TableCondition.FirstRow: return new FirstRowConditionalStyle(owner);
				case TableCondition.LastRow: return new LastRowConditionalStyle(owner);
				case TableCondition.FirstColumn: return new FirstColumnConditionalStyle(owner);
				case TableCondition.LastColumn: return new LastColumnConditionalStyle(owner);
				case TableCondition.OddColumnBanding: return new OddColumnBandingConditionalStyle(owner);
				case TableCondition.EvenColumnBanding: return new EvenColumnBandingConditionalStyle(owner);
				case TableCondition.OddRowBanding: return new OddRowBandingConditionalStyle(owner);
				case TableCondition.EvenRowBanding: return new EvenRowBandingConditionalStyle(owner);
				case TableCondition.TopLeftCell: return new TopLeftCellConditionalStyle(owner);
				case TableCondition.TopRightCell: return new TopRightCellConditionalStyle(owner);
				case TableCondition.BottomLeftCell: return new BottomLeftCellConditionalStyle(owner);
				case TableCondition.BottomRightCell: return new BottomRightCellConditionalStyle(owner);
			}
			// Reached only for MaxValue or a value outside the enum; the throw means the null
			// return is never hit.
			Exceptions.ThrowInternalException();
			return null;
		}
		/// <summary>
		/// Changes go through the owner's batching rather than straight to listeners.
		/// </summary>
		protected override void RaiseOnChanging() {
			owner.OnConditionChanging();
		}
		protected override void RaiseOnChanged() {
			owner.OnConditionChanged();
		}
	}
	#endregion
}
