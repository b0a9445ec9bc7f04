/*
 * Turns rich text into print bricks and export data, and keeps a document's styles undoable. A
 * RichTextBox's RTF is saved to a stream and imported by RichTextBrick into its own
 * DocumentManager. It is formatted to the brick width, then drawn, split across pages at row
 * boundaries, or exported as RTF table-cell content, plain text or HTML. StyleCollection keeps a
 * default style at index 0, marks removed styles as deleted instead of dropping them, and routes
 * each style's Changing/Changed events to the document history. Range modifiers and the
 * Modify*HistoryItem classes record new values or old/new formatting indices so edits can be
 * undone and redone.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Resources;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Windows.Forms;
using System.Xml;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.ZenmeRix.Controls.XtraPrinting;
using DevExpress.ZenmeRix.Controls.XtraPrinting.Native;
using DevExpress.ZenmeRix.Controls.XtraPrintingLinks;
using DevExpress.ZenmeRix.Controls.XtraPrinting.Export;
using DevExpress.ZenmeRix.Controls.XtraPrinting.Export.Rtf;
using DevExpress.ZenmeRix.Controls.XtraPrinting.Export.Web;
using DevExpress.ZenmeRix.Controls.XtraPrinting.Export.XLS;
using DevExpress.ZenmeRix.Controls.XtraRichTextEdit.Utils;
using DevExpress.ZenmeRix.Controls.XtraRichTextEdit.RtfExport.Native;
using Control = System.Web.UI.Control;

namespace DevExpress.ZenmeRix.Controls.XtraRichTextEdit {
	#region RangePropertyModifier (abstract class)
	/// <summary>
	/// Base for objects that apply one property value to a text range through the document history,
	/// so the change can be undone.
	/// </summary>
	public abstract class RangePropertyModifier {
		#region TextRange members
		public abstract void ModifyTextRange(DocumentManager documentManager, TextRange range, int rangeIndex);
		#endregion
		#region ParagraphRange members
		/// <summary>
		/// Default for paragraph ranges is to throw an internal exception, so a modifier used on
		/// paragraphs must override this.
		/// </summary>
		public virtual void ModifyParagraph(DocumentManager documentManager, ParagraphRange paragraph, int rangeIndex) {
			Exceptions.ThrowInternalException();
		}
		#endregion
	}
	#endregion
	#region RangeBooleanPropertyModifier (abstract class)
	public abstract class RangeBooleanPropertyModifier : RangePropertyModifier {
		bool val;
		protected RangeBooleanPropertyModifier(bool val) {
			this.val = val;
		}
		public bool Value { get { return val; } }
		protected abstract TextRangeChangeBooleanPropertyHistoryItem CreateHistoryItem();
		/// <summary>
		/// Adds the history item before applying it, and applies it only through Redo, so the first
		/// application and a later redo run the same code and the history already holds the step
		/// when the document changes.
		/// </summary>
		public override void ModifyTextRange(DocumentManager documentManager, TextRange range, int rangeIndex) {
			TextRangeChangeBooleanPropertyHistoryItem item = CreateHistoryItem();
			// The range index is stored in the item so that undo and redo can find the same
			// piece-table range again.
			item.PieceTableIndex = rangeIndex;
			item.NewValue = Value;
			documentManager.History.Add(item);
			item.Redo(documentManager);
		}
	}
	#endregion
	#region RangeIntegerPropertyModifier (abstract class)
	public abstract class RangeIntegerPropertyModifier : RangePropertyModifier {
		int val;
		protected RangeIntegerPropertyModifier(int val) {
			this.val = val;
		}
		public int Value { get { return val; } }
		protected abstract TextRangeChangeIntegerPropertyHistoryItem CreateHistoryItem();
		public override void ModifyTextRange(DocumentManager documentManager, TextRange range, int rangeIndex) {
			TextRangeChangeIntegerPropertyHistoryItem item = CreateHistoryItem();
			item.PieceTableIndex = rangeIndex;
			item.NewValue = Value;
			documentManager.History.Add(item);
			item.Redo(documentManager);
		}
	}
	#endregion
	#region RangeColorPropertyModifier (abstract class)
	public abstract class RangeColorPropertyModifier : RangePropertyModifier {
		Color val;
		protected RangeColorPropertyModifier(Color val) {
			this.val = val;
		}
		public Color Value { get { return val; } }
		protected abstract TextRangeChangeColorPropertyHistoryItem CreateHistoryItem();
		public override void ModifyTextRange(DocumentManager documentManager, TextRange range, int rangeIndex) {
			TextRangeChangeColorPropertyHistoryItem item = CreateHistoryItem();
			item.PieceTableIndex = rangeIndex;
			item.NewValue = Value;
			documentManager.History.Add(item);
			item.Redo(documentManager);
		}
	}
	#endregion
}
namespace DevExpress.ZenmeRix.Controls.XtraRichTextEdit {
	public class RichTextBoxLinkPrinter : IRichTextBoxLinkPrinter {
		/// <summary>
		/// Reading Control.Handle makes Windows Forms create the native window if it does not exist
		/// yet, so SaveFile below runs against a live control.
		/// </summary>
		static void ForceCreateHandle(System.Windows.Forms.Control control) {
			IntPtr handle = control.Handle;
		}
		/// <summary>
		/// RichTextBrick imports and formats the whole stream inside its constructor, so the stream
		/// can be disposed once the brick has been drawn into the graphics.
		/// </summary>
		void IRichTextBoxLinkPrinter.CreateBricks(RichTextBox richTextBox, PrintingSystem ps, BrickGraphics graph, SizeF formatSize) {
			using(MemoryStream stream = new MemoryStream()) {
				ForceCreateHandle(richTextBox);
				richTextBox.SaveFile(stream, RichTextBoxStreamType.RichText);
				RichTextBrick brick = new RichTextBrick(stream, formatSize);
				graph.DrawBrick(brick);
			}
		}
	}
}
namespace DevExpress.ZenmeRix.Controls.XtraRichTextEdit {
	#region RichTextBrickHelper (class for internal usage)
	public class RichTextBrickHelper {
		/// <summary>
		/// Moves a page break that would cut through a row up to that row's top. Columns and rows
		/// are scanned in order and the first row whose content bounds satisfy Top &lt;= pageBottom
		/// &lt; Bottom decides. For example, a row spanning 100 to 120 with pageBottom 110 gives
		/// 100. A pageBottom that hits no row, or lands exactly on a row's Bottom, is returned
		/// unchanged.
		/// </summary>
		public static float ValidateRelativePageBottom(float pageBottom, ColumnCollection columns) {
			Rectangle rcRow = Rectangle.Empty;
			int cnt = columns.Count;
			for(int j = 0; j < cnt; j++) {
				Column column = columns[j];
				int rCnt = column.Rows.Count;
				for(int i = 0; i < rCnt; i++) {
					rcRow = BoxExporter.CalcRowContentBounds(column.Rows[i]);
					if(rcRow.Top <= pageBottom && pageBottom < rcRow.Bottom)
						return rcRow.Top;
				}
			}
			return pageBottom;
		}
		/// <summary>
		/// Exports the whole document as RTF meant to sit inside a table cell, wrapped in a single
		/// BrickViewData with the given style and bounds.
		/// </summary>
		public static BrickViewData[] GetRtfData(DocumentManager docManager, RtfExportHelper rtfExportHelper, BrickStyle style, Rectangle bounds) {
			BrickViewData brickViewData = new BrickViewData(style, bounds);
			brickViewData[BrickViewDataKind.CellRtfContent] = new TableCellRtfExporter(docManager, rtfExportHelper).Export();
			return new BrickViewData[] { brickViewData };
		}
		/// <summary>
		/// Produces a layout with one cell at row 0, column 0 holding the printer's formatted plain
		/// text.
		/// </summary>
		public static TextLayoutTable CreateTextLayoutTable(GraphicsDocumentPrinter printer) {
			TextLayoutTable result = new TextLayoutTable();
			result.AddRow(1);
			result[0][0] = printer.GetFormattedPlainText();
			return result;
		}
		/// <summary>
		/// When bounds equal clipBounds the brick is fully visible and the document is exported as
		/// plain HTML. Otherwise the printer renders a clipped view. The offset is the brick origin
		/// relative to the clip origin, e.g. bounds.Left 10 and clipBounds.Left 30 give an X offset
		/// of -20.
		/// </summary>
		public static void AddRtfContentHtmlControl(DocumentManager docManager, GraphicsDocumentPrinter printer, HtmlPSControl control, IScriptContainer scriptContainer, Rectangle bounds, Rectangle clipBounds, 
			RectangleF clientClipBounds) {
			if(bounds == clipBounds) {
				Control textControl = CreatePlainHtmlTextControl(docManager, scriptContainer);
				control.ContentCell.Controls.Add(textControl);
			}
			else {
				// Top alignment keeps the clipped view anchored to the top of the cell, so the
				// offset applies from the cell's top edge.
				control.ContentCell.Style["vertical-align"] = "top";
				Point offset = new Point(bounds.Left - clipBounds.Left, bounds.Top - clipBounds.Top);
				control.ContentCell.Controls.Add(CreateHtmlControl(printer, scriptContainer, clientClipBounds, offset));
			}
		}
		/// <summary>
		/// Offset and clip rectangle arrive in pixels and are converted to document units for the
		/// printer, while the CSS size is converted to points (72 per inch).
		/// </summary>
		static Control CreateHtmlControl(GraphicsDocumentPrinter printer, IScriptContainer scriptContainer, RectangleF clipBounds, Point offset) {
			PointF documentOffset = (PointF)GraphicsUnitConverter.Convert(offset, GraphicsDpi.Pixel, GraphicsDpi.Document);
			RectangleF documentClipBounds = GraphicsUnitConverter.Convert(clipBounds, GraphicsDpi.Pixel, GraphicsDpi.Document);
			// The printer gets a clip rectangle at the origin with the clip size; the position
			// inside the document comes from documentOffset instead.
			RectangleF resultClipBounds = new RectangleF(PointF.Empty, documentClipBounds.Size);
			WebControl result = new WebControl(HtmlTextWriterTag.Div);
			SizeF clipSizeInPt = GraphicsUnitConverter.Convert(clipBounds.Size, GraphicsDpi.Pixel, 72);
			// Invariant culture keeps the decimal separator a dot in the CSS. The absolute
			// positioning with overflow:hidden hides content outside the clip size.
			string cssClassName = scriptContainer.RegisterCssClass(String.Format(CultureInfo.InvariantCulture, "position:absolute;overflow:hidden;height:{0}pt;width:{1}pt",
				clipSizeInPt.Height, clipSizeInPt.Width));
			result.Attributes.Add("class", cssClassName);
			printer.CreateHtmlContent(scriptContainer, resultClipBounds, result, documentOffset);
			return result;
		}
		static Control CreatePlainHtmlTextControl(DocumentManager docManager, IScriptContainer scriptContainer) {
			WebControl result = new WebControl(HtmlTextWriterTag.Div);
			HtmlContentExporter exporter = new HtmlContentExporter(docManager, scriptContainer);
			exporter.Export(result);
			return result;
		}
	}
	#endregion
	#region RichTextBrick
	/// <summary>
	/// Brick that owns a private DocumentManager and GraphicsDocumentPrinter built from RTF.
	/// Drawing, page splitting and every export read from these two objects.
	/// </summary>
	public class RichTextBrick : VisualBrick {
		DocumentManager docManager;
		GraphicsDocumentPrinter printer;
		/// <summary>
		/// Text is read from the piece table of the imported document, not from the formatted
		/// layout.
		/// </summary>
		public string Text { get { return TextManipulatorHelper.GetText(docManager.PieceTable); } }
		public RichTextBrick(Stream stream, SizeF formatSize) {
			Style.BorderWidth = 0;
			docManager = new DocumentManager();
			printer = new GraphicsDocumentPrinter(docManager);
			using(RtfImporter rtfImporter = new RtfImporter(docManager)) {
				// The stream is rewound because the writer, such as RichTextBox.SaveFile, can
				// leave its position at the end; without this the import would read nothing.
				stream.Seek(0, SeekOrigin.Begin);
				rtfImporter.Import(stream);
				// Formatting must follow the import, since GetEffectiveHeight and Columns used
				// below depend on the formatted layout.
				printer.Format(formatSize);
			}
			// Width is the requested format width; height is whatever the formatted content needs.
			Rect = new RectangleF(PointF.Empty, new SizeF(formatSize.Width, (float)printer.GetEffectiveHeight()));
		}
		/// <summary>
		/// The printer is disposed before the document manager it was built on, and both fields are
		/// set to null so a second Dispose does nothing.
		/// </summary>
		public override void Dispose() {
			if(printer != null) {
				printer.Dispose();
				printer = null;
			}
			if(docManager != null) {
				docManager.Dispose();
				docManager = null;
			}
			base.Dispose();
		}
		protected override void DrawInternal(IGraphics gr, RectangleF rect, RectangleF parentRect, bool drawMarked) {
			printer.Draw(gr, rect);
		}
		/// <summary>
		/// Converts the absolute page bottom to the brick's own coordinates, snaps it to a row top,
		/// and converts back. Example: rect.Top 50, pageBottom 160 gives 110, a row spanning 100 to
		/// 120 gives 100, and the result is 150. The clamp at 0 keeps the break from moving above
		/// the brick.
		/// </summary>
		public override float ValidatePageBottom(float pageBottom, RectangleF rect) {
			float relativePageBottom = pageBottom - rect.Top;
			relativePageBottom = RichTextBrickHelper.ValidateRelativePageBottom(relativePageBottom, printer.Columns);
			return Math.Max(relativePageBottom, 0) + rect.Top;
		}
		protected override BrickViewData[] GetRtfData(RectangleF rect, RtfExportHelper rtfExportHelper) {
			return RichTextBrickHelper.GetRtfData(docManager, rtfExportHelper, Style, Rectangle.Round(rect));
		}
		protected override TextLayoutTable GetTextLayout() {
			return RichTextBrickHelper.CreateTextLayoutTable(printer);
		}
		/// <summary>
		/// The integer clip rectangle is copied into a RectangleF because the helper needs both
		/// forms: integer bounds for the comparison and float bounds for the unit conversion.
		/// </summary>
		protected override Control GetHtmlControl(IScriptContainer scriptContainer, Rectangle bounds, Rectangle clipBounds) {
			HtmlPSControl control = CreateHtmlPSControl(scriptContainer, Style, bounds.Size);
			RectangleF clipBoundsf = new RectangleF(clipBounds.X, clipBounds.Y, clipBounds.Width, clipBounds.Height);
			RichTextBrickHelper.AddRtfContentHtmlControl(docManager, printer, control, scriptContainer, bounds, clipBounds, clipBoundsf);
			return control;
		}
		/// <summary>
		/// XLS export carries only the formatted plain text, so rich formatting is not kept in that
		/// format.
		/// </summary>
		protected override BrickViewData[] GetXlsData(RectangleF rect, XlsExportOptions xlsExportOptions, RtfExportHelper rtfExportHelper) {	
			BrickViewData brickViewData = new BrickViewData(Style, rect);
			brickViewData[BrickViewDataKind.PlainText] = printer.GetFormattedPlainText();
			return new BrickViewData[] { brickViewData };
		}
	}
	#endregion
	#region TableCellRtfExporter
	/// <summary>
	/// RTF exporter for content embedded in a table cell. The only change is that every paragraph
	/// gets the \intbl control word, which RTF uses to mark a paragraph as part of a table.
	/// </summary>
	public class TableCellRtfExporter : RtfExporter {
		public TableCellRtfExporter(DocumentManager documentManager, RtfExportHelper rtfExportHelper)
			: base(documentManager, rtfExportHelper) {
		}
		protected override void ExportParagraphProperties(Paragraph paragraph) {
			// Written before the base properties, so each paragraph's property group starts with
			// \intbl.
			RtfBuilder.WriteCommand("\\intbl");
			base.ExportParagraphProperties(paragraph);
		}
	}
	#endregion
}
namespace DevExpress.ZenmeRix.Controls.XtraRichTextEdit.RtfExport.Native {
	/// <summary>
	/// Creates GDI+ metafiles using the screen as the reference device.
	/// Graphics.FromHwnd(IntPtr.Zero) gives a screen Graphics whose HDC is passed to the Metafile
	/// constructor and then released before the Graphics is disposed.
	/// </summary>
	public class MetafileCreator {
		public static Metafile CreateInstance(RectangleF frameRect, MetafileFrameUnit frameUnit) {
			using(Graphics gr = Graphics.FromHwnd(IntPtr.Zero)) {
				IntPtr hdc = gr.GetHdc();
				Metafile result = new Metafile(hdc, frameRect, frameUnit);
				gr.ReleaseHdc(hdc);
				return result;
			}
		}
		/// <summary>
		/// Records into the given stream, with a frame of width by height measured in frameUnit and
		/// starting at 0,0.
		/// </summary>
		public static Metafile CreateInstance(Stream stream, int width, int height, MetafileFrameUnit frameUnit) {
			using(Graphics gr = Graphics.FromHwnd(IntPtr.Zero)) {
				IntPtr hdc = gr.GetHdc();
				Metafile result = new Metafile(stream, hdc, new Rectangle(0, 0, width, height), frameUnit);
				gr.ReleaseHdc(hdc);
				return result;
			}
		}
		/// <summary>
		/// Records into the stream using the requested EMF record type.
		/// </summary>
		public static Metafile CreateInstance(Stream stream, EmfType type) {
			using(Graphics gr = Graphics.FromHwnd(IntPtr.Zero)) {
				IntPtr hdc = gr.GetHdc();
				Metafile result = new Metafile(stream, hdc, type);
				gr.ReleaseHdc(hdc);
				return result;
			}
		}
		public static Metafile CreateInstance(Stream stream) {
			using(Graphics gr = Graphics.FromHwnd(IntPtr.Zero)) {
				IntPtr hdc = gr.GetHdc();
				Metafile result = new Metafile(stream, hdc);
				gr.ReleaseHdc(hdc);
				return result;
			}
		}
	}
}
namespace DevExpress.ZenmeRix.Controls.XtraRichTextEdit {
	#region StyleBase (abstract class)
	/// <summary>
	/// Common base for styles that group character, paragraph, tab and border sub-styles. Changes
	/// in any sub-style raise this style's events, and BeginUpdate/EndUpdate batch them. While
	/// locked, only the first change raises Changing and nothing raises Changed until the outermost
	/// EndUpdate, which raises Changed once if anything changed.
	/// </summary>
	public abstract class StyleBase {
		#region Fields
		CharacterStyle characterStyle;
		ParagraphStyle paragraphStyle;
		TabStyle tabStyle;
		BorderStyle borderStyle;
		/// <summary>
		/// Index into DocumentManager.Styles, resolved through the collection indexer, so a deleted
		/// parent resolves to the default style.
		/// </summary>
		int parentStyleIndex;
		/// <summary>
		/// Nesting depth of BeginUpdate calls; the style counts as locked while it is above zero.
		/// </summary>
		int suspendCount;
		/// <summary>
		/// Records whether a change happened during the current lock; it is reset only when the
		/// outermost lock begins.
		/// </summary>
		bool changed;
		#endregion
		#region Properties
		public abstract DocumentManager DocumentManager { get; }
		#endregion
		/// <summary>
		/// Virtual so that Style can add its table sub-style. It must run before
		/// SubscribeInnerStylesEvents, which dereferences the fields set here.
		/// </summary>
		protected virtual void CreateInnerStyles() {
			this.characterStyle = new CharacterStyle(this);
			this.paragraphStyle = new ParagraphStyle(this);
			this.tabStyle = new TabStyle(this);
			this.borderStyle = new BorderStyle(this);
		}
		public CharacterStyle CharacterStyle { get { return characterStyle; } }
		public ParagraphStyle ParagraphStyle { get { return paragraphStyle; } }
		public TabStyle TabStyle { get { return tabStyle; } }
		public BorderStyle BorderStyle { get { return borderStyle; } }
		public virtual Style ParentStyle { get { return DocumentManager.Styles[parentStyleIndex]; } }
		internal int ParentStyleIndex {
			get { return parentStyleIndex; }
			// Wrapping the assignment in OnChanging/OnChanged lets history listeners observe the
			// state before and after the parent changes.
			set {
				OnChanging();
				SetParentStyleIndexCore(value);
				OnChanged();
			}
		}
		/// <summary>
		/// Sets the parent index without raising any change events.
		/// </summary>
		internal void SetParentStyleIndexCore(int index) {
			parentStyleIndex = index;
		}
		protected virtual void SubscribeInnerStylesEvents() {
			this.characterStyle.Changing += OnInnerStyleChanging;
			this.characterStyle.Changed += OnInnerStyleChanged;
			this.paragraphStyle.Changing += OnInnerStyleChanging;
			this.paragraphStyle.Changed += OnInnerStyleChanged;
			this.tabStyle.Changing += OnInnerStyleChanging;
			this.tabStyle.Changed += OnInnerStyleChanged;
			this.borderStyle.Changing += OnInnerStyleChanging;
			this.borderStyle.Changed += OnInnerStyleChanged;
		}
		protected void OnInnerStyleChanging(object sender, EventArgs e) {
			OnChanging();
		}
		protected void OnInnerStyleChanged(object sender, EventArgs e) {
			OnChanged();
		}
		/// <summary>
		/// Unlocked, every call raises Changing. Locked, the first call raises it and sets changed,
		/// and later calls return early. Example: BeginUpdate, then two edits, raises Changing
		/// once.
		/// </summary>
		void OnChanging() {
			if (IsUpdateLocked) {
				if (!changed) {
					changed = true;
				}
				else
					return;
			}
			RaiseOnChanging();
		}
		void OnChanged() {
			if (IsUpdateLocked)
				return;
			RaiseOnChanged();
		}
		#region UpdateLock
		public bool IsUpdateLocked { get { return suspendCount > 0; } }
		/// <summary>
		/// changed is cleared only when entering the outermost lock, so a change made in a nested
		/// lock is still reported at the final EndUpdate.
		/// </summary>
		public void BeginUpdate() {
			if (!IsUpdateLocked)
				changed = false;
			// Inner sub-styles are locked too, so their own notifications are batched along with
			// this style's.
			suspendCount++;
			BeginInnerStylesUpdate();
		}
		/// <summary>
		/// An unbalanced EndUpdate on an unlocked style does nothing. Inner styles are unlocked
		/// before the counter drops. Changed fires only when the count reaches zero and changed is
		/// set.
		/// </summary>
		public void EndUpdate() {
			if (IsUpdateLocked) {
				EndInnerStylesUpdate();
				--suspendCount;
				if (!IsUpdateLocked && changed)
					OnChanged();
			}
		}
		protected virtual void BeginInnerStylesUpdate() {
			this.characterStyle.BeginUpdate();
			this.paragraphStyle.BeginUpdate();
			this.tabStyle.BeginUpdate();
			this.borderStyle.BeginUpdate();
		}
		protected virtual void EndInnerStylesUpdate() {
			this.characterStyle.EndUpdate();
			this.paragraphStyle.EndUpdate();
			this.tabStyle.EndUpdate();
			this.borderStyle.EndUpdate();
		}
		#endregion
		#region RaiseEvents
		protected abstract void RaiseOnChanging();
		protected abstract void RaiseOnChanged();
		#endregion
	}
	#endregion
	#region Style (class)
	/// <summary>
	/// Concrete style bound to one DocumentManager. It adds a table sub-style and exposes
	/// Changing/Changed events. Deleted marks styles that the collection keeps but no longer
	/// serves.
	/// </summary>
	public class Style : StyleBase {
		#region Fields
		bool deleted;
		DocumentManager documentManager;
		TableStyle tableStyle;
		EventHandler onChanging;
		EventHandler onChanged;
		#endregion
		/// <summary>
		/// Creation must come before subscription; both calls are virtual, so the table sub-style
		/// is created and subscribed as well.
		/// </summary>
		public Style(DocumentManager documentManager) {
			this.documentManager = documentManager;
			CreateInnerStyles();
			SubscribeInnerStylesEvents();
		}
		#region Properties
		public override DocumentManager DocumentManager { get { return documentManager; } }
		public bool Deleted { get { return deleted; } set { deleted = value; } }
		public TableStyle TableStyle { get { return tableStyle; } }
		#endregion
		/// <summary>
		/// Base sub-styles are created first, then the table sub-style, which
		/// SubscribeInnerStylesEvents and the update methods expect to exist.
		/// </summary>
		protected override void CreateInnerStyles() {
			base.CreateInnerStyles();
			this.tableStyle = new TableStyle(this);
		}
		protected override void SubscribeInnerStylesEvents() {
			base.SubscribeInnerStylesEvents();
			this.tableStyle.Changing += OnInnerStyleChanging;
			this.tableStyle.Changed += OnInnerStyleChanged;
		}
		protected override void BeginInnerStylesUpdate() {
			base.BeginInnerStylesUpdate();
			this.tableStyle.BeginUpdate();
		}
		protected override void EndInnerStylesUpdate() {
			base.EndInnerStylesUpdate();
			this.tableStyle.EndUpdate();
		}
		#region RaiseEvents
		public event EventHandler Changing { add { onChanging += value; } remove { onChanging -= value; } }
		public event EventHandler Changed { add { onChanged += value; } remove { onChanged -= value; } }
		protected override void RaiseOnChanging() {
			if (onChanging != null)
				onChanging(this, EventArgs.Empty);
		}
		protected override void RaiseOnChanged() {
			if (onChanged != null)
				onChanged(this, EventArgs.Empty);
		}
		#endregion
	}
	#endregion
	#region StyleCollection
	/// <summary>
	/// Index-addressed style list whose entry 0 is the default style. Entries are never removed by
	/// Remove; they are only flagged Deleted, so stored indices stay valid. Every inserted style
	/// has its events wired to the document history.
	/// </summary>
	public class StyleCollection : CollectionBase {
		#region Fields
		DocumentManager documentManager;
		#endregion
		/// <summary>
		/// Public lookups of a deleted style return the default style at index 0 instead, so text
		/// that still refers to a removed style falls back to default formatting.
		/// </summary>
		public Style this[int index] { get { Style result = InternalGetStyle(index); if (result.Deleted) result = InternalGetStyle(0); return result; } }
		/// <summary>
		/// Returns the stored style even if it is deleted; history items use this to reach and
		/// restore deleted styles.
		/// </summary>
		internal Style InternalGetStyle(int index) {
			return (Style)InnerList[index];
		}
		public Style DefaultItem { get { return this[0]; } }
		public StyleCollection(DocumentManager mgr)
			: base() {
			this.documentManager = mgr;
			CreateDefaultItem();
		}
		/// <summary>
		/// The default style gets FormattingOptionsIndex 1 for character, paragraph and every
		/// border side from 0 up to but not including BorderSide.MaxValue. Adding it through List
		/// subscribes it to the history, so documentManager.History must already exist when the
		/// constructor runs.
		/// </summary>
		protected void CreateDefaultItem() {
			Style defaultStyle = new Style(documentManager);
			defaultStyle.CharacterStyle.FormattingOptionsIndex = 1;
			defaultStyle.ParagraphStyle.FormattingOptionsIndex = 1;
			int count = (int)BorderSide.MaxValue;
			for (int i = 0; i < count; i++)
				defaultStyle.BorderStyle.Formatting[(BorderSide)i].FormattingOptionsIndex = 1;
			List.Add(defaultStyle);
		}
		void SubscribeStyleEvents(Style style) {
			style.Changing += documentManager.History.OnStyleChanging;
			style.Changed += documentManager.History.OnStyleChanged;
		}
		void UnsubscribeStyleEvents(Style style) {
			style.Changing -= documentManager.History.OnStyleChanging;
			style.Changed -= documentManager.History.OnStyleChanged;
		}
		/// <summary>
		/// Styles are removed one at a time through List so that OnRemoveComplete unsubscribes each
		/// one from the history before the list is cleared.
		/// </summary>
		protected override void OnClear() {
			while (Count > 0)
				List.RemoveAt(0);
			base.OnClear();
		}
		/// <summary>
		/// Recreates the default item after a clear, so the collection is never left empty and
		/// index 0 stays valid.
		/// </summary>
		protected override void OnClearComplete() {
			base.OnClearComplete();
			CreateDefaultItem();
		}
		protected override void OnInsertComplete(int index, object value) {
			Style style = (Style)value;
			SubscribeStyleEvents(style);
			base.OnInsertComplete(index, value);
		}
		protected override void OnRemoveComplete(int index, object value) {
			Style style = (Style)value;
			UnsubscribeStyleEvents(style);
			base.OnRemoveComplete(index, value);
		}
		public void CopyTo(Style[] array, int index) {
			((ICollection)this).CopyTo(array, index);
		}
		/// <summary>
		/// Null returns -1. A style already in the list returns its existing index and records no
		/// history. A new style is appended, which subscribes it, and is then reported to the
		/// history.
		/// </summary>
		public int Add(Style style) {
			if (style == null)
				return -1;
			int index = InnerList.IndexOf(style);
			if(index < 0) {
				index = List.Add(style);
				documentManager.History.OnStyleAdded(style);
			}
			return index;
		}
		/// <summary>
		/// Flags the style as deleted instead of removing it, and records history for undo. Index 0
		/// (the default style) and styles not in the list (-1) are ignored by the index &gt; 0
		/// test.
		/// </summary>
		public void Remove(Style style) {
			if (style == null)
				return;
			int index = this.IndexOf(style);
			if (index > 0) {
				style.Deleted = true;
				documentManager.History.OnStyleRemoved(style);
			}
		}
		public int IndexOf(Style style) {
			return List.IndexOf(style);
		}
		public bool Contains(Style item) {
			return List.Contains(item);
		}
		/// <summary>
		/// Goes through List, so the inserted style is subscribed to the history, but unlike Add no
		/// history entry is recorded here.
		/// </summary>
		public void Insert(int index, Style item) {
			List.Insert(index, item);
		}
	}
	#endregion
	#region StyleHistoryItem (abstract class)
	/// <summary>
	/// History entry that refers to its style by index. StyleIndex starts at -1 and must be set
	/// before Undo or Redo. A null manager makes both calls do nothing.
	/// </summary>
	public abstract class StyleHistoryItem : HistoryItem {
		#region Fields
		int styleIndex = -1;
		#endregion
		#region Properties
		public int StyleIndex { get { return styleIndex; } set { styleIndex = value; } }
		#endregion
		protected abstract void Undo(Style style);
		protected abstract void Redo(Style style);
		public override void Undo(DocumentManager mgr) {
			if (mgr == null)
				return;
			// InternalGetStyle is used so that a deleted style is still reached instead of being
			// swapped for the default.
			Style style = mgr.Styles.InternalGetStyle(StyleIndex);
			Undo(style);
		}
		public override void Redo(DocumentManager mgr) {
			if (mgr == null)
				return;
			Style style = mgr.Styles.InternalGetStyle(StyleIndex);
			Redo(style);
		}
	}
	#endregion
	#region AddStyleHistoryItem
	/// <summary>
	/// Undoing an add only marks the style deleted; the entry stays in the collection so redo can
	/// clear the flag.
	/// </summary>
	public class AddStyleHistoryItem : StyleHistoryItem {
		#region Properties
		public override HistoryOperation Operation { get { return HistoryOperation.AddStyle; } }
		#endregion
		protected override void Undo(Style style) {
			style.Deleted = true;
		}
		protected override void Redo(Style style) {
			style.Deleted = false;
		}
	}
	#endregion
	#region RemoveStyleHistoryItem
	/// <summary>
	/// Mirror of AddStyleHistoryItem: removal and its undo only toggle the Deleted flag.
	/// </summary>
	public class RemoveStyleHistoryItem : StyleHistoryItem {
		#region Properties
		public override HistoryOperation Operation { get { return HistoryOperation.RemoveStyle; } }
		#endregion
		protected override void Undo(Style style) {
			style.Deleted = false;
		}
		protected override void Redo(Style style) {
			style.Deleted = true;
		}
	}
	#endregion
	#region ModifyBorderSideHistoryItem (class)
	/// <summary>
	/// Snapshot of one border side's formatting info and options indices. SaveOldInfo is called
	/// before a change and SaveNewInfo after it; Undo and Redo write the matching pair back.
	/// </summary>
	class ModifyBorderSideHistoryItem {
		#region Fields
		int oldFormattingInfoIndex;
		int newFormattingInfoIndex;
		int oldFormattingOptionsIndex;
		int newFormattingOptionsIndex;
		#endregion
		public void SaveOldInfo(BorderSideFormatting formatting) {
			oldFormattingInfoIndex = formatting.FormattingInfoIndex;
			oldFormattingOptionsIndex = formatting.FormattingOptionsIndex;
		}
		public void SaveNewInfo(BorderSideFormatting formatting) {
			newFormattingInfoIndex = formatting.FormattingInfoIndex;
			newFormattingOptionsIndex = formatting.FormattingOptionsIndex;
		}
		public void Undo(BorderSideFormatting formatting) {
			formatting.FormattingInfoIndex = oldFormattingInfoIndex;
			formatting.FormattingOptionsIndex = oldFormattingOptionsIndex;
		}
		public void Redo(BorderSideFormatting formatting) {
			formatting.FormattingInfoIndex = newFormattingInfoIndex;
			formatting.FormattingOptionsIndex = newFormattingOptionsIndex;
		}
	}
	#endregion
	#region ModifyBordersStyleHistoryItem (class)
	/// <summary>
	/// Holds one side snapshot per BorderSide value from 0 up to but not including MaxValue, in the
	/// same order that the methods below index style.Formatting.
	/// </summary>
	class ModifyBordersStyleHistoryItem {
		#region Fields
		ModifyBorderSideHistoryItem[] items;
		#endregion
		public ModifyBordersStyleHistoryItem() {
			int count = (int)BorderSide.MaxValue;
			items = new ModifyBorderSideHistoryItem[count];
			for (int i = 0; i < count; i++)
				items[i] = new ModifyBorderSideHistoryItem();
		}
		public void SaveOldInfo(BorderStyle style) {
			int count = (int)BorderSide.MaxValue;
			for (int i = 0; i < count; i++)
				items[i].SaveOldInfo(style.Formatting[(BorderSide)i]);
		}
		public void SaveNewInfo(BorderStyle style) {
			int count = (int)BorderSide.MaxValue;
			for (int i = 0; i < count; i++)
				items[i].SaveNewInfo(style.Formatting[(BorderSide)i]);
		}
		public void Undo(BorderStyle style) {
			int count = (int)BorderSide.MaxValue;
			for (int i = 0; i < count; i++)
				items[i].Undo(style.Formatting[(BorderSide)i]);
		}
		public void Redo(BorderStyle style) {
			int count = (int)BorderSide.MaxValue;
			for (int i = 0; i < count; i++)
				items[i].Redo(style.Formatting[(BorderSide)i]);
		}
	}
	#endregion
	#region ModifyBaseStyleHistoryItem (class)
	/// <summary>
	/// Before/after snapshot of a style's sub-style indices, covering character and paragraph info
	/// and options, tab info, and every border side. The -1 initial values mean nothing has been
	/// saved yet.
	/// </summary>
	class ModifyBaseStyleHistoryItem {
		#region Fields
		int oldCharacterStyleOptionsIndex = -1;
		int newCharacterStyleOptionsIndex = -1;
		int oldCharacterStyleInfoIndex = -1;
		int newCharacterStyleInfoIndex = -1;
		int oldParagraphStyleOptionsIndex = -1;
		int newParagraphStyleOptionsIndex = -1;
		int oldParagraphStyleInfoIndex = -1;
		int newParagraphStyleInfoIndex = -1;
		/// <summary>
		/// Tab style is tracked only by its info index; no options index is saved for it.
		/// </summary>
		int oldTabStyleInfoIndex = -1;
		int newTabStyleInfoIndex = -1;
		ModifyBordersStyleHistoryItem borderStyleHistoryItem = new ModifyBordersStyleHistoryItem();
		#endregion
		public void SaveOldInfo(StyleBase style) {
			this.oldCharacterStyleInfoIndex = style.CharacterStyle.FormattingInfoIndex;
			this.oldCharacterStyleOptionsIndex = style.CharacterStyle.FormattingOptionsIndex;
			this.oldParagraphStyleInfoIndex = style.ParagraphStyle.FormattingInfoIndex;
			this.oldParagraphStyleOptionsIndex = style.ParagraphStyle.FormattingOptionsIndex;
			this.oldTabStyleInfoIndex = style.TabStyle.FormattingInfoIndex;
			this.borderStyleHistoryItem.SaveOldInfo(style.BorderStyle);
		}
		public void SaveNewInfo(StyleBase style) {
			this.newCharacterStyleInfoIndex = style.CharacterStyle.FormattingInfoIndex;
			this.newCharacterStyleOptionsIndex = style.CharacterStyle.FormattingOptionsIndex;
			this.newParagraphStyleInfoIndex = style.ParagraphStyle.FormattingInfoIndex;
			this.newParagraphStyleOptionsIndex = style.ParagraphStyle.FormattingOptionsIndex;
			this.newTabStyleInfoIndex = style.TabStyle.FormattingInfoIndex;
			this.borderStyleHistoryItem.SaveNewInfo(style.BorderStyle);
		}
		/// <summary>
		/// For character and paragraph styles the options index is restored before the info index;
		/// Redo uses the same order.
		/// </summary>
		public void Undo(StyleBase style) {
			style.CharacterStyle.FormattingOptionsIndex = this.oldCharacterStyleOptionsIndex;
			style.CharacterStyle.FormattingInfoIndex = this.oldCharacterStyleInfoIndex;
			style.ParagraphStyle.FormattingOptionsIndex = this.oldParagraphStyleOptionsIndex;
			style.ParagraphStyle.FormattingInfoIndex = this.oldParagraphStyleInfoIndex;
			style.TabStyle.FormattingInfoIndex = this.oldTabStyleInfoIndex;
			this.borderStyleHistoryItem.Undo(style.BorderStyle);
		}
		public void Redo(StyleBase style) {
			style.CharacterStyle.FormattingOptionsIndex = this.newCharacterStyleOptionsIndex;
			style.CharacterStyle.FormattingInfoIndex = this.newCharacterStyleInfoIndex;
			style.ParagraphStyle.FormattingOptionsIndex = this.newParagraphStyleOptionsIndex;
			style.ParagraphStyle.FormattingInfoIndex = this.newParagraphStyleInfoIndex;
			style.TabStyle.FormattingInfoIndex = this.newTabStyleInfoIndex;
			this.borderStyleHistoryItem.Redo(style.BorderStyle);
		}
	}
	#endregion
	#region ModifyTableStyleHistoryItem (class)
	/// <summary>
	/// Snapshots a table style as one ModifyBaseStyleHistoryItem per table condition, from 0 up to
	/// but not including TableCondition.MaxValue, so each condition's sub-styles are saved and
	/// restored as a whole.
	/// </summary>
	class ModifyTableStyleHistoryItem {
		#region Fields
		ModifyBaseStyleHistoryItem[] items;
		#endregion
		public ModifyTableStyleHistoryItem() {
			int tableConditionCount = (int)TableCondition.MaxValue;
			items = new ModifyBaseStyleHistoryItem[tableConditionCount];
			for (int i = 0; i < tableConditionCount; i++)
				items[i] = new ModifyBaseStyleHistoryItem();
		}
		/// <summary>
		/// Each condition is saved as a StyleBase, so its character, paragraph, tab and border
		/// indices are all captured.
		/// </summary>
		public void SaveOldInfo(TableStyle style) {
			int count = (int)TableCondition.MaxValue;
			for (int i = 0; i < count; i++)
				items[i].SaveOldInfo(style.Conditions[(TableCondition)i]);
		}
		public void SaveNewInfo(TableStyle style) {
			int count = (int)TableCondition.MaxValue;
			for (int i = 0; i < count; i++)
				items[i].SaveNewInfo(style.Conditions[(TableCondition)i]);
		}
		public void Undo(TableStyle style) {
			int count = (int)TableCondition.MaxValue;
			for (int i = 0; i < count; i++)
				items[i].Undo(style.Conditions[(TableCondition)i]);
		}
		public void Redo(TableStyle style) {
			int count = (int)TableCondition.MaxValue;
			for (int i = 0; i < count; i++)
				items[i].Redo(style.Conditions[(TableCondition)i]);
		}
	}
	#endregion
}
