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
using Xunit;

namespace ZenmeRix.Tests
{
    // Parts 009-015 and 021 of the control library.
    public class ControlsPartsTests
    {
        sealed class Context : ITypeDescriptorContext
        {
            public object Instance { get; set; }
            public IContainer Container { get { return null; } }
            public PropertyDescriptor PropertyDescriptor { get { return null; } }
            public void OnComponentChanged() { }
            public bool OnComponentChanging() { return true; }
            public object GetService(Type serviceType) { return null; }
        }

        static string[] Names(TypeConverter converter, object instance)
        {
            return converter.GetStandardValues(new Context { Instance = instance }).Cast<object>().Select(o => o.ToString()).ToArray();
        }

        // 011: element styles by name; the designer list offers the user's styles.
        [Fact]
        public void NavBarStylesResolveByNameAndFallBackToTheElementsOwn()
        {
            NavBarControl bar = new NavBarControl();
            NavBarStylesInfo info = new NavBarStylesInfo(bar);
            ViewStyle user = bar.Styles.Add();
            info.Item = (ViewStyleEx)user;
            Assert.Equal("Style1", bar.ViewStyles["Item"]);
            Assert.Same(user, info.Item);
            info.Item = null;
            Assert.Equal("Item", bar.ViewStyles["Item"]);
            Assert.Same(bar.Styles["Item"], info.Item);
            Assert.Equal(new[] { "(New)", "(none)", "Style1" }, Names(new NavBarStylesViewStyleConverter(new NavElement(bar)), bar));
        }

        // 010: levels register, replace and dispose their views, and follow the data's relations.
        [Fact]
        public void GridLevelsRegisterReplaceAndRenestTheirViews()
        {
            GridControl grid = new GridControl();
            GridLevelHashtable levels = grid.LevelDefaults;
            BaseView orders = new BaseView(), items = new BaseView(), parts = new BaseView(), other = new BaseView();
            levels.Add("OrderItems", orders);
            Assert.Same(grid, orders.GridControl);
            Assert.Contains(orders, grid.ViewCollection.Cast<BaseView>());
            levels.Add("OrderItems", items);
            Assert.DoesNotContain(orders, grid.ViewCollection.Cast<BaseView>());
            Assert.Same(items, grid.LevelTree.Nodes["OrderItems"].LevelTemplate);
            Assert.Equal(1, grid.LevelTree.Nodes.Count);
            levels.Add("ItemParts", parts);
            Assert.Equal("ItemParts", levels.GetLevelNameByView(parts));
            Assert.Equal("", levels.GetLevelNameByView(other));

            DataSet ds = new DataSet();
            DataTable o = ds.Tables.Add("Orders"), i = ds.Tables.Add("Items"), p = ds.Tables.Add("Parts");
            o.Columns.Add("Id"); i.Columns.Add("Id"); i.Columns.Add("Order"); p.Columns.Add("Item");
            ds.Relations.Add("OrderItems", o.Columns[0], i.Columns[1]);
            ds.Relations.Add("ItemParts", i.Columns[0], p.Columns[0]);
            grid.DataMember = "Orders";
            grid.DataSource = ds;
            Assert.Equal(1, grid.LevelTree.Nodes.Count);
            Assert.Same(parts, grid.LevelTree.Nodes["OrderItems"].Nodes["ItemParts"].LevelTemplate);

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
            AppearanceObject app = new AppearanceObject();
            app.BackColor = Color.Red;
            view.Appearance["Row"] = app;
            Assert.Same(row, grid.Styles["Row"]);
            grid.UseMainAppearances = true;
            Assert.Equal(Color.Red, grid.Styles["Row"].BackColor);
            Assert.Equal(new[] { "(New)", "(none)", "Row" }, Names(new GridStylesViewStyleConverter(new GridColumn(view)), view));
        }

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
            checker.SuggestionCount = 2;
            checker.LevenshteinDistance = 1;
            List<NotInDictionaryWordFoundEventArgs> seen = new List<NotInDictionaryWordFoundEventArgs>();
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
            strict.Check("a NASA");
            Assert.Equal(0, count);
            strict.OptionsSpelling.IgnoreUpperCaseWords = DefaultBoolean.False;
            strict.Check("a NASA");
            Assert.Equal(1, count);
        }

        static string Run(string text, params SpellCheckOperation[] answers)
        {
            SpellCheckerBase checker = Checker("the", "cat", "dog");
            int n = 0;
            checker.NotInDictionaryWordFound += (s, e) => { e.Result = answers[Math.Min(n++, answers.Length - 1)]; e.Handled = true; };
            return checker.Check(text) + "|" + n;
        }

        // 013: each operation maps to its text operation.
        [Fact]
        public void SpellCheckerOperationsChangeIgnoreAddDeleteUndoAndCancel()
        {
            Assert.Equal("the cat the dog|1", Run("teh cat teh dog", SpellCheckOperation.ChangeAll));
            Assert.Equal("xq cat xq|1", Run("xq cat xq", SpellCheckOperation.IgnoreAll));
            Assert.Equal("xq cat xq|2", Run("xq cat xq", SpellCheckOperation.Ignore));
            Assert.Equal(" cat |2", Run("xq cat xq", SpellCheckOperation.Delete));
            Assert.Equal("xq cat xq|1", Run("xq cat xq", SpellCheckOperation.Cancel));
            // Change "teh", then undo it at "dgo": "teh" is checked again and ignored.
            Assert.Equal("teh cat dgo|4", Run("teh cat dgo", SpellCheckOperation.Change, SpellCheckOperation.Undo, SpellCheckOperation.Ignore, SpellCheckOperation.Ignore));
            SpellCheckerBase checker = Checker("cat");
            checker.NotInDictionaryWordFound += (s, e) => { e.Result = SpellCheckOperation.AddToDictionary; e.Handled = true; };
            checker.Check("zork cat");
            Assert.True(checker.Dictionary.Contains("Zork"));
            SpellCheckerCommand command = new SpellCheckerChangeAllCommand(null);
            Assert.Equal(SpellCheckOperation.ChangeAll, command.Operation);
        }
    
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
            Assert.Equal(Color.Red.ToArgb(), Draw(new TextBrick(Back(Color.Red), "", null), 20, 10).GetPixel(10, 5).ToArgb());
            Bitmap line = Draw(new LineTextBrick(Back(Color.Red), true, false, "", Brushes.Blue), 20, 10);
            Assert.Equal(Color.Blue.ToArgb(), line.GetPixel(10, 0).ToArgb());
            Assert.Equal(Color.Red.ToArgb(), line.GetPixel(0, 5).ToArgb());
            Bitmap tree = Draw(new TreeBrick(new TreePainter(), new ArrayList { TreeLineKind.Line, TreeLineKind.Last }, null, Brushes.Green), 41, 21);
            Assert.Equal(Color.Green.ToArgb(), tree.GetPixel(10, 18).ToArgb());
            Assert.Equal(Color.White.ToArgb(), tree.GetPixel(30, 18).ToArgb());
            Assert.Equal(Color.Green.ToArgb(), tree.GetPixel(35, 10).ToArgb());
            TreeListNode node = new TreeListNode();
            Bitmap collapsed = Draw(new ButtonBrick(new TreePainter(), node, false), 21, 21);
            Bitmap expanded = Draw(new ButtonBrick(new TreePainter(), node, true), 21, 21);
            int differ = 0;
            for (int x = 0; x < 21; x++)
                for (int y = 0; y < 21; y++)
                    if (collapsed.GetPixel(x, y) != expanded.GetPixel(x, y)) differ++;
            Assert.InRange(differ, 2, 6);
            Bitmap select = new Bitmap(4, 4);
            using (Graphics g = Graphics.FromImage(select)) g.Clear(Color.Lime);
            Bitmap images = Draw(new ImagesBrick(select, null, Brushes.Black), 20, 11);
            Assert.Equal(Color.Lime.ToArgb(), images.GetPixel(1, 5).ToArgb());
            Assert.Equal(Color.White.ToArgb(), images.GetPixel(1, 1).ToArgb());
        }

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
            TreeListPrinter printer = new TreeListPrinter(new TreeListOptionsPrint { PrintHorzLines = false, PrintVertLines = false });
            CellInfo cell = new CellInfo(new ColumnInfo(new TreeListColumn(new TreeList())), new BaseEditViewInfo(new RepositoryItemTextEdit()));
            cell.PaintAppearance = Back(Color.Red);
            ProbePainter painter = new ProbePainter { Printer = printer };
            float size = GraphicsUnitConverter.Convert(30, GraphicsUnit.Pixel, GraphicsUnit.Document);
            Bitmap bmp = new Bitmap(30, 30);
            using (Graphics g = Graphics.FromImage(bmp))
                ((IBrick)printer.CreateCellBrick(cell, painter, Brushes.Black)).Draw(g, new RectangleF(0, 0, size, size));
            Assert.Same(cell, painter.Cell);
            Assert.True(painter.Printing && painter.PrintPaint);
            Assert.Null(TreeList.PrintingCell);
            Assert.False(printer.IsPrinting);
            Assert.Same(cell.PaintAppearance, cell.EditorViewInfo.PaintAppearance);
            Assert.Equal(Color.Red.ToArgb(), bmp.GetPixel(15, 15).ToArgb());
        }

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
            tree.ViewStyles.AddReplace("EvenRow", "Style1");
            Assert.Equal(2, tree.Changes);
            Assert.Same(user, tree.StylesInfo.EvenRow);
            Assert.Same(tree.Styles["OddRow"], tree.StylesInfo.OddRow);

            ViewStyle red = new ViewStyle("Row", null, "");
            red.BackColor = Color.Red;
            red.ForeColor = Color.Green;
            red.Options = StyleOptions.UseBackColor;
            ViewStyleHashtable styles = new ViewStyleHashtable();
            styles.Add(red);
            ViewStyle row2 = new ViewStyle("EvenRow", null, "");
            row2.BackColor = Color.Red;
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
            CriteriaOperator keys = new GroupOperator(GroupOperatorType.Or, new BinaryOperator("Id", 1), new OperandValue(2) == new OperandProperty("Id"),
                new InOperator("Id", new object[] { 3, null, 4 }));
            Assert.Equal(new object[] { 1, 2, 3, 4 }, finder.Find(keys).Cast<object>().ToArray());
            Assert.Null(finder.Find(CriteriaOperator.Or(new BinaryOperator("Id", 1), new BinaryOperator("Name", "x"))));
            Assert.Equal(new object[] { 1 }, finder.Find(CriteriaOperator.And(new BinaryOperator("Id", 1), new BinaryOperator("Name", "x"))).Cast<object>().ToArray());
            Assert.Null(finder.Find(null));

            JoinNode parent = new JoinNode("Orders", "N0", null);
            JoinNode sub = new JoinNode("Items", "N1", CriteriaOperator.And(new QueryOperand("Oid", "N0") == new QueryOperand("Order", "N1"),
                new QueryOperand("Kind", "N1") == new OperandValue(5),
                new QueryOperand("Region", "N1") == new QueryOperand("Region", "N0"),
                CriteriaOperator.Or(new QueryOperand("A", "N0") == new QueryOperand("A", "N1"), new QueryOperand("B", "N1").IsNull())));
            ReferenceElement[] refs = ReferenceColumnsFinder.FindJoinReferences(sub, parent);
            Assert.Equal(new[] { "N0.{Oid}=N1.{Order}", "N0.{Region}=N1.{Region}" }, refs.Select(r => r.NodeColumn + "=" + r.SubNodeColumn).ToArray());
        }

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
            Assert.Equal(2, set.Count);
            ObjectList list = new ObjectList();
            Animal[] items = Enumerable.Range(0, 200).Select(i => new Animal()).ToArray();
            foreach (Animal x in items) list.Add(x);
            Assert.Equal(150, list.IndexOf(items[150]));
            list.RemoveAt(5);
            Assert.Equal(149, list.IndexOf(items[150]));
            list.Insert(0, b);
            Assert.Equal(150, list.IndexOf(items[150]));
            Assert.Equal(0, list.IndexOf(b));
            Assert.Equal(-1, list.IndexOf(items[5]));
            Assert.Equal(new object[] { items[1], items[2] }, GetRangeHelper.GetRange((IList)items, 1, 2).ToArray());
        }

        // 009: criteria holders, parameter reuse, collection criteria patching and the exceptions' messages.
        [Fact]
        public void XpoCriteriaHoldersParametersAndPatches()
        {
            Assert.True(ExpandedCriteriaHolder.True.IsTrue && !ExpandedCriteriaHolder.True.RequiresPostProcessing);
            Assert.True(new ExpandedCriteriaHolder(new OperandValue(1) == new OperandValue(2)).IsFalse);
            Assert.False(new ExpandedCriteriaHolder(new OperandValue(1) == new OperandValue(3)).IsFalse);
            Assert.True(new ExpandedCriteriaHolder(new OperandValue(null)).IsNullValue);
            Assert.True(ExpandedCriteriaHolder.Indeterminate(new OperandProperty(null)).RequiresPostProcessing);

            XPDictionary dictionary = new XPDictionary();
            BatchWideDataHolder batch = new BatchWideDataHolder(dictionary);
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
            Assert.Equal("(IsNull([GCRecord]) And [Name] Equal 'x')", patcher.PatchCriteria(animal, new BinaryOperator("Name", "x")).ToString());
            Assert.Equal("([ObjectType] In(" + typeof(Dog).FullName + ", " + typeof(Puppy).FullName + ") And IsNull([GCRecord]))", patcher.PatchCriteria(dog, null).ToString().Replace("XPObjectType#", ""));
            Assert.Equal("[ObjectType] Equal " + typeof(Puppy).FullName, patcher.PatchCriteria(puppy, null).ToString().Replace("XPObjectType#", ""));
            Session other = new Session(dictionary);
            Assert.Same(other.TypesManager, CollectionCriteriaPatcher.CloneToAnotherSession(patcher, other).TypesPatchManager);

            Assert.Equal("The classes '" + typeof(Animal).FullName + "' and '" + typeof(Dog).FullName + "' are mapped to the same table.", new SameTableNameException(animal, dog).Message);
            var formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            var stream = new System.IO.MemoryStream();
            formatter.Serialize(stream, new CannotLoadInvalidTypeException("T"));
            stream.Position = 0;
            Assert.Equal("T", ((CannotLoadInvalidTypeException)formatter.Deserialize(stream)).TypeName);
        }
    
        // 015: each behavior option is its own bit, so setting one sets no other.
        [Fact]
        public void VerticalGridBehaviorOptionsAreDistinctBits()
        {
            var flags = Enum.GetValues(typeof(DevExpress.ZenmeRix.Controls.XtraVerticalGrid.BehaviorOptionsFlags)).Cast<int>().Where(v => v != 0).ToArray();
            Assert.All(flags, v => Assert.Equal(0, v & (v - 1)));
            Assert.Equal(flags.Length, flags.Distinct().Count());
        }
    }
}
