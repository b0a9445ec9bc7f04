/*
 * Exercises the rich text document model: styles and their shared formatting caches, undo and redo
 * through the document history, the piece table, RTF import and export, HTML export, row layout
 * and table editing. Most tests build a DocumentManager, either empty or parsed from RTF by
 * Import, change it through styles, hand-built history items or table calls, and then check the
 * model, HTML text captured by Render, or pixels drawn by a brick. Each test makes its own
 * manager, so no state carries between tests. Undo steps are checked in the reverse order of the
 * edits that pushed them.
 */
using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.ZenmeRix.Controls.XtraPrinting;
using DevExpress.ZenmeRix.Controls.XtraPrinting.Export.Web;
using DevExpress.ZenmeRix.Controls.XtraRichTextEdit;
using DevExpress.ZenmeRix.Controls.XtraRichTextEdit.Tables;
using Xunit;
using Style = DevExpress.ZenmeRix.Controls.XtraRichTextEdit.Style;
using Table = DevExpress.ZenmeRix.Controls.XtraRichTextEdit.Table;
using BorderSide = DevExpress.ZenmeRix.Controls.XtraRichTextEdit.BorderSide;

namespace ZenmeRix.Tests
{
    // Part 021: the rich text document model (styles, history, piece table, HTML/RTF, layout).
    public class RichTextTests
    {
        /// <summary>
        /// Shared sample: two fonts, a color table whose entry 1 is red, and two paragraphs, the
        /// first with a bold red run and the second opening with a Courier New run at \fs32, which
        /// is 16pt because RTF font sizes are in half-points.
        /// </summary>
        const string Rtf = @"{\rtf1\ansi\deff0{\fonttbl{\f0 Arial;}{\f1 Courier New;}}{\colortbl;\red255\green0\blue0;}" +
            @"\pard Hello {\b\cf1 bold} world\par {\f1\fs32 Second} line\par}";

        static DocumentManager Import(string rtf)
        {
            DocumentManager dm = new DocumentManager();
            using (RtfImporter importer = new RtfImporter(dm))
                importer.Import(new MemoryStream(Encoding.ASCII.GetBytes(rtf)));
            return dm;
        }

        /// <summary>
        /// Captures a control's markup as a string so tests can search it with Contains.
        /// </summary>
        static string Render(Control control)
        {
            StringWriter text = new StringWriter();
            control.RenderControl(new HtmlTextWriter(text));
            return text.ToString();
        }

        [Fact]
        public void StylesStoreValuesInSharedCachesAndFallBackToTheParent()
        {
            DocumentManager dm = new DocumentManager();
            Style heading = new Style(dm), quote = new Style(dm);
            dm.Styles.Add(heading);
            dm.Styles.Add(quote);
            dm.Styles.DefaultItem.CharacterStyle.FontSize = 14;
            heading.CharacterStyle.FontBold = true;
            // The count is taken after the heading already holds bold, so giving quote the same
            // value must reuse that cache entry and leave the count unchanged.
            int cached = dm.CharacterFormattingInfoCache.Count;
            quote.CharacterStyle.FontBold = true;
            Assert.Equal(cached, dm.CharacterFormattingInfoCache.Count);   // equal values share one entry
            // Heading never sets a size, so the 14 can only come from the default item.
            Assert.Equal(14, heading.CharacterStyle.FontSize);              // from the default style
            Assert.True(heading.CharacterStyle.FontBold);
            // Setting bold on a child style does not write through to the default item.
            Assert.False(dm.Styles.DefaultItem.CharacterStyle.FontBold);

            heading.ParagraphStyle.Alignment = ParagraphAlignment.Center;
            Assert.Equal(ParagraphAlignment.Center, heading.ParagraphStyle.Alignment);
            Assert.Equal(ParagraphAlignment.Left, quote.ParagraphStyle.Alignment);
            // A negative spacing is refused with ArgumentException.
            Assert.Throws<ArgumentException>(() => heading.ParagraphStyle.SpacingAfter = -1);

            heading.BorderStyle[BorderSide.Left].Width = 3;
            Assert.Equal(3, heading.BorderStyle[BorderSide.Left].Width);
            // Only the left side was set; other sides keep width 0.
            Assert.Equal(0, heading.BorderStyle[BorderSide.Top].Width);

            TabFormattingInfo tabs = new TabFormattingInfo();
            tabs.Add(new TabInfo(300, TabAlignmentType.Left));
            dm.Styles.DefaultItem.TabStyle.SetOwnTabs(tabs);
            TabFormattingInfo own = new TabFormattingInfo();
            own.Add(new TabInfo(150, TabAlignmentType.Center));
            heading.TabStyle.SetOwnTabs(own);
            // The effective tabs merge the heading's own center stop at 150 with the default's
            // left stop at 300, ordered by position.
            TabFormattingInfo effective = heading.TabStyle.GetTabs();
            Assert.Equal(2, effective.Count);
            Assert.Equal(150, effective[0].Position);
            Assert.Equal(300, effective[1].Position);
        }

        [Fact]
        public void StyleEditsAreUndoneAndRedoneThroughHistory()
        {
            DocumentManager dm = new DocumentManager();
            Style style = new Style(dm);
            dm.Styles.Add(style);
            style.CharacterStyle.FontBold = true;
            // A single setter on a style is one history step, so one Undo reverts the bold alone.
            dm.History.Undo();
            Assert.False(style.CharacterStyle.FontBold);
            dm.History.Redo();
            Assert.True(style.CharacterStyle.FontBold);

            int changing = 0;
            style.Changing += delegate { changing++; };
            int steps = dm.History.Count;
            // BeginUpdate/EndUpdate group three edits across character, paragraph and
            // table-condition styles into one Changing event and one history step, which the next
            // two asserts check.
            style.BeginUpdate();
            style.CharacterStyle.FontSize = 20;
            style.ParagraphStyle.LeftIndent = 100;
            style.TableStyle.Conditions[TableCondition.FirstRow].CharacterStyle.FontItalic = true;
            style.EndUpdate();
            Assert.Equal(1, changing);
            Assert.Equal(steps + 1, dm.History.Count);
            dm.History.Undo();
            // Undo of the grouped step restores size 10, indent 0 and italic off, while the
            // earlier bold stays because it was its own step.
            Assert.Equal(10, style.CharacterStyle.FontSize);
            Assert.Equal(0, style.ParagraphStyle.LeftIndent);
            Assert.False(style.TableStyle.Conditions[TableCondition.FirstRow].CharacterStyle.FontItalic);
            Assert.True(style.CharacterStyle.FontBold);

            int index = dm.Styles.IndexOf(style);
            dm.Styles.Remove(style);
            // After Remove, the slot at the removed style's index reads as the default item.
            Assert.Same(dm.Styles.DefaultItem, dm.Styles[index]);
            dm.History.Undo();
            // Undo restores the very same instance at its old index.
            Assert.Same(style, dm.Styles[index]);
            Assert.Throws<ArgumentException>(() => style.CharacterStyle.FontSize = 0);
        }

        [Fact]
        public void TextRangeAndParagraphStyleChangesAreUndoable()
        {
            DocumentManager dm = new DocumentManager();
            // AppendText returns the run it created, which later asserts read through.
            TextRange run = dm.PieceTable.AppendText("Hello");
            Style heading = new Style(dm);
            heading.CharacterStyle.FontBold = true;
            int headingIndex = dm.Styles.Add(heading);

            // History items are filled in by hand, added to the history and then applied with
            // Redo, so the following Undo has a step to revert.
            ChangeParagraphStyleHistoryItem change = new ChangeParagraphStyleHistoryItem();
            // The paragraph is addressed by the index of its end range in the piece table.
            change.PieceTableIndex = dm.PieceTable.Paragraphs[0].EndRangeIndex;
            change.OldStyleIndex = 0;
            change.NewStyleIndex = headingIndex;
            dm.History.Add(change);
            change.Redo(dm);
            Assert.True(run.FontBold);                                       // through the paragraph's style
            dm.History.Undo();
            Assert.False(run.FontBold);

            TextRangeChangeForeColorHistoryItem color = new TextRangeChangeForeColorHistoryItem();
            // The color item addresses the run by its index in Ranges.
            color.PieceTableIndex = dm.PieceTable.Ranges.IndexOf(run);
            color.NewValue = Color.Red;
            dm.History.Add(color);
            color.Redo(dm);
            Assert.Equal(Color.Red, run.ForeColor);
            dm.History.Undo();
            // Color.Empty is the run's value with no color of its own.
            Assert.Equal(Color.Empty, run.ForeColor);
        }

        [Fact]
        public void DocumentExportsAsStyledHtmlParagraphs()
        {
            DocumentManager dm = Import(Rtf);
            // Paragraphs are joined with Environment.NewLine; normalizing to \r\n keeps the
            // expectation the same on every platform.
            Assert.Equal("Hello bold world\r\nSecond line", TextManipulatorHelper.GetText(dm.PieceTable).Replace(Environment.NewLine, "\r\n"));
            // The picture is appended after the imported text and is expected in the HTML as a
            // base64 PNG data URI.
            dm.PieceTable.AppendPicture(new Bitmap(4, 3));
            // Formatting goes into the container as CSS classes; controls carry only class names,
            // which GetStyle resolves back to declarations.
            ScriptContainer css = new ScriptContainer();
            WebControl div = new WebControl(HtmlTextWriterTag.Div);
            new HtmlContentExporter(dm, css).Export(div);
            string html = Render(div);
            Assert.Equal(2, div.Controls.Count);                            // the last \par ends the second paragraph
            Assert.Contains(">Hello </span>", html);
            Assert.Contains(">bold</span>", html);
            Assert.Contains("data:image/png;base64,", html);
            // Child 1 of the first paragraph is the span after "Hello ", the bold red run.
            string boldClass = ((WebControl)div.Controls[0].Controls[1]).CssClass;
            Assert.Contains("font-weight:bold", css.GetStyle(boldClass));
            Assert.Contains("color:#FF0000", css.GetStyle(boldClass));
            // The second paragraph's first span comes from \fs32, giving 16pt.
            Assert.Contains("font-size:16pt", css.GetStyle(((WebControl)div.Controls[1].Controls[0]).CssClass));
            // No alignment is given in the sample, so the paragraph's class carries left
            // alignment.
            Assert.Contains("text-align:left", css.GetStyle(((WebControl)div.Controls[0]).CssClass));
        }

        [Fact]
        public void FormattedDocumentGivesTextRtfAndPageBreaks()
        {
            DocumentManager dm = Import(Rtf);
            // Height 0 lets the brick size itself from layout, as the next asserts check.
            RichTextBrick brick = new RichTextBrick(new MemoryStream(Encoding.ASCII.GetBytes(Rtf)), new SizeF(3000, 0));
            Assert.Equal("Hello bold world", brick.Text.Split('\r', '\n')[0]);
            Assert.True(brick.Rect.Height > 0);
            // The RTF for the brick's cell starts with \pard\intbl because it is written as table
            // cell content.
            string rtf = (string)brick.GetRtfViewData(brick.Rect, new RtfExportHelper())[0][BrickViewDataKind.CellRtfContent];
            Assert.StartsWith(@"\pard\intbl\ql", rtf);
            Assert.Contains(@"\b\cf1 bold}", rtf);
            ScriptContainer css = new ScriptContainer();
            // The second rectangle, 300 by 20 px, sets the clip box; at 72/96 it becomes 225pt by
            // 15pt in the stylesheet.
            string clipped = Render(brick.CreateHtmlControl(css, new Rectangle(0, 0, 300, 40), new Rectangle(0, 0, 300, 20)));
            Assert.Contains("position:absolute;left:", clipped);
            Assert.Contains("position:absolute;overflow:hidden;height:15pt;width:225pt", css.GetStyleSheet());

            // a narrow column wraps each word onto its own row; a page bottom inside a row moves to its top
            GraphicsDocumentPrinter printer = new GraphicsDocumentPrinter(dm);
            // A width of 20 units is narrower than any word, so each word gets its own row with
            // its trailing space kept.
            printer.Format(new SizeF(20, 0));
            string[] lines = printer.GetFormattedPlainText().Split(new[] { Environment.NewLine }, StringSplitOptions.None);
            Assert.Equal(new[] { "Hello ", "bold ", "world", "Second ", "line" }, lines);
            Row second = printer.Columns[0].Rows[1];
            // A page bottom one unit inside row 1 is moved up to that row's top; a bottom already
            // on the top stays put.
            Assert.Equal(second.Bounds.Top, RichTextBrickHelper.ValidateRelativePageBottom(second.Bounds.Top + 1, printer.Columns));
            Assert.Equal(second.Bounds.Top, RichTextBrickHelper.ValidateRelativePageBottom(second.Bounds.Top, printer.Columns));
        }

        [Fact]
        public void RtfExportThenImportGivesTheSameDocument()
        {
            DocumentManager dm = Import(@"{\rtf1\ansi{\fonttbl{\f0 Arial;}}\pard\qc\li480\ri240\sb120\sa240\fi-240 Gr\u252?\u223?e {\b caf\'e9}\par\pard\tab x\par}");
            string rtf = new RtfExporter(dm, null).Export();
            Assert.Contains(@"\pard\qc\li480\ri240\sb120\sa240\fi-240{", rtf);
            Assert.Contains(@"\par\pard\ql{", rtf);                          // \pard resets them
            DocumentManager again = Import(rtf);
            Assert.Equal("Gr\u00fc\u00dfe caf\u00e9" + Environment.NewLine + "\tx", TextManipulatorHelper.GetText(again.PieceTable));
            Assert.Equal(2, again.PieceTable.Paragraphs.Count);
            // Exporting the re-imported document must give the exact same RTF, so export and
            // import agree both ways.
            Assert.Equal(rtf, new RtfExporter(again, null).Export());
        }

        [Fact]
        public void ThreeParagraphsWrapAndDrawAlignedAndIndentedInATwoInchColumn()
        {
            string rtf = @"{\rtf1\ansi{\fonttbl{\f0 Arial;}}\pard\qc First paragraph has quite a few words that wrap.\par " +
                @"\pard\li480 Second paragraph also has quite a few words.\par\pard Third paragraph with more words that wrap.\par}";
            // Brick and printer lay out the same RTF at width 600; at the 96/300 scale used below
            // that is 192 px, the right edge in the centering check.
            RichTextBrick brick = new RichTextBrick(new MemoryStream(Encoding.ASCII.GetBytes(rtf)), new SizeF(600, 0));
            GraphicsDocumentPrinter printer = new GraphicsDocumentPrinter(Import(rtf));
            printer.Format(new SizeF(600, 0));
            RowCollection rows = printer.Columns[0].Rows;
            Assert.Equal(6, rows.Count);                                      // two rows per paragraph
            Assert.StartsWith("Second ", printer.GetFormattedPlainText().Split('\n')[2]);
            using(Bitmap bitmap = new Bitmap(250, 150))
            {
                using(Graphics g = Graphics.FromImage(bitmap))
                {
                    g.Clear(Color.White);
                    brick.Draw(new GdiGraphics(g), brick.Rect);
                }
                int[] left = new int[6], right = new int[6];
                for(int r = 0; r < 6; r++)
                {
                    int ink = 0;
                    left[r] = bitmap.Width;
                    // Row bounds are turned into pixel rows by *96/300 with integer truncation,
                    // e.g. a top of 310 gives 99.
                    for(int y = rows[r].Bounds.Top * 96 / 300; y < rows[r].Bounds.Bottom * 96 / 300; y++)
                        for(int x = 0; x < bitmap.Width; x++)
                            if(bitmap.GetPixel(x, y).R < 128)
                            {
                                ink++;
                                left[r] = Math.Min(left[r], x);
                                right[r] = Math.Max(right[r], x);
                            }
                    // Each row must show real ink, so an empty or misplaced drawing fails here.
                    Assert.True(ink > 50, "row " + r);
                }
                Assert.InRange(left[1] - (192 - right[1]), -4, 4);             // centered: as much room on either side
                Assert.True(left[2] >= 32 && left[3] >= 32);                    // \li480 is a third of an inch, 32 px
                Assert.True(left[4] < 4);                                       // \pard: back at the left
            }
        }

        [Fact]
        public void UtilityClassesKeepTheirRules()
        {
            MailMergeFieldInfoCollection fields = new MailMergeFieldInfoCollection();
            MailMergeFieldInfo name = new MailMergeFieldInfo();
            Assert.Equal(0, fields.Add(name));
            // Adding the same instance again returns its existing index and adds nothing.
            Assert.Equal(0, fields.Add(name));
            Assert.Equal(1, fields.Count);

            PrintColumnsController columns = new PrintColumnsController();
            columns.Size = new Size(100, 50);
            // Null asks for the first column; passing a column gives the next one, placed 50 lower
            // by Size's height.
            Column first = columns.GetNextColumn(null);
            Column next = columns.GetNextColumn(first);
            Assert.Equal(new Rectangle(0, 50, 100, 50), next.Bounds);
            Assert.Equal(2, columns.Columns.Count);
        }

        [Fact]
        public void TableEditsRunAsOneUndoableTransaction()
        {
            DocumentManager dm = new DocumentManager();
            TableCore core = new TableCore(dm);
            // Two rows of three cells each.
            core.Rows.Add(new TableRowCore(dm, 3));
            core.Rows.Add(new TableRowCore(dm, 3));
            Table table = new Table(core);
            TableRowCellsRangeCollection ranges = new TableRowCellsRangeCollection();
            ranges.Add(new TableRowCellsRange(core.Rows[1], 0, 2));
            ranges.Add(new TableRowCellsRange(core.Rows[0], 0, 2));
            // After merging, row 0 keeps two cells with the first 1200 wide, and row 1's first
            // cell is marked Continue.
            table.MergeCells(ranges);
            Assert.Equal(2, core.Rows[0].Cells.Count);
            Assert.Equal(1200, core.Rows[0].Cells[0].Width);
            Assert.Equal(TableCellVerticalMerge.Continue, core.Rows[1].Cells[0].VerticalMerge);
            // The new row is inserted between the merged rows, so the old row 1 becomes row 2 and
            // loses its Continue mark.
            table.InsertNewRow(1, 2);                                        // cuts the merge it splits
            Assert.Equal(TableCellVerticalMerge.None, core.Rows[2].Cells[0].VerticalMerge);
            // Each table operation is one history step: the first Undo removes the inserted row
            // and restores Continue, the second splits the merge back into three cells.
            dm.History.Undo();
            Assert.Equal(2, core.Rows.Count);
            Assert.Equal(TableCellVerticalMerge.Continue, core.Rows[1].Cells[0].VerticalMerge);
            dm.History.Undo();
            Assert.Equal(3, core.Rows[1].Cells.Count);
            Assert.Equal(1200, core.Rows[1].Cells[2].Left);

            Paragraph paragraph = dm.PieceTable.Paragraphs[0];
            // Inserting at the end range of the empty first paragraph puts the table range at
            // index 0 and moves the end range to 1.
            new InlineTableInserter(dm.PieceTable, core).Insert(paragraph, paragraph.EndRangeIndex, 0);
            Assert.IsType<InlineTableRange>(dm.PieceTable.Ranges[0]);
            Assert.Equal(1, paragraph.EndRangeIndex);
            dm.History.Undo();
            Assert.Equal(0, paragraph.EndRangeIndex);
        }
    }
}
