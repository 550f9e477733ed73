using System;
using System.Globalization;
using System.Windows.Forms;
using AdvancedControls;
using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace Controls2
{
    /// <summary>
    /// A month calendar shown in place (the month page of a date picker, without its drop-down):
    /// a click on a day sets SelectedDate; SelectedDate..EndDate is the selected span, highlighted
    /// while ShowRange is set; days outside GetMinDate()..GetMaxDate() cannot be picked. The picker
    /// given to InitDateTimePicker holds the date format and the limits.
    /// </summary>
    public class AdvancedCalendar : UserControl
    {
        private MonthCalendarControl month;
        private DateTime selectedDate = DateTime.Today;
        private DateTime endDate = DateTime.Today;
        private DateTime minDate = DateTime.MinValue;
        private DateTime maxDate = DateTime.MaxValue;
        private bool showRange;
        private EventHandler<DateTime> selectedDateChanged;

        /// <summary>The picker whose month page the calendar shows (its format and limits).</summary>
        protected AdvancedDateTimePicker DateTimePicker { get; private set; }

        protected void InitDateTimePicker(AdvancedDateTimePicker picker)
        {
            DateTimePicker = picker;
            month = new MonthCalendarControl { Dock = DockStyle.Fill };
            // A picked day goes through SelectedDate, so a derived calendar's own selection rules apply.
            month.SelectedDateChanged2 += (sender, day) => SelectedDate = day;
            Controls.Add(month);
            UpdateMonth();
        }

        public virtual DateTime SelectedDate
        {
            get { return selectedDate; }
            set
            {
                selectedDate = value;
                UpdateMonth();
                selectedDateChanged?.Invoke(this, value);
            }
        }

        /// <summary>The last moment of the selected span.</summary>
        public DateTime EndDate
        {
            get { return endDate; }
            set
            {
                endDate = value;
                UpdateMonth();
            }
        }

        /// <summary>The span SelectedDate..EndDate is highlighted (else only the selected day).</summary>
        protected bool ShowRange
        {
            get { return showRange; }
            set
            {
                showRange = value;
                UpdateMonth();
            }
        }

        public DateTimeFormatInfo DateTimeFormat
        {
            get { return DateTimePicker?.DateFormat ?? CultureInfo.CurrentCulture.DateTimeFormat; }
        }

        protected DateTime GetMinDate()
        {
            return minDate;
        }

        protected DateTime GetMaxDate()
        {
            return maxDate;
        }

        public void SetMinDate(DateTime value)
        {
            minDate = value;
            UpdateMonth();
        }

        public void SetMaxDate(DateTime value)
        {
            maxDate = value;
            UpdateMonth();
        }

        public void AddSelectedDateChangedHandler(EventHandler<DateTime> handler)
        {
            selectedDateChanged += handler;
        }

        public void ApplyTheme()
        {
            if (month == null)
                return;
            month.ApplyTheme();
            BackColor = month.BackColor;
        }

        public void ApplyLocalization()
        {
            month?.ReloadFormatInfo();
        }

        private void UpdateMonth()
        {
            if (month == null || DateTimePicker == null)
                return;
            DateTimePicker.MinDate = minDate;
            DateTimePicker.MaxDate = maxDate;
            month.BindPicker(DateTimePicker);
            month.SelectedDate = selectedDate;
            month.RangeAnchor = showRange ? endDate : DateTime.MinValue;
            month.Invalidate();
        }
    }
}
