/*
 * Holds the time scale's look for a chart: colours, widths and pens for the day, week, month and
 * year separator lines, their label pens and font, plus the grid and scale colours. The
 * constructor and ThemeChanged fill these from the active theme, and the colour and width setters
 * keep each Pen in step with its stored value. Properties turns the state into a list of
 * ChartStyles.PropertyItem entries for an editor. callBack reads an edited list back by the same
 * entry names, so the two must agree on every name. A drawer reads the results through the short
 * alias properties near the end.
 */
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using com.TalnoNor.Trading.util;
using com.TalnoNor.Trading;

#nullable enable

namespace Charting
{
    public partial class TimeScaleSeparators : GridSettings
    {
        #region PROPERTIES
        /// <summary>
        /// Nap elválasztó színe
        /// </summary>
        public Color DaySeparatorColor
        {
            get { return dayColor; }
            // Updates both the line pen and the label pen, so a colour change reaches the
            // separator and its text together. Both pens must already exist, which is why the
            // constructor assigns dayColor directly instead of going through this setter.
            set
            {
                dayColor = value;
                dayPen.Color = dayColor;
                dayTextPen.Color = dayColor;
            }
        }

        /// <summary>
        /// Hét elválasztó színe
        /// </summary>
        public Color WeekSeparatorColor
        {
            get { return weekColor; }
            // Same pattern as the day colour: the field, the line pen and the label pen change
            // together.
            set
            {
                weekColor = value;
                weekPen.Color = weekColor;
                weekTextPen.Color = weekColor;
            }
        }

        /// <summary>
        /// Hónap elválasztó rajzolási színe
        /// </summary>
        public Color MonthSeparatorColor
        {
            get { return monthColor; }
            set
            {
                monthColor = value;
                monthPen.Color = monthColor;
                monthTextPen.Color = monthColor;
            }
        }

        /// <summary>
        /// Év szkála elválasztó vonalának színe
        /// </summary>
        public Color YearSeparatorColor
        {
            get { return yearColor; }
            set
            {
                yearColor = value;
                yearPen.Color = yearColor;
                yearTextPen.Color = yearColor;
            }
        }

        /// <summary>
        /// Controls whether day separators can be offered at all. Turning it off also clears
        /// showDaySeparators, so they stop drawing, and turning it back on leaves them off until
        /// they are set again. While it is false, Properties files the day entry under
        /// property.hidden and callBack skips the day entry.
        /// </summary>
        public bool DaySeparatorsVisible
        {
            get { return daySeparatorsAvailable; }
            set
            {
                daySeparatorsAvailable = value;
                if (!value)
                    showDaySeparators = false;
            }
        }

        /// <summary>
        /// A nap elválasztó szélessége
        /// </summary>
        public int DaySeparatorWidth
        {
            get { return daySeparatorWidth; }
            // Stores the value, passes dayPen through Utils.ApplyLineStyle with it, and keeps the
            // returned pen. The value is what the day LineStyle entry carries in its second
            // constructor slot, and callBack hands it back from dashStyle.
            set
            {
                daySeparatorWidth = value;
                dayPen = Utils.ApplyLineStyle(dayPen, daySeparatorWidth);
            }
        }

        /// <summary>
        /// A hét elválasztó szélessége
        /// </summary>
        public int WeekSeparatorWidth
        {
            get { return weekSeparatorWidth; }
            // Same as the day width: the week pen is replaced by what Utils.ApplyLineStyle returns
            // for this value.
            set
            {
                weekSeparatorWidth = value;
                weekPen = Utils.ApplyLineStyle(weekPen, weekSeparatorWidth);
            }
        }

        /// <summary>
        /// A hónap elválasztó szélessége
        /// </summary>
        public int MonthSeparatorWidth
        {
            get { return monthSeparatorWidth; }
            set
            {
                monthSeparatorWidth = value;
                monthPen = Utils.ApplyLineStyle(monthPen, monthSeparatorWidth);
            }
        }

        /// <summary>
        /// Az év szkála elválasztó szélessége.
        /// </summary>
        public int YearSeparatorWidth
        {
            get { return yearSeparatorWidth; }
            set
            {
                yearSeparatorWidth = value;
                yearPen = Utils.ApplyLineStyle(yearPen, yearSeparatorWidth);
            }
        }
        #endregion

        /// <summary>
        /// Konstruktor
        /// </summary>
        public TimeScaleSeparators()
        {
            // Fields are set directly rather than through the properties, because the colour
            // setters write to pens that are created only at the end of the constructor.
            dayColor = ThemeManager.Instance.ActiveTheme.Colors.Chart_DaySeparateColor;
            weekColor = ThemeManager.Instance.ActiveTheme.Colors.Chart_WeekSeparateColor;
            monthColor = ThemeManager.Instance.ActiveTheme.Colors.Chart_MonthSeparateColor;
            yearColor = ThemeManager.Instance.ActiveTheme.Colors.Chart_YearSeparateColor;
            daySeparatorsAvailable = true;

            // Every separator starts at 4. These are set before the pens below because
            // Utils.ApplyLineStyle receives them.
            daySeparatorWidth = 4;
            weekSeparatorWidth = 4;
            monthSeparatorWidth = 4;
            yearSeparatorWidth = 4;

            // The label pens carry only the theme colour and keep the Pen default width.
            dayTextPen = new Pen(ThemeManager.Instance.ActiveTheme.Colors.Chart_DaySeparateColor);
            weekTextPen = new Pen(ThemeManager.Instance.ActiveTheme.Colors.Chart_WeekSeparateColor);
            monthTextPen = new Pen(ThemeManager.Instance.ActiveTheme.Colors.Chart_MonthSeparateColor);
            yearTextPen = new Pen(ThemeManager.Instance.ActiveTheme.Colors.Chart_YearSeparateColor);
            separatorTextColor = ThemeManager.Instance.ActiveTheme.Colors.Chart_TextSeparateColor;
            // Uses the default font in bold; ThemeChanged later replaces it with the chart font in
            // bold.
            separatorFont = new Font(AppHost.AppContext2.GetInstance().FontList.GetDefaultFont(), FontStyle.Bold);

            // Text labels start on, while the four show...Separators flags are not set here and so
            // start false.
            showSeparatorText = true;

            // The line pens come last, each built from its theme colour and then styled with its
            // width.
            dayPen = Utils.ApplyLineStyle(new Pen(ThemeManager.Instance.ActiveTheme.Colors.Chart_DaySeparateColor), daySeparatorWidth);
            weekPen = Utils.ApplyLineStyle(new Pen(ThemeManager.Instance.ActiveTheme.Colors.Chart_WeekSeparateColor), weekSeparatorWidth);
            monthPen = Utils.ApplyLineStyle(new Pen(ThemeManager.Instance.ActiveTheme.Colors.Chart_MonthSeparateColor), monthSeparatorWidth);
            yearPen = Utils.ApplyLineStyle(new Pen(ThemeManager.Instance.ActiveTheme.Colors.Chart_YearSeparateColor), yearSeparatorWidth);
        }

        /// <summary>
        /// A Téma váltás eseménykódja
        /// </summary>
        public virtual void ThemeChanged()
        {
            // Re-reads every theme colour. The separator colours go through their properties so
            // the pens follow, while separatorTextColor is a plain field. Both fonts are rebuilt
            // on each call.
            PriceScaleAxisColor = ThemeManager.Instance.ActiveTheme.Colors.Chart_TimeScaleAxisColor;
            PriceScaleBackColor = ThemeManager.Instance.ActiveTheme.Colors.Chart_TimeScaleBackColor;
            PriceScaleTextColor = ThemeManager.Instance.ActiveTheme.Colors.Chart_TimeScaleTextColor;
            GridColor = ThemeManager.Instance.ActiveTheme.Colors.Chart_GridTimeColor;
            DaySeparatorColor = ThemeManager.Instance.ActiveTheme.Colors.Chart_DaySeparateColor;
            WeekSeparatorColor = ThemeManager.Instance.ActiveTheme.Colors.Chart_WeekSeparateColor;
            MonthSeparatorColor = ThemeManager.Instance.ActiveTheme.Colors.Chart_MonthSeparateColor;
            YearSeparatorColor = ThemeManager.Instance.ActiveTheme.Colors.Chart_YearSeparateColor;
            separatorTextColor = ThemeManager.Instance.ActiveTheme.Colors.Chart_TextSeparateColor;
            labelFont = new Font(AppHost.AppContext2.GetInstance().FontList.GetChartFont(), FontStyle.Regular);
            separatorFont = new Font(AppHost.AppContext2.GetInstance().FontList.GetChartFont(), FontStyle.Bold);
        }

        public override ArrayList Properties
        {
            get
            {
                // Starts from the base list and appends eight entries: one grid line, three time
                // scale colours and four separator lines. Each later entry takes the current
                // itemName as its GroupName, and its SortIndex orders it within that group.
                ArrayList item = base.Properties;

                ChartStyles.PropertyItem businessProperty;
                string itemName;

                itemName = $"#-3#{Localization2.Translate("property.SeparatorGroup.Grid")}";

                // The grid is sent as a LineStyle with a checkbox whose state is gridVisible.
                // callBack reads lineColor, dashStyle, visible and width back from it.
                var localizedTimeRuler = new ChartStyles.LineStyle(GridColor, GridLineStyle, GridWidth)
                {
                    ShowCheckBox = true,
                    visible = gridVisible
                };

                businessProperty = new ChartStyles.PropertyItem("GridTime", localizedTimeRuler, 187, "property.appearance")
                {
                    GroupName = itemName,
                };
                businessProperty.SortIndex = 1;
                item.Add(businessProperty);

                itemName = $"#2#{Localization2.Translate("property.SeparatorGroup.Appearance")}";

                // Colours travel as ARGB integers, which callBack turns back into colours with
                // Color.FromArgb.
                businessProperty = new ChartStyles.PropertyItem("property.TimeScaleTextColor", PriceScaleTextColor.ToArgb(), 2, "property.Time Scale");
                businessProperty.SortIndex = 2;
                businessProperty.GroupName = itemName;
                item.Add(businessProperty);

                businessProperty = new ChartStyles.PropertyItem("property.TimeScaleAxisColor", PriceScaleAxisColor.ToArgb(), 2, "property.Time Scale");
                businessProperty.SortIndex = 3;
                businessProperty.GroupName = itemName;
                item.Add(businessProperty);

                businessProperty = new ChartStyles.PropertyItem("property.TimeScaleBackColor", PriceScaleBackColor.ToArgb(), 2, "property.Time Scale");
                businessProperty.SortIndex = 4;
                businessProperty.GroupName = itemName;
                item.Add(businessProperty);

                itemName = $"#3#{Localization2.Translate("property.SeparatorGroup.HighlightDate")}";

                // Nap 
                var daySeparatorsVisibility = new ChartStyles.LineStyle(dayPen.Color, daySeparatorWidth, (int)dayPen.Width)
                {
                    ShowCheckBox = true,
                    visible = showDaySeparators
                };

                // The LineStyle above takes daySeparatorWidth in its second slot and the pen
                // width, truncated to int, in its third; for example, a width of 2.5 becomes 2.
                // callBack reads these back from dashStyle and width respectively. When day
                // separators are unavailable the entry is still added, but under property.hidden.
                businessProperty = new ChartStyles.PropertyItem("DaySeparatorsVisibility", daySeparatorsVisibility, 187, DaySeparatorsVisible ? "property.Time Scale" : "property.hidden");
                businessProperty.GroupName = itemName;
                businessProperty.SortIndex = 0;

                item.Add(businessProperty);

                // Hét 
                var weekSeparatorsVisibility = new ChartStyles.LineStyle(weekPen.Color, weekSeparatorWidth, (int)weekPen.Width)
                {
                    ShowCheckBox = true,
                    visible = showWeekSeparators
                };

                // Week, month and year follow the day entry's pattern but are always listed under
                // property.Time Scale.
                businessProperty = new ChartStyles.PropertyItem("WeekSeparatorsVisibility", weekSeparatorsVisibility, 187, "property.Time Scale");
                businessProperty.GroupName = itemName;
                businessProperty.SortIndex = 1;

                item.Add(businessProperty);

                var monthSeparatorsVisibility = new ChartStyles.LineStyle(monthPen.Color, MonthSeparatorWidth, (int)monthPen.Width)
                {
                    ShowCheckBox = true,
                    visible = showMonthSeparators
                };

                businessProperty = new ChartStyles.PropertyItem("MonthSeparatorsVisibility", monthSeparatorsVisibility, 187, "property.Time Scale");
                businessProperty.GroupName = itemName;
                businessProperty.SortIndex = 2;

                item.Add(businessProperty);

                // Év 
                var yearSeparatorsVisibility = new ChartStyles.LineStyle(yearPen.Color, yearSeparatorWidth, (int)yearPen.Width)
                {
                    ShowCheckBox = true,
                    visible = showYearSeparators
                };

                businessProperty = new ChartStyles.PropertyItem("YearSeparatorsVisibility", yearSeparatorsVisibility, 187, "property.Time Scale");
                businessProperty.GroupName = itemName;
                businessProperty.SortIndex = 3;

                item.Add(businessProperty);

                // Returns the list obtained from base.Properties, which now also holds the added
                // entries.
                return item;
            }
        }

        public override void callBack(ArrayList properties)
        {
            // Any exception ends the whole update quietly. Settings assigned before it stay
            // changed, and those after it keep their old values.
            try
            {
                // Every lookup uses the names Properties gave its entries. An entry that Find does
                // not return leaves its settings untouched.
                ChartStyles.PropertyItem? gridBp = ChartStyles.PropertyItem.Find(properties, "GridTime");

                if (gridBp != null && gridBp.Value is ChartStyles.LineStyle horzGrid)
                {
                    GridColor = horzGrid.lineColor;
                    GridLineStyle = horzGrid.dashStyle;
                    gridVisible = horzGrid.visible;
                    GridWidth = horzGrid.width;
                }

                // Each colour passes its current ARGB value as the fallback argument, and the
                // returned object is cast to int, so the entry must hold an int.
                PriceScaleAxisColor = Color.FromArgb((int)ChartStyles.PropertyItem.GetValue(properties, "property.TimeScaleAxisColor", PriceScaleAxisColor.ToArgb()));
                PriceScaleBackColor = Color.FromArgb((int)ChartStyles.PropertyItem.GetValue(properties, "property.TimeScaleBackColor", PriceScaleBackColor.ToArgb()));
                PriceScaleTextColor = Color.FromArgb((int)ChartStyles.PropertyItem.GetValue(properties, "property.TimeScaleTextColor", PriceScaleTextColor.ToArgb()));

                gridBp = ChartStyles.PropertyItem.Find(properties, "DaySeparatorsVisibility");
                // The day entry is applied only while DaySeparatorsVisible is true; otherwise
                // showDaySeparators keeps its value.
                if (gridBp != null && DaySeparatorsVisible)
                {
                    // The entry may hold a plain bool, which only switches visibility, or a
                    // LineStyle, which also sets the colour and widths.
                    if (gridBp.Value is bool)
                    {
                        showDaySeparators = (bool)gridBp.Value!;
                    }

                    if (gridBp.Value is ChartStyles.LineStyle)
                    {
                        var daySeparatorsVisibility = (ChartStyles.LineStyle)ChartStyles.PropertyItem.GetValue(properties, "DaySeparatorsVisibility");
                        showDaySeparators = daySeparatorsVisibility.visible;

                        // The colour goes onto dayPen only. dayColor and dayTextPen keep their
                        // previous colour until DaySeparatorColor is set, for example by
                        // ThemeChanged.
                        dayPen.Color = daySeparatorsVisibility.lineColor;
                        dayPen.Width = daySeparatorsVisibility.width;
                        // This is set last because the setter passes dayPen through
                        // Utils.ApplyLineStyle and stores the result, so that call sees the colour
                        // and width set just above.
                        DaySeparatorWidth = daySeparatorsVisibility.dashStyle;
                    }
                }

                gridBp = ChartStyles.PropertyItem.Find(properties, "WeekSeparatorsVisibility");
                // Unlike the day entry, the week, month and year entries are applied without an
                // availability check.
                if (gridBp != null)
                {
                    if (gridBp.Value is bool)
                    {
                        showWeekSeparators = (bool)gridBp.Value!;
                    }

                    if (gridBp.Value is ChartStyles.LineStyle)
                    {
                        var weekSeparatorsVisibility = (ChartStyles.LineStyle)ChartStyles.PropertyItem.GetValue(properties, "WeekSeparatorsVisibility");
                        showWeekSeparators = weekSeparatorsVisibility.visible;

                        weekPen.Color = weekSeparatorsVisibility.lineColor;
                        weekPen.Width = weekSeparatorsVisibility.width;
                        WeekSeparatorWidth = weekSeparatorsVisibility.dashStyle;
                    }
                }

                gridBp = ChartStyles.PropertyItem.Find(properties, "MonthSeparatorsVisibility");
                if (gridBp != null)
                {
                    if (gridBp.Value is bool)
                    {
                        showMonthSeparators = (bool)gridBp.Value!;
                    }

                    if (gridBp.Value is ChartStyles.LineStyle)
                    {
                        var monthSeparatorsVisibility = (ChartStyles.LineStyle)ChartStyles.PropertyItem.GetValue(properties, "MonthSeparatorsVisibility");
                        showMonthSeparators = monthSeparatorsVisibility.visible;

                        monthPen.Color = monthSeparatorsVisibility.lineColor;
                        monthPen.Width = monthSeparatorsVisibility.width;
                        MonthSeparatorWidth = monthSeparatorsVisibility.dashStyle;
                    }
                }

                gridBp = ChartStyles.PropertyItem.Find(properties, "YearSeparatorsVisibility");
                if (gridBp != null)
                {
                    if (gridBp.Value is bool)
                    {
                        showYearSeparators = (bool)gridBp.Value!;
                    }

                    if (gridBp.Value is ChartStyles.LineStyle)
                    {
                        var yearSeparatorsVisibility = (ChartStyles.LineStyle)ChartStyles.PropertyItem.GetValue(properties, "YearSeparatorsVisibility");
                        showYearSeparators = yearSeparatorsVisibility.visible;

                        yearPen.Color = yearSeparatorsVisibility.lineColor;
                        yearPen.Width = yearSeparatorsVisibility.width;
                        YearSeparatorWidth = yearSeparatorsVisibility.dashStyle;
                    }
                }
            }
            catch
            {
            }
        }

        #region Fields

        /// <summary>
        /// Stored colours, which the colour setters mirror into the line and label pens.
        /// </summary>
        protected internal Color dayColor;
        /// <summary>
        /// Backing value of DaySeparatorsVisible.
        /// </summary>
        protected internal bool daySeparatorsAvailable;
        protected internal int daySeparatorWidth;
        protected internal Pen dayTextPen;
        protected internal Font labelFont;
        protected internal Color monthColor;
        protected internal int monthSeparatorWidth;
        protected internal Pen monthTextPen;
        protected internal Font separatorFont;
        protected internal Color separatorTextColor;
        /// <summary>
        /// Whether each separator kind is drawn. The flags start false and are set by callBack or
        /// by the Show...Separator properties.
        /// </summary>
        protected internal bool showDaySeparators;
        protected internal bool showMonthSeparators;
        protected internal bool showSeparatorText;
        protected internal bool showWeekSeparators;
        protected internal bool showYearSeparators;
        protected internal Color weekColor;
        protected internal int weekSeparatorWidth;
        protected internal Pen weekTextPen;
        protected internal Color yearColor;
        protected internal int yearSeparatorWidth;
        protected internal Pen yearTextPen;

        #endregion

        #region Fields

        // The names the time scale drawer reads the settings by.
        protected internal bool dcd => gridVisible;
        protected internal Font dck => labelFont;
        /// <summary>The time scale's background, axis line, label brush and grid pen (theme colours).</summary>
        public System.Drawing.SolidBrush dch => new System.Drawing.SolidBrush(ThemeManager.Instance.ActiveTheme.Colors.Chart_TimeScaleBackColor);
        /// <summary>
        /// Each read builds a new pen or brush from the active theme, so it follows theme changes
        /// without ThemeChanged, and every caller gets a separate object.
        /// </summary>
        public System.Drawing.Pen dcf => new System.Drawing.Pen(ThemeManager.Instance.ActiveTheme.Colors.Chart_TimeScaleAxisColor);
        public System.Drawing.SolidBrush dcj => new System.Drawing.SolidBrush(ThemeManager.Instance.ActiveTheme.Colors.Chart_TimeScaleTextColor);
        public System.Drawing.Pen dcb => new System.Drawing.Pen(ThemeManager.Instance.ActiveTheme.Colors.Chart_GridTimeColor);

        /// <summary>The day, week, month and year separators drawn on the time scale (dst, dss, dsq, dsr).</summary>
        public bool ShowDaySeparator { get => dst; set => dst = value; }
        public bool ShowWeekSeparator { get => dss; set => dss = value; }
        public bool ShowMonthSeparator { get => dsq; set => dsq = value; }
        public bool ShowYearSeparator { get => dsr; set => dsr = value; }
        /// <summary>
        /// These forward to the show...Separators fields. Neither this path nor ShowDaySeparator
        /// consults DaySeparatorsVisible.
        /// </summary>
        protected internal bool dsq { get => showMonthSeparators; set => showMonthSeparators = value; }
        protected internal bool dsr { get => showYearSeparators; set => showYearSeparators = value; }
        protected internal bool dss { get => showWeekSeparators; set => showWeekSeparators = value; }
        protected internal bool dst { get => showDaySeparators; set => showDaySeparators = value; }
        /// <summary>
        /// Each read returns the current field. After a width setter stores the pen returned by
        /// Utils.ApplyLineStyle, the next read gets that pen.
        /// </summary>
        protected internal Pen dsz => dayPen;
        protected internal Pen dta => weekPen;
        protected internal Pen dtb => monthPen;
        protected internal Pen dtc => yearPen;
        protected internal Pen dtd => dayTextPen;
        protected internal Pen dte => weekTextPen;
        protected internal Pen dtf => monthTextPen;
        protected internal Pen dtg => yearTextPen;
        protected internal Color dth => separatorTextColor;
        protected internal Font dti => separatorFont;
        protected internal bool dtj;
        protected internal string dtk;

        #endregion

        #region Fields

        /// <summary>
        /// Grid checkbox state, set by callBack from the GridTime entry and exposed through dcd and
        /// GridVisible.
        /// </summary>
        protected internal bool gridVisible;

        #endregion

        #region Fields

        /// <summary>
        /// The line pens, first created in the constructor and then replaced by the width setters
        /// with whatever Utils.ApplyLineStyle returns.
        /// </summary>
        protected internal Pen dayPen;
        public bool GridVisible { get => gridVisible; set => gridVisible = value; }
        protected internal Pen monthPen;
        protected internal Pen weekPen;
        protected internal Pen yearPen;

        #endregion
    }
}
