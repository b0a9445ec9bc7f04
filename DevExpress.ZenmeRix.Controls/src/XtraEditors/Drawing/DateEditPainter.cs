/*
 * Renders two date-editor visuals from info args filled in beforehand. VistaDateEditClockPainter
 * draws a clock in layers from a VistaDateEditInfoArgs, taking its rectangles, time string and
 * hand endpoints as given. DateEditPainter extends the calendar base painter in two ways. After
 * the base content, it adds an underline below the month numbers when the calendar's buttons are
 * visible. It also draws the header itself as month and year text plus up to four scroll arrows,
 * coloured from the editor-button skin element when skinned and from the header fore colour
 * otherwise.
 */
using System.Drawing;
using DevExpress.ZenmeRix.Controls.XtraEditors.ViewInfo;
using DevExpress.ZenmeRix.Controls.XtraEditors.Drawing;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.ZenmeRix.Controls.Utils.Drawing;
using DevExpress.ZenmeRix.Controls.XtraEditors.Calendar;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;
using DevExpress.ZenmeRix.Controls.Skins;

namespace DevExpress.ZenmeRix.Controls.XtraEditors.Drawing {
	/// <summary>
	/// Paints the Vista-style clock: background, time text, face, hands, then glass over the hands.
	/// </summary>
	public class VistaDateEditClockPainter : ObjectPainter {
		VistaDateEditCalendar calendar;
		public VistaDateEditClockPainter(VistaDateEditCalendar calendar) {
			this.calendar = calendar;
		}
		public VistaDateEditCalendar Calendar { get { return calendar; } }
		public override void DrawObject(ObjectInfoArgs e) {
			VistaDateEditInfoArgs args = e as VistaDateEditInfoArgs;
			// Null or any args of another type draws nothing, with no error.
			if(args == null) return;
			DrawBackground(args);
			DrawClockText(args);
			// Order matters: the face must be under the hands and the glass drawn last to cover
			// them.
			DrawClockFace(args);
			DrawArrows(args);
			DrawClockGlass(args);
		}
		protected virtual void DrawClockFace(VistaDateEditInfoArgs e) {
			ObjectPainter.DrawObject(e.Cache, SkinElementPainter.Default, e.GetClockFaceInfo());
		}
		protected virtual void DrawClockGlass(VistaDateEditInfoArgs e) {
			ObjectPainter.DrawObject(e.Cache, SkinElementPainter.Default, e.GetClockGlassInfo());
		}
		protected virtual Color GetSecArrowColor(VistaDateEditInfoArgs e) {
			// All three hand colours read the same clock-face skin element's fore colour, so
			// overriding one getter is the way to give a single hand its own colour.
			return EditorsSkins.GetSkin(e.Calendar.Properties.LookAndFeel.ActiveLookAndFeel)[EditorsSkins.SkinDateEditClockFace].Color.GetForeColor();
		}
		protected virtual Color GetMinArrowColor(VistaDateEditInfoArgs e) {
			return EditorsSkins.GetSkin(e.Calendar.Properties.LookAndFeel.ActiveLookAndFeel)[EditorsSkins.SkinDateEditClockFace].Color.GetForeColor();
		}
		protected virtual Color GetHourArrowColor(VistaDateEditInfoArgs e) {
			return EditorsSkins.GetSkin(e.Calendar.Properties.LookAndFeel.ActiveLookAndFeel)[EditorsSkins.SkinDateEditClockFace].Color.GetForeColor();
		}
		/// <summary>
		/// Pen widths in pixels: the second hand is 1 wide, the minute and hour hands 2.
		/// </summary>
		protected virtual int GetSecArrowThickness(VistaDateEditInfoArgs e) { return 1; }
		protected virtual int GetMinArrowThickness(VistaDateEditInfoArgs e) { return 2; }
		protected virtual int GetHourArrowThickness(VistaDateEditInfoArgs e) { return 2; }
		protected virtual void DrawArrows(VistaDateEditInfoArgs e) {
			// Smoothing is saved and restored so antialiasing does not leak into later drawing on
			// the shared Graphics.
			System.Drawing.Drawing2D.SmoothingMode sm = e.Graphics.SmoothingMode;
			e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
			// Each hand is a segment from index 0 to index 1 of its point array, so every array
			// must hold at least two points.
			e.Graphics.DrawLine(e.Cache.GetPen(GetSecArrowColor(e), GetSecArrowThickness(e)), e.SecArrow[0], e.SecArrow[1]);
			e.Graphics.DrawLine(e.Cache.GetPen(GetMinArrowColor(e), GetMinArrowThickness(e)), e.MinArrow[0], e.MinArrow[1]);
			e.Graphics.DrawLine(e.Cache.GetPen(GetHourArrowColor(e), GetHourArrowThickness(e)), e.HourArrow[0], e.HourArrow[1]);
			e.Graphics.SmoothingMode = sm;
		}
		protected virtual void DrawBackground(VistaDateEditInfoArgs e) {
			// Only ClockContentRect is filled, and the text, face, hands and glass drawn
			// afterwards land on top of it.
			e.Cache.FillRectangle(e.Appearance.GetBackBrush(e.Cache), e.ClockContentRect);
		 }
		protected virtual void DrawClockText(VistaDateEditInfoArgs e) {
			// The time text uses the header appearance's font, brush and string format, not the
			// clock appearance used for the background.
			e.Graphics.DrawString(e.TimeString, e.HeaderAppearance.Font, e.HeaderAppearance.GetForeBrush(e.Cache), e.ClockTextRect, e.HeaderAppearance.GetStringFormat());
		}
	}
	public class DateEditPainter : DevExpress.ZenmeRix.Controls.XtraEditors.Calendar.CalendarBasePainter {
		protected DevExpress.ZenmeRix.Controls.XtraEditors.ViewInfo.ScrollBarArrowPainter fArrowPainter;
		DateEditCalendarBase calendar;
		#region Painter
		public DateEditPainter(DateEditCalendarBase calendar) : base(calendar.LookAndFeel) {
			this.calendar = calendar;
			// The arrow painter is created once per painter; ArrowPainter is virtual, so a
			// subclass can return a different one.
			fArrowPainter = new ScrollBarArrowPainter();
		}
		public DateEditCalendarBase Calendar { get { return calendar; } }
		protected virtual ObjectPainter ArrowPainter { get { return fArrowPainter; } }
		protected override void DrawContent(CalendarObjectInfoArgs info) {
			base.DrawContent(info);
			// The cast result is used without a check, so info must be a DateEditInfoArgs.
			DateEditInfoArgs args = info as DateEditInfoArgs;
			// The second argument is MonthNumbersRect.Bottom plus UnderlineHeight; for example, a
			// bottom of 120 and a height of 2 gives 122.
			if(args.Calendar.AreButtonsVisible) DrawUnderline(args, args.MonthNumbersRect.Bottom + args.UnderlineHeight);
		}
		protected override void DrawHeader(CalendarObjectInfoArgs info) {
			DrawHeaderButton(info);
			DateEditInfoArgs args = info as DateEditInfoArgs;
			// Month and year go through args.DateFormat, so the month name follows that culture;
			// "MMMM" gives the full name in EditMonth and "yyyy" a four-digit year in EditYear.
			args.HeaderAppearance.DrawString(args.Cache, args.CurrentMonth.ToString("MMMM", args.DateFormat), args.EditMonth);
			args.HeaderAppearance.DrawString(args.Cache, args.CurrentMonth.ToString("yyyy", args.DateFormat), args.EditYear);
			// One argument object is reused for all four arrows; each block changes only the
			// bounds or direction it needs.
			ScrollBarArrowArgs prop = new ScrollBarArrowArgs(args.Cache, args.DecMonth, ObjectState.Normal, System.Windows.Forms.ScrollButton.Left);
			// The colour is set once, before any arrow is drawn, so all four arrows share it.
			if(IsSkinned)
				prop.NormalColor = EditorsSkins.GetSkin(LookAndFeel)[EditorsSkins.SkinEditorButton].Color.GetForeColor();
			else
				prop.NormalColor = args.HeaderAppearance.ForeColor;
			if(args.ShowDecMonth) ArrowPainter.DrawObject(prop);
			// The year-decrement arrow keeps the Left direction set for the month arrow.
			if(args.ShowDecYear) {
				prop.Bounds = args.DecYear;
				ArrowPainter.DrawObject(prop);
			}
			if(args.ShowIncMonth) {
				prop.Bounds = args.IncMonth;
				// Right is set in both increment blocks, so each block stays correct when the
				// other is skipped.
				prop.ScrollButton = System.Windows.Forms.ScrollButton.Right;
				ArrowPainter.DrawObject(prop);
			}
			if(args.ShowIncYear) {
				prop.Bounds = args.IncYear;
				prop.ScrollButton = System.Windows.Forms.ScrollButton.Right;
				ArrowPainter.DrawObject(prop);
			}
		}
		#endregion Painter
	}
}
