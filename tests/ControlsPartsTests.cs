/*
 * Exercises parts of the control library through their public behavior. It covers nav bar, grid,
 * tree list and vertical grid styles and appearances, the spell checker's event-driven check loop,
 * and print bricks drawn into bitmaps. It also covers the persistence layer's criteria, identity
 * collections, update generation, sessions and collections. Small helpers build shared fixtures: a
 * stub descriptor context for converter lists, a seeded spell checker, a pet store session with
 * one deleted pet, and a vertical grid with a two-cell multi-editor row over three records. No two
 * tests share objects, but within a test the steps must run in order because later asserts read
 * earlier changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using DevExpress.ZenmeRix.Controls.Data.Filtering;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.ZenmeRix.Controls.Xpo;
using DevExpress.ZenmeRix.Controls.Xpo.DB;
using DevExpress.ZenmeRix.Controls.Xpo.DB.Helpers;
using DevExpress.ZenmeRix.Controls.Xpo.Exceptions;
using DevExpress.ZenmeRix.Controls.Xpo.Generators;
using DevExpress.ZenmeRix.Controls.Xpo.Helpers;
using DevExpress.ZenmeRix.Controls.Xpo.Metadata;
using DevExpress.ZenmeRix.Controls.XtraGrid;
using DevExpress.ZenmeRix.Controls.XtraGrid.Columns;
using DevExpress.ZenmeRix.Controls.XtraGrid.Design;
using DevExpress.ZenmeRix.Controls.XtraGrid.Views.Base;
using DevExpress.ZenmeRix.Controls.Utils.Paint;
using DevExpress.ZenmeRix.Controls.XtraEditors.Drawing;
using DevExpress.ZenmeRix.Controls.XtraEditors.Repository;
using DevExpress.ZenmeRix.Controls.XtraEditors.ViewInfo;
using DevExpress.ZenmeRix.Controls.XtraNavBar;
using DevExpress.ZenmeRix.Controls.XtraPrinting;
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Columns;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Printing;
using DevExpress.ZenmeRix.Controls.XtraTreeList.ViewInfo;
using DevExpress.ZenmeRix.Controls.XtraSpellChecker;
using DevExpress.ZenmeRix.Controls.XtraVerticalGrid;
using DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Rows;
using VGridViewInfo = DevExpress.ZenmeRix.Controls.XtraVerticalGrid.ViewInfo;
using Xunit;

namespace ZenmeRix.Tests
{
    // Parts 009-015 and 021 of the control library.
    public class ControlsPartsTests
    {
        /// <summary>
        /// Only Instance carries data; every other member returns null, true or nothing, so the
        /// converters under test see just the instance passed through Names.
        /// </summary>
        sealed class Context : ITypeDescriptorContext
        {
            public object Instance { get; set; }
            public IContainer Container { get { return null; } }
            public PropertyDescriptor PropertyDescriptor { get { return null; } }
            public void OnComponentChanged() { }
            public bool OnComponentChanging() { return true; }
            public object GetService(Type serviceType) { return null; }
        }

        /// <summary>
        /// Returns the converter's standard values as strings in the order the converter yields
        /// them; the tests expect the two fixed entries first and then the style names.
        /// </summary>
        static string[] Names(TypeConverter converter, object instance)
        {
            return converter.GetStandardValues(new Context { Instance = instance }).Cast<object>().Select(o => o.ToString()).ToArray();
        }

        // 011: element styles by name; the designer list offers the user's styles.
        [Fact]
        public void NavBarStylesResolveByNameAndFallBackToTheElementsOwn()
        {
            // A bare nav bar and a styles info bound to it; adding a style to the bar's Styles
            // creates the user style named Style1.
            NavBarControl bar = new NavBarControl();
            NavBarStylesInfo info = new NavBarStylesInfo(bar);
            ViewStyle user = bar.Styles.Add();
            // Assigning a user style stores its name under the Item key; assigning null below
            // restores the element's own name, and the getter then resolves that name back to the
            // bar's built-in Item style.
            info.Item = (ViewStyleEx)user;
            Assert.Equal("Style1", bar.ViewStyles["Item"]);
            Assert.Same(user, info.Item);
            info.Item = null;
            Assert.Equal("Item", bar.ViewStyles["Item"]);
            Assert.Same(bar.Styles["Item"], info.Item);
            // The list holds the two fixed entries and the user's Style1; no built-in element
            // style such as Item appears.
            Assert.Equal(new[] { "(New)", "(none)", "Style1" }, Names(new NavBarStylesViewStyleConverter(new NavElement(bar)), bar));
        }

        // 010: levels register, replace and dispose their views, and follow the data's relations.
        [Fact]
        public void GridLevelsRegisterReplaceAndRenestTheirViews()
        {
            GridControl grid = new GridControl();
            GridLevelHashtable levels = grid.LevelDefaults;
            BaseView orders = new BaseView(), items = new BaseView(), parts = new BaseView(), other = new BaseView();
            // Adding a view under a level name attaches it to the grid and lists it in
            // ViewCollection.
            levels.Add("OrderItems", orders);
            Assert.Same(grid, orders.GridControl);
            Assert.Contains(orders, grid.ViewCollection.Cast<BaseView>());
            // Adding under an existing name replaces that level: the old view leaves
            // ViewCollection, and the single level node now holds the new template.
            levels.Add("OrderItems", items);
            Assert.DoesNotContain(orders, grid.ViewCollection.Cast<BaseView>());
            Assert.Same(items, grid.LevelTree.Nodes["OrderItems"].LevelTemplate);
            Assert.Equal(1, grid.LevelTree.Nodes.Count);
            levels.Add("ItemParts", parts);
            Assert.Equal("ItemParts", levels.GetLevelNameByView(parts));
            // A view that was never registered yields an empty string, not null.
            Assert.Equal("", levels.GetLevelNameByView(other));

            BaseView makers = new BaseView();
            levels.Add("PartMakers", makers);

            // The relation names match the level names, so binding nests each registered view
            // under the node of its parent relation: ItemParts ends under OrderItems and
            // PartMakers under ItemParts, while the root still holds one node.
            DataSet ds = new DataSet();
            DataTable o = ds.Tables.Add("Orders"), i = ds.Tables.Add("Items"), p = ds.Tables.Add("Parts"), m = ds.Tables.Add("Makers");
            o.Columns.Add("Id"); i.Columns.Add("Id"); i.Columns.Add("Order"); p.Columns.Add("Item"); p.Columns.Add("Id"); m.Columns.Add("Part");
            ds.Relations.Add("OrderItems", o.Columns[0], i.Columns[1]);
            ds.Relations.Add("ItemParts", i.Columns[0], p.Columns[0]);
            ds.Relations.Add("PartMakers", p.Columns[1], m.Columns[0]);
            grid.DataSource = ds;
            grid.DataMember = "Orders";
            Assert.Equal(1, grid.LevelTree.Nodes.Count);
            GridLevelNode partsNode = grid.LevelTree.Nodes["OrderItems"].Nodes["ItemParts"];
            Assert.Same(parts, partsNode.LevelTemplate);
            Assert.Same(makers, partsNode.Nodes["PartMakers"].LevelTemplate);

            // Clearing the levels removes every view and every level node together.
            levels.Clear();
            Assert.Empty(grid.ViewCollection);
            Assert.Equal(0, grid.LevelTree.Nodes.Count);
        }

        // 010: main-view appearances answer for styles; the designer list reaches the grid from a column.
        [Fact]
        public void GridStylesTakeTheMainViewsAppearancesWhenAsked()
        {
            GridControl grid = new GridControl();
            BaseView view = new BaseView();
            grid.MainView = view;
            ViewStyle row = new ViewStyle("Row", null, "");
            row.CanDelete = true;
            grid.Styles.Add(row);
            // The view's Row appearance is red while the grid's Row style has no color set; the
            // assert after UseMainAppearances shows that the style then reads the view's value.
            AppearanceObject app = new AppearanceObject();
            app.BackColor = Color.Red;
            view.Appearance["Row"] = app;
            // Before the switch, the lookup returns the added style object itself.
            Assert.Same(row, grid.Styles["Row"]);
            grid.UseMainAppearances = true;
            Assert.Equal(Color.Red, grid.Styles["Row"].BackColor);
            // The converter is built from a column of the view, yet it lists the grid's styles.
            Assert.Equal(new[] { "(New)", "(none)", "Row" }, Names(new GridStylesViewStyleConverter(new GridColumn(view)), view));
        }

        /// <summary>
        /// Builds a spell checker whose dictionary holds exactly the given words.
        /// </summary>
        static SpellCheckerBase Checker(params string[] words)
        {
            SpellCheckerBase checker = new SpellCheckerBase();
            checker.Dictionary.AddWords(words);
            return checker;
        }

        // 013: an unknown word is reported with ranked suggestions; the handler's choice runs as a command.
        [Fact]
        public void SpellCheckerReportsUnknownWordsAndAppliesTheChosenCommand()
        {
            SpellCheckerBase checker = Checker("I", "have", "a", "dog", "hive", "hat");
            // With two suggestions at distance 1, hav yields have (one inserted e) and hat (v
            // replaced by t); hive is two edits away (a to i plus an inserted e) and is left out.
            checker.SuggestionCount = 2;
            checker.LevenshteinDistance = 1;
            List<NotInDictionaryWordFoundEventArgs> seen = new List<NotInDictionaryWordFoundEventArgs>();
            // The handler sets Handled and leaves Result as it is, and the check then replaces hav
            // with the first suggestion, have.
            checker.NotInDictionaryWordFound += (s, e) => { seen.Add(e); e.Handled = true; };
            Assert.Equal("I have a dog", checker.Check("I hav a dog"));
            Assert.Single(seen);
            Assert.Equal(new[] { "have", "hat" }, seen[0].Suggestions.Cast<SuggestionBase>().Select(x => x.Suggestion).ToArray());
            Assert.Equal(2, seen[0].StartPosition.ActualIntValue);
            Assert.Equal(5, seen[0].FinishPosition.ActualIntValue);

            // Unhandled: the text stays as it is.
            Assert.Equal("I hav", Checker("I").Check("I hav"));
            // Upper-case words are skipped unless the option says otherwise.
            SpellCheckerBase strict = Checker("a");
            int count = 0;
            strict.NotInDictionaryWordFound += (s, e) => count++;
            // NASA is all upper case, so by default it raises no event; switching
            // IgnoreUpperCaseWords to False makes the same check raise one.
            strict.Check("a NASA");
            Assert.Equal(0, count);
            strict.OptionsSpelling.IgnoreUpperCaseWords = DefaultBoolean.False;
            strict.Check("a NASA");
            Assert.Equal(1, count);
        }

        /// <summary>
        /// Checks the text against the words the, cat and dog. Each event is answered with the next
        /// operation from answers, and the last one repeats once they run out. Returns the checked
        /// text, a bar and the number of events raised.
        /// </summary>
        static string Run(string text, params SpellCheckOperation[] answers)
        {
            SpellCheckerBase checker = Checker("the", "cat", "dog");
            int n = 0;
            // Math.Min pins the index at the last answer, so a single operation answers every
            // event.
            checker.NotInDictionaryWordFound += (s, e) => { e.Result = answers[Math.Min(n++, answers.Length - 1)]; e.Handled = true; };
            return checker.Check(text) + "|" + n;
        }

        // 013: each operation maps to its text operation.
        [Fact]
        public void SpellCheckerOperationsChangeIgnoreAddDeleteUndoAndCancel()
        {
            // ChangeAll fixes both teh with one event and IgnoreAll passes the second xq with one
            // event. Ignore and Delete are asked per occurrence, hence 2; Delete removes the words
            // and leaves their spaces. Cancel stops after the first event with the text untouched.
            Assert.Equal("the cat the dog|1", Run("teh cat teh dog", SpellCheckOperation.ChangeAll));
            Assert.Equal("xq cat xq|1", Run("xq cat xq", SpellCheckOperation.IgnoreAll));
            Assert.Equal("xq cat xq|2", Run("xq cat xq", SpellCheckOperation.Ignore));
            Assert.Equal(" cat |2", Run("xq cat xq", SpellCheckOperation.Delete));
            Assert.Equal("xq cat xq|1", Run("xq cat xq", SpellCheckOperation.Cancel));
            // Change "teh", then undo it at "dgo": "teh" is checked again and ignored.
            Assert.Equal("teh cat dgo|4", Run("teh cat dgo", SpellCheckOperation.Change, SpellCheckOperation.Undo, SpellCheckOperation.Ignore, SpellCheckOperation.Ignore));
            SpellCheckerBase checker = Checker("cat");
            checker.NotInDictionaryWordFound += (s, e) => { e.Result = SpellCheckOperation.AddToDictionary; e.Handled = true; };
            // After AddToDictionary the word typed as zork is found when looked up as Zork.
            checker.Check("zork cat");
            Assert.True(checker.Dictionary.Contains("Zork"));
            // A command reports the operation it stands for; a null argument is enough to build
            // one.
            SpellCheckerCommand command = new SpellCheckerChangeAllCommand(null);
            Assert.Equal(SpellCheckOperation.ChangeAll, command.Operation);
        }
    
        /// <summary>
        /// Clears a bitmap to white and draws the brick into a rectangle one pixel smaller than the
        /// bitmap, so pixel reads show what the brick painted over white.
        /// </summary>
        static Bitmap Draw(IBrick brick, int width, int height)
        {
            Bitmap bmp = new Bitmap(width, height);
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.Clear(Color.White);
                brick.Draw(g, new RectangleF(0, 0, width - 1, height - 1));
            }
            return bmp;
        }

        /// <summary>
        /// An appearance with only a back color, used as the fill for bricks and cells.
        /// </summary>
        static AppearanceObject Back(Color color)
        {
            AppearanceObject app = new AppearanceObject();
            app.BackColor = color;
            return app;
        }

        // 014: the print bricks fill, border, indent and draw buttons and images into a Graphics.
        [Fact]
        public void TreePrintBricksDrawTheirPieces()
        {
            // With empty text, the centre pixel shows the red fill.
            Assert.Equal(Color.Red.ToArgb(), Draw(new TextBrick(Back(Color.Red), "", null), 20, 10).GetPixel(10, 5).ToArgb());
            // With these flags row 0 is blue and the left edge of the middle row stays red, so the
            // blue line is drawn at the top and not at the left.
            Bitmap line = Draw(new LineTextBrick(Back(Color.Red), true, false, "", Brushes.Blue), 20, 10);
            Assert.Equal(Color.Blue.ToArgb(), line.GetPixel(10, 0).ToArgb());
            Assert.Equal(Color.Red.ToArgb(), line.GetPixel(0, 5).ToArgb());
            // Two levels are drawn in green: Line runs the full height, so (10,18) is green, while
            // Last turns at mid-height, so (30,18) below it stays white and (35,10) on its arm is
            // green.
            Bitmap tree = Draw(new TreeBrick(new TreePainter(), new ArrayList { TreeLineKind.Line, TreeLineKind.Last }, null, Brushes.Green), 41, 21);
            Assert.Equal(Color.Green.ToArgb(), tree.GetPixel(10, 18).ToArgb());
            Assert.Equal(Color.White.ToArgb(), tree.GetPixel(30, 18).ToArgb());
            Assert.Equal(Color.Green.ToArgb(), tree.GetPixel(35, 10).ToArgb());
            TreeListNode node = new TreeListNode();
            Bitmap collapsed = Draw(new ButtonBrick(new TreePainter(), node, false), 21, 21);
            Bitmap expanded = Draw(new ButtonBrick(new TreePainter(), node, true), 21, 21);
            // Collapsed and expanded buttons for the same node must differ, but only in a few
            // pixels; the range 2 to 6 avoids pinning the exact glyph.
            int differ = 0;
            for (int x = 0; x < 21; x++)
                for (int y = 0; y < 21; y++)
                    if (collapsed.GetPixel(x, y) != expanded.GetPixel(x, y)) differ++;
            Assert.InRange(differ, 2, 6);
            Bitmap select = new Bitmap(4, 4);
            using (Graphics g = Graphics.FromImage(select)) g.Clear(Color.Lime);
            // The 4x4 lime image sits at the left edge, centred in 11 rows, so row 5 is lime and
            // row 1 above it is white.
            Bitmap images = Draw(new ImagesBrick(select, null, Brushes.Black), 20, 11);
            Assert.Equal(Color.Lime.ToArgb(), images.GetPixel(1, 5).ToArgb());
            Assert.Equal(Color.White.ToArgb(), images.GetPixel(1, 1).ToArgb());
        }

        /// <summary>
        /// Records three facts while the content is drawn: the tree list's printing cell, the
        /// printer's flag, and whether the paint object is the print one. The test compares these
        /// with the state after drawing.
        /// </summary>
        sealed class ProbePainter : BaseEditPainter
        {
            public object Cell; public bool Printing, PrintPaint;
            public TreeListPrinter Printer;
            protected override void DrawContent(ControlGraphicsInfoArgs info)
            {
                Cell = TreeList.PrintingCell;
                Printing = Printer.IsPrinting;
                PrintPaint = info.Cache.Paint is XPrintPaint;
                base.DrawContent(info);
            }
        }

        // 014: a cell prints through its editor painter in print mode, which ends after the draw.
        [Fact]
        public void CellBrickPaintsThroughTheEditorInPrintMode()
        {
            // Grid lines are off, so only the cell's own drawing reaches the bitmap.
            TreeListPrinter printer = new TreeListPrinter(new TreeListOptionsPrint { PrintHorzLines = false, PrintVertLines = false });
            CellInfo cell = new CellInfo(new ColumnInfo(new TreeListColumn(new TreeList())), new BaseEditViewInfo(new RepositoryItemTextEdit()));
            cell.PaintAppearance = Back(Color.Red);
            ProbePainter painter = new ProbePainter { Printer = printer };
            // The brick takes its bounds in document units, so the 30-pixel side is converted to
            // that unit before drawing.
            float size = GraphicsUnitConverter.Convert(30, GraphicsUnit.Pixel, GraphicsUnit.Document);
            Bitmap bmp = new Bitmap(30, 30);
            using (Graphics g = Graphics.FromImage(bmp))
                ((IBrick)printer.CreateCellBrick(cell, painter, Brushes.Black)).Draw(g, new RectangleF(0, 0, size, size));
            // During the draw the cell was the printing cell and print mode was on; afterwards
            // both are reset, so print mode spans only the draw.
            Assert.Same(cell, painter.Cell);
            Assert.True(painter.Printing && painter.PrintPaint);
            Assert.Null(TreeList.PrintingCell);
            Assert.False(printer.IsPrinting);
            // The cell's paint appearance is handed to its editor view info, and that red fill is
            // what shows at the bitmap centre.
            Assert.Same(cell.PaintAppearance, cell.EditorViewInfo.PaintAppearance);
            Assert.Equal(Color.Red.ToArgb(), bmp.GetPixel(15, 15).ToArgb());
        }

        /// <summary>
        /// Counts view-style notifications instead of acting on them, so the test can see each one.
        /// </summary>
        sealed class CountingTreeList : TreeList
        {
            public int Changes;
            protected override void OnViewStyleValueChanged(object value) { Changes++; }
        }

        // 014: view-style changes reach the tree list; typed styles resolve by name; old styles become appearances.
        [Fact]
        public void TreeListStylesNotifyResolveAndConvert()
        {
            CountingTreeList tree = new CountingTreeList();
            ViewStyle user = tree.Styles.Add();
            tree.StylesInfo.EvenRow = user;
            tree.ViewStyles["EvenRow"] = "Style1";
            Assert.Equal(1, tree.Changes);
            // One notification has been counted so far; AddReplace with the same name adds a
            // second, so writing an equal value still notifies.
            tree.ViewStyles.AddReplace("EvenRow", "Style1");
            Assert.Equal(2, tree.Changes);
            Assert.Same(user, tree.StylesInfo.EvenRow);
            // OddRow was never set, so it resolves to the tree's built-in style of that name.
            Assert.Same(tree.Styles["OddRow"], tree.StylesInfo.OddRow);

            ViewStyle red = new ViewStyle("Row", null, "");
            red.BackColor = Color.Red;
            red.ForeColor = Color.Green;
            // Only UseBackColor is set, so the converted Row appearance takes the red back color,
            // drops the green fore color and falls back to the window text color.
            red.Options = StyleOptions.UseBackColor;
            ViewStyleHashtable styles = new ViewStyleHashtable();
            styles.Add(red);
            ViewStyle row2 = new ViewStyle("EvenRow", null, "");
            row2.BackColor = Color.Red;
            // The target already holds a blue EvenRow appearance, and this red EvenRow style does
            // not replace it during conversion.
            styles.Add(row2);
            TreeListBaseAppearanceCollection apps = new TreeListBaseAppearanceCollection();
            AppearanceObject even = new AppearanceObject(null, null, "EvenRow");
            even.BackColor = Color.Blue;
            apps.Add(even);
            AppearanceConverter.ConvertAppearances(styles, apps);
            AppearanceObject row = apps.GetAppearance("Row");
            Assert.Equal(Color.Red, row.GetBackColor());
            Assert.Equal(SystemColors.WindowText, row.GetForeColor());
            Assert.Equal(Color.Blue, apps.GetAppearance("EvenRow").BackColor);
        }
    
        // 009: the key values a criteria pins on a table, and the column pairs joining two nodes.
        [Fact]
        public void XpoKeyFinderAndJoinReferences()
        {
            DataTable table = new DataTable();
            table.Columns.Add("Id", typeof(int));
            table.Columns.Add("Name");
            table.PrimaryKey = new[] { table.Columns[0] };
            KeyFinder finder = new KeyFinder(table);
            // Three key forms sit under Or: property equals value, value equals property in
            // reverse, and In with a null among its values. The null is dropped, giving 1, 2, 3,
            // 4.
            CriteriaOperator keys = new GroupOperator(GroupOperatorType.Or, new BinaryOperator("Id", 1), new OperandValue(2) == new OperandProperty("Id"),
                new InOperator("Id", new object[] { 3, null, 4 }));
            Assert.Equal(new object[] { 1, 2, 3, 4 }, finder.Find(keys).Cast<object>().ToArray());
            // An Or with a branch on a non-key column cannot pin keys, so the result is null;
            // under And the key branch alone is enough, giving 1; a null criteria also yields
            // null.
            Assert.Null(finder.Find(CriteriaOperator.Or(new BinaryOperator("Id", 1), new BinaryOperator("Name", "x"))));
            Assert.Equal(new object[] { 1 }, finder.Find(CriteriaOperator.And(new BinaryOperator("Id", 1), new BinaryOperator("Name", "x"))).Cast<object>().ToArray());
            Assert.Null(finder.Find(null));

            JoinNode parent = new JoinNode("Orders", "N0", null);
            // Only property-to-property equalities between the two nodes at the top level of the
            // And become pairs; the constant comparison and the Or branch yield none. The Region
            // pair is written sub-node first but is reported parent column first.
            JoinNode sub = new JoinNode("Items", "N1", CriteriaOperator.And(new QueryOperand("Oid", "N0") == new QueryOperand("Order", "N1"),
                new QueryOperand("Kind", "N1") == new OperandValue(5),
                new QueryOperand("Region", "N1") == new QueryOperand("Region", "N0"),
                CriteriaOperator.Or(new QueryOperand("A", "N0") == new QueryOperand("A", "N1"), new QueryOperand("B", "N1").IsNull())));
            ReferenceElement[] refs = ReferenceColumnsFinder.FindJoinReferences(sub, parent);
            Assert.Equal(new[] { "N0.{Oid}=N1.{Order}", "N0.{Region}=N1.{Region}" }, refs.Select(r => r.NodeColumn + "=" + r.SubNodeColumn).ToArray());
        }

        /// <summary>
        /// Equality goes by Oid, and all new instances start at 0, so they are equal to each other;
        /// that lets the identity collections show they compare by reference.
        /// </summary>
        class Animal : XPBaseObject
        {
            public int Oid { get; set; }
            public override bool Equals(object obj) { return obj is Animal && ((Animal)obj).Oid == Oid; }
            public override int GetHashCode() { return Oid; }
        }
        class Dog : Animal { }
        class Puppy : Dog { }

        // 009: identity collections keep equal but distinct objects apart, also past the indexed size.
        [Fact]
        public void XpoIdentityCollectionsGoByReference()
        {
            ObjectSet set = new ObjectSet();
            Animal a = new Animal(), b = new Animal();
            set.Add(a); set.Add(b); set.Add(a);
            // a and b are equal by Equals yet both are kept, and adding a again changes nothing.
            Assert.Equal(2, set.Count);
            ObjectList list = new ObjectList();
            Animal[] items = Enumerable.Range(0, 200).Select(i => new Animal()).ToArray();
            foreach (Animal x in items) list.Add(x);
            Assert.Equal(150, list.IndexOf(items[150]));
            list.RemoveAt(5);
            // Removing index 5 shifts items[150] down to 149, inserting b at the front moves it
            // back to 150, and the removed items[5] is no longer found.
            Assert.Equal(149, list.IndexOf(items[150]));
            list.Insert(0, b);
            Assert.Equal(150, list.IndexOf(items[150]));
            Assert.Equal(0, list.IndexOf(b));
            Assert.Equal(-1, list.IndexOf(items[5]));
            // GetRange takes a start index and a count: start 1 and count 2 give the second and
            // third items.
            Assert.Equal(new object[] { items[1], items[2] }, GetRangeHelper.GetRange((IList)items, 1, 2).ToArray());
        }

        // 009: criteria holders, parameter reuse, collection criteria patching and the exceptions' messages.
        [Fact]
        public void XpoCriteriaHoldersParametersAndPatches()
        {
            // The shared True holder is settled and needs no post-processing; 1 = 2 reports false,
            // and a null operand reports a null value.
            Assert.True(ExpandedCriteriaHolder.True.IsTrue && !ExpandedCriteriaHolder.True.RequiresPostProcessing);
            Assert.True(new ExpandedCriteriaHolder(new OperandValue(1) == new OperandValue(2)).IsFalse);
            Assert.False(new ExpandedCriteriaHolder(new OperandValue(1) == new OperandValue(3)).IsFalse);
            Assert.True(new ExpandedCriteriaHolder(new OperandValue(null)).IsNullValue);
            Assert.True(ExpandedCriteriaHolder.Indeterminate(new OperandProperty(null)).RequiresPostProcessing);

            XPDictionary dictionary = new XPDictionary();
            BatchWideDataHolder batch = new BatchWideDataHolder(dictionary);
            // Parameters are tagged in order of first request: 5 gets tag 0 and 7 gets tag 1, and
            // asking for 5 again returns the same object. A persistent object becomes its key, 42,
            // and null is not turned into a parameter.
            OperandValue five = batch.GetParameter(5);
            Assert.Equal(1, ((ParameterValue)batch.GetParameter(7)).Tag);
            Assert.Same(five, batch.GetParameter(5));
            Assert.Equal(0, ((ParameterValue)five).Tag);
            Assert.Equal(42, batch.GetParameter(new Animal { Oid = 42 }).Value);
            Assert.IsNotType<ParameterValue>(batch.GetParameter(null));

            Session session = new Session(dictionary);
            XPClassInfo animal = dictionary.GetClassInfo(typeof(Animal)), dog = dictionary.GetClassInfo(typeof(Dog)), puppy = dictionary.GetClassInfo(typeof(Puppy));
            animal.IsGCRecordObject = dog.IsGCRecordObject = true;
            dog.TableMapType = puppy.TableMapType = MapInheritanceType.ParentTable;
            foreach (XPClassInfo ci in new[] { animal, dog, puppy }) session.TypesManager.Register(ci);
            CollectionCriteriaPatcher patcher = new CollectionCriteriaPatcher(false, session.TypesManager);
            // Animal and Dog are GC-record classes, so they get IsNull([GCRecord]). Dog and Puppy
            // share the parent's table, so they also get an ObjectType filter: Dog lists itself
            // and its descendant Puppy, while Puppy, with no descendants and no GC record, gets a
            // single equality.
            Assert.Equal("(IsNull([GCRecord]) And [Name] Equal 'x')", patcher.PatchCriteria(animal, new BinaryOperator("Name", "x")).ToString());
            // The type prefix is stripped so the expected strings can use the plain type names.
            Assert.Equal("([ObjectType] In(" + typeof(Dog).FullName + ", " + typeof(Puppy).FullName + ") And IsNull([GCRecord]))", patcher.PatchCriteria(dog, null).ToString().Replace("XPObjectType#", ""));
            Assert.Equal("[ObjectType] Equal " + typeof(Puppy).FullName, patcher.PatchCriteria(puppy, null).ToString().Replace("XPObjectType#", ""));
            Session other = new Session(dictionary);
            // Cloning for another session swaps in that session's types manager.
            Assert.Same(other.TypesManager, CollectionCriteriaPatcher.CloneToAnotherSession(patcher, other).TypesPatchManager);

            Assert.Equal("The classes '" + typeof(Animal).FullName + "' and '" + typeof(Dog).FullName + "' are mapped to the same table.", new SameTableNameException(animal, dog).Message);
            // Round-trips the exception through binary serialization to check that its type name
            // survives.
            var formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            var stream = new System.IO.MemoryStream();
            formatter.Serialize(stream, new CannotLoadInvalidTypeException("T"));
            stream.Position = 0;
            Assert.Equal("T", ((CannotLoadInvalidTypeException)formatter.Deserialize(stream)).TypeName);
        }
    
        class Span
        {
            public int From { get; set; }
            public int To { get; set; }
        }

        /// <summary>
        /// Builds a 400 by 100 grid over three Span records with one multi-editor row of two cells,
        /// From at width 100 and To at width 300. LayoutChanged computes the view info the tests
        /// read.
        /// </summary>
        static VGridControlBase SpanGrid(out MultiEditorRow row)
        {
            VGridControlBase grid = new VGridControlBase();
            grid.Bounds = new Rectangle(0, 0, 400, 100);
            grid.DataSource = new[] { new Span { From = 1, To = 2 }, new Span { From = 3, To = 4 }, new Span { From = 5, To = 6 } };
            row = new MultiEditorRow();
            row.PropertiesCollection.Add(new MultiEditorRowProperties { FieldName = "From", Caption = "From", CellWidth = 100 });
            row.PropertiesCollection.Add(new MultiEditorRowProperties { FieldName = "To", Caption = "To and beyond", CellWidth = 300 });
            grid.Rows.Add(row);
            grid.LayoutChanged();
            return grid;
        }

        // 015: a multi-editor row shares its header and each record's value among its cells, with a
        // 1-pixel separator between them that hit testing widens to 4 pixels.
        [Fact]
        public void VerticalGridMultiEditorRowLaysOutCellsAndHitsSeparators()
        {
            MultiEditorRow row;
            VGridControlBase grid = SpanGrid(out row);
            var vi = (VGridViewInfo.MultiEditorRowViewInfo)grid.ViewInfo.RowsViewInfo[0];
            var captions = vi.HeaderInfo.CaptionsInfo.Cast<VGridViewInfo.RowCaptionInfo>().ToArray();
            // Header captions are 49 and 50 wide, which with a 1-pixel separator make a 100-pixel
            // header.
            Assert.Equal(new[] { 49, 50 }, captions.Select(c => c.CaptionRect.Width).ToArray());
            Assert.Equal(2, grid.ViewInfo.VisibleValuesCount);
            // Values are listed record by record and cell by cell (record 0 From, record 0 To,
            // record 1 From, record 1 To); widths 24 and 75 keep close to the 100:300 ratio of
            // CellWidth.
            Assert.Equal(new[] { 24, 75, 24, 75 }, vi.ValuesInfo.Select(v => v.Bounds.Width).ToArray());
            Assert.Equal(new object[] { 1, 2, 3, 4 }, vi.ValuesInfo.Select(v => v.EditorViewInfo.EditValue).ToArray());
            int y = vi.RowRect.Y + 2;

            // x 48 lies in the widened zone around the header separator and reports the caption to
            // its left; x 46 is just outside that zone and is a header cell.
            VGridHitTest ht = grid.CalcHitInfo(new Point(48, y));
            Assert.Equal(HitInfoTypeEnum.MultiEditorCellSeparator, ht.HitInfoType);
            Assert.Same(captions[0], ht.CaptionInfo);
            Assert.Equal(HitInfoTypeEnum.HeaderCell, grid.CalcHitInfo(new Point(46, y)).HitInfoType);
            // x 227 hits the separator inside the second record's values and reports the left
            // cell, index 0, of record 1; x 250 falls inside that record's To cell.
            ht = grid.CalcHitInfo(new Point(227, y));
            Assert.Equal(HitInfoTypeEnum.MultiEditorCellSeparator, ht.HitInfoType);
            Assert.Equal(1, ht.ValueInfo.RecordIndex);
            Assert.Equal(0, ht.ValueInfo.RowCellIndex);
            ht = grid.CalcHitInfo(new Point(250, y));
            Assert.Equal(HitInfoTypeEnum.ValueCell, ht.HitInfoType);
            Assert.Equal(1, ht.ValueInfo.RowCellIndex);

            // scrolled by one record, the line between header and values still comes first
            grid.LeftVisibleRecord = 1;
            grid.LayoutChanged();
            vi = (VGridViewInfo.MultiEditorRowViewInfo)grid.ViewInfo.RowsViewInfo[0];
            Assert.Equal(new object[] { 3, 4, 5, 6 }, vi.ValuesInfo.Select(v => v.EditorViewInfo.EditValue).ToArray());
            // Each record takes 24 + 1 + 75 pixels plus its 1-pixel line, so after the 100-pixel
            // header the lines fall at 100, 201 and 302.
            Assert.Equal(new[] { 100, 201, 302 }, vi.LinesInfo.Cast<Rectangle>().Select(r => r.X).ToArray());
        }

        // 015: best fit widens the header to the captions and stores each cell's width back; a
        // string separator takes its text's width.
        [Fact]
        public void VerticalGridBestFitSavesCaptionWidths()
        {
            MultiEditorRow row;
            VGridControlBase grid = SpanGrid(out row);
            // A string separator replaces the 1-pixel line with its text's width, so the gap
            // between captions grows past the 4-pixel hit zone.
            row.SeparatorKind = SeparatorKind.String;
            row.SeparatorString = "..";
            grid.BestFit();
            // The fitting flag reads false again once BestFit returns.
            Assert.False(grid.BestFiting);
            var vi = (VGridViewInfo.MultiEditorRowViewInfo)grid.ViewInfo.RowsViewInfo[0];
            var captions = vi.HeaderInfo.CaptionsInfo.Cast<VGridViewInfo.RowCaptionInfo>().ToArray();
            // Each measured caption width is written back into its properties, the longer To
            // caption gets the wider cell, and the header ends exactly at RowHeaderWidth.
            Assert.Equal(captions.Select(c => c.CaptionRect.Width).ToArray(), new[] { row.PropertiesCollection[0].Width, row.PropertiesCollection[1].Width });
            Assert.True(row.PropertiesCollection[1].Width > row.PropertiesCollection[0].Width);
            int gap = captions[1].CaptionRect.Left - captions[0].CaptionRect.Right;
            Assert.True(gap > 4);
            Assert.Equal(grid.RowHeaderWidth, captions[1].CaptionRect.Right);
            // The middle of the wider string gap still hits as a separator.
            VGridHitTest ht = grid.CalcHitInfo(new Point(captions[0].CaptionRect.Right + gap / 2, vi.RowRect.Y + 2));
            Assert.Equal(HitInfoTypeEnum.MultiEditorCellSeparator, ht.HitInfoType);
        }

        // 015: value cells combine their appearances (read-only, focused, disabled); the resource
        // cache builds line brushes and sizes once per update; tooltips tell cells apart; old row
        // styles move into the rows' appearances.
        [Fact]
        public void VerticalGridAppearancesResourcesTooltipsAndStyles()
        {
            MultiEditorRow row;
            VGridControlBase grid = SpanGrid(out row);
            grid.Appearance.RecordValue.BackColor = Color.White;
            grid.Appearance.ReadOnlyRecordValue.BackColor = Color.Gray;
            grid.Appearance.FocusedRecord.BackColor = Color.Navy;
            grid.Appearance.DisabledRecordValue.ForeColor = Color.Silver;
            row.PropertiesCollection[1].ReadOnly = true;
            grid.FocusedRow = row;
            grid.FocusedRecord = 1;
            grid.Appearance.HorzLine.BackColor = Color.Red;
            grid.Appearance.HorzLine.BackColor2 = Color.Blue;
            grid.Appearance.VertLine.BackColor = Color.Green;
            grid.ImageList = new System.Windows.Forms.ImageList { ImageSize = new Size(20, 20) };
            grid.OptionsView.ShowHorzLines = false;
            grid.LayoutChanged();
            var vi = (VGridViewInfo.MultiEditorRowViewInfo)grid.ViewInfo.RowsViewInfo[0];
            // Record 0 shows plain white, with gray for its read-only To cell. Record 1 is
            // focused, so its From cell is navy, but its read-only To cell stays gray: read-only
            // wins over focus.
            Assert.Equal(new[] { Color.White, Color.Gray, Color.Navy, Color.Gray }, vi.ValuesInfo.Select(v => v.Style.BackColor).ToArray());

            VGridViewInfo.VGridResourceCache rc = grid.ViewInfo.RC;
            // Two colors on the horizontal line give a hatch brush, while the single vertical line
            // color gives a solid brush.
            Assert.IsType<System.Drawing.Drawing2D.HatchBrush>(rc.RowHorzLineBrush);
            Assert.Equal(Color.Green, ((SolidBrush)rc.RowVertLineBrush).Color);
            // Hidden horizontal lines have zero width.
            Assert.Equal(0, rc.HorzLineWidth);
            Assert.Equal(new Size(20, 20), rc.imageSize);
            Assert.Equal(9, rc.GetExpandCollapseButtonHeight(row));
            row.TreeButtonType = TreeButtonType.ExplorerBarButton;
            Assert.Equal(18, rc.GetExpandCollapseButtonHeight(row));
            Brush brush = rc.RowVertLineBrush;
            // CheckUpdate with nothing changed keeps the cached brush object instead of rebuilding
            // it.
            rc.CheckUpdate(grid);
            Assert.Same(brush, rc.RowVertLineBrush);

            row.Enabled = false;
            grid.LayoutChanged();
            vi = (VGridViewInfo.MultiEditorRowViewInfo)grid.ViewInfo.RowsViewInfo[0];
            // Disabling the row applies the disabled fore color to its cells.
            Assert.Equal(Color.Silver, vi.ValuesInfo[0].Style.ForeColor);

            var tip = new VGridViewInfo.VGridCellToolTipInfo(1, row, "cell");
            // A separate string instance with equal text still gives equal tips and hashes, so
            // comparison goes by text value plus row and record; a different row or record breaks
            // equality.
            var same = new VGridViewInfo.VGridCellToolTipInfo(1, row, new string("cell".ToCharArray()));
            Assert.Equal(tip, same);
            Assert.Equal(tip.GetHashCode(), same.GetHashCode());
            Assert.NotEqual(tip, new VGridViewInfo.VGridCellToolTipInfo(1, new MultiEditorRow(), "cell"));
            Assert.NotEqual(tip, new VGridViewInfo.VGridCellToolTipInfo(2, row, "cell"));

            ViewStyle hot = new ViewStyle("Hot", null, "");
            hot.BackColor = Color.Orange;
            grid.Styles.Add(hot);
            row.StyleName = "Hot";
            MultiEditorRow loose = new MultiEditorRow { StyleName = "Hot" };
            // Conversion reaches only rows in the grid: the added row takes the orange style, and
            // the loose row with the same StyleName stays empty.
            grid.ConvertStylesToAppearances();
            Assert.Equal(Color.Orange, row.Appearance.BackColor);
            Assert.Equal(Color.Empty, loose.Appearance.BackColor);
        }

        class Person : XPBaseObject
        {
            public Person() { }
            public Person(Session session) : base(session) { }
            public int Oid { get; set; }
            public string Name { get; set; }
            /// <summary>
            /// Pets is the collection side of the PersonPets association, and Pet.Owner is its
            /// reference side.
            /// </summary>
            [Association("PersonPets", typeof(Pet)), Aggregated]
            public XPCollection Pets { get { return GetCollection("Pets"); } }
        }
        class Pet : XPBaseObject
        {
            string name;
            public int Oid { get; set; }
            /// <summary>
            /// Only Name raises a change with old and new values, so collection listeners hear of
            /// renames and of nothing else.
            /// </summary>
            public string Name { get { return name; } set { string old = name; name = value; OnChanged("Name", old, value); } }
            public int Age { get; set; }
            [Association("PersonPets")]
            public Person Owner { get; set; }
        }
        /// <summary>
        /// Collects the new value of every change it hears of, in order.
        /// </summary>
        sealed class ChangeLog : IObjectChange
        {
            public List<string> Names = new List<string>();
            public void OnObjectChanged(object sender, ObjectChangeEventArgs e) { Names.Add((string)e.NewValue); }
        }

        /// <summary>
        /// Saves four pets in a fresh session with GC-record deletion on, then deletes Kit (Oid 3),
        /// so queries that skip deleted objects see Rex, bo and Ace.
        /// </summary>
        static Session PetStore(out XPClassInfo pets, out Pet[] all)
        {
            XPDictionary dictionary = new XPDictionary();
            Session session = new Session(dictionary);
            pets = dictionary.GetClassInfo(typeof(Pet));
            pets.IsGCRecordObject = true;
            all = new[] { new Pet { Oid = 1, Name = "Rex", Age = 3 }, new Pet { Oid = 2, Name = "bo", Age = 5 }, new Pet { Oid = 3, Name = "Kit", Age = 3 }, new Pet { Oid = 4, Name = "Ace", Age = 3 } };
            foreach (Pet p in all) session.Save(p);
            session.Delete(all[2]);
            return session;
        }

        // 009: an update statement writes every given field but the key, as parameters, on the
        // row the key and the caller's criteria pick.
        [Fact]
        public void XpoUpdateStatementsTakeParameters()
        {
            XPDictionary dictionary = new XPDictionary();
            XPClassInfo pet = dictionary.GetClassInfo(typeof(Pet));
            Pet rex = new Pet { Oid = 7, Name = "Rex", Age = 3 };
            var props = new DevExpress.ZenmeRix.Controls.Xpo.Metadata.Helpers.MemberInfoCollection(pet, pet.GetMember("Oid"), pet.GetMember("Name"), pet.GetMember("Age"));
            // The key Oid is left out of the written fields and moves into the condition beside
            // the caller's Age = 3. The shared batch holder tags values in request order: Rex gets
            // p0, 3 gets p1 and the key 7 gets p2; the condition's 3 reuses p1.
            var update = (UpdateStatement)UpdateQueryGenerator.GenerateUpdate(dictionary, new BatchWideDataHolder(dictionary), rex, props, new BinaryOperator("Age", 3)).Single();
            Assert.Equal(1, update.RecordsAffected);
            Assert.Equal("Pet", update.Table.Name);
            Assert.Equal(new[] { "N0.{Name}", "N0.{Age}" }, update.Operands.Select(o => o.ToString()).ToArray());
            Assert.Equal(new object[] { "Rex", 3 }, update.Parameters.Select(p => p.Value).ToArray());
            Assert.All(update.Parameters, p => Assert.IsType<ParameterValue>(p));
            Assert.Equal("(N0.{Oid} Equal @p2=Int32#7 And N0.{Age} Equal @p1=Int32#3)", update.Condition.ToString());
            // Generation leaves the member list as it was, with Oid still in it although Oid is
            // not written.
            Assert.Equal(3, props.Count);
        }

        // 009: a session answers queries from its objects in memory: deleted ones left out, sorted
        // by a chain of columns (strings without case), cut at the top count.
        [Fact]
        public void XpoSessionSortsAndFiltersItsObjects()
        {
            XPClassInfo pets;
            Pet[] all;
            Session session = PetStore(out pets, out all);
            // Deleted Kit is left out. Ages 3, 3 and 5 sort ascending, and the tie at 3 is broken
            // by name descending: Rex before Ace, then bo at 5.
            SortingCollection sorting = new SortingCollection { new SortProperty("Age", SortingDirection.Ascending), new SortProperty("Name", SortingDirection.Descending) };
            Assert.Equal(new[] { "Rex", "Ace", "bo" }, session.GetObjects(pets, null, sorting, 0, false, false).Cast<Pet>().Select(p => p.Name).ToArray());
            sorting = new SortingCollection { new SortProperty("Name", SortingDirection.Ascending) };
            // Compared without case, bo sorts between Ace and Rex, and a top count of 2 cuts after
            // it.
            Assert.Equal(new[] { "Ace", "bo" }, session.GetObjects(pets, null, sorting, 2, false, false).Cast<Pet>().Select(p => p.Name).ToArray());
            // With this flag set, the deleted pet is included, giving all four.
            Assert.Equal(4, session.GetObjects(pets, null, null, 0, true, false).Count);
        }

        // 009: a collection fills from its hint in memory (its criteria and the deleted filter both
        // apply) or from a query, and hears of its objects' changes, strongly or weakly.
        [Fact]
        public void XpoCollectionHelperLoadsAndListens()
        {
            XPClassInfo pets;
            Pet[] all;
            Session session = PetStore(out pets, out all);
            ChangeLog log = new ChangeLog();
            XPCollectionHelper helper = new XPCollectionHelper(log) { Session = session, ObjInfo = pets };
            helper.SetCriteria(new BinaryOperator("Age", 3));
            // The hint holds Rex, bo and Kit; Age 3 keeps Rex and Kit, and Kit is deleted, leaving
            // Rex. A null query from BeginLoad means the hint filled the list.
            helper.HintCollection = all.Take(3).ToArray();
            Assert.Null(helper.BeginLoad(true));
            Assert.Equal(new object[] { all[0] }, helper.ObjList.Cast<object>().ToArray());
            all[0].Name = "Rexy";
            // The rename to Rexy is heard while Rex is in the list; after Remove, the rename back
            // is not logged.
            helper.Remove(all[0]);
            all[0].Name = "Rex";
            Assert.Equal(new[] { "Rexy" }, log.Names);

            session.CacheBehavior = CacheBehavior.Weak;
            helper = new XPCollectionHelper(log) { Session = session, ObjInfo = pets };
            helper.SetCriteria(new BinaryOperator("Age", 3));
            // Without a hint, BeginLoad returns a query, which is run through the session and
            // handed to EndLoad; the result is Rex and Ace, the living pets aged 3.
            ObjectsQuery query = helper.BeginLoad(true);
            helper.EndLoad(session.GetObjects(query));
            Assert.Equal(new object[] { all[0], all[3] }, helper.ObjList.Cast<object>().ToArray());
            all[3].Name = "Ace!";
            Assert.Equal(new[] { "Rexy", "Ace!" }, log.Names);
        }

        // 009: a one-to-many collection sets and clears the children's reference, saves the added
        // ones, and inside a nested unit of work holds copies of the parent's children.
        [Fact]
        public void XpoOneToManyCollectionTracksAndNests()
        {
            XPClassInfo pets;
            Pet[] all;
            Session session = PetStore(out pets, out all);
            Person ann = new Person(session) { Oid = 1, Name = "Ann" };
            session.Save(ann);
            Pet nib = new Pet { Oid = 5, Name = "Nib", Age = 1 };
            // Adding sets each child's Owner and removing clears it. Save stores the new Nib, so
            // the Owner query returns Rex and Nib and not the removed bo.
            ann.Pets.Add(all[0]);
            ann.Pets.Add(all[1]);
            ann.Pets.Add(nib);
            Assert.Same(ann, nib.Owner);
            ann.Pets.Remove(all[1]);
            Assert.Null(all[1].Owner);
            ann.Pets.Save();
            Assert.False(session.IsNewObject(nib));
            Assert.Equal(new[] { "Rex", "Nib" }, session.GetObjects(pets, new BinaryOperator("Owner", ann), null, 0, false, false).Cast<Pet>().Select(p => p.Name).ToArray());

            NestedUnitOfWork nested = new NestedUnitOfWork(session);
            // The nested unit of work hands out a copy of Ann whose Pets are copies too; each maps
            // back to its parent object and is owned by the nested Ann.
            Person nestedAnn = (Person)nested.GetNestedObject(ann);
            Pet[] copies = nestedAnn.Pets.Cast<Pet>().ToArray();
            Assert.Equal(new[] { "Rex", "Nib" }, copies.Select(p => p.Name).ToArray());
            Assert.Same(all[0], nested.GetParentObject(copies[0]));
            Assert.Same(nestedAnn, copies[0].Owner);
        }

        // 009: the hint for a criteria keeps only what changed classes cannot affect; when nothing
        // is left, every stored object is a candidate.
        [Fact]
        public void XpoHintCollectionDropsWhatChangedClassesTouch()
        {
            XPClassInfo pets;
            Pet[] all;
            Session session = PetStore(out pets, out all);
            XPClassInfo persons = session.Dictionary.GetClassInfo(typeof(Person));
            // Rex's owner becomes a new Ann, and rex2 adds a second pet named Rex.
            all[0].Owner = new Person { Name = "Ann" };
            CriteriaOperator annsRex = CriteriaOperator.And(new BinaryOperator("Name", "Rex"), new BinaryOperator("Owner.Name", "Ann"));
            Pet rex2 = new Pet { Oid = 6, Name = "Rex" };
            session.Save(rex2);
            Func<ICollection, object[]> items = c => c.Cast<object>().ToArray();
            // With no changed classes the whole criteria filters the stored objects, giving only
            // Rex. With Person changed, the Owner.Name part is dropped, leaving Name = Rex, which
            // also matches rex2.
            Assert.Equal(new object[] { all[0] }, items(PersistentCriteriaInTransactionHintCriteriaGenerator.GetHintCollection(session, pets, new XPClassInfo[0], annsRex, false)));
            Assert.Equal(new object[] { all[0], rex2 }, items(PersistentCriteriaInTransactionHintCriteriaGenerator.GetHintCollection(session, pets, new[] { persons }, annsRex, false)));
            // Under Or, dropping the Person branch leaves nothing, so every stored pet that is not
            // deleted comes back as a cursor: Rex, bo, Ace and rex2. An always-false criteria
            // yields an empty result.
            ICollection any = PersistentCriteriaInTransactionHintCriteriaGenerator.GetHintCollection(session, pets, new[] { persons }, CriteriaOperator.Or(new BinaryOperator("Name", "Rex"), new BinaryOperator("Owner.Name", "Ann")), false);
            Assert.IsType<XPCursor>(any);
            Assert.Equal(4, any.Count);
            Assert.Empty(PersistentCriteriaInTransactionHintCriteriaGenerator.GetHintCollection(session, pets, new[] { persons }, ExpandedCriteriaHolder.AlwaysFalseCriteria, false));
        }

        // 015: each behavior option is its own bit, so setting one sets no other.
        [Fact]
        public void VerticalGridBehaviorOptionsAreDistinctBits()
        {
            // v & (v - 1) is zero only for powers of two, for example 4 & 3 = 0 while 6 & 5 = 4,
            // so each non-zero value must be a single bit; distinct values rule out two names
            // sharing one bit.
            var flags = Enum.GetValues(typeof(DevExpress.ZenmeRix.Controls.XtraVerticalGrid.BehaviorOptionsFlags)).Cast<int>().Where(v => v != 0).ToArray();
            Assert.All(flags, v => Assert.Equal(0, v & (v - 1)));
            Assert.Equal(flags.Length, flags.Distinct().Count());
        }
    }
}
