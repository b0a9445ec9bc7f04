/*
 * Builds and runs a month calendar as a custom-painted control. The control keeps the picked date
 * and the shown month. Every change to either, or to a display option, calls LayoutChanged: the
 * single DateEditInfoArgs in Calendars computes all rectangles and the 42 visible dates, the Today
 * button is placed from them, and the control repaints. Painting hands that info to a painter,
 * which lets CustomDrawDayNumberCell handlers draw each cell first. Mouse clicks are hit-tested
 * against the same computed rectangles. The popup subclass adds keyboard moves and a Commit event.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.Skins;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.ZenmeRix.Controls.Utils.Drawing;
using DevExpress.ZenmeRix.Controls.XtraEditors.Calendar;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;
using DevExpress.ZenmeRix.Controls.XtraEditors.Drawing;
using DevExpress.ZenmeRix.Controls.XtraEditors.Repository;
using DevExpress.ZenmeRix.Controls.XtraEditors.ViewInfo;
using DevExpress.ZenmeRix.Controls.LookAndFeel;

namespace DevExpress.ZenmeRix.Controls.XtraEditors {
	/// <summary>
	/// The calendar engine: a month of day numbers under a header with the month and year and their
	/// arrows, week numbers when asked, and the Today button. Clicking a day picks it; clicking an
	/// arrow turns the month or the year.
	/// </summary>
	public class DateEditCalendarBase : BaseControl {
		/// <summary>
		/// Init puts exactly one info object here, and Info reads only the first.
		/// </summary>
		ArrayList calendars = new ArrayList();
		SimpleButton todayButton;
		AppearanceObject calendarDefaultAppearance = new AppearanceObject(), headerDefaultAppearance = new AppearanceObject();
		RepositoryItemDateEdit properties;
		/// <summary>
		/// currentMonth is kept on the first day of a month at midnight, so every grid date
		/// computed from it is a whole date.
		/// </summary>
		DateTime editDate = DateTime.Today, currentMonth;
		bool showTodayButton, showWeekNumbers, highlightHolidays = true;
		BorderStyles buttonsStyle;
		public DateEditCalendarBase() : this(new RepositoryItemDateEdit()) { }
		/// <summary>
		/// Does not call Init. Until a subclass does, Calendars is empty, Info is null and the
		/// Today button does not exist, so layout and painting do nothing.
		/// </summary>
		protected DateEditCalendarBase(RepositoryItemDateEdit properties) {
			this.properties = properties;
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer, true);
			calendarDefaultAppearance.BackColor = SystemColors.Window;
			calendarDefaultAppearance.ForeColor = SystemColors.WindowText;
			headerDefaultAppearance.BackColor = SystemColors.Control;
			headerDefaultAppearance.ForeColor = SystemColors.ControlText;
			currentMonth = FirstOfMonth(editDate);
		}
		/// <summary>
		/// The button is created before the info object because LayoutChanged, run at the end,
		/// shows and positions it.
		/// </summary>
		protected virtual void Init() {
			todayButton = new SimpleButton();
			todayButton.Text = "Today";
			todayButton.Click += delegate { OnTodayClick(); };
			Controls.Add(todayButton);
			calendars.Clear();
			calendars.Add(CreateInfoArgs());
			LayoutChanged();
		}
		protected virtual DateEditInfoArgs CreateInfoArgs() { return new DateEditInfoArgs(this); }
		protected virtual CalendarBasePainter CreatePainter() { return new DateEditPainter(this); }
		public ArrayList Calendars { get { return calendars; } }
		public Control TodayButton { get { return todayButton; } }
		public RepositoryItemDateEdit Properties { get { return properties; } }
		public virtual bool ShowTodayButton { get { return showTodayButton; } set { showTodayButton = value; LayoutChanged(); } }
		public virtual bool ShowWeekNumbers { get { return showWeekNumbers; } set { showWeekNumbers = value; LayoutChanged(); } }
		public virtual bool HighlightHolidays { get { return highlightHolidays; } set { highlightHolidays = value; LayoutChanged(); } }
		public virtual BorderStyles ButtonsStyle { get { return buttonsStyle; } set { buttonsStyle = value; LayoutChanged(); } }
		protected virtual BorderStyles DefaultBorderStyle { get { return BorderStyles.Default; } }
		public bool AreButtonsVisible { get { return ShowTodayButton; } }
		protected AppearanceObject CalendarDefaultAppearance { get { return calendarDefaultAppearance; } }
		protected internal virtual AppearanceObject HeaderAppearanceCore { get { return headerDefaultAppearance; } }
		protected internal virtual AppearanceObject CalendarAppearanceCore { get { return calendarDefaultAppearance; } }
		protected virtual Color GetBackColorCore() { return calendarDefaultAppearance.BackColor; }
		protected virtual void SetBackColorCore(Color color) { calendarDefaultAppearance.BackColor = color; }
		protected virtual Color GetForeColorCore() { return calendarDefaultAppearance.ForeColor; }
		protected virtual void SetForeColorCore(Color color) { calendarDefaultAppearance.ForeColor = color; }
		internal Color CalendarBackColor { get { return GetBackColorCore(); } }
		internal Color CalendarForeColor { get { return GetForeColorCore(); } }

		/// <summary>
		/// The picked date; setting it shows its month.
		/// </summary>
		public DateTime EditDate {
			get { return editDate; }
			set { editDate = value; currentMonth = FirstOfMonth(value); LayoutChanged(); }
		}
		public DateTime CurrentMonth { get { return currentMonth; } set { currentMonth = FirstOfMonth(value); LayoutChanged(); } }
		static DateTime FirstOfMonth(DateTime date) { return new DateTime(date.Year, date.Month, 1); }
		/// <summary>
		/// Null before Init. LayoutChanged and OnPaint test for it; CalcBestSize does not, so it
		/// needs Init to have run.
		/// </summary>
		protected DateEditInfoArgs Info { get { return calendars.Count == 0 ? null : (DateEditInfoArgs)calendars[0]; } }

		/// <summary>
		/// The Info check also guards the todayButton use below, since Init creates both. Measuring
		/// uses a graphics that is released right after the calculation.
		/// </summary>
		public override void LayoutChanged() {
			if(Info == null) return;
			GraphicsInfo g = new GraphicsInfo();
			Info.Calculate(g.AddGraphics(null), currentMonth);
			g.ReleaseGraphics();
			todayButton.Visible = AreButtonsVisible;
			if(AreButtonsVisible) todayButton.Bounds = Info.TodayButtonBounds;
			Invalidate();
		}
		/// <summary>
		/// Runs the same calculation as LayoutChanged, but measures with the caller's graphics and
		/// returns the size without moving the Today button or repainting.
		/// </summary>
		public Size CalcBestSize(Graphics g) {
			GraphicsInfo info = new GraphicsInfo();
			Info.Calculate(info.AddGraphics(g), currentMonth);
			info.ReleaseGraphics();
			return Info.BestSize;
		}
		protected override void OnPaint(PaintEventArgs e) {
			if(Info == null) return;
			using(GraphicsCache cache = new GraphicsCache(e.Graphics))
				ObjectPainter.DrawObject(cache, CreatePainter(), Info);
		}
		/// <summary>
		/// Header arrows are tested first, in the order previous month, next month, previous year,
		/// next year, each only while its Show flag is set. Only a click outside them is matched
		/// against the 42 day cells. Only the left button acts.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e) {
			base.OnMouseDown(e);
			DateEditInfoArgs info = Info;
			if(info == null || e.Button != MouseButtons.Left) return;
			// The CurrentMonth setter keeps the value on the first of the month and relayouts. For
			// example, from March 1 the year-back arrow gives March 1 of the previous year.
			if(info.ShowDecMonth && info.DecMonth.Contains(e.Location)) CurrentMonth = currentMonth.AddMonths(-1);
			else if(info.ShowIncMonth && info.IncMonth.Contains(e.Location)) CurrentMonth = currentMonth.AddMonths(1);
			else if(info.ShowDecYear && info.DecYear.Contains(e.Location)) CurrentMonth = currentMonth.AddYears(-1);
			else if(info.ShowIncYear && info.IncYear.Contains(e.Location)) CurrentMonth = currentMonth.AddYears(1);
			else {
				// A click on a grayed day of the previous or next month picks it too, and the
				// EditDate setter then switches the view to that month.
				for(int i = 0; i < info.DayCells.Length; i++)
					if(info.DayCells[i].Contains(e.Location)) {
						OnDayClick(info.DayDates[i]);
						return;
					}
			}
		}
		/// <summary>
		/// Keeps the time of day of the current value: with 14:30 on the 3rd, clicking the 10th
		/// gives the 10th at 14:30. Grid dates are midnight, so Add only appends the time.
		/// </summary>
		protected virtual void OnDayClick(DateTime date) { EditDate = date.Add(editDate.TimeOfDay); }
		/// <summary>
		/// DateTime.Today has no time part, so unlike a day click this drops the time.
		/// </summary>
		protected virtual void OnTodayClick() { EditDate = DateTime.Today; }
		protected internal virtual void RaiseCustomDrawDayNumberCell(CustomDrawDayNumberCellEventArgs e) { properties.RaiseCustomDrawDayNumberCell(e); }
	}

	/// <summary>
	/// The calendar of the date edit's popup: a picked day, Today, Enter or Tab commits; Delete
	/// clears the date and commits.
	/// </summary>
	public class DateEditCalendar : DateEditCalendarBase {
		/// <summary>
		/// Set only by Delete and reset by ResetState, so a Commit handler can tell a clear from a
		/// pick.
		/// </summary>
		bool isDateCleared;
		public event EventHandler Commit;
		public event CustomDrawDayNumberCellEventHandler CustomDrawDayNumberCell;
		/// <summary>
		/// Init must run before the two setters below, because both trigger LayoutChanged, which
		/// needs the info and the button. An edit value that is not a DateTime starts the calendar
		/// on today.
		/// </summary>
		public DateEditCalendar(RepositoryItemDateEdit properties, object editValue) : base(properties) {
			Init();
			ShowTodayButton = true;
			ResetState(editValue, editValue is DateTime ? (DateTime)editValue : DateTime.Today);
		}
		public bool IsDateCleared { get { return isDateCleared; } }
		public void ResetState(object editValue, DateTime date) {
			isDateCleared = false;
			EditDate = date;
		}
		/// <summary>
		/// The date is stored first and Commit raised after, so handlers read the new EditDate.
		/// </summary>
		protected override void OnDayClick(DateTime date) { base.OnDayClick(date); OnCommit(); }
		protected override void OnTodayClick() { base.OnTodayClick(); OnCommit(); }
		public void ProcessTabPopupKey() { OnCommit(); }
		/// <summary>
		/// Arrow and page keys only move the picked date, and the view follows through the EditDate
		/// setter; they never commit. Up and Down move a week, so Down from the 28th of a 30-day
		/// month lands on the 5th of the next. Unlisted keys return without setting Handled. A move
		/// past DateTime's range throws from AddDays or AddMonths.
		/// </summary>
		public void ProcessKeyDown(KeyEventArgs e) {
			switch(e.KeyCode) {
				case Keys.Left: EditDate = EditDate.AddDays(-1); break;
				case Keys.Right: EditDate = EditDate.AddDays(1); break;
				case Keys.Up: EditDate = EditDate.AddDays(-7); break;
				case Keys.Down: EditDate = EditDate.AddDays(7); break;
				case Keys.PageUp: EditDate = EditDate.AddMonths(-1); break;
				case Keys.PageDown: EditDate = EditDate.AddMonths(1); break;
				// Commits without changing EditDate; IsDateCleared tells the handler to treat the
				// value as empty.
				case Keys.Delete: isDateCleared = true; OnCommit(); break;
				default: return;
			}
			e.Handled = true;
		}
		protected virtual void OnCommit() { if(Commit != null) Commit(this, EventArgs.Empty); }
		protected internal override void RaiseCustomDrawDayNumberCell(CustomDrawDayNumberCellEventArgs e) {
			// Replaces the base routing to the settings object. With no handler attached, Handled
			// stays false and the painter draws the cell itself.
			if(CustomDrawDayNumberCell != null) CustomDrawDayNumberCell(this, e);
		}
	}
	public class VistaDateEditCalendar : DateEditCalendar {
		public VistaDateEditCalendar(RepositoryItemDateEdit properties, object editValue) : base(properties, editValue) { }
		protected override DateEditInfoArgs CreateInfoArgs() { return new VistaDateEditInfoArgs(this); }
	}
}
namespace DevExpress.ZenmeRix.Controls.XtraEditors.ViewInfo {
	/// <summary>
	/// Where the parts of a month view are: header with month and year and their arrows, day names,
	/// the 6 x 7 day cells (MonthNumbersRect), week numbers and the Today button.
	/// </summary>
	public class DateEditInfoArgs : CalendarObjectInfoArgs {
		public DateEditCalendarBase Calendar;
		public Rectangle HeaderRect, DayNamesRect, MonthNumbersRect, WeekNumbersRect, EditMonth, EditYear, DecMonth, IncMonth, DecYear, IncYear, TodayButtonBounds;
		/// <summary>
		/// Six rows of seven. A 31-day month whose first day falls in the last column needs 6 + 31
		/// = 37 cells, so 42 always holds it. DayCells[i] and DayDates[i] describe the same cell.
		/// </summary>
		public Rectangle[] DayCells = new Rectangle[42];
		public DateTime[] DayDates = new DateTime[42];
		/// <summary>
		/// Gap in pixels under the day names; twice this value separates the grid from the Today
		/// button.
		/// </summary>
		public int UnderlineHeight = 4;
		public AppearanceObject HeaderAppearance, Appearance;
		public DateTime CurrentMonth;
		public IFormatProvider DateFormat = CultureInfo.CurrentCulture;
		public bool ShowDecMonth = true, ShowIncMonth = true, ShowDecYear = true, ShowIncYear = true;
		public Size BestSize;
		public DateEditInfoArgs(DateEditCalendarBase calendar) { Calendar = calendar; }
		/// <summary>
		/// Every size derives from the calendar font. The header spans the full width and splits
		/// into a month half and a year half, each with a square arrow on either side of its text.
		/// Below it come the day names, the underline gap and the 6 x 7 grid, with the week column
		/// on the left when shown.
		/// </summary>
		public void Calculate(Graphics g, DateTime month) {
			CurrentMonth = month;
			HeaderAppearance = Calendar.HeaderAppearanceCore;
			Appearance = Calendar.CalendarAppearanceCore;
			Font font = Appearance.GetFont();
			// Example: if "00" measures 14 wide and the font is 13 high, a cell is 24 x 17.
			int cellWidth = (int)g.MeasureString("00", font).Width + 10, cellHeight = font.Height + 4;
			// The week column is one cell wide, so with that cell the width is 168 without week
			// numbers and 192 with them.
			int weekWidth = Calendar.ShowWeekNumbers ? cellWidth : 0, width = weekWidth + 7 * cellWidth;
			HeaderRect = new Rectangle(1, 1, width, cellHeight + 4);
			// Arrows are squares of the header height. For width 168 and header height 21, half is
			// 84 and each text box gets 84 - 42 = 42 pixels.
			int arrow = HeaderRect.Height, half = width / 2;
			DecMonth = new Rectangle(HeaderRect.X, HeaderRect.Y, arrow, arrow);
			EditMonth = new Rectangle(DecMonth.Right, HeaderRect.Y, half - 2 * arrow, arrow);
			IncMonth = new Rectangle(EditMonth.Right, HeaderRect.Y, arrow, arrow);
			DecYear = new Rectangle(HeaderRect.X + half, HeaderRect.Y, arrow, arrow);
			EditYear = new Rectangle(DecYear.Right, HeaderRect.Y, width - half - 2 * arrow, arrow);
			IncYear = new Rectangle(EditYear.Right, HeaderRect.Y, arrow, arrow);
			DayNamesRect = new Rectangle(1 + weekWidth, HeaderRect.Bottom + 2, 7 * cellWidth, cellHeight);
			MonthNumbersRect = new Rectangle(DayNamesRect.X, DayNamesRect.Bottom + UnderlineHeight, 7 * cellWidth, 6 * cellHeight);
			WeekNumbersRect = new Rectangle(1, MonthNumbersRect.Y, weekWidth, MonthNumbersRect.Height);
			// Steps back from the first of the month to the start of its week in the current
			// culture by (DayOfWeek - FirstDayOfWeek + 7) % 7 days. A month starting Wednesday (3)
			// with weeks starting Monday (1) steps back 2 days; one starting Sunday (0) steps back
			// 6. The + 7 keeps the operand non-negative.
			DateTime first = month.AddDays(-(((int)month.DayOfWeek - (int)DateTimeFormatInfo.CurrentInfo.FirstDayOfWeek + 7) % 7));
			for(int i = 0; i < 42; i++) {
				DayDates[i] = first.AddDays(i);
				// Cell i sits in column i % 7 and row i / 7, so cell 9 is the third cell of the
				// second row.
				DayCells[i] = new Rectangle(MonthNumbersRect.X + i % 7 * cellWidth, MonthNumbersRect.Y + i / 7 * cellHeight, cellWidth, cellHeight);
			}
			int bottom = MonthNumbersRect.Bottom;
			// The button is centered under the grid, two underline gaps below it, and the view
			// then ends at the button's bottom.
			if(Calendar.AreButtonsVisible) {
				Size button = ((SimpleButton)Calendar.TodayButton).CalcBestSize();
				TodayButtonBounds = new Rectangle(HeaderRect.X + (width - button.Width) / 2, bottom + 2 * UnderlineHeight, button.Width, button.Height);
				bottom = TodayButtonBounds.Bottom;
			}
			BestSize = new Size(width + 2, bottom + 4);
			Bounds = new Rectangle(Point.Empty, BestSize);
		}
	}
	/// <summary>
	/// The month view of the Vista-style calendar with its clock parts.
	/// </summary>
	public class VistaDateEditInfoArgs : DateEditInfoArgs {
		/// <summary>
		/// Hides the base field with the more specific type; the constructor sets both, so base
		/// code sees the same object.
		/// </summary>
		public new VistaDateEditCalendar Calendar;
		public Rectangle ClockContentRect, ClockTextRect;
		public string TimeString;
		public Point[] SecArrow, MinArrow, HourArrow;
		public VistaDateEditInfoArgs(VistaDateEditCalendar calendar) : base(calendar) { Calendar = calendar; }
		/// <summary>
		/// Both clock parts take their element from the skin of the calendar's active look and
		/// feel, and both are placed on ClockContentRect.
		/// </summary>
		public ObjectInfoArgs GetClockFaceInfo() { return new SkinElementInfo(EditorsSkins.GetSkin(Calendar.Properties.LookAndFeel.ActiveLookAndFeel)[EditorsSkins.SkinDateEditClockFace], ClockContentRect); }
		public ObjectInfoArgs GetClockGlassInfo() { return new SkinElementInfo(EditorsSkins.GetSkin(Calendar.Properties.LookAndFeel.ActiveLookAndFeel)[EditorsSkins.SkinDateEditClockGlass], ClockContentRect); }
	}
}
namespace DevExpress.ZenmeRix.Controls.XtraEditors.Calendar {
	public class CalendarObjectInfoArgs : ObjectInfoArgs { }
	public class CustomDrawDayNumberCellEventArgs : EventArgs {
		GraphicsCache cache;
		Rectangle bounds;
		DateTime date;
		bool selected;
		/// <summary>
		/// A handler sets this after drawing the cell itself; the painter then skips all its own
		/// drawing for that cell.
		/// </summary>
		public bool Handled;
		public CustomDrawDayNumberCellEventArgs(GraphicsCache cache, Rectangle bounds, DateTime date, bool selected) {
			this.cache = cache;
			this.bounds = bounds;
			this.date = date;
			this.selected = selected;
		}
		public GraphicsCache Cache { get { return cache; } }
		public Graphics Graphics { get { return cache.Graphics; } }
		public Rectangle Bounds { get { return bounds; } }
		public DateTime Date { get { return date; } }
		public bool Selected { get { return selected; } }
	}
	public delegate void CustomDrawDayNumberCellEventHandler(object sender, CustomDrawDayNumberCellEventArgs e);

	/// <summary>
	/// Draws a month view: background, header, day names, day numbers (the picked day highlighted,
	/// today framed, other months grayed, weekends red when holidays are highlighted) and week numbers.
	/// </summary>
	public class CalendarBasePainter : ObjectPainter {
		UserLookAndFeel lookAndFeel;
		public CalendarBasePainter(UserLookAndFeel lookAndFeel) { this.lookAndFeel = lookAndFeel; }
		protected UserLookAndFeel LookAndFeel { get { return lookAndFeel; } }
		protected bool IsSkinned { get { return lookAndFeel.ActiveStyle == LookAndFeelStyle.Skin; } }
		/// <summary>
		/// The info must be a DateEditInfoArgs, since the casts below require it.
		/// </summary>
		public override void DrawObject(ObjectInfoArgs e) { DrawContent((CalendarObjectInfoArgs)e); }
		protected virtual void DrawContent(CalendarObjectInfoArgs info) {
			DateEditInfoArgs args = (DateEditInfoArgs)info;
			DateEditCalendarBase calendar = args.Calendar;
			GraphicsCache cache = info.Cache;
			cache.FillRectangle(cache.GetSolidBrush(calendar.CalendarBackColor), args.Bounds);
			DrawHeader(info);
			Font font = args.Appearance.GetFont();
			StringFormat center = new StringFormat();
			center.Alignment = center.LineAlignment = StringAlignment.Center;
			DateTimeFormatInfo format = DateTimeFormatInfo.GetInstance(args.DateFormat);
			// Day names take the weekdays of the first grid row, so they start at the culture's
			// first day of week and match the columns.
			for(int i = 0; i < 7; i++) {
				Rectangle r = new Rectangle(args.DayNamesRect.X + i * args.DayCells[0].Width, args.DayNamesRect.Y, args.DayCells[0].Width, args.DayNamesRect.Height);
				info.Graphics.DrawString(format.GetShortestDayName(args.DayDates[i].DayOfWeek), font, cache.GetSolidBrush(calendar.CalendarForeColor), r, center);
			}
			for(int i = 0; i < 42; i++) {
				DateTime date = args.DayDates[i];
				// Grid dates are midnight, so comparing with the Date part matches whatever time
				// is picked.
				bool selected = date == calendar.EditDate.Date;
				CustomDrawDayNumberCellEventArgs e = new CustomDrawDayNumberCellEventArgs(cache, args.DayCells[i], date, selected);
				// The handler runs before any default drawing; when it sets Handled, the cell gets
				// no fill, text or frame from here.
				calendar.RaiseCustomDrawDayNumberCell(e);
				if(e.Handled) continue;
				Color fore = calendar.CalendarForeColor;
				// Color precedence: days of another month are gray even on weekends, weekends of
				// the shown month are red only with HighlightHolidays, and selection overrides
				// both with highlight colors.
				if(date.Month != args.CurrentMonth.Month) fore = SystemColors.GrayText;
				else if(calendar.HighlightHolidays && (date.DayOfWeek == DayOfWeek.Saturday || date.DayOfWeek == DayOfWeek.Sunday)) fore = Color.Red;
				if(selected) {
					cache.FillRectangle(cache.GetSolidBrush(SystemColors.Highlight), args.DayCells[i]);
					fore = SystemColors.HighlightText;
				}
				// Today gets a red frame one pixel inside its cell, drawn over the selection fill
				// when both apply.
				if(date == DateTime.Today) info.Graphics.DrawRectangle(cache.GetPen(Color.Red), Rectangle.Inflate(args.DayCells[i], -1, -1));
				info.Graphics.DrawString(date.Day.ToString(), font, cache.GetSolidBrush(fore), args.DayCells[i], center);
			}
			if(calendar.ShowWeekNumbers) {
				for(int row = 0; row < 6; row++) {
					Rectangle r = new Rectangle(args.WeekNumbersRect.X, args.DayCells[row * 7].Y, args.WeekNumbersRect.Width, args.DayCells[0].Height);
					// Each row's number comes from its first cell, using the calendar, week rule
					// and first day of week of the same format as the day names.
					int week = format.Calendar.GetWeekOfYear(args.DayDates[row * 7], format.CalendarWeekRule, format.FirstDayOfWeek);
					info.Graphics.DrawString(week.ToString(), font, cache.GetSolidBrush(SystemColors.GrayText), r, center);
				}
			}
			// The line sits one pixel under the day names, inside the UnderlineHeight gap, and
			// spans only the day grid.
			DrawUnderline(info, args.DayNamesRect.Bottom + 1);
		}
		protected virtual void DrawHeader(CalendarObjectInfoArgs info) { DrawHeaderButton(info); }
		protected void DrawHeaderButton(CalendarObjectInfoArgs info) {
			DateEditInfoArgs args = (DateEditInfoArgs)info;
			// When skinned, the header takes the skin's editor button color; otherwise it takes
			// the header appearance's back color. An empty color falls back to the system control
			// color.
			Color back = IsSkinned ? EditorsSkins.GetSkin(lookAndFeel)[EditorsSkins.SkinEditorButton].Color.GetBackColor() : args.HeaderAppearance.GetBackColor();
			if(back.IsEmpty) back = SystemColors.Control;
			info.Cache.FillRectangle(info.Cache.GetSolidBrush(back), args.HeaderRect);
		}
		protected void DrawUnderline(CalendarObjectInfoArgs info, int y) {
			DateEditInfoArgs args = (DateEditInfoArgs)info;
			info.Graphics.DrawLine(info.Cache.GetPen(SystemColors.ControlDark), args.MonthNumbersRect.Left, y, args.MonthNumbersRect.Right, y);
		}
	}
}
