using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using App.Runtime;
using App.Shared;
using AdvancedControls;
using Drawing;

namespace com.TalnoNor.Trading.controls.AdvancedStyle
{
    /// <summary>
    /// Derives from Button so it can take focus and keyboard input; OnPaint does not call the base
    /// painter, so all visible content comes from this class, and the calendar button is a child
    /// control docked on the right.
    /// </summary>
    [ComponentName("AdvancedDateTimePicker")]
    [Obfuscation(ApplyToMembers = true, Exclude = true)]
    public class AdvancedDateTimePicker : Button, IThemeListener, IIdentifiedItem, ITooltipProvider
    {
        // rectangles
        private Rectangle rectDay = Rectangle.Empty;
        /// <summary>
        /// Date separator boxes: the first date separator token in the format fills rectDate1Sep
        /// and the next one fills rectDate2Sep, chosen by whether rectDate1Sep is still Empty after
        /// EmptyRects.
        /// </summary>
        private Rectangle rectDate1Sep = Rectangle.Empty;
        private Rectangle rectMonth = Rectangle.Empty;
        private Rectangle rectDate2Sep = Rectangle.Empty;
        private Rectangle rectYear = Rectangle.Empty;
        /// <summary>
        /// Range mode only: rectRangeSeparator holds the dash between the two dates, and the rectTo
        /// boxes are copies of the start date boxes shifted right, built at the end of ParseFormat.
        /// </summary>
        private Rectangle rectRangeSeparator = Rectangle.Empty;
        private Rectangle rectToDay = Rectangle.Empty;
        private Rectangle rectToDate1Sep = Rectangle.Empty;
        private Rectangle rectToMonth = Rectangle.Empty;
        private Rectangle rectToDate2Sep = Rectangle.Empty;
        private Rectangle rectToYear = Rectangle.Empty;
        /// <summary>
        /// Time boxes are filled by hour, minute, second, time separator and designator tokens; a
        /// box left Empty means that field is absent from the current format and is neither drawn
        /// nor selectable.
        /// </summary>
        private Rectangle rectHour = Rectangle.Empty;
        private Rectangle rectTime1Sep = Rectangle.Empty;
        private Rectangle rectMinute = Rectangle.Empty;
        private Rectangle rectTime2Sep = Rectangle.Empty;
        private Rectangle rectSecond = Rectangle.Empty;
        private Rectangle rectDesignator = Rectangle.Empty;
        /// <summary>
        /// The field currently highlighted and edited by keys; Empty means no field is selected.
        /// Rectangle is a value type, so selection is tested by comparing coordinates with the
        /// field boxes.
        /// </summary>
        private Rectangle currentRect = Rectangle.Empty;
        /// <summary>
        /// Not reassigned anywhere in this class, so it stays Empty and acts as the
        /// nothing-selected value that KeyDownPress compares currentRect against.
        /// </summary>
        private Rectangle rectDefault = Rectangle.Empty;
        /// <summary>
        /// Layout metrics in pixels: each box sits at y=4 with height 16, two-character fields are
        /// 16 wide, a four-digit year 31, separators 4, and the first box starts at x=7. The
        /// separator width is also the threshold that clicks and arrow keys use to skip separator
        /// boxes.
        /// </summary>
        private const int posY = 4;
        private const int height = 16;
        private const int width1Symbol = 8;
        private const int width2Symbols = 16;
        private const int width4Symbols = 31;
        private const int widthSep = 4;
        private const int rectsSep = 1;
        private const int startX = 7;
        /// <summary>
        /// Passed to the calendar popup; when true, the constructor keeps the current hour and
        /// minute in the start value instead of midnight.
        /// </summary>
        public bool ShowTimePicker { get; private set; }

        // brushes and pens
        private static Pen defaultBorderPen;
        /// <summary>
        /// These pens and the background brushes below are static, shared by all instances and
        /// replaced by ThemeChangedStatic; OnPaint picks among them by enabled, focused and hover
        /// state, and UpdateButtonState uses the pens for the drop-down button border.
        /// </summary>
        private static Pen activeBorderPen;
        private static Pen disabledBorderPen;
        private static Pen hoverBorderPen;

        private static Brush defaultBackgroundBrush;
        private static Brush disabledBackgroundBrush;
        private static Brush editingBackgroundBrush;
        private static Brush hoverBackgroundBrush;

        /// <summary>
        /// Per-instance colours for the highlight fill, normal text, disabled text and text on the
        /// highlight; the constructor's call to ThemeChanged overwrites these starting colours with
        /// theme colours.
        /// </summary>
        private readonly SolidBrush brushRectFill = new SolidBrush(Color.FromArgb(51, 153, 255));
        private readonly SolidBrush brushText = new SolidBrush(Color.Black);
        private readonly SolidBrush brushTextDisabled = new SolidBrush(Color.FromArgb(180, 180, 180));
        private readonly SolidBrush brushTextInRect = new SolidBrush(Color.White);

        // rectangles styles
        private List<Rectangle> allRects = new List<Rectangle>();

        // date values
        private DateTime _SelectedDate;
        /// <summary>
        /// Backs SelectedDateTo, the range end edited by the To boxes in Range mode and painted in
        /// place of the start value in TradingIdeas mode.
        /// </summary>
        private DateTime _SelectedDateTo;

        /// <summary>
        /// Public start value; the setter drops milliseconds and then goes through SelectedDate,
        /// which raises ValueChanged even when the new value equals the current one.
        /// </summary>
        public DateTime Value
        {
            get
            {
                return this.SelectedDate;
            }
            set
            {
                this.SelectedDate = new DateTime(value.Year, value.Month, value.Day, value.Hour, value.Minute, value.Second, 0);
            }
        }
        /// <summary>
        /// Each write of the start value passes here: sub-second parts are dropped by rebuilding
        /// from whole components, and OnValueChanged runs on each assignment to update the tooltip,
        /// repaint and fire ValueChanged.
        /// </summary>
        private DateTime SelectedDate
        {
            get
            {
                return this._SelectedDate;
            }
            set
            {
                this._SelectedDate = new DateTime(value.Year, value.Month, value.Day, value.Hour, value.Minute, value.Second, 0);
                this.OnValueChanged(EventArgs.Empty);
            }
        }
        /// <summary>
        /// Outside TradingIdeas mode the end value is stretched to the end of its day: a value at
        /// 10:15 becomes the next midnight minus one tick, 23:59:59.9999999, which SelectedDateTo
        /// then trims to 23:59:59. In TradingIdeas mode the given time is kept.
        /// </summary>
        public DateTime ToValue
        {
            get
            {
                return this.SelectedDateTo;
            }
            set
            {
                var date = this.dateTimePickerType == DateTimePickerType.TradingIdeas ? value : new DateTime(value.Year, value.Month, value.Day);
                if (this.dateTimePickerType != DateTimePickerType.TradingIdeas)
                {
                    date = date.AddDays(1);
                    date = date.AddTicks(-1);
                }

                this.SelectedDateTo = date;
            }
        }
        /// <summary>
        /// Setter for the end value with the same whole-second trimming and ValueChanged
        /// notification as SelectedDate.
        /// </summary>
        private DateTime SelectedDateTo
        {
            get
            {
                return this._SelectedDateTo;
            }
            set
            {
                this._SelectedDateTo = new DateTime(value.Year, value.Month, value.Day, value.Hour, value.Minute, value.Second, 0);
                this.OnValueChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Fixed culture used only by KeyDownPress to parse the day.month.year hour:minute:second
        /// strings it builds from typed digits, so that parsing does not follow DateFormat.
        /// </summary>
        private readonly DateTimeFormatInfo StandartDateFormat = CultureInfo.CreateSpecificCulture("ru-RU").DateTimeFormat;
        /// <summary>
        /// Bounds applied to Up/Down results and, for the start value, by FinishValidateNewDate;
        /// digits typed into a field are not checked against them until the edit is finished.
        /// </summary>
        public DateTime MinDate = DateTime.MinValue;
        public DateTime MaxDate = DateTime.MaxValue;
        public DateTime ToMinDate = DateTime.MinValue;
        public DateTime ToMaxDate = DateTime.MaxValue;
        /// <summary>
        /// Custom format tokens recognised by ParseFormat. The cur fields hold the format string
        /// actually passed to ToString for each field; they are set during parsing and are not
        /// cleared by EmptyRects, so a token missing from a new format keeps its earlier value.
        /// </summary>
        private const string yearLong = "yyyy";
        private string curYear = null;
        private const string yearShort = "yy";
        private const string monthLetters2 = "MMMM";
        private const string monthLetters1 = "MMM";
        private const string monthLong = "MM";
        private const string monthShort = "M";
        private string curMonth = null;
        private const string dayShort = "d";
        private const string dayLong = "dd";
        private const string dayLetters1 = "ddd";
        private const string dayLetters2 = "dddd";
        private string curDay = null;
        private const string hourLong = "HH";
        private const string hourLong2 = "hh";
        private const string hourShort = "H";
        private const string hourWithDesignator = "h";
        private string curHour = null;
        private const string designator = "tt";
        private const string minute = "mm";
        private const string second = "ss";
        private const string separatorDate1 = "-";
        private const string separatorDate2 = "/";
        private const string separatorDate3 = ".";
        /// <summary>
        /// Last date separator character seen by ParseFormat; OnPaint draws it in every date
        /// separator box, while time separators come from DateFormat.TimeSeparator.
        /// </summary>
        private string curSeparator = null;
        private const string separatorSpace = " ";
        private const string separatorTime = ":";
        /// <summary>
        /// Culture settings used by every field's ToString in OnPaint and by the Long, Short and
        /// Time format strings; set by Localize and partly overwritten by ParseFormat.
        /// </summary>
        public DateTimeFormatInfo DateFormat = null;
        private string _CustomFormat;
        /// <summary>
        /// When true, Up/Down wraps a field inside its larger unit, so minute 59 goes to 0 in the
        /// same hour; when false, the step is added to the whole value and carries into the next
        /// unit.
        /// </summary>
        public bool SeparateChange = true;

        /// <summary>
        /// Starts as Long, but no layout exists until Format or CustomFormat is assigned, because
        /// only their setters call SetFormat.
        /// </summary>
        private DateTimePickerFormat _Format = DateTimePickerFormat.Long;
        public bool CorrectMinMax = true;
        /// <summary>
        /// Set by ParseFormat when the format has H, HH or hh hours, minutes or seconds; when false
        /// the tooltip shows the date only.
        /// </summary>
        private bool AllowTime;

        // more
        public AdvancedButton ButtonDropDown;
        /// <summary>
        /// Drop-down images shared by all instances and reloaded by ThemeChangedStatic; Standard
        /// pickers use the From pair and the other types the To pair.
        /// </summary>
        private static Image normalStateImageDropDownFrom;
        private static Image disabledStateImageDropDownFrom;
        private static Image normalStateImageDropDownTo;
        private static Image disabledStateImageDropDownTo;

        // flags
        private bool editing = false;
        /// <summary>
        /// True while the pointer is over this control or its drop-down button; written through the
        /// MouseIn property so each change restyles the button.
        /// </summary>
        private bool mouseIn = false;
        private bool isMinimizeState = false;
        /// <summary>
        /// Selects the mode: Range adds end-date boxes and a dash, Range and TradingIdeas open the
        /// calendar on any click instead of selecting a field, and TradingIdeas paints the end
        /// value in the main boxes.
        /// </summary>
        private DateTimePickerType dateTimePickerType;

        /// <summary>
        /// Handed to the calendar popup each time it is opened from this control.
        /// </summary>
        public Action ApplyCallback;

        /// <summary>
        /// Registers the static theme handler once for the class, so shared pens, brushes and
        /// images follow theme switches for every instance.
        /// </summary>
        static AdvancedDateTimePicker()
        {
            ThemeManager.Instance.AddBaseThemeHandler(new RefreshCallback(ThemeChangedStatic), true);
        }

        /// <summary>
        /// Order matters: DateFormat must exist before any value is formatted, and ButtonDropDown
        /// must be created before the first SelectedDate assignment because OnValueChanged writes
        /// its Tooltip. No format is parsed here, so allRects stays empty and only the frame is
        /// drawn until Format or CustomFormat is set.
        /// </summary>
        public AdvancedDateTimePicker(bool showTimePicker = false)
        {
            this.Guid = SessionIdProvider.CreateSessionGuid();

            this.Localize();
            this.ShowTimePicker = showTimePicker;
            this.InitializeComponent();

            var now = DateTime.Now;
            // With the time picker the start value is the current time to the minute; otherwise it
            // is today at midnight.
            this.SelectedDate = showTimePicker ? new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, 0, 0) : new DateTime(now.Year, now.Month, now.Day, 0, 0, 0, 0);
            this.SelectedDateTo = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, 23, 59);

            // Loads the shared images and pens before ThemeChanged reads them to set the button
            // images and border state.
            ThemeChangedStatic();
            this.ThemeChanged();
            
            // The button is added after theming; its right docking keeps it at the right edge when
            // the control is resized.
            this.Controls.Add(this.ButtonDropDown);
        }

        /// <summary>
        /// Same as the other constructor plus ApplyCallback, which is assigned after the chained
        /// constructor has already set the initial values.
        /// </summary>
        public AdvancedDateTimePicker(Action applyCallback, bool showTimePicker = false) : this(showTimePicker)
        {
            this.ApplyCallback = applyCallback;
        }

        /// <summary>
        /// Fixes the control at 25 px high and up to 500 px wide and creates the 25x25 calendar
        /// button docked right; UserMouse lets the control do its own mouse handling, and double
        /// buffering keeps the frequent Refresh calls from flickering.
        /// </summary>
        private void InitializeComponent()
        {
            this.Size = new System.Drawing.Size(200, 25);
            this.MaximumSize = new System.Drawing.Size(500, 25);
            SetStyle(ControlStyles.UserMouse | ControlStyles.OptimizedDoubleBuffer, true);
            this.Font = ThemeManager.Instance.ThemeState.Font12;

            this.ButtonDropDown = new AdvancedButton();
            this.ButtonDropDown.Size = new System.Drawing.Size(25, 25);
            this.ButtonDropDown.Image = null;
            this.ButtonDropDown.Name = "calendarButton";
            this.ButtonDropDown.Style = AdvancedButtonStyle.Standard;
            this.ButtonDropDown.MainButtonGroupLocation = AdvancedButtonGroupLocation.Middle;
            this.ButtonDropDown.Location = new System.Drawing.Point(178, 0);
            this.ButtonDropDown.Dock = System.Windows.Forms.DockStyle.Right;
            this.ButtonDropDown.MouseClick += this.calendarButton_MouseClick;
            this.ButtonDropDown.MouseEnter += ButtonDropDown_MouseEnter;
            this.ButtonDropDown.MouseLeave += ButtonDropDown_MouseLeave;
        }

        /// <summary>
        /// Resets every field box so ParseFormat can tell the first separator from the second and
        /// so fields missing from a new format end up Empty; currentRect and allRects are left as
        /// they are.
        /// </summary>
        private void EmptyRects()
        {
            this.rectDay = Rectangle.Empty;
            this.rectDate1Sep = Rectangle.Empty;
            this.rectMonth = Rectangle.Empty;
            this.rectDate2Sep = Rectangle.Empty;
            this.rectYear = Rectangle.Empty;
            this.rectRangeSeparator = Rectangle.Empty;
            this.rectToDay = Rectangle.Empty;
            this.rectToDate1Sep = Rectangle.Empty;
            this.rectToMonth = Rectangle.Empty;
            this.rectToDate2Sep = Rectangle.Empty;
            this.rectToYear = Rectangle.Empty;
            this.rectHour = Rectangle.Empty;
            this.rectTime1Sep = Rectangle.Empty;
            this.rectMinute = Rectangle.Empty;
            this.rectTime2Sep = Rectangle.Empty;
            this.rectSecond = Rectangle.Empty;
            this.rectDesignator = Rectangle.Empty;
        }

        /// <summary>
        /// Turns a format string into field boxes laid out left to right. Characters are grouped
        /// into runs of the same character, with spaces kept single, each run is matched to a
        /// token, and x advances by the box width plus one. For dd.MM.yyyy: dd at 7, dot at 24, MM
        /// at 29, dot at 46, yyyy at 51 to 82. A null format leaves the previous layout in place.
        /// </summary>
        private void ParseFormat(string value)
        {
            if (value == null)
            {
                return;
            }

            // Starts from empty boxes so separator slots and dropped fields do not keep an old
            // layout; AllowTime is recomputed from the tokens below.
            this.EmptyRects();
            this.AllowTime = false;

            // Month and weekday name tokens are narrowed to numeric ones first because the switch
            // below has no case for them.
            this.CorrectFormats(ref value);

            StringBuilder formatStringBuilder = new StringBuilder(value);
            List<Rectangle> rectsList = new List<Rectangle>();
            int currentX = startX;
            string item;
            StringBuilder formatItm = new StringBuilder();
            // Each pass consumes one run: the inner loop appends the following equal characters
            // while removing from the front, leaving the last character of the run there, and the
            // Remove after the loop drops it.
            while (formatStringBuilder.Length > 0)
            {
                formatItm.Append(formatStringBuilder[0]);
                while (formatStringBuilder.Length > 1 && formatItm[0] == formatStringBuilder[1] && formatItm[0] != ' ')
                {
                    formatItm.Append(formatStringBuilder[1]);
                    formatStringBuilder.Remove(0, 1);
                }
                formatStringBuilder.Remove(0, 1);
                item = formatItm.ToString();

                switch (item)
                {
                    // Each recognised token places its box at currentX, advances currentX by its
                    // width and appends a copy of the box to rectsList; since Rectangle is a
                    // struct, later changes to the field do not change the list entry.
                    case yearLong:
                        this.curYear = yearLong;
                        this.rectYear.X = currentX;
                        this.rectYear.Height = height;
                        this.rectYear.Y = posY;
                        this.rectYear.Width = width4Symbols;
                        currentX += this.rectYear.Width;
                        rectsList.Add(rectYear);
                        break;
                    case yearShort:
                        this.curYear = yearShort;
                        this.rectYear.X = currentX;
                        this.rectYear.Height = height;
                        this.rectYear.Y = posY;
                        this.rectYear.Width = width2Symbols;
                        currentX += this.rectYear.Width;
                        rectsList.Add(rectYear);
                        break;
                    case monthLong:
                        this.curMonth = monthLong;
                        this.rectMonth.X = currentX;
                        this.rectMonth.Height = height;
                        this.rectMonth.Y = posY;
                        this.rectMonth.Width = width2Symbols;
                        currentX += this.rectMonth.Width;
                        rectsList.Add(rectMonth);
                        break;
                    case monthShort:
                        // A one-letter format string is read by .NET as a standard format
                        // specifier, so single-letter tokens are stored with a % prefix to force
                        // their custom meaning when passed to ToString.
                        this.curMonth = "%" + monthShort;
                        this.rectMonth.X = currentX;
                        this.rectMonth.Height = height;
                        this.rectMonth.Y = posY;
                        this.rectMonth.Width = width2Symbols;
                        currentX += this.rectMonth.Width;
                        rectsList.Add(rectMonth);
                        break;
                    case dayLong:
                        this.curDay = dayLong;
                        this.rectDay.X = currentX;
                        this.rectDay.Height = height;
                        this.rectDay.Y = posY;
                        this.rectDay.Width = width2Symbols;
                        currentX += this.rectDay.Width;
                        rectsList.Add(rectDay);
                        break;
                    case dayShort:
                        this.curDay = "%" + dayShort;
                        this.rectDay.X = currentX;
                        this.rectDay.Height = height;
                        this.rectDay.Y = posY;
                        this.rectDay.Width = width2Symbols;
                        currentX += this.rectDay.Width;
                        rectsList.Add(rectDay);
                        break;
                    // hh is stored in curHour as HH, so it is drawn as a 24-hour value; only the
                    // single-letter h token keeps 12-hour output, and unlike the other hour tokens
                    // it leaves AllowTime unchanged.
                    case hourLong2:
                        this.curHour = hourLong;
                        this.rectHour.X = currentX;
                        this.rectHour.Height = height;
                        this.rectHour.Y = posY;
                        this.rectHour.Width = width2Symbols;
                        currentX += this.rectHour.Width;
                        rectsList.Add(rectHour);
                        this.AllowTime = true;
                        break;
                    case hourLong:
                        this.curHour = hourLong;
                        this.rectHour.X = currentX;
                        this.rectHour.Height = height;
                        this.rectHour.Y = posY;
                        this.rectHour.Width = width2Symbols;
                        currentX += this.rectHour.Width;
                        rectsList.Add(rectHour);
                        this.AllowTime = true;
                        break;
                    case hourShort:
                        this.curHour = "%" + hourShort;
                        this.rectHour.X = currentX;
                        this.rectHour.Height = height;
                        this.rectHour.Y = posY;
                        this.rectHour.Width = width2Symbols;
                        currentX += this.rectHour.Width;
                        rectsList.Add(rectHour);
                        this.AllowTime = true;
                        break;
                    case hourWithDesignator:
                        this.curHour = "%" + hourWithDesignator;
                        this.rectHour.X = currentX;
                        this.rectHour.Height = height;
                        this.rectHour.Y = posY;
                        this.rectHour.Width = width2Symbols;
                        currentX += this.rectHour.Width;
                        rectsList.Add(rectHour);
                        break;
                    case minute:
                        this.rectMinute.X = currentX;
                        this.rectMinute.Height = height;
                        this.rectMinute.Y = posY;
                        this.rectMinute.Width = width2Symbols;
                        currentX += this.rectMinute.Width;
                        rectsList.Add(rectMinute);
                        this.AllowTime = true;
                        break;
                    case second:
                        this.rectSecond.X = currentX;
                        this.rectSecond.Height = height;
                        this.rectSecond.Y = posY;
                        this.rectSecond.Width = width2Symbols;
                        currentX += this.rectSecond.Width;
                        rectsList.Add(rectSecond);
                        this.AllowTime = true;
                        break;
                    // The designator box is as wide as the wider of the two designator strings,
                    // measured on the current value and on the value twelve hours later, plus one
                    // pixel, so either half fits.
                    case designator:
                        var formatDate = this.CreateGraphics();
                        var designatorSize1 = (int)formatDate.MeasureString(this.SelectedDate.ToString(designator, this.DateFormat), this.Font).Width + 1;
                        var formatAddedDate = this.CreateGraphics();
                        var designatorSize2 = (int)formatAddedDate.MeasureString(this.SelectedDate.AddHours(12).ToString(designator, this.DateFormat), this.Font).Width + 1;
                        this.rectDesignator.Width = designatorSize1 <= designatorSize2 ? designatorSize2 : designatorSize1;
                        this.rectDesignator.X = currentX;
                        this.rectDesignator.Height = height;
                        this.rectDesignator.Y = posY;
                        currentX += this.rectDesignator.Width;
                        rectsList.Add(rectDesignator);
                        break;
                    // A space adds one pixel here and one more after the switch, giving a
                    // two-pixel gap.
                    case separatorSpace:
                        currentX += 1;
                        break;
                    // A date separator fills the first slot while it is still Empty, otherwise the
                    // second; curSeparator records which character was seen.
                    case separatorDate1:
                        if (this.rectDate1Sep == Rectangle.Empty)
                        {
                            this.rectDate1Sep.X = currentX;
                            this.rectDate1Sep.Height = height;
                            this.rectDate1Sep.Y = posY;
                            this.rectDate1Sep.Width = widthSep;
                            currentX += this.rectDate1Sep.Width;
                            rectsList.Add(rectDate1Sep);
                        }
                        else
                        {
                            this.rectDate2Sep.X = currentX;
                            this.rectDate2Sep.Height = height;
                            this.rectDate2Sep.Y = posY;
                            this.rectDate2Sep.Width = widthSep;
                            currentX += this.rectDate2Sep.Width;
                            rectsList.Add(rectDate2Sep);
                        }
                        this.curSeparator = separatorDate1;
                        break;
                    case separatorDate2:
                        if (this.rectDate1Sep == Rectangle.Empty)
                        {
                            this.rectDate1Sep.X = currentX;
                            this.rectDate1Sep.Height = height;
                            this.rectDate1Sep.Y = posY;
                            this.rectDate1Sep.Width = widthSep;
                            currentX += this.rectDate1Sep.Width;
                            rectsList.Add(rectDate1Sep);
                        }
                        else
                        {
                            this.rectDate2Sep.X = currentX;
                            this.rectDate2Sep.Height = height;
                            this.rectDate2Sep.Y = posY;
                            this.rectDate2Sep.Width = widthSep;
                            currentX += this.rectDate2Sep.Width;
                            rectsList.Add(rectDate2Sep);
                        }
                        this.curSeparator = separatorDate2;
                        break;
                    case separatorDate3:
                        if (this.rectDate1Sep == Rectangle.Empty)
                        {
                            this.rectDate1Sep.X = currentX;
                            this.rectDate1Sep.Height = height;
                            this.rectDate1Sep.Y = posY;
                            this.rectDate1Sep.Width = widthSep;
                            currentX += this.rectDate1Sep.Width;
                            rectsList.Add(rectDate1Sep);
                        }
                        else
                        {
                            this.rectDate2Sep.X = currentX;
                            this.rectDate2Sep.Height = height;
                            this.rectDate2Sep.Y = posY;
                            this.rectDate2Sep.Width = widthSep;
                            currentX += this.rectDate2Sep.Width;
                            rectsList.Add(rectDate2Sep);
                        }
                        this.curSeparator = separatorDate3;
                        break;
                    // Time separators use the same first/second slot rule; their character is not
                    // recorded because OnPaint draws DateFormat.TimeSeparator.
                    case separatorTime:
                        if (this.rectTime1Sep == Rectangle.Empty)
                        {
                            this.rectTime1Sep.X = currentX;
                            this.rectTime1Sep.Height = height;
                            this.rectTime1Sep.Y = posY;
                            this.rectTime1Sep.Width = widthSep;
                            currentX += this.rectTime1Sep.Width;
                            rectsList.Add(rectTime1Sep);
                        }
                        else
                        {
                            this.rectTime2Sep.X = currentX;
                            this.rectTime2Sep.Height = height;
                            this.rectTime2Sep.Y = posY;
                            this.rectTime2Sep.Width = widthSep;
                            currentX += this.rectTime2Sep.Width;
                            rectsList.Add(rectTime2Sep);
                        }
                        break;
                    // Any other run, such as literal text, takes no space: the minus one here
                    // cancels the one-pixel step after the switch, and the text itself is not
                    // drawn.
                    default:
                        currentX -= 1;
                        break;
                }
                currentX += 1;
                formatItm.Remove(0, formatItm.Length);
            }

            // Writes the chosen hour, day and month format strings into the patterns of the
            // DateFormat object, which SetFormat reads the next time it builds a Long, Short or
            // Time format.
            if (this.curHour != null)
            {
                this.DateFormat.ShortTimePattern = this.curHour;
            }

            if (this.curDay != null)
            {
                this.DateFormat.ShortDatePattern = this.curDay;
            }

            if (this.curMonth != null)
            {
                this.DateFormat.MonthDayPattern = this.curMonth;
            }

            // Short format drops every time box from the layout and empties its field, so
            // painting, clicking and Up/Down ignore them even if the pattern had time tokens.
            if (this.Format == DateTimePickerFormat.Short)
            {
                rectsList.Remove(rectHour);
                this.rectHour = Rectangle.Empty;
                rectsList.Remove(rectTime1Sep);
                this.rectTime1Sep = Rectangle.Empty;
                rectsList.Remove(rectMinute);
                this.rectMinute = Rectangle.Empty;
                rectsList.Remove(rectTime2Sep);
                this.rectTime2Sep = Rectangle.Empty;
                rectsList.Remove(rectSecond);
                this.rectSecond = Rectangle.Empty;
                rectsList.Remove(rectDesignator);
                this.rectDesignator = Rectangle.Empty;
            }

            // Time format drops the date boxes and shifts the remaining time boxes left so the
            // first one starts at startX. offsetLeft is that first box's distance from startX, for
            // example 78 for an hour box at 85, and 0 when the pattern already starts with a time
            // field. Each moved box is removed and re-added, which keeps hour, separators, minute,
            // second and designator in that order.
            if (this.Format == DateTimePickerFormat.Time)
            {
                rectsList.Remove(rectDay);
                this.rectDay = Rectangle.Empty;
                rectsList.Remove(rectDate1Sep);
                this.rectDate1Sep = Rectangle.Empty;
                rectsList.Remove(rectMonth);
                this.rectMonth = Rectangle.Empty;
                rectsList.Remove(rectDate2Sep);
                this.rectDate2Sep = Rectangle.Empty;
                rectsList.Remove(rectYear);
                this.rectYear = Rectangle.Empty;
                if (rectsList.Count != 0)
                {
                    int offsetLeft = rectsList[0].X - startX;
                    if (rectsList.Contains(rectHour))
                    {
                        rectsList.Remove(rectHour);
                        this.rectHour = new Rectangle(rectHour.X - offsetLeft, rectHour.Y, rectHour.Width, rectHour.Height);
                        rectsList.Add(rectHour);
                    }
                    if (rectsList.Contains(rectTime1Sep))
                    {
                        rectsList.Remove(rectTime1Sep);
                        this.rectTime1Sep = new Rectangle(rectTime1Sep.X - offsetLeft, rectTime1Sep.Y, rectTime1Sep.Width, rectTime1Sep.Height);
                        rectsList.Add(rectTime1Sep);
                    }
                    if (rectsList.Contains(rectMinute))
                    {
                        rectsList.Remove(rectMinute);
                        this.rectMinute = new Rectangle(rectMinute.X - offsetLeft, rectMinute.Y, rectMinute.Width, rectMinute.Height);
                        rectsList.Add(rectMinute);
                    }
                    if (rectsList.Contains(rectTime2Sep))
                    {
                        rectsList.Remove(rectTime2Sep);
                        this.rectTime2Sep = new Rectangle(rectTime2Sep.X - offsetLeft, rectTime2Sep.Y, rectTime2Sep.Width, rectTime2Sep.Height);
                        rectsList.Add(rectTime2Sep);
                    }
                    if (rectsList.Contains(rectSecond))
                    {
                        rectsList.Remove(rectSecond);
                        this.rectSecond = new Rectangle(rectSecond.X - offsetLeft, rectSecond.Y, rectSecond.Width, rectSecond.Height);
                        rectsList.Add(rectSecond);
                    }
                    if (rectsList.Contains(rectDesignator))
                    {
                        rectsList.Remove(rectDesignator);
                        this.rectDesignator = new Rectangle(rectDesignator.X - offsetLeft, rectDesignator.Y, rectDesignator.Width, rectDesignator.Height);
                        rectsList.Add(rectDesignator);
                    }
                }
            }

            // Range mode appends end-date boxes: Front is the rightmost box edge plus 8, the dash
            // goes 6 px before Front, and each To box is the matching date box moved right by
            // Front. For dd.MM.yyyy the rightmost edge is 82, so Front is 90, the dash sits at 84
            // and the end day at 97. This only runs if the type is already Range when the format
            // is parsed.
            if (this.dateTimePickerType == DateTimePickerType.Range)
            {
                int Front = rectsList.Count > 0 ? rectsList.Max(rect => rect.Right + 8) : 0;
                this.rectRangeSeparator = new Rectangle(Front - 6, this.rectDay.Y, 4, this.rectDay.Height);
                this.rectToDay = new Rectangle(Front + this.rectDay.X, this.rectDay.Y, this.rectDay.Width, this.rectDay.Height);
                this.rectToMonth = new Rectangle(Front + this.rectMonth.X, this.rectMonth.Y, this.rectMonth.Width, this.rectMonth.Height);
                this.rectToYear = new Rectangle(Front + this.rectYear.X, this.rectYear.Y, this.rectYear.Width, this.rectYear.Height);
                this.rectToDate1Sep = new Rectangle(Front + this.rectDate1Sep.X, this.rectDate1Sep.Y, this.rectDate1Sep.Width, this.rectDate1Sep.Height);
                this.rectToDate2Sep = new Rectangle(Front + this.rectDate2Sep.X, this.rectDate2Sep.Y, this.rectDate2Sep.Width, this.rectDate2Sep.Height);
                // The end boxes follow the start boxes in the order day, month, year, separators,
                // dash, which is the order arrow keys step through after the start fields.
                rectsList.AddRange(new[]
                    { rectToDay, rectToMonth, rectToYear, rectToDate1Sep, rectToDate2Sep, rectRangeSeparator });
            }

            // allRects is replaced as a whole; it decides which boxes OnPaint draws, which ones a
            // click can select, and the left/right order for arrow keys. currentRect is not
            // cleared here, so an old selection only matches a new box with the same coordinates.
            this.allRects = rectsList;
        }

        /// <summary>
        /// Rewrites MMM, MMMM, ddd or dddd to MM or dd because the layout has no case for name
        /// tokens; it stops after the first of these checks that matches, so one call rewrites one
        /// kind of token.
        /// </summary>
        private void CorrectFormats(ref string value)
        {
            if (value.Contains(monthLetters1))
            {
                value = value.Replace(monthLetters1, monthLong);
                return;
            }

            if (value.Contains(monthLetters2))
            {
                value = value.Replace(monthLetters2, monthLong);
                return;
            }

            if (value.Contains(dayLetters1))
            {
                value = value.Replace(dayLetters1, dayLong);
                return;
            }

            if (value.Contains(dayLetters2))
            {
                value = value.Replace(dayLetters2, dayLong);
                return;
            }
        }

        // Override methods
        public void ThemeChanged()
        {
            // Instance half of theming: recolours this control's own brushes, sets the drop-down
            // images and border styling from the shared static resources, and repaints; the shared
            // resources must already be loaded by ThemeChangedStatic.
            brushRectFill.Color = ThemeManager.Instance.ActiveTheme.Colors.DatePicker_RectFill;
            brushText.Color = ThemeManager.Instance.ActiveTheme.Colors.DatePicker_Text;
            brushTextDisabled.Color = ThemeManager.Instance.ActiveTheme.Colors.DatePicker_TextDisabled;
            brushTextInRect.Color = ThemeManager.Instance.ActiveTheme.Colors.DatePicker_TextInRect;

            this.UpdateCalendarButtonImages();
            this.UpdateButtonState();
            this.Refresh();
        }

        /// <summary>
        /// Loads the drop-down images and the pens and brushes shared by all instances from the
        /// active theme; registered as a theme handler in the static constructor and also called
        /// from the instance constructor.
        /// </summary>
        public static void ThemeChangedStatic()
        {
            normalStateImageDropDownFrom = ThemeManager.Instance.ActiveTheme.GetBitmap("components.date_picker.combobox_button_datepicker_part_from_default.png", false);
            disabledStateImageDropDownFrom = ThemeManager.Instance.ActiveTheme.GetBitmap("components.date_picker.combobox_button_datepicker_part_from_disabled.png", false);
            normalStateImageDropDownTo = ThemeManager.Instance.ActiveTheme.GetBitmap("components.date_picker.combobox_button_datepicker_part_to_default.png", false);
            disabledStateImageDropDownTo = ThemeManager.Instance.ActiveTheme.GetBitmap("components.date_picker.combobox_button_datepicker_part_to_disabled.png", false);

            defaultBorderPen = ThemeManager.Instance.ActiveTheme.Brushes.InputBorderPen;
            activeBorderPen = ThemeManager.Instance.ActiveTheme.Brushes.InputBorderActivePen;
            disabledBorderPen = ThemeManager.Instance.ActiveTheme.Brushes.InputBorderDisabledPen;
            hoverBorderPen = ThemeManager.Instance.ActiveTheme.Brushes.InputBorderHoverPen;

            defaultBackgroundBrush = ThemeManager.Instance.ActiveTheme.Brushes.TextBoxBackgroundBrush;
            disabledBackgroundBrush = ThemeManager.Instance.ActiveTheme.Brushes.TextBoxBackgroundDisabledBrush;
            editingBackgroundBrush = ThemeManager.Instance.ActiveTheme.Brushes.TextBoxBackgroundActiveBrush;
            hoverBackgroundBrush = ThemeManager.Instance.ActiveTheme.Brushes.TextBoxBackgroundHoverBrush;
        }

        /// <summary>
        /// Chooses the string ParseFormat lays out: CustomFormat for Custom, short date plus a
        /// space plus short time for Long, short date for Short and short time for Time. With
        /// Custom and a null CustomFormat, ParseFormat returns early and the previous layout stays.
        /// </summary>
        private void SetFormat()
        {
            if (this.Format == DateTimePickerFormat.Custom)
            {
                this.ParseFormat(this.CustomFormat);
                return;
            }

            if (this.Format == DateTimePickerFormat.Long)
            {
                this.ParseFormat(this.DateFormat.ShortDatePattern + separatorSpace + this.DateFormat.ShortTimePattern);
                return;
            }

            if (this.Format == DateTimePickerFormat.Short)
            {
                this.ParseFormat(this.DateFormat.ShortDatePattern);
                return;
            }

            if (this.Format == DateTimePickerFormat.Time)
            {
                this.ParseFormat(this.DateFormat.ShortTimePattern);
                return;
            }
        }

        /// <summary>
        /// On disposal the instance ThemeChanged callback is removed from ThemeManager; the static
        /// handler registered for the class stays in place.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                ThemeManager.Instance.RemoveThemeHandler(new RefreshCallback(this.ThemeChanged));
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Styles only the drop-down button: its border follows the same state priority as OnPaint,
        /// and in the focused or hover state its normal background uses the hover colour. It ends
        /// with a repaint, so each MouseIn or focus change redraws the control.
        /// </summary>
        private void UpdateButtonState()
        {
            // we have four states for the button
            // active - user is editing dateTimePicker
            // inactive - default state
            // mouseIn - mouse is inside a dateTimePicker
            // disabled - if dateTimePicker is disabled

            // Disabled
            if (!this.Enabled)
            {
                this.ButtonDropDown.CustomBorderPen = disabledBorderPen;
                this.ButtonDropDown.ApplyCustomBackgroundStyle(ColorExtensions.ToSolidBrush(ThemeManager.Instance.ActiveTheme.Colors.Button_NumericButton_BackgroundDefaultColor), ColorExtensions.ToSolidBrush(ThemeManager.Instance.ActiveTheme.Colors.Button_NumericButton_BackgroundHoverColor), ThemeManager.Instance.ActiveTheme.Brushes.TextBoxBackgroundDisabledBrush, ColorExtensions.ToSolidBrush(ThemeManager.Instance.ActiveTheme.Colors.Button_NumericButton_BackgroundPressedColor), null);
            }
            // Active or Hover
            else if (this.Focused || this.ButtonDropDown.Focused || this.mouseIn)
            {
                // Focus on this control or on its button gives the active border; the pointer
                // alone gives the hover border.
                this.ButtonDropDown.CustomBorderPen = this.Focused || this.ButtonDropDown.Focused ? activeBorderPen : hoverBorderPen;
                this.ButtonDropDown.ApplyCustomBackgroundStyle(ColorExtensions.ToSolidBrush(ThemeManager.Instance.ActiveTheme.Colors.Button_NumericButton_BackgroundHoverColor), ColorExtensions.ToSolidBrush(ThemeManager.Instance.ActiveTheme.Colors.Button_NumericButton_BackgroundHoverColor), ThemeManager.Instance.ActiveTheme.Brushes.TextBoxBackgroundDisabledBrush, ColorExtensions.ToSolidBrush(ThemeManager.Instance.ActiveTheme.Colors.Button_NumericButton_BackgroundPressedColor), null);
            }
            // base
            else
            {
                this.ButtonDropDown.CustomBorderPen = defaultBorderPen;
                this.ButtonDropDown.ApplyCustomBackgroundStyle(ColorExtensions.ToSolidBrush(ThemeManager.Instance.ActiveTheme.Colors.Button_NumericButton_BackgroundDefaultColor), ColorExtensions.ToSolidBrush(ThemeManager.Instance.ActiveTheme.Colors.Button_NumericButton_BackgroundHoverColor), ThemeManager.Instance.ActiveTheme.Brushes.TextBoxBackgroundDisabledBrush, ColorExtensions.ToSolidBrush(ThemeManager.Instance.ActiveTheme.Colors.Button_NumericButton_BackgroundPressedColor), null);
            }

            this.Refresh();
        }

        /// <summary>
        /// Standard pickers get the From images; Range, NoImages and TradingIdeas get the To
        /// images; any other type keeps the current images.
        /// </summary>
        private void UpdateCalendarButtonImages()
        {
            switch (this.dateTimePickerType)
            {
                case DateTimePickerType.Standard:
                    ButtonDropDown.ApplyImages(normalStateImageDropDownFrom, normalStateImageDropDownFrom, disabledStateImageDropDownFrom, normalStateImageDropDownFrom, null, null, false);
                    break;
                case DateTimePickerType.Range:
                case DateTimePickerType.NoImages:
                case DateTimePickerType.TradingIdeas:
                    ButtonDropDown.ApplyImages(normalStateImageDropDownTo, normalStateImageDropDownTo, disabledStateImageDropDownTo, normalStateImageDropDownTo, null, null, false);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Selects the start day box for keyboard editing without repainting; if no format has been
        /// parsed, rectDay is Empty and this leaves nothing selected.
        /// </summary>
        public void SelectDay()
        {
            this.currentRect = this.rectDay;
        }

        /// <summary>
        /// Draws the themed frame, fills the selected box, then draws each field present in
        /// allRects using DateFormat, with the selected field's text in the contrasting brush.
        /// One-character day and month text is shifted 4 px and one-character hour text 8 px inside
        /// its 16 px box.
        /// </summary>
        protected override void OnPaint(PaintEventArgs pevent)
        {
            Graphics graphics = pevent.Graphics;
            SolidBrush foreSolidBrush = this.Enabled ? brushText : brushTextDisabled;
            // Frame state priority: disabled first, then focus on the control or its button, then
            // hover, then default.
            ThemeManager.DrawButtonFrame(pevent.Graphics, Enabled ? (Focused || ButtonDropDown.Focused ? editingBackgroundBrush : (mouseIn ? hoverBackgroundBrush : defaultBackgroundBrush)) : disabledBackgroundBrush, Enabled ? (Focused || ButtonDropDown.Focused ? activeBorderPen : (mouseIn ? hoverBorderPen : defaultBorderPen)) : disabledBorderPen, this.ClientRectangle, null, AdvancedButtonGroupLocation.Middle, true, 7);

            if (this.currentRect != Rectangle.Empty)
            {
                // The highlight fill is moved one pixel right and down without changing its size.
                var currentRect_InflatedOne = this.currentRect; currentRect_InflatedOne.X += 1; currentRect_InflatedOne.Y += 1;
                graphics.FillRectangle(brushRectFill, currentRect_InflatedOne);
            }
            // TradingIdeas mode shows the end value in the main boxes; the other modes show the
            // start value.
            var value = this.dateTimePickerType == DateTimePickerType.TradingIdeas ? ToValue : SelectedDate;
            if (allRects.Contains(rectDay))
            {
                graphics.DrawString(value.ToString(this.curDay, DateFormat), this.Font, this.currentRect == this.rectDay ? this.brushTextInRect : foreSolidBrush, (value.ToString(this.curDay, DateFormat).Length == 1 ? this.rectDay.X + 4 : this.rectDay.X), this.rectDay.Y + 1);
            }
            if (allRects.Contains(rectDate1Sep))
            {
                // Date separator boxes draw curSeparator, the last date separator character in the
                // format, 2 px left of the box.
                graphics.DrawString(curSeparator, this.Font, foreSolidBrush, this.rectDate1Sep.X - 2, this.rectDate1Sep.Y + 1);
            }
            if (allRects.Contains(rectMonth))
            {
                graphics.DrawString(value.ToString(this.curMonth, DateFormat), this.Font, this.currentRect == this.rectMonth ? this.brushTextInRect : foreSolidBrush, (value.ToString(this.curMonth, DateFormat).Length == 1 ? this.rectMonth.X + 4 : this.rectMonth.X), this.rectMonth.Y + 1);
            }
            if (allRects.Contains(rectDate2Sep))
            {
                graphics.DrawString(curSeparator, this.Font, foreSolidBrush, this.rectDate2Sep.X - 2, this.rectDate2Sep.Y + 1);
            }
            if (allRects.Contains(rectYear))
            {
                graphics.DrawString(value.ToString(this.curYear, DateFormat), this.Font, this.currentRect == this.rectYear ? this.brushTextInRect : foreSolidBrush, this.rectYear.X, this.rectYear.Y + 1);
            }
            if (allRects.Contains(rectHour))
            {
                var hourString = value.ToString(this.curHour, DateFormat);
                var pos = hourString.Length == 1 ? this.rectHour.X + 8 : this.rectHour.X;
                graphics.DrawString(hourString, this.Font, this.currentRect == this.rectHour ? this.brushTextInRect : foreSolidBrush, pos, this.rectHour.Y + 1);
            }
            if (allRects.Contains(rectTime1Sep))
            {
                // Time separators take their text from DateFormat.TimeSeparator rather than from
                // the format string.
                graphics.DrawString(DateFormat.TimeSeparator, this.Font, foreSolidBrush, this.rectTime1Sep.X - 1, this.rectTime1Sep.Y);
            }
            if (allRects.Contains(rectMinute))
            {
                // Minutes and seconds are formatted with fixed mm and ss, so they show two digits
                // regardless of the format's own pattern.
                graphics.DrawString(value.ToString(minute), this.Font, this.currentRect == this.rectMinute ? this.brushTextInRect : foreSolidBrush, this.rectMinute.X, this.rectMinute.Y + 1);
            }
            if (allRects.Contains(rectTime2Sep))
            {
                graphics.DrawString(DateFormat.TimeSeparator, this.Font, foreSolidBrush, this.rectTime2Sep.X - 1, this.rectTime2Sep.Y);
            }
            if (allRects.Contains(rectSecond))
            {
                graphics.DrawString(value.ToString(second), this.Font, this.currentRect == this.rectSecond ? this.brushTextInRect : foreSolidBrush, this.rectSecond.X, this.rectSecond.Y + 1);
            }
            if (allRects.Contains(rectDesignator))
            {
                graphics.DrawString(value.ToString(designator, DateFormat), this.Font, this.currentRect == this.rectDesignator ? this.brushTextInRect : foreSolidBrush, this.rectDesignator.X, this.rectDesignator.Y + 1);
            }

            // In Range mode the dash and the end-date fields are drawn from SelectedDateTo; the
            // dash takes the highlight text brush while the end day is selected.
            if (this.dateTimePickerType == DateTimePickerType.Range)
            {
                if (allRects.Contains(rectRangeSeparator))
                {
                    graphics.DrawString("-", this.Font, this.currentRect == this.rectToDay ? this.brushTextInRect : foreSolidBrush, this.rectRangeSeparator.X, this.rectRangeSeparator.Y);
                }
                if (allRects.Contains(rectToDay))
                {
                    graphics.DrawString(SelectedDateTo.ToString(this.curDay, DateFormat), this.Font, this.currentRect == this.rectToDay ? this.brushTextInRect : foreSolidBrush, (SelectedDateTo.ToString(this.curDay, DateFormat).Length == 1 ? this.rectToDay.X + 4 : this.rectToDay.X), this.rectToDay.Y + 1);
                }
                if (allRects.Contains(rectToDate1Sep))
                {
                    graphics.DrawString(curSeparator, this.Font, foreSolidBrush, this.rectToDate1Sep.X - 2, this.rectToDate1Sep.Y + 1);
                }
                if (allRects.Contains(rectToMonth))
                {
                    graphics.DrawString(SelectedDateTo.ToString(this.curMonth, DateFormat), this.Font, this.currentRect == this.rectToMonth ? this.brushTextInRect : foreSolidBrush, (SelectedDateTo.ToString(this.curMonth, DateFormat).Length == 1 ? this.rectToMonth.X + 4 : this.rectToMonth.X), this.rectToMonth.Y + 1);
                }
                if (allRects.Contains(rectToDate2Sep))
                {
                    graphics.DrawString(curSeparator, this.Font, foreSolidBrush, this.rectToDate2Sep.X - 2, this.rectToDate2Sep.Y + 1);
                }
                if (allRects.Contains(rectToYear))
                {
                    graphics.DrawString(SelectedDateTo.ToString(this.curYear, DateFormat), this.Font, this.currentRect == this.rectToYear ? this.brushTextInRect : foreSolidBrush, this.rectToYear.X, this.rectToYear.Y + 1);
                }
            }
        }

        /// <summary>
        /// Entering the child button counts as leaving this control, so the button's own enter and
        /// leave events keep the hover state in step.
        /// </summary>
        private void ButtonDropDown_MouseEnter(object sender, EventArgs e)
        {
            MouseIn = true;
        }

        private void ButtonDropDown_MouseLeave(object sender, EventArgs e)
        {
            MouseIn = false;
        }

        /// <summary>
        /// Toggles the shared calendar popup: a click while it is shown only hides it; otherwise a
        /// pending typed edit is finished first, so the popup opens with the corrected value at
        /// this control's top-left corner in screen coordinates. Parent must be set, since the
        /// position is converted through it.
        /// </summary>
        private void calendarButton_MouseClick(object sender, MouseEventArgs e)
        {
            if (MonthCalendarPopup.Instance.IsShown)
            {
                MonthCalendarPopup.Instance.HideForm(null);
                return;
            }

            if (this.editing)
            {
                this.FinishValidateNewDate();
            }

            MonthCalendarPopup.Instance.ShowAt(this.Parent.PointToScreen(this.Location), this, this.ApplyCallback, this.FindForm(), ShowTimePicker);
        }

        /// <summary>
        /// If focus moved to the drop-down button, selection and typing state are kept; otherwise
        /// the button is restyled, the highlight is cleared and a pending typed edit is finished.
        /// </summary>
        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            if (this.ButtonDropDown.Focused)
            {
                return;
            }
            this.UpdateButtonState();
            this.currentRect = Rectangle.Empty;

            if (this.editing)
            {
                this.FinishValidateNewDate();
            }
        }

        /// <summary>
        /// Restyles the drop-down button for the focused state before the base handler raises
        /// GotFocus.
        /// </summary>
        protected override void OnGotFocus(EventArgs e)
        {
            this.UpdateButtonState();
            base.OnGotFocus(e);
        }

        /// <summary>
        /// Range and TradingIdeas pickers treat any click on the body as a click on the calendar
        /// button, after hiding the tooltip. Other pickers finish a pending edit and select the box
        /// under the pointer; separator boxes, at most widthSep wide, are skipped, and a click
        /// outside every box clears the selection.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs mevent)
        {
            base.OnMouseDown(mevent);

            if (this.DateTimePickerType == DateTimePickerType.Range || this.DateTimePickerType == DateTimePickerType.TradingIdeas)
            {
                ToolTipForm.Instance.HideTip();

                this.calendarButton_MouseClick(this, mevent);
                return;
            }

            if (this.editing)
            {
                this.FinishValidateNewDate();
            }

            foreach (Rectangle rect in allRects)
            {
                if (rect.Contains(mevent.Location) && rect.Width > widthSep)
                {
                    this.currentRect = rect;
                    return;
                }

                this.currentRect = Rectangle.Empty;
            }
        }

        /// <summary>
        /// The wheel acts like Up or Down on the selected field; Handled reports whether a field
        /// was selected, so with no selection the wheel event stays unhandled. Exceptions thrown
        /// while changing the value are swallowed.
        /// </summary>
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            try
            {
                base.OnMouseWheel(e);

                bool isHandled = false;
                if (e.Delta > 0)
                {
                    isHandled = this.KeyDownPress(Keys.Up);
                }
                else if (e.Delta < 0)
                {
                    isHandled = this.KeyDownPress(Keys.Down);
                }

                var handlable = e as HandledMouseEventArgs;
                if (handlable != null)
                {
                    handlable.Handled = isHandled;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Hover state for the body of the control; the button's own handlers cover the child area.
        /// </summary>
        protected override void OnMouseEnter(EventArgs e)
        {
            this.MouseIn = true;
            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            this.MouseIn = false;
            base.OnMouseLeave(e);
        }

        /// <summary>
        /// Every key that reaches command-key processing goes to KeyDownPress and is then raised as
        /// KeyDown; returning true marks it handled, so default processing for those keys does not
        /// run.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            this.KeyDownPress(keyData);
            this.OnKeyDown(new KeyEventArgs(keyData));
            return true;
        }

        /// <summary>
        /// Keyboard handler shared by ProcessCmdKey and the mouse wheel. It returns false only when
        /// no field is selected; otherwise Up/Down step the selected field, Left/Right move between
        /// non-separator boxes, digits type into the field, and other keys just end typing, each
        /// returning true.
        /// </summary>
        bool KeyDownPress(Keys keyData)
        {
            // a starts as DateTime.MinValue and means no result; a failed TryParse also leaves
            // MinValue, which the digit branch checks before each fallback and before assigning.
            DateTime a = new DateTime();

            // Keys outside 48 to 57 (top-row digits) and 96 to 105 (numpad digits) end a typed
            // edit first, so FinishValidateNewDate expands short years or clamps the start value
            // before the key is applied.
            if (this.editing)
            {
                if ((int)keyData < 48 || (int)keyData > 57)
                {
                    if ((int)keyData < 96 || (int)keyData > 105)
                    {
                        this.FinishValidateNewDate();
                    }
                }
            }

            // With no field selected the key is reported as unhandled.
            if (this.currentRect == this.rectDefault)
            {
                return false;
            }

            // Change Date Value
            if (keyData == Keys.Up || keyData == Keys.Down)
            {
                int direction = 0;

                if (keyData == Keys.Up)
                {
                    direction = 1;
                }
                else if (keyData == Keys.Down)
                {
                    direction = -1;
                }

                try
                {
                    // Without SeparateChange the step is added to the whole start value, so minute
                    // 59 plus one moves into the next hour; the designator step is 12 hours.
                    if (!this.SeparateChange)
                    {
                        if (this.currentRect == this.rectDay)
                        {
                            a = this.SelectedDate.AddDays(direction);
                        }
                        else if (this.currentRect == this.rectMonth)
                        {
                            a = this.SelectedDate.AddMonths(direction);
                        }
                        else if (this.currentRect == this.rectYear)
                        {
                            a = this.SelectedDate.AddYears(direction);
                        }
                        else if (this.currentRect == this.rectHour)
                        {
                            a = this.SelectedDate.AddHours(direction);
                        }
                        else if (this.currentRect == this.rectMinute)
                        {
                            a = this.SelectedDate.AddMinutes(direction);
                        }
                        else if (this.currentRect == this.rectSecond)
                        {
                            a = this.SelectedDate.AddSeconds(direction);
                        }
                        else if (this.currentRect == this.rectDesignator)
                        {
                            a = this.SelectedDate.AddHours(direction * 12);
                        }
                    }
                    else
                    {
                        // Day Selected
                        if (this.currentRect == this.rectDay)
                        {
                            // The day wraps inside the month: past the last day Up goes to day 1,
                            // since direction is 1 there, and Down from day 1 takes the last day,
                            // found as one month later minus one day. Example: Down on day 1 of a
                            // 31-day month gives day 31.
                            if (this.SelectedDate.AddDays(direction).Month == this.SelectedDate.Month)
                            {
                                a = this.SelectedDate.AddDays(direction);
                            }
                            else
                            {
                                if (direction > 0)
                                {
                                    a = new DateTime(this.SelectedDate.Year, this.SelectedDate.Month, direction, this.SelectedDate.Hour, this.SelectedDate.Minute, this.SelectedDate.Second);
                                }
                                else
                                {
                                    a = new DateTime(this.SelectedDate.Year, this.SelectedDate.Month, this.SelectedDate.AddMonths(1).AddDays(-1).Day, this.SelectedDate.Hour, this.SelectedDate.Minute, this.SelectedDate.Second);
                                }
                            }
                        }
                        else if (this.currentRect == this.rectToDay)
                        {
                            // Same wrap rule for the end day in Range mode, applied to
                            // SelectedDateTo.
                            if (this.SelectedDateTo.AddDays(direction).Month == this.SelectedDateTo.Month)
                            {
                                a = this.SelectedDateTo.AddDays(direction);
                            }
                            else
                            {
                                if (direction > 0)
                                {
                                    a = new DateTime(this.SelectedDateTo.Year, this.SelectedDateTo.Month, direction, this.SelectedDateTo.Hour, this.SelectedDateTo.Minute, this.SelectedDateTo.Second);
                                }
                                else
                                {
                                    a = new DateTime(this.SelectedDateTo.Year, this.SelectedDateTo.Month, this.SelectedDateTo.AddMonths(1).AddDays(-1).Day, this.SelectedDateTo.Hour, this.SelectedDateTo.Minute, this.SelectedDateTo.Second);
                                }
                            }
                        }
                        // Month selected
                        else if (this.currentRect == this.rectMonth)
                        {
                            // The month wraps inside the year: Up from 12 gives 1 and Down from 1
                            // gives 12, keeping the day; both months have 31 days, so any day
                            // fits.
                            if (this.SelectedDate.AddMonths(direction).Year == this.SelectedDate.Year)
                            {
                                a = this.SelectedDate.AddMonths(direction);
                            }
                            else
                            {
                                a = new DateTime(this.SelectedDate.Year, (direction > 0 ? 1 : 12), this.SelectedDate.Day, this.SelectedDate.Hour, this.SelectedDate.Minute, this.SelectedDate.Second);
                            }
                        }
                        else if (this.currentRect == this.rectToMonth)
                        {
                            if (this.SelectedDateTo.AddMonths(direction).Year == this.SelectedDateTo.Year)
                            {
                                a = this.SelectedDateTo.AddMonths(direction);
                            }
                            else
                            {
                                a = new DateTime(this.SelectedDateTo.Year, (direction > 0 ? 1 : 12), this.SelectedDateTo.Day, this.SelectedDateTo.Hour, this.SelectedDateTo.Minute, this.SelectedDateTo.Second);
                            }
                        }
                        // Year Selected
                        else if (this.currentRect == this.rectYear)
                        {
                            // Years change without wrapping; stepping past year 1 or 9999 throws
                            // ArgumentOutOfRangeException, which is caught below.
                            a = this.SelectedDate.AddYears(direction);
                        }
                        else if (this.currentRect == this.rectToYear)
                        {
                            a = this.SelectedDateTo.AddYears(direction);
                        }
                        // Hour Selected
                        else if (this.currentRect == this.rectHour)
                        {
                            // with designator
                            if (allRects.Contains(rectDesignator))
                            {
                                // With a designator box the hour cycles within its half of the
                                // day: Up from 11 gives 0, Down from 12 gives 23, and a step that
                                // would change the day lands on 12 or 11 depending on the half.
                                // Example: Up from 23 would reach the next day, so the hour
                                // becomes 12.
                                if (this.SelectedDate.AddHours(direction).Day == this.SelectedDate.Day)
                                {
                                    if (this.SelectedDate.Hour == 11 && direction > 0)
                                    {
                                        a = new DateTime(this.SelectedDate.Year, this.SelectedDate.Month, this.SelectedDate.Day, 0, this.SelectedDate.Minute, this.SelectedDate.Second);
                                    }
                                    else if (this.SelectedDate.Hour == 12 && direction < 0)
                                    {
                                        a = new DateTime(this.SelectedDate.Year, this.SelectedDate.Month, this.SelectedDate.Day, 23, this.SelectedDate.Minute, this.SelectedDate.Second);
                                    }
                                    else
                                    {
                                        a = this.SelectedDate.AddHours(direction);
                                    }
                                }
                                else
                                {
                                    a = new DateTime(this.SelectedDate.Year, this.SelectedDate.Month, this.SelectedDate.Day, (this.SelectedDate.Hour >= 12 ? 12 : 11), this.SelectedDate.Minute, this.SelectedDate.Second);
                                }
                            }
                            // without designator
                            else
                            {
                                // Without a designator the hour wraps from 23 to 0 on Up and from
                                // 0 to 23 on Down, staying on the same day.
                                if (this.SelectedDate.AddHours(direction).Day == this.SelectedDate.Day)
                                {
                                    a = this.SelectedDate.AddHours(direction);
                                }
                                else
                                {
                                    a = new DateTime(this.SelectedDate.Year, this.SelectedDate.Month, this.SelectedDate.Day, (direction <= 0 ? 23 : 0), this.SelectedDate.Minute, this.SelectedDate.Second);
                                }
                            }
                        }
                        // Minute Selected
                        else if (this.currentRect == this.rectMinute)
                        {
                            // Minutes wrap within the hour, 59 to 0 and 0 to 59, instead of
                            // carrying into the hour.
                            if (this.SelectedDate.AddMinutes(direction).Hour == this.SelectedDate.Hour)
                            {
                                a = this.SelectedDate.AddMinutes(direction);
                            }
                            else
                            {
                                a = new DateTime(this.SelectedDate.Year, this.SelectedDate.Month, this.SelectedDate.Day, this.SelectedDate.Hour, (direction <= 0 ? 59 : 0), this.SelectedDate.Second);
                            }
                        }
                        // Second Selected
                        else if (this.currentRect == this.rectSecond)
                        {
                            // Seconds wrap within the minute the same way.
                            if (this.SelectedDate.AddSeconds(direction).Minute == this.SelectedDate.Minute)
                            {
                                a = this.SelectedDate.AddSeconds(direction);
                            }
                            else
                            {
                                a = new DateTime(this.SelectedDate.Year, this.SelectedDate.Month, this.SelectedDate.Day, this.SelectedDate.Hour, this.SelectedDate.Minute, (direction <= 0 ? 59 : 0));
                            }
                        }
                        // Designator Selected
                        else if (this.currentRect == this.rectDesignator)
                        {
                            // The designator step moves 12 hours when that stays on the same day,
                            // otherwise flips the half within the day. Example: Up at 15:00 would
                            // reach the next day, so the hour becomes 3.
                            if (this.SelectedDate.AddHours(direction * 12).Day == this.SelectedDate.Day)
                            {
                                a = this.SelectedDate.AddHours(direction * 12);
                            }
                            else
                            {
                                a = new DateTime(this.SelectedDate.Year, this.SelectedDate.Month, this.SelectedDate.Day, (this.SelectedDate.Hour < 12 ? this.SelectedDate.Hour + 12 : this.SelectedDate.Hour - 12), this.SelectedDate.Minute, this.SelectedDate.Second);
                            }
                        }
                    }
                }
                catch (ArgumentOutOfRangeException)
                {
                    // A step outside DateTime's range leaves both values unchanged; the control is
                    // marked as editing, repainted, and the key counts as handled.
                    this.editing = true;
                    this.Refresh();
                    return true;
                }

                // Up/Down results are accepted only within MinDate to MaxDate, otherwise the old
                // value stays. In Range mode, changing an end box pulls the start back when the
                // end falls before it, and changing the start pushes the end forward, compared by
                // calendar date only.
                if (this.dateTimePickerType == DateTimePickerType.Range)
                {
                    if (this.currentRect == this.rectToDay || this.currentRect == this.rectToMonth || this.currentRect == this.rectToYear)
                    {
                        this.SelectedDateTo = a >= this.MinDate && a <= this.MaxDate ? a : this.SelectedDateTo;
                        if (this.SelectedDateTo.Date < this.SelectedDate.Date)
                            this.SelectedDate = this.SelectedDateTo;
                    }
                    else
                    {
                        this.SelectedDate = a >= this.MinDate && a <= this.MaxDate ? a : this.SelectedDate;
                        if (this.SelectedDate.Date > this.SelectedDateTo.Date)
                        {
                            this.SelectedDateTo = this.SelectedDate;
                        }
                    }
                }
                else
                {
                    this.SelectedDate = a >= this.MinDate && a <= this.MaxDate ? a : this.SelectedDate;
                }
            }

            else if (keyData == Keys.Left)
            {
                // Left moves to the previous box, jumping over one separator box of width 4 or
                // less; if the only earlier box is a separator, the selection stays.
                if (this.allRects.IndexOf(this.currentRect) > 0)
                {
                    if (this.allRects[this.allRects.IndexOf(this.currentRect) - 1].Width > 4)
                    {
                        this.currentRect = this.allRects[this.allRects.IndexOf(this.currentRect) - 1];
                    }
                    else
                    {
                        if (this.allRects.IndexOf(this.currentRect) - 1 > 0)
                        {
                            this.currentRect = this.allRects[this.allRects.IndexOf(this.currentRect) - 2];
                        }
                    }
                }
            }
            else if (keyData == Keys.Right)
            {
                // Right mirrors Left: it moves to the next box, or past one separator to the box
                // after it, and stays put at the last box.
                if (this.allRects.IndexOf(this.currentRect) + 1 < this.allRects.Count)
                {
                    if (this.allRects[this.allRects.IndexOf(this.currentRect) + 1].Width > 4)
                    {
                        this.currentRect = this.allRects[this.allRects.IndexOf(this.currentRect) + 1];
                    }
                    else
                    {
                        if (this.allRects.IndexOf(this.currentRect) + 2 < this.allRects.Count)
                        {
                            this.currentRect = this.allRects[this.allRects.IndexOf(this.currentRect) + 2];
                        }
                    }
                }
            }

            // Enter numbers from keyboard
            else if ((int)keyData >= 48 && (int)keyData <= 57 || (int)keyData >= 96 && (int)keyData <= 105)
            {
                // The key code is turned into its digit value, with top-row and numpad keys
                // mapping alike.
                int number = 0;

                switch (keyData)
                {
                    case Keys.D0:
                        number = 0;
                        break;
                    case Keys.NumPad0:
                        number = 0;
                        break;
                    case Keys.D1:
                        number = 1;
                        break;
                    case Keys.NumPad1:
                        number = 1;
                        break;
                    case Keys.D2:
                        number = 2;
                        break;
                    case Keys.NumPad2:
                        number = 2;
                        break;
                    case Keys.D3:
                        number = 3;
                        break;
                    case Keys.NumPad3:
                        number = 3;
                        break;
                    case Keys.D4:
                        number = 4;
                        break;
                    case Keys.NumPad4:
                        number = 4;
                        break;
                    case Keys.D5:
                        number = 5;
                        break;
                    case Keys.NumPad5:
                        number = 5;
                        break;
                    case Keys.D6:
                        number = 6;
                        break;
                    case Keys.NumPad6:
                        number = 6;
                        break;
                    case Keys.D7:
                        number = 7;
                        break;
                    case Keys.NumPad7:
                        number = 7;
                        break;
                    case Keys.D8:
                        number = 8;
                        break;
                    case Keys.NumPad8:
                        number = 8;
                        break;
                    case Keys.D9:
                        number = 9;
                        break;
                    case Keys.NumPad9:
                        number = 9;
                        break;
                }

                // Typing builds on a one-digit field when two digits can still form a valid value,
                // otherwise the new digit replaces the field. For the day, days 1 to 3 take the
                // digit appended: day 2 then 5 gives 25, while day 3 then 9 gives 39, which fails
                // to parse, so the day becomes 9. Typing 0 alone gives day 0, which fails, so the
                // value stays.
                if (this.currentRect == this.rectDay || this.currentRect == this.rectToDay)
                {
                    DateTime value = this.currentRect == this.rectDay ? this.SelectedDate : this.SelectedDateTo;
                    if (value.Day.ToString().Length == 1 && value.Day <= 3)
                    {
                        int tmpNumber = Convert.ToInt32(value.Day.ToString() + number.ToString());
                        // Strings are built as day.month.year hour:minute:second and parsed with
                        // StandartDateFormat; an impossible date, such as day 31 in a 30-day
                        // month, makes TryParse fail and leaves a at MinValue.
                        DateTime.TryParse(tmpNumber.ToString() + "." + value.Month.ToString() + "." + value.Year.ToString() + " " + value.Hour.ToString() + ":" + value.Minute.ToString() + ":" + value.Second.ToString(), this.StandartDateFormat, DateTimeStyles.None, out a);
                    }
                    if (a == DateTime.MinValue)
                    {
                        DateTime.TryParse(
                            number.ToString() + "." + this.SelectedDate.Month.ToString() + "." +
                            this.SelectedDate.Year.ToString() + " " + this.SelectedDate.Hour.ToString() + ":" +
                            this.SelectedDate.Minute.ToString() + ":" + this.SelectedDate.Second.ToString(),
                            this.StandartDateFormat, DateTimeStyles.None, out a);
                    }
                }
                else if (this.currentRect == this.rectMonth || this.currentRect == this.rectToMonth)
                {
                    DateTime value = this.currentRect == this.rectMonth ? this.SelectedDate : this.SelectedDateTo;
                    // The month appends only after month 1: 1 then 2 gives 12, while 1 then 5
                    // gives 15, which fails, so the month becomes 5.
                    if (value.Month.ToString().Length == 1 && value.Month == 1)
                    {
                        int tmpNumber = Convert.ToInt32(value.Month.ToString() + number.ToString());
                        DateTime.TryParse(value.Day.ToString() + "." + tmpNumber.ToString() + "." + value.Year.ToString() + " " + value.Hour + ":" + value.Minute + ":" + value.Second, this.StandartDateFormat, DateTimeStyles.None, out a);
                    }
                    if (a == DateTime.MinValue)
                    {
                        DateTime.TryParse(value.Day.ToString() + "." + number.ToString() + "." + value.Year.ToString() + " " + value.Hour.ToString() + ":" + value.Minute.ToString() + ":" + value.Second.ToString(), this.StandartDateFormat, DateTimeStyles.None, out a);
                    }
                }
                else if (this.currentRect == this.rectYear || this.currentRect == this.rectToYear)
                {
                    DateTime value = this.currentRect == this.rectYear ? this.SelectedDate : this.SelectedDateTo;
                    // Four-digit years are typed digit by digit: while the year has fewer than
                    // four digits the new digit is appended and the text padded to four
                    // characters, so 20 then 2 parses 0202, year 202. With a full four-digit year,
                    // or when the appended year fails, a non-zero digit starts over as year 000n,
                    // that is year n.
                    if (this.curYear == yearLong)
                    {
                        if (value.Year.ToString().Length < 4)
                        {
                            int tmpNumber = Convert.ToInt32(value.Year.ToString() + number.ToString());
                            string yearString = tmpNumber.ToString();
                            if (yearString.ToString().Length == 2) yearString = "00" + yearString;
                            else if (yearString.ToString().Length == 3) yearString = "0" + yearString;
                            DateTime.TryParse(value.Day.ToString() + "." + value.Month.ToString() + "." + yearString + " " + value.Hour.ToString() + ":" + value.Minute.ToString() + ":" + value.Second.ToString(), this.StandartDateFormat, DateTimeStyles.None, out a);
                        }
                        if (a == DateTime.MinValue && number != 0)
                        {
                            DateTime.TryParse(value.Day.ToString() + "." + value.Month.ToString() + ".000" + number.ToString() + " " + value.Hour.ToString() + ":" + value.Minute.ToString() + ":" + value.Second.ToString(), this.StandartDateFormat, DateTimeStyles.None, out a);
                        }
                    }
                    else
                    {
                        // Two-digit yy years: a one-digit year gets the digit appended and is
                        // parsed with a 00 prefix, so 2 then 1 gives 0021, year 21; otherwise a
                        // non-zero digit restarts the year at that digit.
                        if (value.Year.ToString().Length == 1)
                        {
                            string tmpYear = "00";
                            int tmpNumber = Convert.ToInt32(value.Year.ToString() + number.ToString());
                            string yearString = tmpYear + tmpNumber.ToString();
                            DateTime.TryParse(value.Day.ToString() + "." + value.Month.ToString() + "." + yearString + " " + value.Hour.ToString() + ":" + value.Minute.ToString() + ":" + value.Second.ToString(), this.StandartDateFormat, DateTimeStyles.None, out a);
                        }
                        if (a == DateTime.MinValue && number != 0)
                        {
                            DateTime.TryParse(value.Day.ToString() + "." + value.Month.ToString() + ".000" + number.ToString() + " " + value.Hour.ToString() + ":" + value.Minute.ToString() + ":" + value.Second.ToString(), this.StandartDateFormat, DateTimeStyles.None, out a);
                        }
                    }
                }
                else if (this.currentRect == this.rectHour)
                {
                    // With a designator box the typed hour stays in the current half. In the
                    // morning, hour 1 followed by 0, 1 or 2 gives 10, 11 or, for 12, hour 0; hour
                    // 1 followed by a larger digit keeps the value; other cases set the hour to
                    // the digit. In the afternoon, hour 13 followed by 0, 1 or 2 gives 22, 23 or
                    // 12; otherwise the digit plus 12 becomes the hour.
                    if (allRects.Contains(rectDesignator))
                    {
                        if (this.SelectedDate.Hour < 12)
                        {
                            if (this.SelectedDate.Hour.ToString().Length == 1)
                            {
                                if (this.SelectedDate.Hour == 1)
                                {
                                    if (number < 3)
                                    {
                                        int tmpNumber =
                                            Convert.ToInt32(this.SelectedDate.Hour.ToString() + number.ToString());
                                        DateTime.TryParse(
                                            this.SelectedDate.Day.ToString() + "." + this.SelectedDate.Month.ToString() +
                                            "." + this.SelectedDate.Year.ToString() + " " +
                                            (tmpNumber == 12 ? 0 : tmpNumber).ToString() + ":" +
                                            this.SelectedDate.Minute.ToString() + ":" +
                                            this.SelectedDate.Second.ToString(), this.StandartDateFormat,
                                            DateTimeStyles.None, out a);
                                    }
                                    else
                                    {
                                        a = this.SelectedDate;
                                    }
                                }
                            }
                            if (a == DateTime.MinValue)
                            {
                                DateTime.TryParse(
                                    this.SelectedDate.Day.ToString() + "." + this.SelectedDate.Month.ToString() + "." +
                                    this.SelectedDate.Year.ToString() + " " + number.ToString() + ":" +
                                    this.SelectedDate.Minute.ToString() + ":" + this.SelectedDate.Second.ToString(),
                                    this.StandartDateFormat, DateTimeStyles.None, out a);
                            }
                        }
                        else
                        {
                            if (this.SelectedDate.Hour - 12 < 10)
                            {
                                if (this.SelectedDate.Hour - 12 == 1)
                                {
                                    int tmpNumber = Convert.ToInt32(this.SelectedDate.Hour - 12 + number.ToString());
                                    DateTime.TryParse(
                                        this.SelectedDate.Day.ToString() + "." + this.SelectedDate.Month.ToString() +
                                        "." + this.SelectedDate.Year.ToString() + " " +
                                        (tmpNumber == 12 ? 12 : tmpNumber + 12).ToString() + ":" +
                                        this.SelectedDate.Minute.ToString() + ":" + this.SelectedDate.Second.ToString(),
                                        this.StandartDateFormat, DateTimeStyles.None, out a);
                                }
                            }
                            if (a == DateTime.MinValue)
                            {
                                DateTime.TryParse(
                                    this.SelectedDate.Day.ToString() + "." + this.SelectedDate.Month.ToString() + "." +
                                    this.SelectedDate.Year.ToString() + " " + (number + 12).ToString() + ":" +
                                    this.SelectedDate.Minute.ToString() + ":" + this.SelectedDate.Second.ToString(),
                                    this.StandartDateFormat, DateTimeStyles.None, out a);
                            }
                        }
                    }
                    else
                    {
                        // Without a designator, hours 0 to 2 take the digit appended, so 2 then 3
                        // gives 23, and 2 then 5 gives 25, which fails, making the hour 5; other
                        // hours are replaced by the digit.
                        if (this.SelectedDate.Hour.ToString().Length == 1)
                        {
                            if (this.SelectedDate.Hour <= 2)
                            {
                                int tmpNumber = Convert.ToInt32(this.SelectedDate.Hour.ToString() + number.ToString());
                                DateTime.TryParse(this.SelectedDate.Day.ToString() + "." + this.SelectedDate.Month.ToString() + "." + this.SelectedDate.Year.ToString() + " " + tmpNumber.ToString() + ":" + this.SelectedDate.Minute.ToString() + ":" + this.SelectedDate.Second.ToString(), this.StandartDateFormat, DateTimeStyles.None, out a);
                            }
                        }
                        if (a == DateTime.MinValue)
                        {
                            DateTime.TryParse(
                                this.SelectedDate.Day.ToString() + "." + this.SelectedDate.Month.ToString() + "." +
                                this.SelectedDate.Year.ToString() + " " + number.ToString() + ":" +
                                this.SelectedDate.Minute.ToString() + ":" + this.SelectedDate.Second.ToString(),
                                this.StandartDateFormat, DateTimeStyles.None, out a);
                        }
                    }
                }
                else if (this.currentRect == this.rectMinute)
                {
                    // Minutes 0 to 5 take the digit appended, so 5 then 9 gives 59; larger or
                    // two-digit minutes are replaced by the digit.
                    if (this.SelectedDate.Minute.ToString().Length == 1)
                    {
                        if (this.SelectedDate.Minute <= 5)
                        {
                            int tmpNumber = Convert.ToInt32(this.SelectedDate.Minute.ToString() + number.ToString());
                            DateTime.TryParse(this.SelectedDate.Day.ToString() + "." + this.SelectedDate.Month.ToString() + "." + this.SelectedDate.Year.ToString() + " " + this.SelectedDate.Hour.ToString() + ":" + tmpNumber.ToString() + ":" + this.SelectedDate.Second.ToString(), this.StandartDateFormat, DateTimeStyles.None, out a);
                        }
                    }
                    if (a == DateTime.MinValue)
                    {
                        DateTime.TryParse(this.SelectedDate.Day.ToString() + "." + this.SelectedDate.Month.ToString() + "." + this.SelectedDate.Year.ToString() + " " + this.SelectedDate.Hour.ToString() + ":" + number.ToString() + ":" + this.SelectedDate.Second.ToString(), this.StandartDateFormat, DateTimeStyles.None, out a);
                    }

                }
                else if (this.currentRect == this.rectSecond)
                {
                    // Seconds follow the same rule as minutes.
                    if (this.SelectedDate.Second.ToString().Length == 1)
                    {
                        if (this.SelectedDate.Second <= 5)
                        {
                            int tmpNumber = Convert.ToInt32(this.SelectedDate.Second.ToString() + number.ToString());
                            DateTime.TryParse(this.SelectedDate.Day.ToString() + "." + this.SelectedDate.Month.ToString() + "." + this.SelectedDate.Year.ToString() + " " + this.SelectedDate.Hour.ToString() + ":" + this.SelectedDate.Minute.ToString() + ":" + tmpNumber.ToString(), this.StandartDateFormat, DateTimeStyles.None, out a);
                        }
                    }
                    if (a == DateTime.MinValue)
                    {
                        DateTime.TryParse(this.SelectedDate.Day.ToString() + "." + this.SelectedDate.Month.ToString() + "." + this.SelectedDate.Year.ToString() + " " + this.SelectedDate.Hour.ToString() + ":" + this.SelectedDate.Minute.ToString() + ":" + number.ToString(), this.StandartDateFormat, DateTimeStyles.None, out a);
                    }
                }

                // Typed results replace the value without the MinDate/MaxDate check used by
                // Up/Down; the bounds are applied to the start value later by
                // FinishValidateNewDate. Range ordering is kept the same way as for Up/Down.
                if (this.dateTimePickerType == DateTimePickerType.Range)
                {
                    if (this.currentRect == this.rectToDay || this.currentRect == this.rectToMonth || this.currentRect == this.rectToYear)
                    {
                        this.SelectedDateTo = a != DateTime.MinValue ? a : this.SelectedDateTo;

                        if (this.SelectedDateTo.Date < this.SelectedDate.Date)
                        {
                            this.SelectedDate = this.SelectedDateTo;
                        }
                    }
                    else
                    {
                        this.SelectedDate = a != DateTime.MinValue ? a : this.SelectedDate;
                        if (this.SelectedDate.Date > this.SelectedDateTo.Date)
                        {
                            this.SelectedDateTo = this.SelectedDate;
                        }
                    }
                }
                else
                {
                    this.SelectedDate = a != DateTime.MinValue ? a : this.SelectedDate;
                }

                // editing marks typed digits as pending, so the next non-digit key, field click,
                // focus loss or calendar opening runs FinishValidateNewDate.
                this.editing = true;
                this.Refresh();
                return true;
            }

            // Any other key, including the arrow keys, ends typing mode and repaints.
            this.editing = false;
            this.Refresh();
            return true;
        }

        /// <summary>
        /// Completes typed input for the start value. A year of up to three digits is filled from
        /// the left with the current year's leading digits and clamped to the MinDate and MaxDate
        /// years: for a current year written abcd, typed 7 becomes abc7 and typed 24 becomes ab24.
        /// Otherwise the whole value is clamped into MinDate to MaxDate. SelectedDateTo is not
        /// adjusted here.
        /// </summary>
        private void FinishValidateNewDate()
        {
            if (this.SelectedDate.Year.ToString().Length <= 3)
            {
                int newYear = Math.Min(Convert.ToInt32(DateTime.Now.Year.ToString().Remove(4 - this.SelectedDate.Year.ToString().Length, this.SelectedDate.Year.ToString().Length) + this.SelectedDate.Year.ToString()), this.MaxDate.Year);
                newYear = Math.Max(newYear, this.MinDate.Year);
                this.SelectedDate = new DateTime(newYear, this.SelectedDate.Month, this.SelectedDate.Day, this.SelectedDate.Hour, this.SelectedDate.Minute, this.SelectedDate.Second);
            }
            else if (this.SelectedDate < this.MinDate)
            {
                this.SelectedDate = this.MinDate;
            }
            else if (this.SelectedDate > this.MaxDate)
            {
                this.SelectedDate = this.MaxDate;
            }
            this.Refresh();
        }

        /// <summary>
        /// Refreshes the drop-down button tooltip before repainting and raising ValueChanged: Range
        /// shows start and end, TradingIdeas shows the end, and other types show the date only when
        /// the format is Short or has no time fields.
        /// </summary>
        protected void OnValueChanged(EventArgs e)
        {
            if (this.dateTimePickerType == DateTimePickerType.Range)
            {
                ButtonDropDown.Tooltip = Value.ToString() + " - " + ToValue.ToString();
            }
            else if (this.dateTimePickerType == DateTimePickerType.TradingIdeas)
            {
                ButtonDropDown.Tooltip = ToValue.ToString();
            }
            else
            {
                ButtonDropDown.Tooltip = this.Format == DateTimePickerFormat.Short || !this.AllowTime ? Value.ToShortDateString() : Value.ToString();
            }
            this.Refresh();
            this.ValueChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Write-only hover flag used by the mouse handlers; each write restyles the drop-down
        /// button, which repaints the control.
        /// </summary>
        private bool MouseIn
        {
            set
            {
                this.mouseIn = value;
                this.UpdateButtonState();
            }
        }

        /// <summary>
        /// Setting the custom format reparses the layout at once, but the string is used only while
        /// Format is Custom.
        /// </summary>
        public string CustomFormat
        {
            get
            {
                return this._CustomFormat;
            }
            set
            {
                this._CustomFormat = value;

                this.SetFormat();
            }
        }

        /// <summary>
        /// The inverse of the drop-down button's Enabled state; the control itself stays enabled.
        /// </summary>
        public bool DisableCalendar
        {
            get
            {
                return !ButtonDropDown.Enabled;
            }
            set
            {
                ButtonDropDown.Enabled = !value;
            }
        }

        /// <summary>
        /// Changing the format reparses the layout and sets the button tooltip directly: start and
        /// end in Range mode, otherwise the start value, with its time only when the format shows
        /// time fields. ValueChanged is not raised.
        /// </summary>
        public DateTimePickerFormat Format
        {
            get
            {
                return _Format;
            }
            set
            {
                _Format = value;

                this.SetFormat();

                if (this.DateTimePickerType == DateTimePickerType.Range)
                {
                    ButtonDropDown.Tooltip = Value.ToString() + " - " + ToValue.ToString();
                }
                else
                {
                    ButtonDropDown.Tooltip = this.Format == DateTimePickerFormat.Short || !this.AllowTime ? Value.ToShortDateString() : Value.ToString();
                }
            }
        }

        /// <summary>
        /// Identifier assigned once in the constructor from SessionIdProvider.
        /// </summary>
        public string Guid { get; }

        /// <summary>
        /// Stores the flag and then restyles and repaints the drop-down button.
        /// </summary>
        public bool IsMinimizeState
        {
            get => isMinimizeState;
            set
            {
                isMinimizeState = value;
                UpdateButtonState();
            }
        }

        /// <summary>
        /// Changing the type swaps the drop-down images only; the layout is not rebuilt, so Range
        /// end-date boxes appear only when Format or CustomFormat is set after the type.
        /// </summary>
        public DateTimePickerType DateTimePickerType
        {
            get { return dateTimePickerType; }
            set
            {
                dateTimePickerType = value;
                this.UpdateCalendarButtonImages();
            }
        }

        public event EventHandler ValueChanged;

        public TooltipPlacement TooltipDirection { get; set; }
        /// <summary>
        /// Screen rectangle of the control for tooltip placement; Bounds are in parent coordinates,
        /// so they are converted through the parent when one exists.
        /// </summary>
        public Rectangle TooltipArea => this.Parent != null ? this.Parent.RectangleToScreen(this.Bounds) : this.RectangleToScreen(this.Bounds);

        public void Localize()
        {
            // Called from the constructor before any value or format is set. The field layout is
            // not rebuilt here, so a changed pattern takes effect on the next Format or
            // CustomFormat assignment.
            this.DateFormat = ThemeManager.Grids.Invoke().DateTimeFormat;
            this.Invalidate();
        }
    }
}
