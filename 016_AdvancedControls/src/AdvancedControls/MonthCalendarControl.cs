using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using App.Runtime;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace AdvancedControls
{
    /// <summary>
    /// One month of MonthCalendarPopup: a header with the month and the previous/next arrows, the
    /// weekday names and six weeks of days. CurrentView First shows the days, Middle the months of
    /// the year and Last twelve years; a click on the header goes up a level, a click on a month
    /// or year goes down again. Days outside the bound picker's range are greyed and cannot be
    /// picked; the days between SelectedDate and RangeAnchor are highlighted.
    /// </summary>
    public class MonthCalendarControl : Control
    {
        private const int HeaderHeight = 25;
        private const int DayNamesHeight = 20;
        private const int ArrowWidth = 20;

        private DateTime selectedDate = DateTime.Today;
        private DateTime shownMonth = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
        private DateTime minDate = DateTime.MinValue;
        private DateTime maxDate = DateTime.MaxValue;
        private ItemPlacement currentView;
        private AdvancedDateTimePicker picker;
        private DateTimeFormatInfo formatInfo = CultureInfo.CurrentCulture.DateTimeFormat;
        private ThemeColors colors;

        /// <summary>
        /// Raised with the new date when the user picks a day.
        /// </summary>
        public event EventHandler<DateTime> SelectedDateChanged2;

        public MonthCalendarControl()
        {
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
            Size = new Size(191, 197);
            RangeAnchor = DateTime.MinValue;
            ReloadFormatInfo();
            ApplyTheme();
        }

        public DateTime SelectedDate
        {
            get { return selectedDate; }
            set
            {
                selectedDate = value;
                shownMonth = new DateTime(value.Year, value.Month, 1);
                Invalidate();
            }
        }

        /// <summary>
        /// The other end of a range; DateTime.MinValue when there is none.
        /// </summary>
        public DateTime RangeAnchor { get; set; }

        public ItemPlacement CurrentView
        {
            get { return currentView; }
            set
            {
                currentView = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Takes the date and the allowed range of one end of the picker (isFrom: Value, else
        /// ToValue); ApplySelectionToPicker writes back to the same picker.
        /// </summary>
        internal void BindPicker(AdvancedDateTimePicker dateTimePicker, bool isFrom = true)
        {
            picker = dateTimePicker;
            minDate = isFrom ? dateTimePicker.MinDate : dateTimePicker.ToMinDate;
            maxDate = isFrom ? dateTimePicker.MaxDate : dateTimePicker.ToMaxDate;
            SelectedDate = isFrom ? dateTimePicker.Value : dateTimePicker.ToValue;
            RangeAnchor = dateTimePicker.DateTimePickerType == DateTimePickerType.Range ? (isFrom ? dateTimePicker.ToValue : dateTimePicker.Value) : DateTime.MinValue;
        }

        /// <summary>
        /// Writes the picked day into the bound picker, keeping the picker's time of day.
        /// </summary>
        internal void ApplySelectionToPicker(bool isFrom)
        {
            if (picker == null)
                return;
            DateTime previous = isFrom ? picker.Value : picker.ToValue;
            DateTime value = selectedDate.Date + previous.TimeOfDay;
            if (isFrom)
                picker.Value = value;
            else
                picker.ToValue = value;
        }

        /// <summary>
        /// Shows the month of the selected date.
        /// </summary>
        public void UpdateDisplay()
        {
            shownMonth = new DateTime(selectedDate.Year, selectedDate.Month, 1);
            Invalidate();
        }

        public void ReloadFormatInfo()
        {
            CultureInfo culture = ThemeManager.Grids != null ? ThemeManager.Grids() : CultureInfo.CurrentCulture;
            formatInfo = (culture ?? CultureInfo.CurrentCulture).DateTimeFormat;
            Invalidate();
        }

        public void ApplyTheme()
        {
            colors = ThemeManager.Instance.ActiveTheme.Colors;
            BackColor = colors.MonthCalendar_BackColor;
            Invalidate();
        }

        private Rectangle GridBounds
        {
            get
            {
                int top = HeaderHeight + (currentView == ItemPlacement.First ? DayNamesHeight : 0);
                return new Rectangle(0, top, Width, Height - top);
            }
        }

        private DateTime FirstShownDay
        {
            get
            {
                int offset = ((int)shownMonth.DayOfWeek - (int)formatInfo.FirstDayOfWeek + 7) % 7;
                return shownMonth.AddDays(-offset);
            }
        }

        private static Rectangle Cell(Rectangle grid, int columns, int rows, int index)
        {
            int width = grid.Width / columns;
            int height = grid.Height / rows;
            return new Rectangle(grid.X + index % columns * width, grid.Y + index / columns * height, width, height);
        }

        private bool IsAllowed(DateTime day)
        {
            return day.Date >= minDate.Date && day.Date <= maxDate.Date;
        }

        private string HeaderText
        {
            get
            {
                switch (currentView)
                {
                    case ItemPlacement.First:
                        return formatInfo.GetMonthName(shownMonth.Month) + " " + shownMonth.Year;
                    case ItemPlacement.Middle:
                        return shownMonth.Year.ToString();
                    default:
                        int firstYear = shownMonth.Year - shownMonth.Year % 12;
                        return firstYear + " - " + (firstYear + 11);
                }
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics gr = e.Graphics;
            using (StringFormat center = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
            using (SolidBrush text = new SolidBrush(colors.MonthCalendar_Text))
            using (SolidBrush otherText = new SolidBrush(colors.MonthCalendar_TextPrevNext))
            using (SolidBrush disabledText = new SolidBrush(colors.MonthCalendar_TextMinMax))
            using (SolidBrush rangeFill = new SolidBrush(colors.MonthCalendar_DaysRect))
            using (SolidBrush rangeText = new SolidBrush(colors.MonthCalendar_TextInRect))
            using (SolidBrush selectedFill = new SolidBrush(colors.MonthCalendar_SelectedDateFill))
            using (Pen selectedBorder = new Pen(colors.MonthCalendar_SelectedDay_BorderColor))
            using (Pen todayBorder = new Pen(colors.MonthCalendar_CurDateBorder))
            {
                Rectangle header = new Rectangle(0, 0, Width, HeaderHeight);
                gr.DrawString(HeaderText, Font, text, header, center);
                gr.DrawString("<", Font, text, new Rectangle(0, 0, ArrowWidth, HeaderHeight), center);
                gr.DrawString(">", Font, text, new Rectangle(Width - ArrowWidth, 0, ArrowWidth, HeaderHeight), center);
                Rectangle grid = GridBounds;
                if (currentView == ItemPlacement.First)
                {
                    using (SolidBrush namesFill = new SolidBrush(colors.MonthCalendar_DaysNamesBackgroundColor))
                    using (SolidBrush namesText = new SolidBrush(colors.MonthCalendar_DaysHeaderText))
                    {
                        gr.FillRectangle(namesFill, 0, HeaderHeight, Width, DayNamesHeight);
                        for (int i = 0; i < 7; i++)
                        {
                            Rectangle cell = Cell(new Rectangle(0, HeaderHeight, Width, DayNamesHeight), 7, 1, i);
                            gr.DrawString(formatInfo.GetShortestDayName((DayOfWeek)(((int)formatInfo.FirstDayOfWeek + i) % 7)), Font, namesText, cell, center);
                        }
                    }
                    DateTime rangeStart = RangeAnchor < selectedDate ? RangeAnchor : selectedDate;
                    DateTime rangeEnd = RangeAnchor < selectedDate ? selectedDate : RangeAnchor;
                    DateTime day = FirstShownDay;
                    for (int i = 0; i < 42; i++, day = day.AddDays(1))
                    {
                        Rectangle cell = Cell(grid, 7, 6, i);
                        Brush brush = day.Month == shownMonth.Month ? text : otherText;
                        if (RangeAnchor != DateTime.MinValue && day.Date > rangeStart.Date && day.Date < rangeEnd.Date)
                        {
                            gr.FillRectangle(rangeFill, cell);
                            brush = rangeText;
                        }
                        if (day.Date == selectedDate.Date)
                        {
                            gr.FillRectangle(selectedFill, cell);
                            gr.DrawRectangle(selectedBorder, cell.X, cell.Y, cell.Width - 1, cell.Height - 1);
                        }
                        else if (day.Date == DateTime.Today)
                        {
                            gr.DrawRectangle(todayBorder, cell.X, cell.Y, cell.Width - 1, cell.Height - 1);
                        }
                        gr.DrawString(day.Day.ToString(), Font, IsAllowed(day) ? brush : disabledText, cell, center);
                    }
                }
                else
                {
                    for (int i = 0; i < 12; i++)
                    {
                        Rectangle cell = Cell(grid, 4, 3, i);
                        bool selected;
                        string label;
                        if (currentView == ItemPlacement.Middle)
                        {
                            label = formatInfo.GetAbbreviatedMonthName(i + 1);
                            selected = selectedDate.Year == shownMonth.Year && selectedDate.Month == i + 1;
                        }
                        else
                        {
                            int year = shownMonth.Year - shownMonth.Year % 12 + i;
                            label = year.ToString();
                            selected = selectedDate.Year == year;
                        }
                        if (selected)
                            gr.FillRectangle(selectedFill, cell);
                        gr.DrawString(label, Font, text, cell, center);
                    }
                }
            }
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            if (e.Button != MouseButtons.Left)
                return;
            if (e.Y < HeaderHeight)
            {
                if (e.X < ArrowWidth)
                    Scroll(-1);
                else if (e.X >= Width - ArrowWidth)
                    Scroll(1);
                else if (currentView != ItemPlacement.Last)
                    CurrentView = currentView == ItemPlacement.First ? ItemPlacement.Middle : ItemPlacement.Last;
                return;
            }
            Rectangle grid = GridBounds;
            if (!grid.Contains(e.Location))
                return;
            if (currentView == ItemPlacement.First)
            {
                int index = (e.Y - grid.Y) / (grid.Height / 6) * 7 + Math.Min(6, e.X / (grid.Width / 7));
                PickDay(FirstShownDay.AddDays(index));
                return;
            }
            int item = (e.Y - grid.Y) / (grid.Height / 3) * 4 + Math.Min(3, e.X / (grid.Width / 4));
            if (currentView == ItemPlacement.Middle)
            {
                shownMonth = new DateTime(shownMonth.Year, item + 1, 1);
                CurrentView = ItemPlacement.First;
            }
            else
            {
                shownMonth = new DateTime(shownMonth.Year - shownMonth.Year % 12 + item, shownMonth.Month, 1);
                CurrentView = ItemPlacement.Middle;
            }
        }

        /// <summary>
        /// Moves the shown page by a month, a year or twelve years, after the view.
        /// </summary>
        private void Scroll(int direction)
        {
            try
            {
                switch (currentView)
                {
                    case ItemPlacement.First:
                        shownMonth = shownMonth.AddMonths(direction);
                        break;
                    case ItemPlacement.Middle:
                        shownMonth = shownMonth.AddYears(direction);
                        break;
                    default:
                        shownMonth = shownMonth.AddYears(12 * direction);
                        break;
                }
            }
            catch (ArgumentOutOfRangeException)
            {
            }
            Invalidate();
        }

        /// <summary>
        /// A single-date picker without a time part has no apply button in the popup, so its pick
        /// applies at once and closes the popup.
        /// </summary>
        private void PickDay(DateTime day)
        {
            if (!IsAllowed(day))
                return;
            SelectedDate = day.Date + selectedDate.TimeOfDay;
            SelectedDateChanged2?.Invoke(this, selectedDate);
            if (picker != null && picker.DateTimePickerType != DateTimePickerType.Range && !picker.ShowTimePicker)
                (FindForm() as MonthCalendarPopup)?.OnApplyClick(this, EventArgs.Empty);
        }
    }
}
