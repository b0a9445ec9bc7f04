/*
 * A calendar control that keeps its own header and calendar appearances plus three display
 * settings, and turns every change to them into a LayoutChanged call. Both appearance objects get
 * a Changed handler that reruns layout, and Dispose detaches that handler before disposing them.
 * Back and fore colors are stored in the calendar appearance. When no color has been set, they are
 * read from the default calendar appearance.
 */
using System;
using DevExpress.ZenmeRix.Controls.Data;
using DevExpress.ZenmeRix.Controls.XtraEditors.ViewInfo;
using DevExpress.ZenmeRix.Controls.Utils.Drawing;
using DevExpress.ZenmeRix.Controls.Utils.Drawing.Helpers;
using System.Drawing;
using DevExpress.ZenmeRix.Controls.Utils;
using System.Drawing.Drawing2D;
using DevExpress.ZenmeRix.Controls.XtraEditors.Repository;
using DevExpress.ZenmeRix.Controls.XtraEditors.Helpers;
using DevExpress.ZenmeRix.Controls.XtraEditors.Calendar;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;
using DevExpress.ZenmeRix.Controls.Skins;
using DevExpress.ZenmeRix.Controls.XtraEditors.Drawing;
using DevExpress.ZenmeRix.Controls.ViewInfo;
using System.Windows.Forms;
using System.ComponentModel;
namespace DevExpress.ZenmeRix.Controls.XtraEditors {
    [ToolboxItem(false)]
    public class BaseDateControl : DateEditCalendarBase {
        BorderStyles buttonsStyle;
        AppearanceObject appearanceHeader, appearanceCalendar;
        bool showWeekNumbers, highlightHolidays;
        /// <summary>
        /// Fields are assigned before the virtual Init so that Init and any override see the
        /// intended settings. Size is set last so DefaultSize measures with them in place.
        /// </summary>
        public BaseDateControl() {
            this.appearanceHeader = CreateAppearance();
            this.appearanceCalendar = CreateAppearance();
            this.showWeekNumbers = false;
            this.highlightHolidays = true;
            this.buttonsStyle = BorderStyles.Default;
            Init();
            TodayButton.TabStop = true;
            SetStyle(ControlStyles.Selectable | ControlStyles.ContainerControl | ControlStyles.UserMouse, true);
            Size = DefaultSize;
        }
        /// <summary>
        /// CalcBestSize is called only once at least one calendar exists; before that, the base
        /// default size is used.
        /// </summary>
        protected override Size DefaultSize {
            get {
                if(Calendars == null || Calendars.Count == 0) return base.DefaultSize;
                return CalcBestSize(null);
            }
        }
        /// <summary>
        /// Tab and F4 follow normal key routing so focus can move. Every other key, arrows
        /// included, is reported as input to this control.
        /// </summary>
        protected override bool IsInputKey(Keys key) {
            if ((key & Keys.KeyCode) == Keys.Tab) return false;
            if((key & Keys.KeyCode) == Keys.F4) return false;
            return true;
        }
        protected override BorderStyles DefaultBorderStyle { get { return BorderStyles.Default; } }
        protected override void OnResize(EventArgs e) {
            base.OnResize(e);
            LayoutChanged();
        }
        /// <summary>
        /// Each appearance made here reruns layout when it changes, so pair it with
        /// DestroyAppearance to detach the handler before disposal.
        /// </summary>
        protected AppearanceObject CreateAppearance() {
            AppearanceObject app = new AppearanceObject();
            app.Changed += new EventHandler(OnViewStyleChanged);
            return app;
        }
        protected void DestroyAppearance(AppearanceObject appearance) {
            if(appearance == null) return;
            appearance.Changed -= new EventHandler(OnViewStyleChanged);
            appearance.Dispose();
        }
        /// <summary>
        /// Appearances are released only on explicit disposal, not on the finalizer path.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if(disposing) {
                DestroyAppearance(appearanceCalendar);
                DestroyAppearance(appearanceHeader);
            }
            base.Dispose(disposing);
        }
        protected void OnViewStyleChanged(object sender, EventArgs e) {
            LayoutChanged();
        }
        /// <summary>
        /// Color.Empty means the calendar color was never set, so the default calendar appearance
        /// supplies it.
        /// </summary>
        protected override Color GetBackColorCore() {
            if(AppearanceCalendar.BackColor == Color.Empty) return CalendarDefaultAppearance.BackColor;
            return AppearanceCalendar.BackColor;
        }
        protected override void SetBackColorCore(Color color) {
            AppearanceCalendar.BackColor = color;
        }
        protected override Color GetForeColorCore() {
            if(AppearanceCalendar.ForeColor == Color.Empty) return CalendarDefaultAppearance.ForeColor;
            return AppearanceCalendar.ForeColor;
        }
        protected override void SetForeColorCore(Color color) {
            AppearanceCalendar.ForeColor = color;
        }
        /// <summary>
        /// Each read builds a new combined object from AppearanceHeader and the base header
        /// appearance, so edits to the result are not kept. The calendar appearance, by contrast,
        /// is returned as is.
        /// </summary>
        protected internal override AppearanceObject HeaderAppearanceCore { get { return new AppearanceObject(AppearanceHeader, base.HeaderAppearanceCore); } }
        protected internal override AppearanceObject CalendarAppearanceCore { get { return AppearanceCalendar; } }
        /// <summary>
        /// Designer serialization hook: the appearance is written only when it reports settings
        /// worth saving.
        /// </summary>
        bool ShouldSerializeAppearanceHeader() { return AppearanceHeader.ShouldSerialize();}
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Category("Appearance")]
        public AppearanceObject AppearanceHeader { get { return appearanceHeader; } }
        bool ShouldSerializeAppearanceCalendar() { return AppearanceCalendar.ShouldSerialize();}
        [Category("Appearance")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public AppearanceObject AppearanceCalendar { get { return appearanceCalendar; } }
        /// <summary>
        /// Each of these setters returns early on an unchanged value, so repeated assignments do
        /// not trigger layout.
        /// </summary>
        [DefaultValue(false), Category("Behavior")]
        public override bool ShowWeekNumbers { 
            get { return showWeekNumbers; }
            set {
                if(ShowWeekNumbers == value) return;
                this.showWeekNumbers = value;
                LayoutChanged();
            }
        }
        [Category("Behavior"), DefaultValue(true)]
        public override bool HighlightHolidays { 
            get { return highlightHolidays; }
            set {
                if(HighlightHolidays == value) return;
                this.highlightHolidays = value;
                LayoutChanged();
            }
        }
        [DefaultValue(BorderStyles.Default), Category("Appearance")]
        public override BorderStyles ButtonsStyle {
            get { return buttonsStyle; }
            set {
                if(ButtonsStyle == value) return;
                buttonsStyle = value;
                LayoutChanged();
            }
        }
    }
}
