/*
 * Shows one shared borderless pop-up with one or two month calendars for an
 * AdvancedDateTimePicker, and can add time selectors behind Date/Time tab buttons. ShowAt binds
 * the calendars and selectors to the picker and stores the apply callback and mode flags.
 * ArrangeLayout then sizes and places every child for that mode, and ShowForm displays the pop-up.
 * While it is open, OnCalendarDateChanged keeps the from date no later than the to date.
 * OnApplyClick writes the choices back to the picker, runs the callback and hides the form, and
 * Dispose clears the shared field so Instance builds a new pop-up.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using App.Runtime;
using Rendering;

namespace AdvancedControls
{
    /// <summary>
    /// Pairs a rectangle with an integer index.
    /// </summary>
    internal struct IndexedRect
    {
        public Rectangle Bounds;
        public int Index;

        public IndexedRect(Rectangle Rect, int Index)
        {
            Bounds = Rect;
            // The parameter has the same name as the field, so this. is needed to assign the field
            // and not the parameter to itself.
            this.Index = Index;
        }
    }

    public class MonthCalendarPopup : AdvancedPopupForm
    {
        private const int EdgeOffset = 16;
        public MonthCalendarControl FromCalendar;
        public MonthCalendarControl ToCalendar;
        /// <summary>
        /// Backing field for Instance, set to null in Dispose so a disposed form is not returned
        /// again.
        /// </summary>
        private static MonthCalendarPopup instance;
        private AdvancedButton applyButton;
        private Panel fromPanel;
        private AdvancedLabel fromLabel;
        private AdvancedButton fromTimeButton;
        private AdvancedButton fromDateButton;
        private AdvancedButton toTimeButton;
        private AdvancedButton toDateButton;
        private Panel toPanel;
        private AdvancedLabel toLabel;
        private TimeSelector fromTimeSelector;
        private TimeSelector toTimeSelector;
        /// <summary>
        /// Callback stored by ShowAt and run by OnApplyClick, which clears it afterwards.
        /// </summary>
        private Action applyAction;
        /// <summary>
        /// Set on each ShowAt call and read by the layout, apply and date-change code to decide
        /// whether the time selectors and Date/Time tabs take part.
        /// </summary>
        private bool timeEnabled;
        /// <summary>
        /// Tab images shared by every instance, loaded once by the static constructor from the
        /// theme that is active at that moment.
        /// </summary>
        private static Bitmap dateActiveImage;
        private static Bitmap dateInactiveImage;
        private static Bitmap timeActiveImage;
        private static Bitmap timeInactiveImage;
        /// <summary>
        /// True when the bound picker is of the Range type, which gives the two-calendar layout and
        /// writes back both ends.
        /// </summary>
        private bool isRange;
        /// <summary>
        /// True for TradingIdeas pickers, which bind only ToCalendar and hide the from side.
        /// </summary>
        private bool isTradingIdeasPicker;
        private IContainer components;

        /// <summary>
        /// Creates the pop-up on first access and returns that same one until Dispose sets the
        /// field back to null.
        /// </summary>
        public static MonthCalendarPopup Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MonthCalendarPopup();
                }
                return instance;
            }
        }

        private bool IsRange
        {
            get => isRange;
            set => isRange = value;
        }

        private MonthCalendarPopup()
        {
            InitializeComponent();
            ActivateOnShow = false;
            FromCalendar = new MonthCalendarControl();
            FromCalendar.Name = "fromAdvancedMonthCalendar";
            ToCalendar = new MonthCalendarControl();
            ToCalendar.Name = "toAdvancedMonthCalendar";
            // Keeps the to calendar's day but sets its time to 23:59:59, so a range that ends on
            // that day takes in the whole day.
            ToCalendar.SelectedDate = new DateTime(ToCalendar.SelectedDate.Year, ToCalendar.SelectedDate.Month, ToCalendar.SelectedDate.Day, 23, 59, 59);
            FromCalendar.SelectedDateChanged2 += OnCalendarDateChanged;
            ToCalendar.SelectedDateChanged2 += OnCalendarDateChanged;
            FromCalendar.Location = new Point(16, 16);
            Controls.Add(FromCalendar);
            // Placed 8 pixels to the right of the from calendar, the same gap used between the
            // header panels and between the time selectors.
            ToCalendar.Location = new Point((FromCalendar.Right + 8), 16);
            Controls.Add(ToCalendar);
            // Called after both calendars exist because Localize calls ReloadFormatInfo on them
            // directly.
            ThemeChanged();
            Localize();
        }

        /// <summary>
        /// Loads the tab images before any instance is built, because InitializeComponent puts them
        /// on the tab buttons.
        /// </summary>
        static MonthCalendarPopup()
        {
            LoadImages();
        }

        /// <summary>
        /// Unhooks the date-change handler from both calendars and clears the shared field, so the
        /// next Instance access builds a fresh pop-up.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (FromCalendar != null)
            {
                FromCalendar.SelectedDateChanged2 -= OnCalendarDateChanged;
            }
            if (ToCalendar != null)
            {
                ToCalendar.SelectedDateChanged2 -= OnCalendarDateChanged;
            }
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
            instance = null;
        }

        /// <summary>
        /// Creates the From and To header panels with their labels and Date/Time tab pairs, plus
        /// the hidden apply button and hidden time selectors, with only starting sizes.
        /// ArrangeLayout sets the final positions and visibility on every show.
        /// </summary>
        private void InitializeComponent()
        {
            SuspendLayout();
            fromPanel = new Panel();
            fromPanel.Location = new Point(16, 16);
            fromPanel.Size = new Size(191, 25);
            Controls.Add(fromPanel);
            fromLabel = new AdvancedLabel();
            fromLabel.Size = new Size(40, 25);
            fromLabel.TextAlign = ContentAlignment.MiddleCenter;
            fromPanel.Controls.Add(fromLabel);
            toPanel = new Panel();
            toPanel.Location = new Point((fromPanel.Right + 8), 16);
            toPanel.Size = new Size(191, 25);
            Controls.Add(toPanel);
            toLabel = new AdvancedLabel();
            toLabel.Size = new Size(35, 25);
            toLabel.TextAlign = ContentAlignment.MiddleCenter;
            toPanel.Controls.Add(toLabel);
            applyButton = new AdvancedButton();
            applyButton.Style = AdvancedButtonStyle.Standard;
            applyButton.Size = new Size(220, 25);
            applyButton.Visible = false;
            applyButton.Click += OnApplyClick;
            Controls.Add(applyButton);
            fromDateButton = new AdvancedButton();
            fromDateButton.Style = AdvancedButtonStyle.GroupButton;
            fromDateButton.MainButtonGroupLocation = AdvancedButtonGroupLocation.First;
            fromDateButton.Location = new Point(20, 0);
            fromDateButton.Image = dateActiveImage;
            fromDateButton.Checked = true;
            fromDateButton.TabStop = true;
            fromDateButton.Size = new Size(74, 25);
            fromDateButton.Click += OnFromTabClick;
            fromTimeButton = new AdvancedButton();
            fromTimeButton.Style = AdvancedButtonStyle.GroupButton;
            fromTimeButton.Location = new Point(fromDateButton.Right, 0);
            fromTimeButton.Image = timeInactiveImage;
            fromTimeButton.TabStop = true;
            fromTimeButton.Size = new Size(75, 25);
            fromTimeButton.Click += OnFromTabClick;
            new AdvancedButtonGroup(new List<AdvancedButton>() { fromDateButton, fromTimeButton });
            fromPanel.Controls.Add(fromTimeButton);
            fromPanel.Controls.Add(fromDateButton);
            toDateButton = new AdvancedButton();
            toDateButton.Style = AdvancedButtonStyle.GroupButton;
            toDateButton.Location = new Point(20, 0);
            toDateButton.Image = dateActiveImage;
            toDateButton.Checked = true;
            toDateButton.TabStop = true;
            toDateButton.Size = new Size(74, 25);
            toDateButton.Click += OnToTabClick;
            toTimeButton = new AdvancedButton();
            toTimeButton.Style = AdvancedButtonStyle.GroupButton;
            toTimeButton.MainButtonGroupLocation = AdvancedButtonGroupLocation.Last;
            toTimeButton.Location = new Point(toDateButton.Right, 0);
            toTimeButton.Image = timeInactiveImage;
            toTimeButton.TabStop = true;
            toTimeButton.Size = new Size(75, 25);
            toTimeButton.Click += OnToTabClick;
            toPanel.Controls.Add(toTimeButton);
            toPanel.Controls.Add(toDateButton);
            fromTimeSelector = new TimeSelector();
            fromTimeSelector.Visible = false;
            fromTimeSelector.Location = new Point(16, 16);
            toTimeSelector = new TimeSelector();
            toTimeSelector.Visible = false;
            toTimeSelector.Location = new Point((fromTimeSelector.Right + 8), 16);
            Controls.Add(fromTimeSelector);
            Controls.Add(toTimeSelector);
            AutoScaleMode = AutoScaleMode.None;
            StartPosition = FormStartPosition.Manual;
            ClientSize = new System.Drawing.Size(216, 216);
            MinimumSize = new System.Drawing.Size(1, 1);
            Location = new System.Drawing.Point(0, 0);
            FormBorderStyle = FormBorderStyle.None;
            Name = "MonthWrapper";
            ShowIcon = false;
            ShowInTaskbar = false;
            ResumeLayout(false);
        }

        /// <summary>
        /// Shared click handler for both to tabs: the clicked button decides whether the calendar
        /// or the time selector shows, and the checked state and images follow. For example,
        /// clicking toTimeButton gives isDate false, which hides ToCalendar, shows toTimeSelector
        /// and swaps in timeActiveImage.
        /// </summary>
        private void OnToTabClick(object sender, EventArgs e)
        {
            bool isDate = sender == toDateButton;
            ToCalendar.Visible = toDateButton.Checked = isDate;
            toTimeSelector.Visible = toTimeButton.Checked = !isDate;
            toDateButton.Image = isDate ? dateActiveImage : dateInactiveImage;
            toTimeButton.Image = !isDate ? timeActiveImage : timeInactiveImage;
        }

        /// <summary>
        /// Same switching as OnToTabClick, applied to the from side.
        /// </summary>
        private void OnFromTabClick(object sender, EventArgs e)
        {
            bool isDate = sender == fromDateButton;
            FromCalendar.Visible = fromDateButton.Checked = isDate;
            fromTimeSelector.Visible = fromTimeButton.Checked = !isDate;
            fromDateButton.Image = isDate ? dateActiveImage : dateInactiveImage;
            fromTimeButton.Image = !isDate ? timeActiveImage : timeInactiveImage;
        }

        /// <summary>
        /// Once the base has shown the form, it is registered as the active form and repainted
        /// straight away.
        /// </summary>
        public override void ShowForm(Point Location, object parameter = null)
        {
            base.ShowForm(Location, parameter);
            AdvancedForm.IAmActiveForm(this);
            Refresh();
        }

        /// <summary>
        /// Takes the mode flags from the picker's type. Range binds both calendars (true for the
        /// start end, false for the end), TradingIdeas binds only ToCalendar as the end, and any
        /// other type binds FromCalendar alone. With a null picker nothing is rebound and the mode
        /// flags keep their values from the previous call.
        /// </summary>
        public void ShowAt(Point location, AdvancedDateTimePicker dateTimePicker, Action applyCallback = null, Form owner = null, bool showTimePicker = false)
        {
            applyAction = applyCallback;
            timeEnabled = showTimePicker;
            if (dateTimePicker != null)
            {
                IsRange = dateTimePicker.DateTimePickerType == DateTimePickerType.Range;
                isTradingIdeasPicker = dateTimePicker.DateTimePickerType == DateTimePickerType.TradingIdeas;
                if (isRange)
                {
                    FromCalendar.BindPicker(dateTimePicker, true);
                    ToCalendar.BindPicker(dateTimePicker, false);
                }
                else if (dateTimePicker.DateTimePickerType == DateTimePickerType.TradingIdeas)
                {
                    ToCalendar.BindPicker(dateTimePicker, false);
                }
                else
                {
                    FromCalendar.BindPicker(dateTimePicker);
                }
                if (showTimePicker)
                {
                    // The from selector is bound as the start end, and the to selector only when
                    // the picker has a second end.
                    fromTimeSelector.BindPicker(dateTimePicker, true);
                    if (isRange || dateTimePicker.DateTimePickerType == DateTimePickerType.TradingIdeas)
                    {
                        toTimeSelector.BindPicker(dateTimePicker, false);
                    }
                }
            }
            // Assigned on every call, so passing null removes any earlier owner.
            Owner = owner;
            // Layout runs before ShowForm so the form appears at its final size.
            ArrangeLayout((dateTimePicker != null && dateTimePicker.DateTimePickerType == DateTimePickerType.TradingIdeas));
            ShowForm(location, null);
        }

        /// <summary>
        /// The calendars and, if enabled, the time selectors bound to the picker write back; the callback runs once
        /// and is then cleared, so a later apply without a new ShowAt does not repeat it.
        /// </summary>
        /// <summary>The GTD pop-up's name for ShowAt: the picker's calendar shown at that place.</summary>
        public void ShowPanels(Point location, AdvancedDateTimePicker dateTimePicker, Action applyCallback, Form owner, bool showTimePicker)
        {
            ShowAt(location, dateTimePicker, applyCallback, owner, showTimePicker);
        }

        /// <summary>
        /// Writes back in the same shape that ShowAt bound: the from calendar unless it is
        /// TradingIdeas, the to calendar for Range or TradingIdeas, and then the time selectors
        /// when time is on. Date values are therefore written before time values.
        /// </summary>
        public void OnApplyClick(object sender, EventArgs e)
        {
            if (!isTradingIdeasPicker)
            {
                FromCalendar.ApplySelectionToPicker(true);
            }
            if (isRange || isTradingIdeasPicker)
            {
                ToCalendar.ApplySelectionToPicker(false);
            }
            if (timeEnabled)
            {
                fromTimeSelector.WriteToPicker(true);
                if (isRange || isTradingIdeasPicker)
                {
                    toTimeSelector.WriteToPicker(false);
                }
            }
            if (applyAction != null)
            {
                applyAction();
                applyAction = default(Action);
            }
            HideForm(null);
        }

        /// <summary>
        /// Rebuilds visibility, size and positions for the current mode on each show and resets
        /// both sides to the Date tab. Width is 422 for two calendars and 223 for one. Height is
        /// 311 for a range, 319 for a single date with time and 245 for a plain single date.
        /// </summary>
        private void ArrangeLayout(bool isTradingIdeas)
        {
            FromCalendar.UpdateDisplay();
            FromCalendar.CurrentView = default(ItemPlacement);
            ToCalendar.UpdateDisplay();
            ToCalendar.CurrentView = default(ItemPlacement);
            toLabel.Visible = fromLabel.Visible = !timeEnabled;
            toLabel.Dock = fromLabel.Dock = (timeEnabled ? DockStyle.None : DockStyle.Fill);
            toDateButton.Visible = toTimeButton.Visible = (fromDateButton.Visible = fromTimeButton.Visible = timeEnabled);
            fromDateButton.Checked = toDateButton.Checked = true;
            fromTimeButton.Checked = toTimeButton.Checked = false;
            // TradingIdeas moves the to side into the left slot at 16 because the from side is
            // hidden; otherwise it sits at 215, to the right of the from calendar.
            ToCalendar.Left = toTimeSelector.Left = (isTradingIdeas ? 16 : 215);
            toPanel.Left = (isTradingIdeas ? 17 : 216);
            toTimeSelector.Visible = fromTimeSelector.Visible = false;
            ToCalendar.Visible = (isRange || timeEnabled || isTradingIdeas);
            FromCalendar.Visible = fromPanel.Visible = !isTradingIdeas;
            Width = (isRange ? 422 : 223);
            if (isRange)
            {
                Height = 311;
            }
            else if (timeEnabled)
            {
                Height = 319;
            }
            else
            {
                Height = 245;
            }
            // In plain single mode the header panels shrink to zero height, so the calendar starts
            // at the 16-pixel top margin.
            fromPanel.Height = toPanel.Height = (isRange || timeEnabled ? 25 : 0);
            applyButton.Width = (timeEnabled && !isRange ? 191 : 390);
            // Anchors the apply button 16 pixels from the right and bottom edges; in range mode, X
            // = 422 - 390 - 16 = 16 and Y = 311 - 25 - 16 = 270.
            applyButton.Location = new Point(Width - applyButton.Width - 16, Height - applyButton.Height - 16);
            applyButton.Visible = (isRange || timeEnabled);
            fromTimeSelector.Top = FromCalendar.Top = (isRange || timeEnabled ? fromPanel.Bottom : 16);
            toTimeSelector.Top = ToCalendar.Top = (isRange || timeEnabled ? toPanel.Bottom : 16);
            if (timeEnabled)
            {
                // In time mode the to calendar is moved 8 pixels further down, and its new Top is
                // copied to the other three controls; with panels at Top 16 and Height 25 this
                // gives 41 + 8 = 49.
                fromTimeSelector.Top = FromCalendar.Top = (toTimeSelector.Top = ToCalendar.Top += 8);
            }
            // Sets the to tabs' group ends again on every layout.
            toDateButton.MainButtonGroupLocation = AdvancedButtonGroupLocation.First;
            toTimeButton.MainButtonGroupLocation = AdvancedButtonGroupLocation.Last;
        }

        /// <summary>
        /// Takes every caption from the theme's text table, then refreshes the time selectors'
        /// captions and the calendars' format info.
        /// </summary>
        public override void Localize()
        {
            base.Localize();
            applyButton.Text = ThemeManager.Instance.LookupText("screen.MonthCalendarPopupForm.Apply");
            fromLabel.Text = ThemeManager.Instance.LookupText("screen.MonthCalendarPopupForm.From");
            toLabel.Text = ThemeManager.Instance.LookupText("screen.MonthCalendarPopupForm.To");
            fromDateButton.Text = toDateButton.Text = ThemeManager.Instance.LookupText("screen.MonthCalendarPopupForm.Date");
            fromTimeButton.Text = toTimeButton.Text = ThemeManager.Instance.LookupText("screen.MonthCalendarPopupForm.Time");
            fromTimeSelector.ApplyCaptions();
            toTimeSelector.ApplyCaptions();
            FromCalendar.ReloadFormatInfo();
            ToCalendar.ReloadFormatInfo();
        }

        private static void LoadImages()
        {
            dateActiveImage = ThemeManager.Instance.ActiveTheme.GetBitmap("components.calendar.date_active.png", false);
            dateInactiveImage = ThemeManager.Instance.ActiveTheme.GetBitmap("components.calendar.date_non_active.png", false);
            timeActiveImage = ThemeManager.Instance.ActiveTheme.GetBitmap("components.calendar.time_active.png", false);
            timeInactiveImage = ThemeManager.Instance.ActiveTheme.GetBitmap("components.calendar.time_non_active.png", false);
        }

        /// <summary>
        /// Recolors the form, header panels and labels from the active theme and passes the change
        /// on to both calendars; the static tab images are not reloaded here.
        /// </summary>
        public override void ThemeChanged()
        {
            base.ThemeChanged();
            var color = ThemeManager.Instance.ActiveTheme.Colors;
            BackColor = color.MonthCalendar_BackColor;
            fromPanel.BackColor = (toPanel.BackColor = color.MonthCalendar_Panel_BackColor);
            fromLabel.CustomForeColor = toLabel.CustomForeColor = color.MonthCalendar_Label_ForeColor;
            fromLabel.BackColor = toLabel.BackColor = color.MonthCalendar_Label_BackColor;
            FromCalendar?.ApplyTheme();
            ToCalendar?.ApplyTheme();
        }

        /// <summary>
        /// Applies only in range or time mode. A from date after the to date moves the to date up
        /// to it, and a to date before the from date moves the from date back. For example, setting
        /// from to the 20th while to is the 15th moves to to the 20th. The other calendar then
        /// takes the new date as its RangeAnchor and is repainted.
        /// </summary>
        private void OnCalendarDateChanged(object sender, DateTime selectedDate)
        {
            if (isRange || timeEnabled)
            {
                if (sender == FromCalendar)
                {
                    if (selectedDate > ToCalendar.SelectedDate)
                    {
                        ToCalendar.SelectedDate = selectedDate;
                    }
                    ToCalendar.RangeAnchor = selectedDate;
                    ToCalendar.Refresh();
                }
                else
                {
                    if (selectedDate < FromCalendar.SelectedDate)
                    {
                        FromCalendar.SelectedDate = selectedDate;
                    }
                    FromCalendar.RangeAnchor = selectedDate;
                    FromCalendar.Refresh();
                }
            }
        }
    }
}
