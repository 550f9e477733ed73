/*
 * Calendar that turns each date assignment into a selection for one of three modes: a single day,
 * the week containing the date, or a range built from two clicks. Both the SelectedDate setter and
 * a mode change go through SelectDate. SelectDate resets the mode's date limits, clamps the date
 * into them and then sets base.SelectedDate and EndDate. Range mode keeps rangeStart and rangeEnd
 * between calls, so the outcome of a click depends on the clicks before it.
 */
using System;

namespace IpoCalendar;

[Controls2.ScreenName("IPOAdvancedCalendar")]

public class IpoAdvancedCalendar : Controls2.AdvancedCalendar {
    private CalendarViewMode selectionType;
    /// <summary>
    /// Both are null before the first range click, only rangeStart is set after one, and both are
    /// set once the range is complete.
    /// </summary>
    private DateTime? rangeStart;
    private DateTime? rangeEnd;
    private System.DayOfWeek? dayOfWeek;

    public CalendarViewMode SelectionType {
        get => selectionType;
        set {
            selectionType = value;
            // The date is captured before the range state is cleared, so the new mode selects it
            // again starting from a fresh first click.
            var dateTime = SelectedDate;

            DayOfWeek = null;
            rangeStart = rangeEnd = null;

            switch (selectionType) {
                case CalendarViewMode.Week: {
                        DateTimePicker.DateTimePickerType = com.TalnoNor.Trading.controls.AdvancedStyle.DateTimePickerType.DateRange;
                        break;
                    }
                case CalendarViewMode.Range: {
                        DateTimePicker.DateTimePickerType = com.TalnoNor.Trading.controls.AdvancedStyle.DateTimePickerType.DateRange;
                        // dateTime comes from the date selected before this call. With day D
                        // selected, the two SelectDate calls act as two clicks: D-1 becomes the
                        // anchor and D-31 completes the range D-31 to D-1.
                        dateTime = SelectedDate.Date.AddDays(-31);
                        SelectDate(SelectedDate.Date.AddDays(-1));
                        break;
                    }
                case CalendarViewMode.Day: {
                        DateTimePicker.DateTimePickerType = com.TalnoNor.Trading.controls.AdvancedStyle.DateTimePickerType.Date;
                        break;
                    }
            }
            SelectDate(dateTime);
        }
    }
    public System.DayOfWeek? DayOfWeek {
        get => dayOfWeek; set {
            dayOfWeek = value;
        }
    }
    /// <summary>
    /// Routes through SelectDate so that assignments from outside follow the same mode, clamping
    /// and range rules.
    /// </summary>
    public override System.DateTime SelectedDate {
        get => base.SelectedDate;
        set => this.SelectDate(value);
    }

    public IpoAdvancedCalendar(com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedDateTimePicker dateTimePicker) {
        InitDateTimePicker(dateTimePicker);
    }

    private void SelectDate(System.DateTime dateTime) {
        var startOfWeek = dateTime;

        UpdateDateLimits();

        if (startOfWeek < GetMinDate()) {
            startOfWeek = GetMinDate();
        } else if (startOfWeek > GetMaxDate()) {
            startOfWeek = GetMaxDate();
        }

        ShowRange = true;

        switch (SelectionType) {
            case CalendarViewMode.Week: {
                    DayOfWeek = startOfWeek.DayOfWeek;
                    // DayOfWeek is taken from the clamped date before that date moves back to the
                    // week's first day; EndDate is the last tick of that seven-day week.
                    startOfWeek = GetStartOfWeek(startOfWeek, this.DateTimeFormat.FirstDayOfWeek);
                    EndDate = startOfWeek.AddDays(7).AddTicks(-1);
                    // The week start may fall before the minimum, which is server today in this
                    // mode. With today a Wednesday and weeks starting Monday, the selection runs
                    // from Wednesday to the end of Sunday.
                    if (startOfWeek < GetMinDate()) {
                        startOfWeek = GetMinDate();
                    }
                    base.SelectedDate = startOfWeek;
                    break;
                }
            case CalendarViewMode.Range: {
                    if (!rangeStart.HasValue) {
                        ShowRange = false;
                        rangeStart = base.SelectedDate = EndDate = startOfWeek;
                    } else {
                        if (!rangeEnd.HasValue) {
                            // The second click orders the two dates and swaps them when it is
                            // earlier than the anchor. EndDate is the later date itself, not the
                            // end of that day.
                            if (rangeStart > startOfWeek) {
                                rangeEnd = rangeStart;
                                rangeStart = startOfWeek;
                            } else {
                                rangeEnd = startOfWeek;
                            }
                            ShowRange = true;
                            EndDate = rangeEnd.Value;
                            base.SelectedDate = rangeStart.Value;
                        } else {
                            // A third click drops the finished range and starts a new anchor.
                            ShowRange = false;
                            rangeStart = base.SelectedDate = EndDate = startOfWeek;
                            rangeEnd = null;
                        }
                    }
                    break;
                }
            default: {
                    EndDate = startOfWeek.Date.AddDays(1).AddTicks(-1);
                    base.SelectedDate = startOfWeek;
                    break;
                }
        }
    }

    /// <summary>
    /// Day and Week allow dates from the server's current date onward; Range allows dates up to it.
    /// </summary>
    private void UpdateDateLimits() {
        switch (SelectionType) {
            case CalendarViewMode.Week:
            case CalendarViewMode.Day: {
                    this.SetMinDate(com.TalnoNor.Trading.util.Utils.ServerTime.Date);
                    this.SetMaxDate(System.DateTime.MaxValue);
                    break;
                }
            case CalendarViewMode.Range: {
                    this.SetMinDate(System.DateTime.MinValue);
                    this.SetMaxDate(com.TalnoNor.Trading.util.Utils.ServerTime.Date);
                    break;
                }
        }
    }

    private static System.DateTime GetStartOfWeek(System.DateTime dateTime, System.DayOfWeek startOfWeek) {
        // Enum subtraction gives -6 to 6, and adding 7 keeps the modulo in 0 to 6. For a Sunday
        // (0) with Monday (1) as first day, (7 + (0 - 1)) % 7 = 6, so it steps back six days to
        // Monday and drops the time of day.
        var diff = (7 + (dateTime.DayOfWeek - startOfWeek)) % 7;
        return dateTime.AddDays(-1 * diff).Date;
    }
}
