/*
 * Tests editors inside live forms: the checked combo box and its pop-up, flags mode, list box
 * scrolling and selection modes, the date control and date-edit pop-up, plain editors, date
 * clamping and picture settings. Show places controls on a form at a fixed spot and pumps
 * messages. Call reaches non-public handlers by reflection. Hold fakes modifier keys on the X
 * server through XTest, so that Control.ModifierKeys sees them. Because that key state belongs to
 * the whole display, these tests sit in a collection that is never run in parallel.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;
using DevExpress.ZenmeRix.Controls.XtraEditors.Helpers;
using DevExpress.ZenmeRix.Controls.XtraEditors.Popup;
using DevExpress.ZenmeRix.Controls.XtraEditors.Repository;
using DevExpress.ZenmeRix.Controls.XtraEditors.ViewInfo;
using Xunit;

namespace ZenmeRix.Tests
{
    /// <summary>
    /// Sides is a flags enum whose LeftTop equals Left|Top (3). The flags-mode test uses it to see
    /// how a combined member is checked and displayed.
    /// </summary>
    [Flags]
    public enum Sides { None = 0, Left = 1, Top = 2, LeftTop = 3, Right = 4 }

    /// <summary>Keys held through XTest reach the window with the focus: no other test's window may take it meanwhile.</summary>
    [CollectionDefinition("Keyboard", DisableParallelization = true)]
    public class KeyboardCollection
    {
    }

    [Collection("Keyboard")]
    public class EditorsTests
    {
        /// <summary>
        /// Show fixes the form's location and size so that screen positions are predictable. It
        /// shows the form and pumps messages once so that handles and layout exist before the
        /// asserts. Callers dispose the form through using.
        /// </summary>
        static Form Show(params Control[] controls)
        {
            Form form = new Form();
            form.StartPosition = FormStartPosition.Manual;
            form.Location = new Point(10, 10);
            form.Size = new Size(400, 400);
            int y = 0;
            // Controls are stacked top-down with a 5-pixel gap: two controls 20 pixels high land
            // at 0 and 25.
            foreach (Control c in controls) { c.Top = y; y += c.Height + 5; form.Controls.Add(c); }
            form.Show();
            Application.DoEvents();
            return form;
        }

        /// <summary>
        /// Call walks up from the target's type. With DeclaredOnly, each step looks at one class
        /// only, so the most derived declaration of the non-public instance method is the one
        /// invoked. The method must be declared somewhere in that chain.
        /// </summary>
        static void Call(object target, string method, params object[] args)
        {
            Type type = target.GetType();
            MethodInfo m = null;
            while (m == null) { m = type.GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly); type = type.BaseType; }
            m.Invoke(target, args);
        }

        [Fact]
        public void CheckedComboBoxEditJoinsCheckedItemsAndItsPopupWritesChecksBackOnOk()
        {
            CheckedComboBoxEdit edit = new CheckedComboBoxEdit();
            edit.Size = new Size(150, 20);
            edit.Properties.Items.Add("A", CheckState.Checked);
            edit.Properties.Items.Add("B");
            edit.Properties.Items.Add("C", CheckState.Checked);
            using (Form form = Show(edit))
            {
                // The two items added as Checked make the edit value "A, C", joined with ", " in
                // item order.
                Assert.Equal("A, C", edit.EditValue);
                // Validating before the pop-up was ever opened keeps the value.
                Assert.True(edit.DoValidate(PopupCloseMode.Normal));
                Assert.Equal("A, C", edit.EditValue);
                // SetEditValue parses the text back and checks exactly B and C, which unchecks A.
                edit.SetEditValue("B, C");
                Assert.Equal(new[] { CheckState.Unchecked, CheckState.Checked, CheckState.Checked },
                    Enumerable.Range(0, 3).Select(i => edit.Properties.Items[i].CheckState).ToArray());

                edit.ShowPopup();
                Application.DoEvents();
                Assert.True(edit.IsPopupOpen);
                // The pop-up list has one more item than the editor. Index 0 is a select-all
                // entry, shown Indeterminate while only some items are checked; toggling it later
                // checks all three.
                CheckedListBoxControl list = edit.Properties.PopupControl.Controls.OfType<CheckedListBoxControl>().Single();
                Assert.Equal(4, list.ItemCount);
                Assert.Equal(new[] { CheckState.Indeterminate, CheckState.Unchecked, CheckState.Checked, CheckState.Checked },
                    Enumerable.Range(0, 4).Select(i => list.Items[i].CheckState).ToArray());
                SimpleButton[] buttons = edit.Properties.PopupControl.Controls.OfType<PanelControl>().SelectMany(p => p.Controls.OfType<SimpleButton>()).ToArray();
                // Checking A and then pressing Cancel closes the pop-up and leaves both the value
                // and the editor's item checks unchanged.
                list.ToggleItem(1);
                buttons.Single(b => b.Text == "Cancel").PerformClick();
                Assert.False(edit.IsPopupOpen);
                Assert.Equal("B, C", edit.EditValue);
                Assert.Equal(CheckState.Unchecked, edit.Properties.Items[0].CheckState);
                // Validating with the pop-up closed does not take the cancelled checks.
                Assert.True(edit.DoValidate(PopupCloseMode.Normal));
                Assert.Equal("B, C", edit.EditValue);
                Assert.Equal(CheckState.Unchecked, edit.Properties.Items[0].CheckState);

                edit.ShowPopup();
                Application.DoEvents();
                // Reopening reloads the list from the editor, so A shows unchecked again.
                Assert.Equal(CheckState.Unchecked, list.Items[1].CheckState);
                // Checking A and unchecking C, then pressing OK, writes "A, B" and copies the
                // checks back into the editor's items.
                list.ToggleItem(1);
                list.ToggleItem(3);
                buttons.Single(b => b.Text == "OK").PerformClick();
                Assert.Equal("A, B", edit.EditValue);
                Assert.Equal(CheckState.Checked, edit.Properties.Items[0].CheckState);

                edit.ShowPopup();
                Application.DoEvents();
                list.ToggleItem(0);
                Assert.True(Enumerable.Range(1, 3).All(i => list.Items[i].CheckState == CheckState.Checked));
                buttons.Single(b => b.Text == "OK").PerformClick();
                Assert.Equal("A, B, C", edit.EditValue);
            }
        }

        [Fact]
        public void CheckedComboBoxEditInFlagsModeOrsCheckedMembersAndChecksExactlyAValuesMembers()
        {
            CheckedComboBoxEdit edit = new CheckedComboBoxEdit();
            // SetFlags builds four items from the five members of Sides. Item 0 is Left and item 3
            // is Right.
            edit.Properties.SetFlags(typeof(Sides));
            Assert.Equal(4, edit.Properties.Items.Count);
            // Left|Right (5) checks only Left and Right. LeftTop (3) stays unchecked because the
            // value lacks its Top bit, so a member is checked only when all its bits are set.
            edit.SetEditValue(Sides.Left | Sides.Right);
            Assert.Equal(new[] { CheckState.Checked, CheckState.Unchecked, CheckState.Unchecked, CheckState.Checked },
                Enumerable.Range(0, 4).Select(i => edit.Properties.Items[i].CheckState).ToArray());
            // Changing SeparatorChar leaves the value alone, since in flags mode EditValue is the
            // enum value and not joined text.
            edit.Properties.SeparatorChar = ';';
            Assert.Equal(Sides.Left | Sides.Right, edit.EditValue);
            // The value 5 is shown as two names, while 3 is shown by the single name of the
            // combined member that equals it.
            Assert.Equal("Left, Right", edit.Properties.GetDisplayText(5));
            Assert.Equal("LeftTop", edit.Properties.GetDisplayText(3));

            RepositoryItemCheckedComboBoxEdit copy = new RepositoryItemCheckedComboBoxEdit();
            copy.Assign(edit.Properties);
            // collectionChanged is private, so it is cleared by reflection. Adding to the source's
            // Items then sets it on the copy, which shows that after Assign the copy follows
            // changes to the source's items.
            FieldInfo changed = typeof(RepositoryItemCheckedComboBoxEdit).GetField("collectionChanged", BindingFlags.Instance | BindingFlags.NonPublic);
            changed.SetValue(copy, false);
            edit.Properties.Items.Add(Sides.None);
            Assert.True((bool)changed.GetValue(copy));
        }

        /// <summary>
        /// TestList calls the protected input handlers directly, so tests need no real mouse or
        /// keyboard. Click is a press and a release at one point. Drag presses, moves with the left
        /// button down, and releases at the target.
        /// </summary>
        sealed class TestList : CheckedListBoxControl
        {
            public void Key(Keys key) { OnKeyDown(new KeyEventArgs(key)); }
            public void Click(Point p)
            {
                OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0));
                OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0));
            }
            public void Drag(Point from, Point to)
            {
                OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, from.X, from.Y, 0));
                OnMouseMove(new MouseEventArgs(MouseButtons.Left, 0, to.X, to.Y, 0));
                OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, to.X, to.Y, 0));
            }
            /// <summary>
            /// The wheel event is sent at the fixed point (5,5); a delta of -120 is one notch down.
            /// </summary>
            public void Wheel(int delta) { OnMouseWheel(new MouseEventArgs(MouseButtons.None, 0, 5, 5, delta)); }
        }

        [Fact]
        public void ListBoxModelMovesSelectionAndTopIndexAndShowsTheScrollBarOnOverflow()
        {
            TestList list = new TestList();
            // The list is high enough for a few rows, so three items fit without scrolling and
            // thirty overflow.
            list.Size = new Size(150, 5 * 16 + 2);
            for (int i = 0; i < 3; i++) list.Items.Add("Item " + i);
            using (Form form = Show(list))
            {
                ScrollBarBase bar = list.Controls.OfType<ScrollBarBase>().Single();
                Assert.False(bar.Visible);
                for (int i = 3; i < 30; i++) list.Items.Add("Item " + i);
                // Adding items while the list is shown brings up the scroll bar, and the content
                // area narrows to leave room for it.
                Assert.True(bar.Visible);
                Assert.True(list.ViewInfo.ContentRect.Width <= list.ClientSize.Width - bar.Width);

                list.SelectedIndex = 0;
                list.Key(Keys.Down);
                list.Key(Keys.Down);
                Assert.Equal(2, list.SelectedIndex);
                // Two Downs from 0 select item 2 while TopIndex stays 0, because item 2 is still
                // in view.
                Assert.Equal(0, list.TopIndex);
                list.Key(Keys.End);
                Assert.Equal(29, list.SelectedIndex);
                // End selects the last item (29) and scrolls it into view, and the scroll bar's
                // Value follows TopIndex.
                Assert.True(list.TopIndex > 20);
                Assert.Equal(list.TopIndex, bar.Value);
                Assert.Contains(list.ViewInfo.VisibleItems.Cast<BaseListBoxViewInfo.ItemInfo>(), item => item.Index == 29);
                list.Key(Keys.Home);
                Assert.Equal(0, list.SelectedIndex);
                Assert.Equal(0, list.TopIndex);

                BaseListBoxViewInfo.ItemInfo third = list.ViewInfo.VisibleItems.Cast<BaseListBoxViewInfo.ItemInfo>().Single(item => item.Index == 2);
                // A click on the text selects the item without checking it. A click near the left
                // edge of the row toggles the check, and Space toggles the check of the selected
                // item.
                list.Click(new Point(third.TextRect.X + 5, third.Bounds.Y + 3));
                Assert.Equal(2, list.SelectedIndex);
                Assert.Equal(CheckState.Unchecked, list.Items[2].CheckState);
                list.Click(new Point(third.Bounds.X + 3, third.Bounds.Y + 3));
                Assert.Equal(CheckState.Checked, list.Items[2].CheckState);
                list.Key(Keys.Space);
                Assert.Equal(CheckState.Unchecked, list.Items[2].CheckState);

                list.Wheel(-120);
                // One notch down from TopIndex 0 scrolls by
                // SystemInformation.MouseWheelScrollLines rows.
                Assert.Equal(SystemInformation.MouseWheelScrollLines, list.TopIndex);
            }
        }

        /// <summary>
        /// These X11 and XTest calls make the X server itself see a key change.
        /// Control.ModifierKeys reads the current keyboard state, not event arguments.
        /// </summary>
        [DllImport("libX11.so.6")] static extern IntPtr XOpenDisplay(IntPtr name);
        [DllImport("libX11.so.6")] static extern int XCloseDisplay(IntPtr display);
        [DllImport("libX11.so.6")] static extern byte XKeysymToKeycode(IntPtr display, IntPtr keysym);
        [DllImport("libXtst.so.6")] static extern int XTestFakeMotionEvent(IntPtr display, int screen, int x, int y, IntPtr delay);
        [DllImport("libXtst.so.6")] static extern int XTestFakeKeyEvent(IntPtr display, uint keycode, bool press, IntPtr delay);

        // Presses or lets go a modifier key on the X server, the pointer over the control, until Control.ModifierKeys tells it.
        static void Hold(Control control, int keysym, bool press)
        {
            // XOpenDisplay with a null name opens the default display. The pointer is moved just
            // inside the control first so that the key event goes to its window.
            IntPtr display = XOpenDisplay(IntPtr.Zero);
            Point p = control.PointToScreen(Point.Empty);
            XTestFakeMotionEvent(display, -1, p.X + 2, p.Y + 2, IntPtr.Zero);
            XTestFakeKeyEvent(display, XKeysymToKeycode(display, (IntPtr)keysym), press, IntPtr.Zero);
            XCloseDisplay(display);
            // The loop waits up to 50 rounds of 20 ms, about one second, pumping messages until
            // ModifierKeys agrees with press. The assert then fails if it never does.
            for (int i = 0; i < 50 && (Control.ModifierKeys != Keys.None) != press; i++) { Thread.Sleep(20); Application.DoEvents(); }
            Assert.Equal(press, Control.ModifierKeys != Keys.None);
        }

        [Fact]
        public void ListBoxMultiSelectionModesToggleSelectOneAndSelectRanges()
        {
            TestList list = new TestList();
            list.Size = new Size(150, 8 * 16 + 2);
            for (int i = 0; i < 6; i++) list.Items.Add(i);
            using (Form form = Show(list))
            {
                // at(i) gives a point inside item i's text, away from the check area, so clicks
                // select rather than check. selected joins the selected items with spaces.
                Func<int, Point> at = i => list.ViewInfo.VisibleItems.Cast<BaseListBoxViewInfo.ItemInfo>().Where(item => item.Index == i).Select(item => new Point(item.TextRect.X + 5, item.TextRect.Y + 3)).Single();
                Func<string> selected = () => string.Join(" ", list.SelectedItems);
                list.SelectionMode = SelectionMode.MultiSimple;
                // In MultiSimple mode each click toggles the clicked item alone.
                list.Click(at(3));
                list.Click(at(1));
                Assert.Equal("1 3", selected());
                // Down moves the focus from 1 to 2 without selecting it, and Space then toggles
                // item 2 in.
                list.Key(Keys.Down);
                list.Key(Keys.Space);
                Assert.Equal("1 2 3", selected());
                list.Click(at(1));
                Assert.Equal("2 3", selected());
                // The Selected draw state in the view info matches the selection.
                Assert.Equal(new[] { 2, 3 }, list.ViewInfo.VisibleItems.Cast<BaseListBoxViewInfo.ItemInfo>().Where(item => (item.State & DrawItemState.Selected) != 0).Select(item => item.Index));
                // A drag in MultiSimple acts only at the press point: item 0 is toggled in, while
                // the items passed over and item 5 under the release stay as they were.
                list.Drag(at(0), at(5));
                Assert.Equal("0 2 3", selected());

                list.SelectionMode = SelectionMode.MultiExtended;
                // In MultiExtended mode a plain click selects only the clicked item, here 4.
                list.Click(at(4));
                Assert.Equal("4", selected());
                // With keysym 0xffe1 held, clicking 1 selects the whole range from 4 down to 1.
                Hold(list, 0xffe1, true);
                list.Click(at(1));
                Hold(list, 0xffe1, false);
                Assert.Equal("1 2 3 4", selected());
                // With keysym 0xffe3 held, each click toggles one item: 2 goes out and 5 comes in.
                Hold(list, 0xffe3, true);
                list.Click(at(2));
                list.Click(at(5));
                Hold(list, 0xffe3, false);
                Assert.Equal("1 3 4 5", selected());
                list.Click(at(0));
                Assert.Equal("0", selected());
                // A plain Down moves the single selection from 0 to 1. With 0xffe1 held, two more
                // Downs extend it to 1 through 3.
                list.Key(Keys.Down);
                Assert.Equal("1", selected());
                Hold(list, 0xffe1, true);
                list.Key(Keys.Down);
                list.Key(Keys.Down);
                Hold(list, 0xffe1, false);
                Assert.Equal("1 2 3", selected());
                // Dragging from 4 to 2 selects exactly the swept range and drops the previous
                // selection.
                list.Drag(at(4), at(2));
                Assert.Equal("2 3 4", selected());

                list.SelectionMode = SelectionMode.One;
                // In One mode a drag leaves only the item under the release selected.
                list.Drag(at(1), at(3));
                Assert.Equal("3", selected());
            }
        }

        [Fact]
        public void DateControlDrawsTheMonthOfItsDateAndTheDateEditPopupCommitsAClickedDay()
        {
            DateControl control = new DateControl();
            control.EditDate = new DateTime(2024, 2, 14);
            using (Form form = Show(control))
            {
                // Calendars[0] is the first month shown, and its CurrentMonth is the first day of
                // EditDate's month.
                DateEditInfoArgs info = (DateEditInfoArgs)control.Calendars[0];
                Assert.Equal(new DateTime(2024, 2, 1), info.CurrentMonth);
                Assert.True(control.TodayButton.Visible);
                Assert.True(control.TodayButton.Bounds.Top >= info.MonthNumbersRect.Bottom);
                Assert.True(control.Width >= info.BestSize.Width && control.Height >= info.BestSize.Height);
                // DayDates and DayCells run in parallel, so the index of a date in one gives its
                // rectangle in the other.
                int cell = Array.IndexOf(info.DayDates, new DateTime(2024, 2, 14));
                using (Bitmap bitmap = new Bitmap(control.Width, control.Height))
                {
                    control.DrawToBitmap(bitmap, new Rectangle(Point.Empty, control.Size));
                    Point corner = new Point(info.DayCells[cell].X + 2, info.DayCells[cell].Y + 2);
                    // The pixel 2 in from the corner of the edit date's cell carries the highlight
                    // color, so the selected day is filled. The pixel just right of the centre of
                    // the DecMonth area carries ControlText.
                    Assert.Equal(SystemColors.Highlight.ToArgb(), bitmap.GetPixel(corner.X, corner.Y).ToArgb());
                    Point arrow = new Point(info.DecMonth.X + info.DecMonth.Width / 2 + 1, info.DecMonth.Y + info.DecMonth.Height / 2);
                    Assert.Equal(SystemColors.ControlText.ToArgb(), bitmap.GetPixel(arrow.X, arrow.Y).ToArgb());
                }
                // A press in the IncMonth area moves CurrentMonth on by one month, and it changes
                // the same info object instead of replacing it.
                Call(control, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, info.IncMonth.X + 2, info.IncMonth.Y + 2, 0));
                Assert.Equal(new DateTime(2024, 3, 1), info.CurrentMonth);
            }

            DateEdit edit = new DateEdit();
            edit.Size = new Size(150, 20);
            edit.EditValue = new DateTime(2024, 2, 14);
            using (Form form = Show(edit))
            {
                edit.ShowPopup();
                Application.DoEvents();
                DateEditCalendar calendar = ((PopupDateEditForm)edit.PopupForm).Calendar;
                DateEditInfoArgs info = (DateEditInfoArgs)calendar.Calendars[0];
                int cell = Array.IndexOf(info.DayDates, new DateTime(2024, 2, 20));
                Rectangle r = info.DayCells[cell];
                // A single press on a day, with no release, commits that date and closes the
                // pop-up.
                Call(calendar, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, r.X + 3, r.Y + 3, 0));
                Assert.False(edit.IsPopupOpen);
                Assert.Equal(new DateTime(2024, 2, 20), edit.EditValue);

                edit.ShowPopup();
                Application.DoEvents();
                // Reopening shows the committed date. Right moves one day on, and Enter commits
                // the next day.
                Assert.Equal(new DateTime(2024, 2, 20), calendar.EditDate);
                edit.PopupForm.ProcessKeyDown(new KeyEventArgs(Keys.Right));
                edit.PopupForm.ProcessKeyDown(new KeyEventArgs(Keys.Enter));
                Assert.Equal(new DateTime(2024, 2, 21), edit.EditValue);

                // With NullDate set to DBNull.Value, Delete in the pop-up sets the value to
                // DBNull.
                edit.Properties.NullDate = DBNull.Value;
                edit.ShowPopup();
                edit.PopupForm.ProcessKeyDown(new KeyEventArgs(Keys.Delete));
                Assert.Equal(DBNull.Value, edit.EditValue);
            }
        }

        /// <summary>
        /// Formatter appends "!" to the value when the format string is "X" and otherwise returns
        /// its ToString.
        /// </summary>
        sealed class Formatter : IFormatProvider, ICustomFormatter
        {
            public object GetFormat(Type t) { return t == typeof(ICustomFormatter) ? this : null; }
            public string Format(string format, object arg, IFormatProvider p) { return format == "X" ? arg + "!" : arg.ToString(); }
        }

        [Fact]
        public void PlainEditorsTakeAndGiveTheirValuesAndRaiseTheirChangeEvents()
        {
            TextEdit text = new TextEdit();
            CheckEdit check = new CheckEdit();
            RadioGroup radio = new RadioGroup();
            ComboBoxEdit combo = new ComboBoxEdit();
            SimpleButton button = new SimpleButton();
            radio.Size = new Size(200, 60);
            using (Form form = Show(text, check, radio, combo, button))
            {
                int textChanged = 0, valueChanged = 0, checkedChanged = 0, radioChanged = 0;
                text.TextChanged += delegate { textChanged++; };
                text.EditValueChanged += delegate(object s, EventArgs e) { Assert.Same(text, s); valueChanged++; };
                text.KeyPress += delegate(object s, KeyPressEventArgs e) { e.Handled = true; };
                // Setting EditValue updates Text and raises TextChanged and EditValueChanged once
                // each, with the editor as sender.
                text.EditValue = "abc";
                Assert.Equal("abc", text.Text);
                Assert.Equal(1, textChanged);
                Assert.Equal(1, valueChanged);
                // Controls[0] is the inner text box. Text set there flows back into EditValue and
                // raises EditValueChanged a second time.
                text.Controls[0].Text = "abcd";
                Assert.Equal("abcd", text.EditValue);
                Assert.Equal(2, valueChanged);
                // The Custom format type sends display text through the Format provider, so "abcd"
                // with "X" becomes "abcd!".
                text.Properties.DisplayFormat.FormatType = FormatType.Custom;
                text.Properties.DisplayFormat.Format = new Formatter();
                text.Properties.DisplayFormat.FormatString = "X";
                Assert.Equal("abcd!", text.Properties.GetDisplayText(text.EditValue));

                check.CheckedChanged += delegate { checkedChanged++; };
                check.Properties.Caption = "Include";
                // The caption is shown by the inner check box at Controls[0].
                Assert.Equal("Include", check.Controls[0].Text);
                check.EditValue = true;
                Assert.True(check.Checked);
                ((CheckBox)check.Controls[0]).Checked = false;
                Assert.Equal(false, check.EditValue);
                // Two CheckedChanged events: one when EditValue is set to true and one when the
                // inner box is unchecked, which also sets EditValue to false.
                Assert.Equal(2, checkedChanged);
                // The style enables UseFont and UseBackColor, so its 11-point font and yellow back
                // color are applied to the editor.
                check.Properties.Style = new ViewStyle("ControlStyle", null, new Font(FontFamily.GenericSansSerif, 11), "",
                    StyleOptions.StyleEnabled | StyleOptions.UseFont | StyleOptions.UseBackColor, true, false, false,
                    HorzAlignment.Default, VertAlignment.Center, null, Color.Yellow, Color.Black);
                Assert.Equal(Color.Yellow, check.BackColor);
                Assert.Equal(11, check.Font.Size);

                radio.EditValueChanged += delegate { radioChanged++; };
                radio.Properties.Items.AddRange(new[] { new RadioGroupItem("CSharp", "C#"), new RadioGroupItem("Basic", "Visual Basic .NET") });
                // "Basic" selects the item with that value (index 1) and checks the second inner
                // radio button. Checking the first button writes "CSharp" back, making two changes
                // in all.
                radio.EditValue = "Basic";
                Assert.Equal(1, radio.SelectedIndex);
                Assert.True(((RadioButton)radio.Controls[1]).Checked);
                ((RadioButton)radio.Controls[0]).Checked = true;
                Assert.Equal("CSharp", radio.EditValue);
                Assert.Equal(2, radioChanged);

                combo.Properties.Items.AddRange(new object[] { "Tools", "Editor" });
                combo.Properties.Buttons.AddRange(new[] { new EditorButton(ButtonPredefines.Combo) });
                // The items are passed on to the inner ComboBox, and selecting index 1 there sets
                // both EditValue and Text to "Editor".
                Assert.Equal(2, ((ComboBox)combo.Controls[0]).Items.Count);
                ((ComboBox)combo.Controls[0]).SelectedIndex = 1;
                Assert.Equal("Editor", combo.EditValue);
                Assert.Equal("Editor", combo.Text);

                int clicks = 0;
                button.Click += delegate { clicks++; };
                // Clicking a button that has a DialogResult sets the same result on its form.
                button.DialogResult = DialogResult.OK;
                button.PerformClick();
                Assert.Equal(1, clicks);
                Assert.Equal(DialogResult.OK, form.DialogResult);
            }
        }

        [Fact]
        public void FitDateTimeClampsAndPictureSettingsAssign()
        {
            DateTime min = new DateTime(2020, 1, 1), max = new DateTime(2020, 12, 31);
            // A value before min is clamped up to min.
            Assert.Equal(min, DateTimeHelper.FitDateTime(new DateTime(2019, 5, 5), min, max));
            // A value after the range gets max's date but keeps its own time of day, 08:30, rather
            // than max's 12:00.
            Assert.Equal(new DateTime(2020, 12, 31, 8, 30, 0), DateTimeHelper.FitDateTime(new DateTime(2021, 5, 5, 8, 30, 0), min, max.AddHours(12)));
            // A max of DateTime.MinValue sets no upper bound, so the value comes back unchanged.
            Assert.Equal(new DateTime(2099, 1, 1), DateTimeHelper.FitDateTime(new DateTime(2099, 1, 1), min, DateTime.MinValue));

            RepositoryItemPictureEdit source = new RepositoryItemPictureEdit();
            source.CustomHeight = 40;
            source.ShowMenu = false;
            source.SizeMode = PictureSizeMode.Stretch;
            source.PictureAlignment = ContentAlignment.TopLeft;
            int imageChanged = 0;
            source.ImageChanged += delegate { imageChanged++; };
            RepositoryItemPictureEdit copy = new RepositoryItemPictureEdit();
            // Assign copies the height, menu flag, size mode and alignment.
            copy.Assign(source);
            Assert.Equal(40, copy.CustomHeight);
            Assert.False(copy.ShowMenu);
            Assert.Equal(PictureSizeMode.Stretch, copy.SizeMode);
            Assert.Equal(ContentAlignment.TopLeft, copy.PictureAlignment);
            // Raising the value change on the copy runs the handler attached to the source, so
            // Assign carries the ImageChanged handlers over to the copy.
            Call(copy, "RaiseEditValueChangedCore", EventArgs.Empty);
            Assert.Equal(1, imageChanged);
            // Assigning from a text-edit item leaves the picture settings as they were, and
            // CustomHeight stays 40.
            copy.Assign(new RepositoryItemTextEdit());
            Assert.Equal(40, copy.CustomHeight);
        }
    }
}
