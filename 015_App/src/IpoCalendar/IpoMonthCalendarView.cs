/*
 * User control that stacks a top strip above an IpoAdvancedCalendar. The strip shows either a
 * day/week switcher or, in Range mode, a label with the selected start and end dates. Switching
 * between Day and Week sets SelectedType, which reconfigures the calendar, toggles which strip
 * control is visible and raises SelectedTypeChanged. Each date change in the calendar rewrites the
 * label and raises SelectedDateChanged, so owners read SelectedDate, EndDate and SelectedDayOfWeek
 * in those handlers.
 */
using System;
using System.Windows.Forms;

namespace IpoCalendar;

using System.Globalization;

[Controls2.ScreenName("IPOMonthCalendar")]

public class IpoMonthCalendarView : UserControl, Resources.IThemeable, ILocalizable, CellBase {
    public event EventHandler SelectedDateChanged;

    public event EventHandler SelectedTypeChanged;

    private string guid;
    private IpoAdvancedCalendar calendar;
    private Switchers.DayWeekAdvancedSwitcher dayWeekSwitcher;
    private System.ComponentModel.IContainer components;
    private Panel dayWeekSelectorPanel;
    private Panel calendarPanel;
    private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel dateRangeLabel;

    public string Guid {
        get => guid;
        private set => guid = value;
    }

    public CalendarViewMode SelectedType {
        get => calendar.SelectionType;
        set {
            // The calendar resets its selection for the new mode before visibility is updated and
            // the event is raised, so handlers see the calendar already in the new mode.
            calendar.SelectionType = value;
            dayWeekSwitcher.Visible = calendar.SelectionType != CalendarViewMode.Range;
            dateRangeLabel.Visible = calendar.SelectionType == CalendarViewMode.Range;
            this.SelectedTypeChanged?.Invoke(this, EventArgs.Empty);
        }
    }
    public Switchers.DayWeekSwitcherMode DayWeekSwitcherMode {
        get => dayWeekSwitcher.GetMode();
    }
    public System.DateTime SelectedDate {
        get => calendar.SelectedDate;
        // Goes through the calendar's mode-aware SelectDate, while EndDate below is written to the
        // calendar directly.
        set => calendar.SelectedDate = value;
    }
    public System.DateTime EndDate {
        get => calendar.EndDate;
        set => calendar.EndDate = value;
    }
    public System.Globalization.DateTimeFormatInfo DateFormat {
        get => calendar.DateTimeFormat;
    }
    public bool SelectorVisible {
        get => dayWeekSelectorPanel.Visible;
        set => dayWeekSelectorPanel.Visible = value;
    }
    public System.DayOfWeek? SelectedDayOfWeek {
        // Has a value only after a Week-mode selection; a mode change clears it.
        get => calendar.DayOfWeek;
    }

    public IpoMonthCalendarView() {
        Guid = GuidFactory.NewGuid();
        // InitializeComponent must run first because the two Init methods add their controls to
        // the panels it creates.
        InitializeComponent();
        InitDayWeekSwitcher();
        InitIpoAdvancedCalendar();
    }

    private void InitDayWeekSwitcher() {
        // The switcher and dateRangeLabel both fill the same top panel, and SelectedType keeps
        // only one of them visible.
        dayWeekSwitcher = new Switchers.DayWeekAdvancedSwitcher { Dock = DockStyle.Fill, Name = "DayWeekAdvancedSwitcher" };
        dayWeekSwitcher.AddModeChangedHandler(OnSwitcherModeChanged);
        dayWeekSelectorPanel.Controls.Add(dayWeekSwitcher);
    }
    private void InitIpoAdvancedCalendar() {
        var advDateTimePicker = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedDateTimePicker(false) {
            DateTimePickerType = com.TalnoNor.Trading.controls.AdvancedStyle.DateTimePickerType.Date,
        };
        calendar = new IpoAdvancedCalendar(advDateTimePicker) {
            Dock = DockStyle.Fill,
            Name = "ipoAdvancedCalendar"
        };
        calendar.AddSelectedDateChangedHandler(OnCalendarSelectedDateChanged);
        calendarPanel.Controls.Add(calendar);
    }

    public void ThemeChanged() {
        dayWeekSwitcher.BackColor = AppContext2.Instance.ThemeColors.Colors.TableHeaderBackColor;
        calendarPanel.BackColor = AppContext2.Instance.ThemeColors.Colors.MonthCalendar_Back;
        dayWeekSelectorPanel.BackColor = AppContext2.Instance.ThemeColors.Colors.TimePicker_Border_Color;
        dateRangeLabel.CustomBackColor = AppContext2.Instance.ThemeColors.Colors.TableHeaderBackColor;
        dateRangeLabel.CustomForeColor = AppContext2.Instance.ThemeColors.Colors.IPOCalendarPanel_CalendarRangeLabelForegroundColor;
        calendar.ApplyTheme();
    }

    public void Localize() {
        calendar.ApplyLocalization();
        dateRangeLabel.Font = AppContext2.Instance.GetFonts().GetDefaultFont();
        dayWeekSwitcher.SetDayText(Charting.Localization2.Translate("panel.IPOCalendar.MonthCalendar.Day"));
        dayWeekSwitcher.SetWeekText(Charting.Localization2.Translate("panel.IPOCalendar.MonthCalendar.Week"));
    }


    private void OnCalendarSelectedDateChanged(object sender, System.DateTime e) {
        // The label is rewritten on every date change, even while hidden, using the calendar's
        // short date pattern for both ends.
        dateRangeLabel.Text = SelectedDate.ToString(calendar.DateTimeFormat.ShortDatePattern) + "-" + EndDate.ToString(calendar.DateTimeFormat.ShortDatePattern);
        this.SelectedDateChanged?.Invoke(this, EventArgs.Empty);
    }

    private void OnSwitcherModeChanged(object sender, EventArgs e) {
        // Only Day and Week are handled here; Range is entered only by setting SelectedType from
        // outside this control.
        switch (dayWeekSwitcher.GetMode()) {
            case Switchers.DayWeekSwitcherMode.Day: {
                    SelectedType = CalendarViewMode.Day;
                    break;
                }
            case Switchers.DayWeekSwitcherMode.Week: {
                    SelectedType = CalendarViewMode.Week;
                    break;
                }
        }
    }

    protected override void Dispose(bool disposing) {
        if (disposing && (components != null)) {
            components.Dispose();
        }
        base.Dispose(disposing);
    }
    /// <summary>
    /// calendarPanel is added before the top-docked panel, so WinForms docks the top panel first
    /// and the calendar fills the remaining space below it.
    /// </summary>
    private void InitializeComponent() {
        this.dayWeekSelectorPanel = new Panel();
        this.calendarPanel = new Panel();
        this.dateRangeLabel = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();

        this.SuspendLayout();
        // 
        // dayWeekSelectorPanel
        // 
        this.dayWeekSelectorPanel.Controls.Add(this.dateRangeLabel);
        this.dayWeekSelectorPanel.Dock = System.Windows.Forms.DockStyle.Top;
        this.dayWeekSelectorPanel.Location = new System.Drawing.Point(0, 0);
        this.dayWeekSelectorPanel.Name = "dayWeekSelectorPanel";
        this.dayWeekSelectorPanel.Size = new System.Drawing.Size(150, 23);
        this.dayWeekSelectorPanel.TabIndex = 0;
        this.dayWeekSelectorPanel.Padding = new Padding(1, 1, 1, 0);
        // 
        // dateRangeLabel
        // 
        this.dateRangeLabel.AutoSize = false;
        this.dateRangeLabel.Dock = System.Windows.Forms.DockStyle.Fill;
        this.dateRangeLabel.Name = "dateRangeLabel";
        this.dateRangeLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
        this.dateRangeLabel.Visible = false;
        // 
        // calendarPanel
        // 
        this.calendarPanel.Dock = System.Windows.Forms.DockStyle.Fill;
        this.calendarPanel.Location = new System.Drawing.Point(0, 23);
        this.calendarPanel.Name = "calendarPanel";
        this.calendarPanel.Size = new System.Drawing.Size(150, 127);
        this.calendarPanel.TabIndex = 1;
        this.calendarPanel.Padding = new Padding(0, 0, 0, 0);
        // 
        // IPOMonthCalendar
        // 
        this.Controls.Add(this.calendarPanel);
        this.Controls.Add(this.dayWeekSelectorPanel);
        this.Name = "IPOMonthCalendar";
        this.ResumeLayout(false);
    }
}
