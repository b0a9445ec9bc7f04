/*
 * Holds the helpers that throw the model's exceptions, the document object that owns every
 * formatting cache, the style list and the text, and the undo history. Edits reach History through
 * Add, either directly or from style change events. Add files each item into an open transaction,
 * or else onto the list after dropping any undone items. Undo and Redo move a current position
 * through the list and suppress recording while an item replays, so replaying never records new
 * items.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DevExpress.ZenmeRix.Controls.XtraRichTextEdit.Tables;

namespace DevExpress.ZenmeRix.Controls.XtraRichTextEdit.Utils {
	public static class Exceptions {
		/// <summary>
		/// The message embeds the rejected value, and the parameter name goes in ParamName; the
		/// method always throws, so code after a call is never reached.
		/// </summary>
		public static void ThrowArgumentException(string propName, object val) {
			throw new ArgumentException(String.Format("The value '{0}' is not valid for {1}.", val, propName), propName);
		}
		public static void ThrowInternalException() {
			throw new InvalidOperationException("Internal error in the rich text document model.");
		}
	}
}
// Namespaces the first commit's files import but that hold no type of their own here.
namespace DevExpress.ZenmeRix.Controls.XtraRichTextEdit.Model { internal static class NamespaceMarker { } }
namespace DevExpress.ZenmeRix.Controls.XtraRichTextEdit.Services { internal static class NamespaceMarker { } }
namespace DevExpress.ZenmeRix.Controls.XtraRichTextEdit.Native { internal static class NamespaceMarker { } }
namespace DevExpress.ZenmeRix.Controls.XtraPrinting.Export { internal static class NamespaceMarker { } }
namespace DevExpress.ZenmeRix.Controls.XtraPrinting.Export.Rtf { internal static class NamespaceMarker { } }
namespace DevExpress.ZenmeRix.Controls.XtraPrinting.Export.XLS { internal static class NamespaceMarker { } }

namespace DevExpress.ZenmeRix.Controls.XtraRichTextEdit {
	/// <summary>
	/// One rich text document: its text (the piece table), styles, undo history and the caches the
	/// formatting indexes point into. History is created before Styles, because the style
	/// collection subscribes each style to it.
	/// </summary>
	public class DocumentManager : IDisposable {
		/// <summary>
		/// Field initializers run before the constructor body, so every cache, with its default
		/// entries, exists when History, Styles and PieceTable are built.
		/// </summary>
		CharacterFormattingInfoCache characterFormattingInfoCache = new CharacterFormattingInfoCache();
		CharacterFormattingOptionsCache characterFormattingOptionsCache = new CharacterFormattingOptionsCache();
		ParagraphFormattingInfoCache paragraphFormattingInfoCache = new ParagraphFormattingInfoCache();
		ParagraphFormattingOptionsCache paragraphFormattingOptionsCache = new ParagraphFormattingOptionsCache();
		TabFormattingInfoCache tabFormattingInfoCache = new TabFormattingInfoCache();
		BorderSideFormattingInfoCache borderSideFormattingInfoCache = new BorderSideFormattingInfoCache();
		BorderSideFormattingOptionsCache borderSideFormattingOptionsCache = new BorderSideFormattingOptionsCache();
		FontCache fontCache = new FontCache();
		History history;
		StyleCollection styles;
		PieceTable pieceTable;
		Hyphenizer hyphenizer;
		bool hyphenateDocument;
		public DocumentManager() {
			this.history = new History(this);
			this.styles = new StyleCollection(this);
			this.pieceTable = new PieceTable(this);
		}
		public CharacterFormattingInfoCache CharacterFormattingInfoCache { get { return characterFormattingInfoCache; } }
		public CharacterFormattingOptionsCache CharacterFormattingOptionsCache { get { return characterFormattingOptionsCache; } }
		public ParagraphFormattingInfoCache ParagraphFormattingInfoCache { get { return paragraphFormattingInfoCache; } }
		public ParagraphFormattingOptionsCache ParagraphFormattingOptionsCache { get { return paragraphFormattingOptionsCache; } }
		public TabFormattingInfoCache TabFormattingInfoCache { get { return tabFormattingInfoCache; } }
		public BorderSideFormattingInfoCache BorderSideFormattingInfoCache { get { return borderSideFormattingInfoCache; } }
		public BorderSideFormattingOptionsCache BorderSideFormattingOptionsCache { get { return borderSideFormattingOptionsCache; } }
		public FontCache FontCache { get { return fontCache; } }
		public History History { get { return history; } }
		public StyleCollection Styles { get { return styles; } }
		public PieceTable PieceTable { get { return pieceTable; } }
		public bool HyphenateDocument { get { return hyphenateDocument; } set { hyphenateDocument = value; } }
		/// <summary>
		/// Made on first request and then reused for the document's life.
		/// </summary>
		public Hyphenizer GetHyphenizer() {
			if(hyphenizer == null)
				hyphenizer = new Hyphenizer();
			return hyphenizer;
		}
		/// <summary>
		/// Frees only the fonts held by the font cache; the other caches and the history are left
		/// as they are.
		/// </summary>
		public void Dispose() {
			fontCache.Dispose();
		}
	}
	#region History
	public enum HistoryOperation {
		Transaction, ModifyStyle, AddStyle, RemoveStyle, SetTableRowLeftIndent, SetTableCellWidth, SetTableRowHeight,
		InsertInlineTableRange, InsertTableRow, MergeTableCellsVertically, BreakTableRowCellsMerge, MergeTableCellsHorizontally,
		InsertTableCell, DeleteTableCell, ChangeTextRangeFontName, ChangeTextRangeFontSize, ChangeTextRangeFontBold,
		ChangeTextRangeFontItalic, ChangeTextRangeAllCaps, ChangeTextRangeUnderlineWordsOnly, ChangeTextRangeStrikeoutWordsOnly,
		ChangeTextRangeFontUnderlineType, ChangeTextRangeFontStrikeoutType, ChangeTextRangeBackColor, ChangeTextRangeForeColor,
		ChangeTextRangeStrikeoutColor, ChangeTextRangeUnderlineColor, ChangeParagraphStyle
	}
	public abstract class HistoryItem {
		public abstract HistoryOperation Operation { get; }
		public abstract void Undo(DocumentManager mgr);
		public abstract void Redo(DocumentManager mgr);
	}
	/// <summary>
	/// The items recorded between the outermost BeginTransaction and EndTransaction; undone in
	/// reverse order as one step.
	/// </summary>
	public class CompositeHistoryItem : HistoryItem {
		List<HistoryItem> items = new List<HistoryItem>();
		public override HistoryOperation Operation { get { return HistoryOperation.Transaction; } }
		public IList<HistoryItem> Items { get { return items; } }
		public override void Undo(DocumentManager mgr) {
			for(int i = items.Count - 1; i >= 0; i--)
				items[i].Undo(mgr);
		}
		public override void Redo(DocumentManager mgr) {
			for(int i = 0; i < items.Count; i++)
				items[i].Redo(mgr);
		}
	}
	public abstract class TextRangeBaseHistoryItem : HistoryItem {
		/// <summary>
		/// -1 until a caller assigns a piece table.
		/// </summary>
		int pieceTableIndex = -1;
		public int PieceTableIndex { get { return pieceTableIndex; } set { pieceTableIndex = value; } }
	}
	public abstract class TextRangeInsertedBaseHistoryItem : TextRangeBaseHistoryItem {
		int startIndex;
		int paragraphIndex;
		public int StartIndex { get { return startIndex; } set { startIndex = value; } }
		public int ParagraphIndex { get { return paragraphIndex; } set { paragraphIndex = value; } }
	}
	public abstract class TableRowHistoryItemBase : HistoryItem {
		TableRowCore row;
		public TableRowCore Row { get { return row; } set { row = value; } }
	}
	/// <summary>
	/// The document's undo list. A style's Changing event opens a ModifyStyleHistoryItem holding the
	/// old state, its Changed event closes it with the new state and records it.
	/// </summary>
	public class History {
		DocumentManager documentManager;
		List<HistoryItem> items = new List<HistoryItem>();
		/// <summary>
		/// Index of the last applied item; it is -1 when nothing can be undone, and the items after
		/// it form the redo tail.
		/// </summary>
		int currentIndex = -1;
		/// <summary>
		/// Nesting depth of BeginTransaction; transaction is non-null only while this is above 0.
		/// </summary>
		int transactionLevel;
		CompositeHistoryItem transaction;
		/// <summary>
		/// Above 0 while an item replays in Undo or Redo, so the changes that replay makes are not
		/// recorded again.
		/// </summary>
		int suppressCount;
		/// <summary>
		/// Items opened by a style's Changing event and waiting for its Changed event, one per
		/// style.
		/// </summary>
		Dictionary<Style, ModifyStyleHistoryItem> openStyleItems = new Dictionary<Style, ModifyStyleHistoryItem>();
		public History(DocumentManager documentManager) {
			this.documentManager = documentManager;
		}
		public int Count { get { return items.Count; } }
		public bool CanUndo { get { return currentIndex >= 0; } }
		public bool CanRedo { get { return currentIndex < items.Count - 1; } }
		public void Add(HistoryItem item) {
			if(suppressCount > 0)
				return;
			// Inside a transaction the item joins the composite, and the list and position stay
			// unchanged.
			if(transactionLevel > 0) {
				transaction.Items.Add(item);
				return;
			}
			// Drops the redo tail first. Example: five items with currentIndex 2 after two undos
			// removes items 3 and 4, appends the new item at 3 and sets currentIndex to 3.
			items.RemoveRange(currentIndex + 1, items.Count - currentIndex - 1);
			items.Add(item);
			currentIndex = items.Count - 1;
		}
		public void BeginTransaction() {
			// Only the outermost call starts a composite; nested calls just deepen the level.
			if(transactionLevel == 0)
				transaction = new CompositeHistoryItem();
			transactionLevel++;
		}
		public void EndTransaction() {
			if(transactionLevel == 0)
				return;
			// The level reaches 0 and the field is cleared before Add, so Add files the composite
			// on the main list instead of inside itself; an empty composite is dropped.
			if(--transactionLevel == 0) {
				CompositeHistoryItem item = transaction;
				transaction = null;
				if(item.Items.Count > 0)
					Add(item);
			}
		}
		public void Undo() {
			if(!CanUndo)
				return;
			suppressCount++;
			try {
				// If Undo throws, currentIndex stays put and the finally block still lowers
				// suppressCount.
				items[currentIndex].Undo(documentManager);
				currentIndex--;
			}
			finally {
				suppressCount--;
			}
		}
		public void Redo() {
			if(!CanRedo)
				return;
			suppressCount++;
			try {
				// Replays the first item of the redo tail, the one just after currentIndex.
				items[currentIndex + 1].Redo(documentManager);
				currentIndex++;
			}
			finally {
				suppressCount--;
			}
		}
		public void OnStyleChanging(object sender, EventArgs e) {
			Style style = sender as Style;
			// Ignored during replay, so undoing a style change does not open a new item.
			if(style == null || suppressCount > 0)
				return;
			ModifyStyleHistoryItem item = new ModifyStyleHistoryItem();
			item.SaveOldInfo(style);
			// A second Changing before Changed replaces the open item, dropping the old state
			// saved the first time.
			openStyleItems[style] = item;
		}
		public void OnStyleChanged(object sender, EventArgs e) {
			Style style = sender as Style;
			ModifyStyleHistoryItem item;
			// A Changed with no open item, such as one raised during replay, records nothing.
			if(style == null || !openStyleItems.TryGetValue(style, out item))
				return;
			// Removed first so the same item is never closed twice.
			openStyleItems.Remove(style);
			item.SaveNewInfo(style);
			Add(item);
		}
		public void OnStyleAdded(Style style) {
			AddStyleHistoryItem item = new AddStyleHistoryItem();
			// The index is read when this runs, so the call must come while the style sits at the
			// index to be recorded; Add's suppression and transaction rules apply as for any item.
			item.StyleIndex = documentManager.Styles.IndexOf(style);
			Add(item);
		}
		public void OnStyleRemoved(Style style) {
			RemoveStyleHistoryItem item = new RemoveStyleHistoryItem();
			item.StyleIndex = documentManager.Styles.IndexOf(style);
			Add(item);
		}
	}
	#endregion
}
